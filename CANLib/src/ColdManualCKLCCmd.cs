/*
 * Lets the user pick an adjustment from -5 to 5. The choice is sent as one E5 byte frame to the
 * device group given at construction, with can1 address 8, data type 0x7a and begin position 87.
 */
using System.Collections.Generic;
using InterfaceLib;

namespace CANLib
{
    public class ColdManualCKLCCmd : CANDeCommand
    {
        #region 构造函数
        public ColdManualCKLCCmd(IDeviceGroupCallback selDevGroup, IDeCommandCallback deCmdCallback)
            : base(deCmdCallback)
        {
            _selDevGroup = selDevGroup;
        }
        #endregion

        #region 成员

        protected IDeviceGroupCallback _selDevGroup;
        #endregion

        #region "虚函数重写"

        protected override string GetInitDispValue(IDeviceGroupCallback iDevGroupCallbackTmp)
        {
            return "";
        }
        /// <summary>
        /// Each value is stored under the key value+100, so the sent byte is never negative.
        /// Choosing "-5" sends 95, "0" sends 100 and "5" sends 105.
        /// </summary>
        protected override Dictionary<int, string> GetOptions(ProtocolMeta protMeta)
        {
            Dictionary<int, string> dictionarySel = new Dictionary<int, string>();
            for (int i = -5; i <= 5; i++)
            {
                dictionarySel.Add(i + 100, i.ToString());
            }
            return dictionarySel;
        }
        protected override void OnSettingHandlerInternal(int sel)
        {
            if (sel >= 0)
            {
                CANDeE5CmdProcessor.CreateByteFrame(_selDevGroup, 8, 0x7a, (byte)sel, 87);
            }

        }
        #endregion

        #region 属性

        #endregion

    }
}
