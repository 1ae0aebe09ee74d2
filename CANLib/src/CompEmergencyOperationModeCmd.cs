/*
 * Offers three choices with keys 0 to 2 and labels from resources. The chosen key is sent as a
 * single E5 byte frame to the device group given at construction. The CAN1 address comes from
 * CANFrameHelper._can1AddrIP, with data type 0x7c and begin position 81.
 */
using System.Collections.Generic;
using InterfaceLib;

namespace CANLib
{
    public class CompEmergencyOperationModeCmd : CANDeCommand
    {
        #region 构造函数
        public CompEmergencyOperationModeCmd(IDeviceGroupCallback selDevGroup, IDeCommandCallback deCmdCallback)
            : base(deCmdCallback)
        {
            _selDevGroup = selDevGroup;
        }
        #endregion

        #region 成员
        protected Dictionary<Device, IDeviceGroupCallback> _idusInfo;

        protected IDeviceGroupCallback _selDevGroup;
        #endregion

        #region "虚函数重写"

        protected override string GetInitDispValue(IDeviceGroupCallback iDevGroupCallbackTmp)
        {
            return "";
        }
        protected override Dictionary<int, string> GetOptions(ProtocolMeta protMeta)
        {
            Dictionary<int, string> dictionarySel = new Dictionary<int, string>()
                {
                    {0,CAN.DevCmdCallback.FindResource("Cancle") },
                    {1,CAN.DevCmdCallback.FindResource("Comp1")},
                    {2,CAN.DevCmdCallback.FindResource("Comp2")},
                };
            return dictionarySel;
        }
        /// <summary>
        /// The key goes into the frame unchanged, so the option under key 2 sends control byte 2.
        /// The frame targets _selDevGroup, not the group fetched when the dialog opened.
        /// </summary>
        protected override void OnSettingHandlerInternal(int sel)
        {

            CANDeE5CmdProcessor.CreateByteFrame(_selDevGroup, CANFrameHelper._can1AddrIP, 0x7c, (byte)sel, 81);

        }
        #endregion

        #region 属性

        #endregion

    }
}
