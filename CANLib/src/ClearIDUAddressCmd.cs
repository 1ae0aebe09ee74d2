/*
 * Offers a single confirmation option. When it is chosen, it passes the whole device-group list
 * given at construction to two CANDe48 long-frame calls, first with 0x01 and then with 0x02 as the
 * last argument. The caption and option text come from resources.
 */
using System.Collections.Generic;
using InterfaceLib;

namespace CANLib
{
    public class ClearIDUAddressCmd : CANDeCommand
    {
        #region 构造函数
        public ClearIDUAddressCmd(List<IDeviceGroupCallback> iDevGroupCallbacks, IDeCommandCallback deCmdCallback)
            : base(deCmdCallback)
        {
            DeviceGroups = iDevGroupCallbacks;
        }
        #endregion

        #region "虚函数重写"

        protected override string GetInitDispValue(IDeviceGroupCallback iDevGroupCallbackTmp)
        {
            return "";
        }

        protected override string GetDlgCaption()
        {
            return _deCmdCallback.FindResource("ResetIDUAddr");
        }
        /// <summary>
        /// Key 0 is the only option, and it is the one value OnSettingHandlerInternal acts on.
        /// </summary>
        protected override Dictionary<int, string> GetOptions(ProtocolMeta protMeta)
        {
            Dictionary<int, string> dictionarySel = new Dictionary<int, string>
                {
                     {0,_deCmdCallback.FindResource("Reset") },
                };
            return dictionarySel;
        }
        protected override void OnSettingHandlerInternal(int sel)
        {
            //确认清除

            if (0 == sel)
            {
                // Passes the DeviceGroups list rather than the single stored group, and the 0x01
                // call always precedes the 0x02 call.
                CANDe48CmdProcessor.CreateLongFrame(DeviceGroups, 0x00, 0x01);
                CANDe48CmdProcessor.CreateLongFrame(DeviceGroups, 0x00, 0x02);
            }

        }
        #endregion

        #region 属性

        #endregion

    }
}
