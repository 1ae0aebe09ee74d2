/*
 * Registers the P7E protocol handler. The constructor supplies the frame reader, and
 * InitializeUICmds stores the command callback and registers the control and settings commands.
 * Dispatch reads a frame header, maps its function code pair to a device address and passes the
 * rest to FuncCodeXBase. The static idsum and flag_hand carry state from received frames to the
 * decoder and the control dialog. InitializeUICmds must run before the first Dispatch, which reads
 * the style through DevCmdCallback.
 */
using InterfaceLib;

namespace P7ELib
{
    public class P7E : ProtocolBase
    {
        protected static IDeCommandCallback _devCmdCallback;
        public static int idsum;
        public static bool flag_hand;
        public P7E()
        {
            _dispInfo.FrameFunctionInternal = P7EFrameHelper.ReadP7EFrame;
            _dispInfo.FrameMinLength = P7EFrameHelper.P7EFrameMinLength;
            _dispInfo.ProtocolID = "*";

        }

        public static IDeCommandCallback DevCmdCallback
        {
            get 
            {
                return _devCmdCallback;
            }
        }

        protected override void Dispatch(byte[] framedData)//指向处理程序
        {
            // Header order read here: two skipped bytes, function code, extension, one byte, data
            // count, then three more skipped bytes, which leaves the reader at the data.
            System.IO.BinaryReader reader = new System.IO.BinaryReader(new System.IO.MemoryStream(framedData));
            //Function Code
            reader.ReadBytes(2);
            byte functionCode = reader.ReadByte();
            byte functionCodeEx = reader.ReadByte();
            reader.ReadByte();
            byte dataCount = reader.ReadByte();
            reader.ReadBytes(2);
            reader.ReadByte();
            byte ip = 0;
            byte style = (byte)DevCmdCallback.StyleIDNum();
            // For example, code 0xE0 with extension 0xFF is address 1 and sets idsum to 32257,
            // while 0xFF with 0xE2 is address 6. Extensions 0x00 and 0x01 only set flag_hand and
            // leave ip at zero, so nothing is decoded. Styles outside 1-3 decode nothing.
            if (style==1 || style == 2 || style == 3)
            { 
                if (functionCodeEx == 0xff && functionCode == 0xe0)
                {
                    ip = 1;
                    idsum = 32257;
                }
                else if (functionCodeEx == 0xff && functionCode == 0xff)
                {
                    ip = 2;
                }
                else if (functionCodeEx == 0x00 && functionCode == 0xff)
                {
                    flag_hand = true;
                }
                else if (functionCodeEx == 0x01 && functionCode == 0xff)
                {
                    flag_hand = true;
                }
                else if (functionCodeEx == 0xe0 && functionCode == 0xff)
                {
                    ip = 5;
                    idsum = 32257;
                }
                else if (functionCodeEx == 0xe2 && functionCode == 0xff)
                {
                    ip = 6;
                }
            }
            if (dataCount > 0 && ip != 0)
            {
                IWorker fw = new FuncCodeXBase();
                fw.Read(reader, dataCount - 5, ip, style, idsum, _devices, _dDevDataUpdated);
            }

        }

        /// <summary>
        /// 构造UI交互命令
        /// </summary>
        public override void InitializeUICmds(IDeCommandCallback iDeCommandCallback, ref IDeviceGroupCallback iDevGroupCallback)
        {
            // Stored statically, so FuncCodexHelper and the dialogs reach it through
            // DevCmdCallback.
            _devCmdCallback = iDeCommandCallback;
            iDeCommandCallback.RegisterCmd(InitDebugCmds());
        }

        /// <summary>
        /// 扩展后调试界面
        /// </summary>
        public override void InitializeDebugPageContentEx(IDeCommandCallback iDeCommandCallback, ref IDeviceGroupCallback iDevGroupCallback)
        {}
        private DeCommands InitDebugCmds()
        {
            DeCommands deCmds = new DeCommands();
            deCmds.Name = DevCmdCallback.FindResource("Parametersettings");

            ControlIDUsCmd cmd = new ControlIDUsCmd(_devCmdCallback);
            deCmds.TopCommands.Add("ControlIDU", cmd);

            IDUSettingsCmd cmd3 = new IDUSettingsCmd(_devCmdCallback);
            deCmds.TopCommands.Add("Parametersettings", cmd3);

            return deCmds;
        }

        /// <summary>
        /// 内部重置人口接口,让每个插件可以决定自己重置那些资源
        /// </summary>
        protected override void ResetInternal()
        {
            base.ResetInternal();
        }

        protected override void RemoveDeviceInternal(Device dev)
        {
            base.RemoveDeviceInternal(dev);
        }
    }
}
