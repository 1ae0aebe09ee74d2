/*
 * Command that opens a modal dialog for resolving project-number collisions and, while the dialog
 * is open, feeds it the current project number of the selected devices. SetActiveCmd registers the
 * packed index of parameter 0x1010 for each device and makes this the active command, so
 * UpdateValue starts receiving values. Execute clears the active command once the dialog closes.
 */
using System;
using System.Collections.Generic;

using InterfaceLib;

namespace CANLib
{
    public class IDUProjectNOResolveCollisionCmd : DeCommandBase
    {
        private SortedNotifyDictionary<int, UIDeviceGroup> _deviceTreeData;

        private const int _devProjectNOAddr = 0x01010;

        protected List<Device> _idus = new List<Device>();

        private IDUProjectNOResolveCollisionDlg _dlg = null;
        public IDUProjectNOResolveCollisionCmd(IDeCommandCallback deCmdCallback) : base(deCmdCallback) 
        {
            // The device tree is taken once, at construction; UpdateValue looks up groups in it.
            _deviceTreeData = deCmdCallback.GetDevicesTreeData();
        }

        public override void Execute(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            _dlg = new IDUProjectNOResolveCollisionDlg(_deCmdCallback, this);
            _dlg.Owner = Owner;
            _dlg.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            _dlg.ShowInTaskbar = false;
            // ShowDialog blocks until the dialog closes. _dlg is non-null only during that time,
            // and UpdateValue checks it before touching the dialog.
            _dlg.ShowDialog();
            _dlg = null;

            _deCmdCallback.SetActiveCmd(null);
        }

        public void SetActiveCmd(Dictionary<Device, IDeviceGroupCallback> devGroups)
        {
            if (devGroups != null)
            {
                ParamIndexsNeed.Clear();
                foreach (KeyValuePair<Device, IDeviceGroupCallback> e in devGroups)
                {
                    // Puts the group address in bits 8–15 and the IP in bits 0–7 of a 16-bit
                    // value, then shifts it to the upper half. Example: group 2, IP 5 gives 0x0205
                    // << 16 = 0x02050000, and adding 0x1010 requests 0x02051010.
                    int devAddr = (UInt16)((e.Value.Addr << 8) + e.Key.DevInfo.IpAddress) << 16;
                    ParamIndexsNeed.Add(devAddr + _devProjectNOAddr);
                }
                _deCmdCallback.SetActiveCmd(this);

            }
            else
            {
                _deCmdCallback.SetActiveCmd(null);
            }
        }

        public override void UpdateValue<T>(Int32 devAddr, Int32 paramIndex, T val)
        {
            if (_dlg != null)
            {
                // Finds the group from bits 8–15 of devAddr; the device within the group comes
                // from bits 0–7.
                IDeviceGroupCallback grp = _deviceTreeData[(devAddr >> 8) & 0xff];
                if (grp != null)
                {
                    String val2Str = grp.GetDispValue(devAddr & 0xff, paramIndex);
                    // Only index 0x1010 reaches the dialog. The check uses the bare parameter
                    // index, not the packed value built in SetActiveCmd.
                    if (paramIndex == IDUProjectNOResolveCollisionCmd._devProjectNOAddr)
                    {
                        this._dlg.UpdateCurrProjectNOTxtBlockContent(val2Str);
                    }
                }
            }
        }
    }
}
