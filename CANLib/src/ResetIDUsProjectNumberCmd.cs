/*
 * Opens a modal dialog for choosing outdoor systems and acts as the command registered with the
 * callback while a single system is selected there. The dialog calls SetActiveCmd with its
 * selected groups, or with null, which registers or clears this command on the callback. Execute
 * keeps the dialog in _dlg only while it is shown and clears the active command once it closes.
 * UpdateValue reacts only while _dlg is set, and splits the incoming address into a group key in
 * the high byte and a device address in the low byte.
 */
using System.Collections.Generic;
using InterfaceLib;
using System.Windows;
using System.Windows.Input;

namespace CANLib
{
    public class ResetIDUsProjectNumberCmd : DeCommandBase
    {
        protected List<IDeviceGroupCallback> _iDeviceGroupCallbacks = new List<IDeviceGroupCallback>();

        public List<IDeviceGroupCallback> SelDeviceGroups
        {
            get { return _iDeviceGroupCallbacks; }
        }

        private byte _masterODUAddr = 8;
        public byte MasterODUAddr
        {
            get { return _masterODUAddr; }
        }

        private int _currDebugMode = -1;
        public int CurrDebugMode
        {
            get { return _currDebugMode; }
        }

        private SortedNotifyDictionary<int, UIDeviceGroup> _deviceTreeData;

        private ResetIDUsProjectNumberDlg _dlg;
        
        public ResetIDUsProjectNumberCmd(IDeCommandCallback deCmdCallback)
            : base(deCmdCallback)
        {
            // The device tree is fetched once at construction and reused for every lookup in
            // UpdateValue.
            _deviceTreeData = deCmdCallback.GetDevicesTreeData();
        }

        public override void Execute(object sender, ExecutedRoutedEventArgs e)
        {
            // The command passes itself to the dialog so the dialog can call SetActiveCmd and read
            // Owner.
            _dlg = new ResetIDUsProjectNumberDlg(this._deCmdCallback, this);

            _dlg.Owner = this.Owner;
            _dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            _dlg.ShowInTaskbar = false;

            // ShowDialog blocks until the dialog closes. Setting _dlg to null afterwards makes
            // UpdateValue ignore later updates.
            _dlg.ShowDialog();
            _dlg = null;

            this._deCmdCallback.SetActiveCmd(null);
        }

        public void SetActiveCmd(List<IDeviceGroupCallback> devGroups)
        {
            if (devGroups != null)
            {
                // Clears the needed parameter indexes before registering, so nothing from an
                // earlier selection carries over.
                ParamIndexsNeed.Clear();

                this._deCmdCallback.SetActiveCmd(this);
            }
            else
            {
                this._deCmdCallback.SetActiveCmd(null);
            }
        }

        public override void UpdateValue<T>(int devAddr, int paramIndex, T val)
        {
            if (_dlg != null)
            {
                // Example: devAddr 0x0308 gives group key 3 here and device address 8 below.
                IDeviceGroupCallback iDevTemp = _deviceTreeData[(devAddr >> 8 & 0xFF)];

                if (iDevTemp != null)
                {
                    iDevTemp.GetDispValue(devAddr & 0xFF, paramIndex);
                }
            }
        }
    }
}
