/*
 * Two-choice variant of the setting command. ExecuteEx fetches the current device group and gets
 * the initial text, caption, two option lists and two unit texts from overridable hooks. It then
 * shows them in a modal TwoParamSettingDlg. On the setting button both selections are read, and
 * only when both are chosen are they passed to OnSettingHandlerInternal. By default that method
 * sends them as two consecutive E5 byte frames to the stored group.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Diagnostics;
using InterfaceLib;

namespace CANLib
{
    public class CANDecommand2 : DeCommandBase
    {

        #region 构造函数
        public CANDecommand2(IDeCommandCallback deCmdCallback)
            : base(deCmdCallback)
        {

        }

        #endregion
        #region 成员
        /// <summary>
        /// Assigned in ExecuteEx and read by the unit-text setters and OnSettingHandler, each of
        /// which does nothing while it is null.
        /// </summary>
        protected TwoParamSettingDlg _twoPatamSettingDlg;
        protected readonly int _masterAddr = 8;
        protected List<IDeviceGroupCallback> _iDeviceGroupCallbacks = new List<IDeviceGroupCallback>();
        #endregion
        #region "虚函数"



        public override void ExecuteEx()
        {
            IDeviceGroupCallback iDevGroupCallback = _deCmdCallback.GetDeviceGroupCallback();
            // Kept in the field because the button handler runs later, while the dialog is open,
            // and sends to this field.
            this._iDeviceGroupCallback = iDevGroupCallback;
            string initDispValue = GetInitDispValue(iDevGroupCallback);
            ProtocolMeta protMeta = _deCmdCallback.GetNewestProtocolMeta("CAN");
            Dictionary<int, string> dictionarySel1 = GetOptions1(protMeta);
            Dictionary<int, string> dictionarySel2 = GetOptions2(protMeta);
            // An InvalidOperationException while setting up or showing the dialog is traced, and
            // the command simply ends.
            try
            {
                _twoPatamSettingDlg = new TwoParamSettingDlg(initDispValue, dictionarySel1, dictionarySel2, new TwoParamSettingDlg.OnSettingBtnClickHandler(OnSettingHandler));
                _twoPatamSettingDlg.Owner = this.Owner;
                _twoPatamSettingDlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                _twoPatamSettingDlg.ShowInTaskbar = false;
                _twoPatamSettingDlg.Title = GetDlgCaption();
                // Called after the dialog is created; otherwise the null checks in the setters
                // would skip the unit texts.
                SetUnitTxt1();
                SetUnitTxt2();
                _twoPatamSettingDlg.ShowDialog();
            }
            catch (System.InvalidOperationException ex)
            {
                Trace.WriteLine(ex.Message);
            }
        }

        public virtual string GetUnitTxt1()
        {
            return "";
        }
        public virtual string GetUnitTxt2()
        {
            return "";
        }

        public virtual string GetCurrentCaption()
        {
            return string.Empty;
        }

        protected void SetUnitTxt1()
        {
            if (null != _twoPatamSettingDlg)
            {
                _twoPatamSettingDlg.SetUnitTxt1(GetUnitTxt1());
            }
        }
        protected void SetUnitTxt2()
        {
            if (null != _twoPatamSettingDlg)
            {
                _twoPatamSettingDlg.SetUnitTxt2(GetUnitTxt2());
            }
        }
        protected virtual string GetInitDispValue(IDeviceGroupCallback iDevGroupCallbackTmp)
        {
            return "";
        }

        protected virtual Dictionary<int, string> GetOptions1(ProtocolMeta protMeta)
        {
            return null;
        }
        protected virtual Dictionary<int, string> GetOptions2(ProtocolMeta protMeta)
        {
            return null;
        }
        protected virtual string GetDlgCaption()
        {
            return "";
        }
        /// <summary>
        /// A -1 from either selector means that selector has no choice. In that case nothing at all
        /// is sent, so one chosen value never goes out alone.
        /// </summary>
        protected virtual void OnSettingHandler(object sender, RoutedEventArgs e)
        {
            if (null != _twoPatamSettingDlg)
            {
                int sel1 = _twoPatamSettingDlg.GetSelectedValue1();
                int sel2 = _twoPatamSettingDlg.GetSelectedValue2();
                if (-1 != sel1 && -1 != sel2)
                {
                    OnSettingHandlerInternal(sel1,sel2);
                }
            }
        }

        /// <summary>
        /// Frames go out in the order sel1 then sel2, both with can1 address 8 and data type 0x71.
        /// For example, selections 3 and 7 send control byte 3 and then control byte 7.
        /// </summary>
        protected virtual void OnSettingHandlerInternal(int sel1,int sel2)
        {
            CANDeE5CmdProcessor.CreateByteFrame(_iDeviceGroupCallback, (byte)_masterAddr, 0x71, (byte)sel1, CANFrameHelper.DebugKeysPos);
            CANDeE5CmdProcessor.CreateByteFrame(_iDeviceGroupCallback, (byte)_masterAddr, 0x71, (byte)sel2, CANFrameHelper.DebugKeysPos);
        }
        #endregion

        #region 属性
        /// <summary>
        /// The setter keeps the caller's list reference rather than a copy.
        /// </summary>
        public List<IDeviceGroupCallback> DeviceGroups
        {
            get { return _iDeviceGroupCallbacks; }
            set { _iDeviceGroupCallbacks = value; }
        }
        #endregion

    }
}
