/*
 * Shows live values and error entries for the devices of the current device group, split across
 * four panes by device address. ResetUI runs at construction and whenever the debug context
 * reports a new current group. It looks up that group's text UI metadata and rebuilds the main
 * pane (address 1), the top-mid pane (addresses 5 and 6), the left-mid pane (address 2) and the
 * error list, in that order. After that, AddDev, RemoveDev, SetDisconnectedDevUIContent and
 * UpdateDevValues pass devices and values on to the pane objects. The two combo boxes choose which
 * device's items the top-mid and left-mid panes show. Tool holds static helpers for range checks
 * over flag arrays, for scanning rows, columns and headers in an Excel worksheet, and for
 * resetting arrays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Ribbon;
using System.ComponentModel;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

using System.Net.Sockets;
using System.Data.OleDb;
using Microsoft.Office.Interop.Excel;


using WpfPelriDex;
using System.Data.Common;


using System.Runtime.CompilerServices;
using System.Xml.Schema;

namespace CentralACDebugger
{
    /// <summary>
    /// TextPageP7E.xaml 的交互逻辑
    /// </summary>
    public partial class TextPageP7E : System.Windows.Controls.Page
    {
        /// <summary>
        /// The pane objects are created with the page, and the methods below reuse these same
        /// instances across group changes rather than making new ones.
        /// </summary>
        private TopMidDataPane _topMidDataPane = new TopMidDataPane();
        private LeftMidDataPane _leftMidDataPane = new LeftMidDataPane();
        private LeftSubDataPane _leftTopDataPane = new LeftSubDataPane();
        private TopMidMainDataPane _topMidMainDataPane = new TopMidMainDataPane();
        /// <summary>
        /// _textUIMeta caches the metadata found for the shown group, and _dispDevGroup records
        /// which group is shown so ResetUI can skip the rebuild when the current group has not
        /// changed.
        /// </summary>
        private InterfaceLib.TextUIMeta _textUIMeta;
        private InterfaceLib.UIDeviceGroup _dispDevGroup;
        private List<List<String>> _testList = new List<List<String>>();
        public List<int> TestStrs = new List<int> { 32 };
        public TextPageP7E()
        {
            // ResetUI runs before the event subscription so the page starts out showing whatever
            // group is already current.
            InitializeComponent();
            this.ResetUI();
            App.DbgContext.CurrentDevGroupChanged += new EventHandler(DbgContext_CurrentDevGroupChanged);
            // The ToolTip has to be assigned before the cast two lines down, which would otherwise
            // give null and throw; the tip then starts hidden.
            exceptionListBox.ToolTip = new ToolTip();
            this.Page.SizeChanged += new SizeChangedEventHandler(Page_SizeChanged);
            (this.exceptionListBox.ToolTip as ToolTip).Visibility = Visibility.Hidden;

        }

        private void Page_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            double workAreaWidth = SystemParameters.WorkArea.Width;
        }

        private void DbgContext_CurrentDevGroupChanged(object sender, EventArgs e)
        {
            this.ResetUI();
        }

        public void AddDev(InterfaceLib.Device dev)
        {
            // Machine style 3 collapses grid columns cd2, cd3 and cd5 to zero width, which hides
            // whatever they hold.
            if (AppConfig.MachineStyleId == 3)
            {
                cd2.Width = new GridLength(0);
                cd3.Width = new GridLength(0);
                cd5.Width = new GridLength(0);
            }
            
            // Routing goes by device address: 1 goes to the main pane, 5 or 6 to the top-mid pane
            // and 2 to the left-mid pane, while any other address is added to none of them.
            if (dev.DevInfo.IpAddress == 1)
            {
                this._topMidMainDataPane.AddDev(dev);
            }
            else if (dev.DevInfo.IpAddress == 5 || dev.DevInfo.IpAddress == 6)
            {
                this._topMidDataPane.AddDev(dev);
            }
            else if (dev.DevInfo.IpAddress == 2)
            {
                this._leftMidDataPane.AddDev(dev);
            }
            // A count of exactly 1 means the pane has just received its first device, so selecting
            // index 0 shows it; later additions leave the current choice alone.
            if (this._topMidDataPane.TextUIItemData.Count == 1)
            {
                TopLeftMidDataPaneCBox1.SelectedIndex = 0;
            }
            if (this._leftMidDataPane.TextUIItemData.Count == 1)
            {
                LeftMidDataPaneCBox.SelectedIndex = 0;
            }
        }
        /// <summary>
        /// Removes the device from the two panes that have combo boxes.
        /// </summary>
        public void RemoveDev(InterfaceLib.Device dev)
        {
            this._topMidDataPane.RemoveDev(dev);
            this._leftMidDataPane.RemoveDev(dev);
        }

        /// <summary>
        /// Unlike RemoveDev, this also reaches the main pane, so all three data panes are told
        /// about the device.
        /// </summary>
        public void SetDisconnectedDevUIContent(InterfaceLib.Device dev)
        {
            _topMidDataPane.SetDisconnectedDevUIContent(dev);
            _topMidMainDataPane.SetDisconnectedDevUIContent(dev);
            _leftMidDataPane.SetDisconnectedDevUIContent(dev);
        }

        /// <summary>
        /// Every value goes to all three data panes and to the error pane, with the device address
        /// and start index identifying the item.
        /// </summary>
        public void UpdateDevValues<T>(string dispName, int devAddr, UInt16 beginIndex, T val, DateTime sampleTime) where T : IConvertible
        {
            _topMidDataPane.UpdateDevValue(devAddr, beginIndex, val, sampleTime);
            _topMidMainDataPane.UpdateDevValue(devAddr, beginIndex, val, sampleTime);
            _leftMidDataPane.UpdateDevValue(devAddr, beginIndex, val, sampleTime);

            // The count is read before the update so the label text is rewritten only when the
            // error pane actually gained or lost entries.
            var origCount = _leftTopDataPane.ErrorEntryCollection.Count;
            _leftTopDataPane.UpdateItem<T>(dispName, devAddr, beginIndex, val, sampleTime);

            if (origCount != _leftTopDataPane.ErrorEntryCollection.Count)
                this.expListItemCount.Text = _leftTopDataPane.ErrorEntryCollection.Count.ToString();
        }

        public void UpdateUnitSITxtBlock()
        {

            if (_topMidDataPane != null)
            {
                int devAddr = -1;
                // dataItemId never changes in this method, so the panes always receive -1 for it.
                int dataItemId = -1;

                // With no selection devAddr stays -1. A selected item is a dictionary entry whose
                // key is the device address and whose value pairs a display name with that
                // device's items; this is why the combo boxes display Value.Item1.
                if (TopLeftMidDataPaneCBox1.SelectedIndex != -1)
                {
                    devAddr = ((KeyValuePair<int, Tuple<string, Dictionary<int, InterfaceLib.TextUIItem>>>)TopLeftMidDataPaneCBox1.SelectedValue).Key;
                }
                _topMidDataPane.UpdateSubAreaUintSILabel(devAddr, dataItemId);
            }

            if (_topMidMainDataPane != null)
            {
                _topMidMainDataPane.UpdateUintSILabel();
            }

            if (_leftMidDataPane != null)
            {
                int devAddr_LeftMid = -1;
                int dataItemId_LeftMid = -1;
                if (LeftMidDataPaneCBox.SelectedIndex != -1)
                {
                    devAddr_LeftMid = ((KeyValuePair<int, Tuple<string, Dictionary<int, InterfaceLib.TextUIItem>>>)LeftMidDataPaneCBox.SelectedValue).Key;
                }
                _leftMidDataPane.UpdateSubAreaUintSILabel(devAddr_LeftMid, dataItemId_LeftMid);
            }
        }
        
        public void ResetUI()
        {
            // This is a reference comparison, so a repeated notification for the same group, or a
            // null group while nothing is shown yet, returns without a rebuild.
            if (_dispDevGroup == App.DbgContext.CurrentDeviceGroup)
                return;//no change

            _dispDevGroup = App.DbgContext.CurrentDeviceGroup;
            // When the new group is null, ResetUIParts(null) still clears every pane.
            if (_dispDevGroup != null)
            {
                _dispDevGroup = App.DbgContext.CurrentDeviceGroup;
                // The metadata key is derived from the group's address.
                string metaKey = App.DbgContext.GetDevUIMetaKey(_dispDevGroup.Addr);
                _textUIMeta = InterfaceLib.TextUIMetas.GetTextUIInfo(metaKey);
                ResetUIParts(_textUIMeta);
                
            }
            else
                ResetUIParts(null);
        }

        protected void ResetUIParts(InterfaceLib.TextUIMeta uiMeta)
        {
            // The panes are rebuilt main first, then top-mid, left-mid and the error list, and
            // each one handles null metadata on its own.
            ResetTopMidMainDataPane(uiMeta);
            ResetTopMidDataPane(uiMeta);
            ResetLeftMidDataPane(uiMeta);
            ResetExceptionsDataPane(uiMeta);
        }

        protected void ResetTopMidDataPane(InterfaceLib.TextUIMeta uiMeta)
        {
            // Old controls and the combo box source are dropped before the null checks, so the
            // pane ends up empty when there is no metadata or no group.
            this.TopLeftMidDataPane.Children.Clear();
            this.TopLeftMidDataPaneCBox1.ItemsSource = null;
            if (uiMeta == null)
                return;
            this._topMidDataPane.UpdatePane(uiMeta.TopMidDataPaneInfo);
            if (App.DbgContext.CurrentDeviceGroup == null)
                return;

            // Only devices at addresses 5 and 6 are added, matching how AddDev routes them.
            foreach (var d in App.DbgContext.CurrentDeviceGroup.Devices)
            {
                if (d.Value.DevInfo.IpAddress != 5 && d.Value.DevInfo.IpAddress != 6)
                    continue;
                this._topMidDataPane.AddDev(d.Value);
            }
            // Only the first control list, TextUIItemControls[0], is placed in the panel, and the
            // combo box is bound to the pane's per-device data. Setting SelectedIndex to 0 raises
            // SelectionChanged, which hands the choice to the pane's OnSelectionChanged.
            if (this._topMidDataPane.PaneInfo != null && this._topMidDataPane.PaneInfo.Visibility == Visibility.Visible)
            {
                ResetSubDataPane(TopLeftMidDataPane, _topMidDataPane.TextUIItemControls[0]);
                    TopLeftMidDataPaneCBox1.ItemsSource = this._topMidDataPane.TextUIItemData;
                    TopLeftMidDataPaneCBox1.DisplayMemberPath = "Value.Item1";
                    TopLeftMidDataPaneCBox1.Tag = "TopLeft";
                    
                
                if (TopLeftMidDataPaneCBox1.Items.Count != 0)
                    TopLeftMidDataPaneCBox1.SelectedIndex = 0;

            }
        }

        /// <summary>
        /// Appends the controls in list order to a panel that the caller has already cleared.
        /// </summary>
        private void ResetSubDataPane(System.Windows.Controls.WrapPanel panel, List<TextUIItemControl> ctrls)
        {
            foreach (var c in ctrls)
            {
                panel.Children.Add(c);
            }
        }

        protected void ResetLeftMidDataPane(InterfaceLib.TextUIMeta uiMeta)
        {
            // As with the top-mid pane, clearing comes first so stale controls disappear even when
            // the method returns early.
            this.LeftMidDataPane.Children.Clear();
            LeftMidDataPaneCBox.ItemsSource = null;
            if (uiMeta == null)
                return;
            this._leftMidDataPane.UpdatePane(uiMeta.LeftMidDataPaneInfo);
            if (App.DbgContext.CurrentDeviceGroup == null)
                return;
            // Only the device at address 2 (the wired controller, as AddDev routes it) belongs here.
            foreach (var d in App.DbgContext.CurrentDeviceGroup.Devices)
            {
                if (d.Value.DevInfo.IpAddress != 2)
                    continue;
                this._leftMidDataPane.AddDev(d.Value);
            }
            // Same binding as the top-mid pane: only the first control list is shown, and
            // selecting index 0 hands the first device to the pane's OnSelectionChanged.
            if (this._leftMidDataPane.PaneInfo != null && this._leftMidDataPane.PaneInfo.Visibility == Visibility.Visible)
            {
                ResetSubDataPane(LeftMidDataPane, _leftMidDataPane.TextUIItemControls[0]);

                LeftMidDataPaneCBox.ItemsSource = this._leftMidDataPane.TextUIItemData;
                LeftMidDataPaneCBox.DisplayMemberPath = "Value.Item1";
                LeftMidDataPaneCBox.Tag = "TopLeft";
                if (LeftMidDataPaneCBox.Items.Count != 0)
                    LeftMidDataPaneCBox.SelectedIndex = 0;

            }
        }


        protected void ResetTopMidMainDataPane(InterfaceLib.TextUIMeta uiMeta)
        {
            // This pane has no combo box; after clearing, every control in TextUIItemControls is
            // added directly, and only the device at address 1 is added.
            this.TopMidMainDataPane.Children.Clear();
            if (uiMeta == null)
                return;
            this._topMidMainDataPane.UpdatePane(uiMeta.MasterDataPaneInfo);
            if (App.DbgContext.CurrentDeviceGroup == null)
                return;

            foreach (var d in App.DbgContext.CurrentDeviceGroup.Devices)
            {
                if (d.Value.DevInfo.IpAddress != 1)
                    continue;
                this._topMidMainDataPane.AddDev(d.Value);
            }

            if (_topMidMainDataPane != null)
            {
                if (_topMidMainDataPane.PaneInfo.Visibility == Visibility.Visible)
                {
                    ResetTopMidMainDataPane(this._topMidMainDataPane.TextUIItemControls);
                }
            }

        }

        /// <summary>
        /// This overload takes the control list and forwards it to ResetTopMasterSubDataPane
        /// together with the main panel.
        /// </summary>
        private void ResetTopMidMainDataPane(List<TextUIItemControl> ctrls)
        {
            this.ResetTopMasterSubDataPane(TopMidMainDataPane, ctrls);
        }

        private void ResetTopMasterSubDataPane(System.Windows.Controls.WrapPanel panel, List<TextUIItemControl> ctrls)
        {
            foreach (var c in ctrls)
            {
                panel.Children.Add(c);
            }
        }
        

        protected void ResetExceptionsDataPane(InterfaceLib.TextUIMeta uiMeta)
        {
            // With no metadata the error pane only gets UpdatePane(null), and the ListBox binding
            // and count text stay as they were.
            if (uiMeta == null)
            {
                this._leftTopDataPane.UpdatePane(null);
                return;
            }
            ResetLeftSubDataPane(uiMeta.LeftTopDataPaneInfo, this._leftTopDataPane, this.exceptionListBox, this.expListBoxHeader, this.expListItemCount);
        }

        protected void ResetLeftSubDataPane(InterfaceLib.LeftDataPaneMeta uiMeta, LeftSubDataPane pane,
            System.Windows.Controls.ListBox lbox, System.Windows.Controls.TextBlock header, System.Windows.Controls.TextBlock expCount)
        {

            // The ListBox is rebound to the pane's error collection and shows each entry's
            // Description. Then every device in the current group is added whatever its address,
            // so this pane, unlike the others, receives all devices. The count text is written
            // before and after the devices are added so that it includes any entries they bring
            // in.
            pane.UpdatePane(uiMeta);
            lbox.ItemsSource = pane.ErrorEntryCollection;
            this.expListItemCount.Text = pane.ErrorEntryCollection.Count.ToString();
            lbox.DisplayMemberPath = "Description";
            if (pane != null)
            {
                if (pane.PaneInfo != null)
                {
                    foreach (var d in App.DbgContext.CurrentDeviceGroup.Devices)
                    {
                        pane.AddDev(d.Value);
                    }
                }
                this.expListItemCount.Text = pane.ErrorEntryCollection.Count.ToString();
            }
        }
        private void TopLeftMidDataPaneCBox1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            // Both selection handlers forward to the pane that owns the combo box, passing the
            // combo box on as sender.
            this._topMidDataPane.OnSelectionChanged(sender, e);
        }

        private void LeftMidDataPaneCBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this._leftMidDataPane.OnSelectionChanged(sender, e);
        }


    }

    /// <summary>
    /// Stateless static helpers for flag-range checks, Excel worksheet scans and in-place array
    /// resets.
    /// </summary>
    public static class Tool
    {
        //判定故障范围，得到bool值
        public static bool CalRangeIsError(int beginpos, int endpos,int[] val)
        {
            // The range includes both ends. For val {0,0,1,0} with beginpos 1 and endpos 2, i=1
            // reads 0 and i=2 reads 1, so the result is true. An endpos at or past val.Length
            // throws, and a beginpos greater than endpos returns false.
            bool _flag = false;
            for (int i = beginpos; i < (endpos + 1); i++)
            {
                _flag = _flag || (val[i] == 1);
            }
            return _flag;
        }
        //从excel中获取数据行数值
        public static int MaxRowExcel(Worksheet sheet, int beginpos)       //通过判定数据坐标起点垂直方向得到其内数据行数
        {
            // Walks down column 1 from row beginpos until a cell whose text is empty or a single
            // space, and the final decrement drops that blank row. With beginpos 2 and rows 2 to 4
            // filled, maxrow reaches 4 when row 5 turns out blank, so 3 is returned; a blank first
            // cell returns 0.
            int maxrow = 1;
            while (true)
            {
                string _value = sheet.Cells[maxrow + beginpos - 1, 1].Text;

                if (_value == "" || _value == " ")
                {
                    break;
                }
                maxrow++;
            }
            maxrow--;
            return maxrow;
        }
        //从excel中获取数据列数
        public static int MaxColumnExcel(Worksheet sheet, int beginpos)//通过判定数据坐标起点水平方向得到其内数据列数
        {
            // Mirrors MaxRowExcel along row 1 starting at column beginpos, counting filled header
            // cells, or 0 if the first one is blank.
            int maxcolumn = 1;
            while (true)
            {
                string _value = sheet.Cells[1, maxcolumn + beginpos - 1].Text;

                if (_value == "" || _value == " ")
                {
                    break;
                }
                maxcolumn++;
            }
            maxcolumn--;
            return maxcolumn;
        }
        //找到某列名对应的序号
        public static int ColumnNoExcel(Worksheet sheet, int beginpos, string ts)
        {
            // Returns the absolute worksheet column of the first header in row 1, from column
            // beginpos on, whose text equals ts exactly. Reaching a blank header first returns 0,
            // which is never a real column because Excel columns start at 1. With beginpos 2, a
            // header "x" in column 2 and ts in column 3, testcolumn 2 gives 2+2-1=3.
            int testcolumn = 1;
            while (true)
            {
                string _value = sheet.Cells[1, testcolumn + beginpos - 1].Text;

                if (_value == "" || _value == " ")
                {
                    return 0;
                }
                if (_value == ts)
                {
                    return (testcolumn + beginpos - 1);
                }
                testcolumn++;
            }
        }
        //清空数组方式集合
        public static void ClearGroup(int[] val)
        {
            // Each overload changes the array in place rather than replacing it, so every other
            // reference to the same array sees the reset values.
            for (int i = 0; i < val.Length; i++)
            {
                val[i] = 0;
            }
        }
        public static void ClearGroup(bool[] val)
        {
            for (int i = 0; i < val.Length; i++)
            {
                val[i] = false;
            }
        }
        public static void ClearGroup(float[] val)
        {
            for (int i = 0; i < val.Length; i++)
            {
                val[i] = 0;
            }
        }
        public static void ClearGroup(string[] val)
        {
            for (int i = 0; i < val.Length; i++)
            {
                // Strings become empty strings rather than null, so later comparisons against ""
                // match.
                val[i] = "";
            }
        }
    }
}
