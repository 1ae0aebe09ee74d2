/*
 * Offers five static-pressure levels, keys 0 to 4, for one selected device group. The chosen key
 * is written as a byte to four addresses: the 105 control board and outdoor modules 202, 203 and
 * 204. Every frame uses the raw control value 124 and a final argument of 182.
 */
namespace CANLib
{
    using InterfaceLib;
    using System.Collections.Generic;
    public class OduStaticPressureCmd : CANDeCommand
    {
        protected IDeviceGroupCallback _selDevGroup;

        public OduStaticPressureCmd(IDeviceGroupCallback selDevGroup, IDeCommandCallback deCmdCallback) : base(deCmdCallback)
        {
            this._selDevGroup = selDevGroup;
        }

        protected override Dictionary<int, string> GetOptions(ProtocolMeta protMeta)
        {
            // Labels are resolved through the inherited _deCmdCallback rather than
            // CAN.DevCmdCallback.
            var dicValues = new Dictionary<int, string>
            {
                {0, _deCmdCallback.FindResource("ZeroStaticPres")},
                {1, _deCmdCallback.FindResource("StaticPres1")},
                {2, _deCmdCallback.FindResource("StaticPres2")},
                {3, _deCmdCallback.FindResource("StaticPres3")},
                {4, _deCmdCallback.FindResource("StaticPres4")}                
            };
            return dicValues;
        }
        protected override string GetInitDispValue(IDeviceGroupCallback iDevGroupCallbackTmp)
        {
            return "";
        }
       
        protected override void OnSettingHandlerInternal(int sel)
        {
            // Every non-negative key builds the four frames, including 0 for zero static pressure.
            // A negative key builds none.
            if (sel >= 0)
            {                
                // The frames are built in a fixed order: control board first, then modules 202,
                // 203 and 204, all with the same byte. For example, key 3 writes 3 to each.
                CANDeE5CmdProcessor.CreateByteFrame(_selDevGroup, CANDEAddress.CTRLBOARD_105_ADDRESS,
                    124, (byte) sel,
                    182);                
                CANDeE5CmdProcessor.CreateByteFrame(_selDevGroup, CANDEAddress.ODU_MODULE_202_ADDRESS,
                    124, (byte) sel,
                    182);
                CANDeE5CmdProcessor.CreateByteFrame(_selDevGroup, CANDEAddress.ODU_MODULE_203_ADDRESS,
                    124, (byte) sel,
                    182);
                CANDeE5CmdProcessor.CreateByteFrame(_selDevGroup, CANDEAddress.ODU_MODULE_204_ADDRESS,
                    124, (byte) sel,
                    182);
            }
        }

    }
}
