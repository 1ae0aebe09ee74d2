using System.Collections.Generic;
using System.Windows.Input;
using InterfaceLib;

namespace CANLib
{
    /// <summary>
    /// Opens the demand dialog, which shows the error records stored by the master ODU of the
    /// selected system.
    /// </summary>
    public class DemandCmd : DeCommandBase
    {
        private SortedNotifyDictionary<int, UIDeviceGroup> _deviceTreeData;

        /// <summary>
        /// The five stored error records: ODU module number, error code and happen time each, as
        /// DemandDlg shows them.
        /// </summary>
        private static readonly int[] _memoryErrorIndexs = new int[]
        {
            10330, 12880, 10068,
            10331, 12882, 10071,
            10332, 12884, 10074,
            10333, 12886, 10077,
            10334, 12888, 10080,
        };

        private DemandDlg _dlg;

        private byte _masterODUAddr = 8;

        public DemandCmd(IDeCommandCallback deCmdCallback)
            : base(deCmdCallback)
        {
            this._deviceTreeData = deCmdCallback.GetDevicesTreeData();
        }

        public override void Execute(object sender, ExecutedRoutedEventArgs e)
        {
            this._dlg = new DemandDlg(this._deCmdCallback, this);
            this._dlg.Owner = this.Owner;
            this._dlg.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            this._dlg.ShowInTaskbar = false;
            this._dlg.ShowDialog();
            this._dlg = null;
            _deCmdCallback.SetActiveCmd(null);
        }

        /// <summary>
        /// Polls the error records of the master ODU of each given group; null stops polling.
        /// </summary>
        public void SetActiveCmd(List<IDeviceGroupCallback> devGroups)
        {
            if (devGroups != null)
            {
                this.ParamIndexsNeed.Clear();
                foreach (IDeviceGroupCallback iDevGroupCallback in devGroups)
                {
                    int devAddr = ((ushort)((iDevGroupCallback.Addr << 8) + _masterODUAddr)) << 16;
                    foreach (int index in _memoryErrorIndexs)
                    {
                        ParamIndexsNeed.Add(devAddr + index);
                    }
                }
                _deCmdCallback.SetActiveCmd(this);
            }
            else
            {
                _deCmdCallback.SetActiveCmd(null);
            }
        }

        public override void UpdateValue<T>(int devAddr, int paramIndex, T val)
        {
            if (_dlg != null)
            {
                IDeviceGroupCallback grp = _deviceTreeData[(devAddr >> 8) & 0xff];
                if (grp != null)
                {
                    _dlg.UpdateTxtBlockContent(paramIndex, grp.GetDispValue(devAddr & 0xff, paramIndex));
                }
            }
        }
    }
}
