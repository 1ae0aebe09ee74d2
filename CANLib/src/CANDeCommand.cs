/*
 * Drives a single-choice query/setting command. On execution it fetches the current device group
 * and asks overridable hooks for the initial text, caption, unit text and option list. It shows
 * these either in a modal QueryAndSettingDlg or in an embedded QueryAndSettingControl. When the
 * setting button fires, the chosen option key is read back and passed to OnSettingHandlerInternal,
 * which by default sends one E5 byte frame. The subclasses below change behaviour by overriding
 * these hooks.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Diagnostics;
using InterfaceLib;

namespace CANLib
{
    public class CANDeCommand: DeCommandBase
    {
        #region 构造函数
        public CANDeCommand(IDeCommandCallback deCmdCallback)
            : base(deCmdCallback)
        {

        }

        /// <summary>
        /// The setter stores the caller's list reference itself, so later changes to that list are
        /// seen here.
        /// </summary>
        public List<IDeviceGroupCallback> DeviceGroups
        {
            get { return _iDeviceGroupCallbacks; }
            set { _iDeviceGroupCallbacks = value; }
        }
          

        #endregion

        #region 成员
        /// <summary>
        /// Non-null only while the modal dialog is open. OnSettingHandler and SetUnitTxt test it to
        /// tell whether a dialog is present.
        /// </summary>
        protected QueryAndSettingDlg _queryAndSettingDlg;
        /// <summary>
        /// Passed as the can1Addr argument of the default E5 frame.
        /// </summary>
        protected readonly int _masterAddr = 8;
        /// <summary>
        /// Set by SetValue and kept afterwards, so a selection from the embedded control is also
        /// sent whenever the button handler runs.
        /// </summary>
        protected QueryAndSettingControl m_queryAndSettingControl;
        protected List<IDeviceGroupCallback> _iDeviceGroupCallbacks = new List<IDeviceGroupCallback>();
        #endregion
        #region "虚函数"

        /// <summary>
        /// The fetched group is stored in _iDeviceGroupCallback first, because
        /// OnSettingHandlerInternal later sends to that field rather than fetching a group again.
        /// ShowDialog blocks until the window closes, so the field is reset only after the user is
        /// done.
        /// </summary>
        public override void Execute(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            IDeviceGroupCallback iDevGroupCallback = _deCmdCallback.GetDeviceGroupCallback();
            this._iDeviceGroupCallback = iDevGroupCallback;
            string initDispValue = GetInitDispValue(iDevGroupCallback);
            ProtocolMeta protMeta = _deCmdCallback.GetNewestProtocolMeta("CAN");
            Dictionary<int, string> dictionarySel = GetOptions(protMeta);

            _queryAndSettingDlg = new QueryAndSettingDlg(initDispValue, dictionarySel, new QueryAndSettingDlg.OnSettingBtnClickHandler(OnSettingHandler));

            _queryAndSettingDlg.Owner = this.Owner;
            _queryAndSettingDlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            _queryAndSettingDlg.ShowInTaskbar = false;
            _queryAndSettingDlg.Title = GetDlgCaption();
            _queryAndSettingDlg.ShowDialog();
            _queryAndSettingDlg = null;

        }

        /// <summary>
        /// Same flow as Execute, plus current-value text and unit text. An
        /// InvalidOperationException raised while setting up or showing the window is traced and
        /// dropped, and the dialog field is cleared either way.
        /// </summary>
        public override void ExecuteEx()
        {
            IDeviceGroupCallback iDevGroupCallback = _deCmdCallback.GetDeviceGroupCallback();
            this._iDeviceGroupCallback = iDevGroupCallback;
            string initDispValue = GetInitDispValue(iDevGroupCallback);
            ProtocolMeta protMeta = _deCmdCallback.GetNewestProtocolMeta("CAN");
            Dictionary<int, string> dictionarySel = GetOptions(protMeta);
            try
            {
                _queryAndSettingDlg = new QueryAndSettingDlg(initDispValue, dictionarySel, new QueryAndSettingDlg.OnSettingBtnClickHandler(OnSettingHandler));
                _queryAndSettingDlg.Owner = this.Owner;
                _queryAndSettingDlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                _queryAndSettingDlg.ShowInTaskbar = false;
                _queryAndSettingDlg.Title = GetDlgCaption();
                // GetCurrentCaption is called again for the value itself, so an override should
                // return the same text on both calls.
                if (GetCurrentCaption() != string.Empty)
                {
                    _queryAndSettingDlg.SetCurrentText(GetCurrentCaption());
                }
                // Must come after the dialog is created, because SetUnitTxt does nothing while the
                // field is null.
                SetUnitTxt();
                _queryAndSettingDlg.ShowDialog();
            }
            catch (System.InvalidOperationException ex)
            {
                Trace.WriteLine(ex.Message);
            }
            _queryAndSettingDlg = null;


        }

        /// <summary>
        /// Fills an embedded control instead of opening a window. A null control sets nothing up,
        /// although the group is still fetched and stored.
        /// </summary>
        public void SetValue(QueryAndSettingControl queryAndSettingControl)
        {
            IDeviceGroupCallback iDevGroupCallback = _deCmdCallback.GetDeviceGroupCallback();
            this._iDeviceGroupCallback = iDevGroupCallback;
            string initDispValue = GetInitDispValue(iDevGroupCallback);
            ProtocolMeta protMeta = _deCmdCallback.GetNewestProtocolMeta("CAN");
            Dictionary<int, string> dictionarySel = GetOptions(protMeta);
            if(queryAndSettingControl!= null)
            {
                m_queryAndSettingControl = queryAndSettingControl;
                queryAndSettingControl.InitialControl(initDispValue, dictionarySel, new QueryAndSettingControl.OnSettingBtnClickHandler(OnSettingHandler));

            }
            
        }
        


        public virtual string GetUnitTxt()
        {
            return "";
        }

        public virtual string GetCurrentCaption()
        {
            return string.Empty;
        }

        protected void SetUnitTxt()
        {
            if (null != _queryAndSettingDlg)
            {
                _queryAndSettingDlg.SetUnitTxt(GetUnitTxt());
            }
        }
        
        protected virtual string GetInitDispValue(IDeviceGroupCallback iDevGroupCallbackTmp)
        {
            return "";
        }

        protected virtual Dictionary<int, string> GetOptions(ProtocolMeta protMeta)
        {
            return null;
        }

        protected virtual string GetDlgCaption()
        {
            return "";
        }
        /// <summary>
        /// A -1 from GetSelectedValue means nothing is chosen, and then nothing is sent. The dialog
        /// and the control are checked independently, so when both are set, one click can send two
        /// frames.
        /// </summary>
        protected virtual void OnSettingHandler(object sender, RoutedEventArgs e)
        {
            if (null != _queryAndSettingDlg)
            {
                int sel = _queryAndSettingDlg.GetSelectedValue();
                if (-1 != sel)
                {
                    OnSettingHandlerInternal(sel);
                }
            }

            if(m_queryAndSettingControl!= null)
            {
                int sel = m_queryAndSettingControl.GetSelectedValue();
                if (-1 != sel)
                {
                    OnSettingHandlerInternal(sel);
                }
            }
        }

        /// <summary>
        /// Example: the option with key 5 sends an E5 frame with can1 address 8, data type 0x71 and
        /// control byte 5. Keys above 255 are cut to their low byte by the cast, so 300 becomes 44.
        /// </summary>
        protected virtual void OnSettingHandlerInternal(int sel)
        {
            CANDeE5CmdProcessor.CreateByteFrame(_iDeviceGroupCallback, (byte)_masterAddr, 0x71, (byte)sel, CANFrameHelper.DebugKeysPos);
        }
        #endregion

        #region 属性

        #endregion

    }
}
