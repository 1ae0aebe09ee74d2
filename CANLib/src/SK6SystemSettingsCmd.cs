/*
 * Defines two setting commands that turn a choice from an option list into a single byte sent to
 * outdoor-unit groups through CANDeE5CmdProcessor.CreateByteFrame. SysCTempModeSettingCmd targets
 * the one group given at construction, while SysPowerSavingCapForcedLimitCmd loops over every
 * group in DeviceGroups. Both override CANDeCommand hooks: GetOptions supplies the choices,
 * OnSettingHandlerInternal receives the chosen key, and the initial display value is left empty.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using InterfaceLib;

namespace CANLib
{
    #region [settings]
    public class SysCTempModeSettingCmd : CANDeCommand
    {
        #region [private defines]
        protected Dictionary<Device, IDeviceGroupCallback> _idusInfo;
        protected IDeviceGroupCallback _selDevGroup;
        #endregion

        public SysCTempModeSettingCmd(IDeviceGroupCallback selDevGroup, IDeCommandCallback deCmdCallback)
            : base(deCmdCallback)
        {
            this._selDevGroup = selDevGroup;
        }
        protected override string GetInitDispValue(IDeviceGroupCallback iDevGroupCallbackTmp)
        {
            return "";
        }
        /// <summary>
        /// Offers two choices keyed 1 and 2; the key itself becomes the data byte, so renumbering a
        /// key changes what is sent.
        /// </summary>
        protected override Dictionary<int, string> GetOptions(ProtocolMeta protMeta)
        {
            return new Dictionary<int, string>() {  { 1, CAN.DevCmdCallback.FindResource("Mode1")},  { 2, CAN.DevCmdCallback.FindResource("Mode2")}};
        }

        protected override void OnSettingHandlerInternal(int sel)
        {
            // The selection is cast straight to a byte, so key 2 goes out as 0x02 to the single
            // stored group.
            CANDeE5CmdProcessor.CreateByteFrame(this._selDevGroup, CANFrameHelper._can1AddrIP, 124, (byte)sel, 84);
        }
    }

    public class SysPowerSavingCapForcedLimitCmd : CANDeCommand
    {
        #region [private defines]
        /// <summary>
        /// Parameter index whose protocol metadata supplies the option list.
        /// </summary>
        readonly protected int _dataIndex = 4414;
        #endregion

        public SysPowerSavingCapForcedLimitCmd(List<IDeviceGroupCallback> iDevGroupCallbacks, IDeCommandCallback deCmdCallback)
            : base(deCmdCallback)
        {
            this.DeviceGroups = iDevGroupCallbacks;
        }
        protected override string GetInitDispValue(IDeviceGroupCallback iDevGroupCallbackTmp)
        {
            return "";
        }
        protected override Dictionary<int, string> GetOptions(ProtocolMeta protMeta)
        {
            // The first value field of that parameter's metadata is used as the key-to-label map.
            return protMeta.GetParamItemMeta((ushort)_dataIndex).ValueFields[0];
        }

        protected override string GetDlgCaption()
        {
            return CAN.DevCmdCallback.FindResource("SysEnergySavingPowerSetting");
        }

        protected override void OnSettingHandlerInternal(int sel)
        {
            // A selection of 0 sends nothing; otherwise 0x30 is added, so choice 2 is sent as 0x32
            // to each group.
            if (sel != 0)
            {
                byte byteSEMode = (byte)(sel + 0x30);
                foreach (var item in DeviceGroups)
                {
                    CANDeE5CmdProcessor.CreateByteFrame(item, 8, 113, byteSEMode, CANFrameHelper.DebugKeysPos);
                }
            }

        }
    }

    #endregion
}
