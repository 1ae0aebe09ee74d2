/*
 * A WPF window that lists IDUs whose project numbers collide, taken from
 * IDUProjectNOMgr.ProjectNOCollisionIDUs. The constructor loads the device tree, creates the
 * selection collections, binds the list and selects its first entry. Clicking the address button
 * starts a SetIDUProjectNOCmd for the selected IDU, paired with its group callback. The host
 * command can push text back through UpdateCurrProjectNOTxtBlockContent.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using InterfaceLib;


namespace CANLib
{
    /// <summary>
    /// IDUProjectNOResolveCollisionDlg.xaml 的交互逻辑
    /// </summary>
    public partial class IDUProjectNOResolveCollisionDlg : Window
    {
        #region Data Members
        /// <summary>
        /// Keyed by group number; the click handler uses it to find a device's group callback.
        /// </summary>
        private SortedNotifyDictionary<int, UIDeviceGroup> _deviceTreeData;//设备数据
        private IDeCommandCallback _iDeCmdCallback;
        private bool _enableUpdateSingleSysContent;
        private IDUProjectNOResolveCollisionCmd _hostCmd;
        private List<Device> _selIDUs;
        private Dictionary<Device, IDeviceGroupCallback> _selDevGroups;
        #endregion

        #region Properties

        /// <summary>
        /// 选中的设备
        /// </summary>
        public List<Device> SelIDUs
        {
            get { return _selIDUs; }
            set { _selIDUs = value; }
        }
        /// <summary>
        /// 选中的设备及设备种类
        /// </summary>
        public Dictionary<Device, IDeviceGroupCallback> SelDevGroups
        {
            get { return _selDevGroups; }
            set { _selDevGroups = value; }
        }
        /// <summary>
        /// 是否可用
        /// </summary>
        public bool EnableUpdateSingleSysContent
        {
            get { return _enableUpdateSingleSysContent; }
            set { _enableUpdateSingleSysContent = false; }
        }
        #endregion

        #region 私有方法
        /// <summary>
        /// 初始化介面
        /// </summary>
        private void InitIDUsPanel()
        {
            collisionIDUsListBox.ItemsSource = IDUProjectNOMgr.ProjectNOCollisionIDUs;
            // This path expects each item to have a Value with a DispInfo member, which matches
            // the key/value pairs the click handler casts to.
            collisionIDUsListBox.DisplayMemberPath = "Value.DispInfo";
            // With an empty list nothing is selected, and the address button keeps its current
            // enabled state.
            if (collisionIDUsListBox.Items.Count != 0)
            {
                collisionIDUsListBox.SelectedIndex = 0;
            }

            if (collisionIDUsListBox.SelectedIndex != -1)
            {
                InitSingleIDUButtons(true);
            }

            int outItemsCount = 0;
            string warnningStr = CAN.DevCmdCallback.FindResource("SameIDUProjectNO");
            string warningTitle = CAN.DevCmdCallback.FindResource("Warning");
            if (outItemsCount != 0)
                CAN.DevCmdCallback.DispInfoDlg(warningTitle, warnningStr);
        }
        /// <summary>
        /// 根据条件初始化室内机信息
        /// </summary>
        /// <param name="isEnable"></param>
        private void InitSingleIDUButtons(bool isEnable)
        {
            IDUAddrBtn.IsEnabled = isEnable;
        }

        /// <summary>
        /// 是否屏蔽部分数据
        /// </summary>
        /// <param name="isVisible"></param>
        private void MaskTopSecretPart(Visibility isVisible)
        {
        }

        /// <summary>
        /// 初始化介面
        /// </summary>
        private void ResetAllCurrTxtBlocksContent()
        {
            ResetSingleIDUTxtBlocksContent();
        }

        /// <summary>
        /// 初始化该设备介面
        /// </summary>
        private void ResetSingleIDUTxtBlocksContent()
        {
            CurrIDUAddrTxBlock.Text = "";
        }
        /// <summary>
        /// 是否可以命令
        /// </summary>
        /// <param name="isEnable"></param>
        private void EnableDispSingleIDUTxtBlocksContent(bool isEnable)
        {
            // Passing SelDevGroups activates the host command for the selected devices; passing
            // null clears it.
            if (isEnable)
                _hostCmd.SetActiveCmd(SelDevGroups);
            else
                _hostCmd.SetActiveCmd(null);
        }

        /// <summary>
        /// 刷新系统面板内容
        /// </summary>
        private void RefreshSystemsPanel()
        {
            // Rebinding the source and reselecting the first item refreshes the list.
            InitIDUsPanel();
        } 
        #endregion

        #region 公共函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public IDUProjectNOResolveCollisionDlg(IDeCommandCallback iDeCmdCallback, IDUProjectNOResolveCollisionCmd hostCmd)
        {
            // InitializeComponent must run first because InitIDUsPanel sets properties on the
            // named controls.
            InitializeComponent();
            _iDeCmdCallback = iDeCmdCallback;
            _deviceTreeData = _iDeCmdCallback.GetDevicesTreeData();
            _hostCmd = hostCmd;

            //存储被选中的设备及设备种类
            SelIDUs = new List<Device>();
            SelDevGroups = new Dictionary<Device, IDeviceGroupCallback>();

            InitIDUsPanel();
        }

        /// <summary>
        /// 更新室内机项目编号界面控制项目编号:DB.04
        /// </summary>
        public void UpdateCurrProjectNOTxtBlockContent(string content)
        {
            // Overwrites the current-address text block; ResetSingleIDUTxtBlocksContent clears the
            // same block.
            CurrIDUAddrTxBlock.Text = content;
        } 
        #endregion

        private void IDUAddrBtn_Click(object sender, RoutedEventArgs e)
        {
            //启用禁用相应的控件
            if (collisionIDUsListBox.SelectedIndex != -1)
            {
                // The cast needs the items of ProjectNOCollisionIDUs to be KeyValuePair<string,
                // ConflictedProjectNOInfo>; anything else throws InvalidCastException.
                var objIDU = ((KeyValuePair<string, ConflictedProjectNOInfo>)collisionIDUsListBox.SelectedItem).Value.RelatedDevice;
                // If the device's group number is not in the tree, the click does nothing.
                if (_deviceTreeData.ContainsKey(objIDU.DevInfo.GroupNO))
                {
                    SetIDUProjectNOCmd setIDUProjectNOCmd = new SetIDUProjectNOCmd(
                        new Tuple<Device, IDeviceGroupCallback>(objIDU, _deviceTreeData[objIDU.DevInfo.GroupNO]), _iDeCmdCallback);
                    // The new command takes the host command's Owner before it runs.
                    setIDUProjectNOCmd.Owner = _hostCmd.Owner;
                    setIDUProjectNOCmd.ExecuteEx();
                }
            }
        }
    }
}
