/*
 * Finds device metadata for a CAN device from its id and version, and parses incoming device
 * status records from a BinaryReader. ReadDevStaInfoInternal reads the group, address and data
 * type bytes, then takes one of two paths: it registers a newly seen device, built from metadata
 * that FindAvailableDevMeta chooses, or it decodes the record into an existing device through that
 * device's template protocol codecs. Both paths also send frames to the device. An unknown device
 * that sends any other data type only gets a single frame back. DeviceTreeData is taken from
 * CAN.DevCmdCallback during static initialization.
 */
using System;
using System.IO;

using InterfaceLib;


namespace CANLib
{
    public class FuncCodexHelper
    {
        #region Public members

        //共同参数
        public static SortedNotifyDictionary<int, UIDeviceGroup> DeviceTreeData = CAN.DevCmdCallback.GetDevicesTreeData();
        #endregion

        #region Public functions

        /// <summary>
        /// Looks up metadata under the key CAN_&lt;devId as four hex digits&gt;_&lt;devVer&gt;, so
        /// devId 0x8000 with devVer 2 gives CAN_8000_2. If that key has no entry, it scans upward
        /// from devVer+1 to 255, then downward from devVer-1 to 0, and returns the first hit. A
        /// higher version therefore wins whenever both a higher and a lower one exist. can2Addr and
        /// can1Addr appear only in the log lines. Returns null when neither scan finds an entry.
        /// </summary>
        public static DeviceMeta FindAvailableDevMeta(byte can2Addr, byte can1Addr, int devId, int devVer)
        {
            string format = "CAN_{0,4:X4}_{1}";
            // The cast keeps only the low 16 bits of devId, and {0,4:X4} pads them to four
            // uppercase hex digits.
            string key = string.Format(format, (ushort)devId, devVer);

            DeviceMeta suitDevMeta = DeviceMetas.GetDevMeta(key);

            if (suitDevMeta != null)
            {
                return suitDevMeta;
            }

            //1.向上找最小兼容的(version大于devVer的).IDU:CAN_8000_1-3(124件:01-04,237件:01-03),ODU:(CAN_8049_1-3),LCD:(CAN_AD00_1-2,CAN_AD30_1)
            for (int index = devVer + 1; index < 256; ++index)
            {
                // Example: devVer 2 with metadata only for versions 1 and 3 stops here on the
                // first pass, at CAN_xxxx_3.
                key = string.Format(format, (ushort)devId, index);
                suitDevMeta = DeviceMetas.GetDevMeta(key);

                if (suitDevMeta != null)
                {    
                    AppDebugInfoHelper.WriteLine(string.Format("{0}:Exactly matched DevMeta is not existing .Used DevMeta key :{1}! GroupAddr is {2},Device Addr is {3}",
                        DateTime.Now.ToString(), key, can2Addr, can1Addr));
                    return suitDevMeta;
                }
            }

            //2.向下找最大兼容的(version小于devVer的)
            for (int index = devVer - 1; index >= 0; --index)
            {
                // Reached only when no higher version up to 255 has metadata; with devVer 0 this
                // loop does not run.
                key = string.Format(format, (ushort)devId, index);
                suitDevMeta = DeviceMetas.GetDevMeta(key);

                if (suitDevMeta != null)
                {
                    AppDebugInfoHelper.WriteLine(string.Format("{0}:Exactly matched DevMeta is not existing .Used DevMeta key :{1}! GroupAddr is {2},Device Addr is {3}",
                       DateTime.Now.ToString(), key, can2Addr, can1Addr));
                    return suitDevMeta;
                }
            }

            // Both scans failed, so suitDevMeta is null here and key holds the last key tried.
            AppDebugInfoHelper.WriteLine(string.Format("{0}:Exactly matched DevMeta is not existing . Unused DevMeta:{1}! GroupAddr is {2},Device Addr is {3}",
                       DateTime.Now.ToString(), key, can2Addr, can1Addr));
            return suitDevMeta;
        }

        /// <summary>
        /// Reads one status record: a group number byte, a device address byte and a data type
        /// byte, then a start parameter index and the parameter bytes. Returns false only when a
        /// new device's id and version match no metadata. Every other path returns true, including
        /// the ones that stop reading early.
        /// </summary>
        public static bool ReadDevStaInfoInternal(BinaryReader reader, int dataCount,
            IDevices iDevs, IDevDataUpdated iDevDataUpdated, IDUProjectNODataPeeker iduProjNOPeeker, PowerOnPasswordDataPeeker powerOnPasswordPeeker)
        {
            byte groupNo = 0;
            byte devAddr = 0; //IP(1byte)=8Bit DevID(5Bit) + DevIndex(3Bit)
            int dataType = 0;
            int paramIndex = 0;
            groupNo = reader.ReadByte();
            devAddr = reader.ReadByte();
            dataType = reader.ReadByte();
            // Devices are keyed by group number and address; null means nothing is registered at
            // this address yet.
            Device existingDevice = iDevs.GetDeviceByIp(groupNo, devAddr);
            // An unknown device that sends anything other than type-16 data is not decoded. A
            // frame is queued back to it and the rest of the record stays unread. An unknown
            // device at an address of Device.MaxCountPerGroup or more skips this branch and
            // reaches the else branch, where its null template protocol makes the method return
            // true.
            if (existingDevice == null && dataType != CANFrameHelper.DeviceDataType16 && devAddr < Device.MaxCountPerGroup)
            {
                //在没有搜索到此设备的情况下，认为是发送了16H类型的数据，回复e6.16.00.06
                //如果设备版本属于3XX以前的同样需要回复，小于INDEX 12的情况
                CANDeF6CmdProcessor.CreateByteFrame(CAN.DevCmdCallback, groupNo, devAddr, (byte)0x10, (byte)CAN.FillCmdByteMask, (byte)0x00);
                return true;
            }
            DateTime dt = DateTime.Now;

            // Comes from the existing device's metadata; for an unknown device it stays null until
            // metadata for the new device is found below.
            ProtocolMeta templateProtocol = existingDevice != null ? existingDevice.DevMeta.TemplateProtocol : null;
            //IDU的IP是1-63
            if (existingDevice == null && dataType == CANFrameHelper.DeviceDataType16)
            {
                //新设备
                byte[] databuff = ((MemoryStream)reader.BaseStream).ToArray();
                // A scratch target that receives the header values before any real device exists.
                NullDevice nullDevice = new NullDevice();
                paramIndex = reader.ReadByte();
                // Only a full-length record that starts at parameter index 0 carries the
                // identifying header. A shorter record, or one that starts elsewhere, returns true
                // without creating a device.
                if (dataCount >= CANFrameHelper.DeviceDataMaxLength && paramIndex == 0)
                {
                    //前6个字节存放的内容为数据名称和数据版本,B3{E0,01,02}=3 .如e0.10.20,0020=8192
                    const int readTemplateVerVerBytes = CANFrameHelper.DeviceDataMaxLength - 1; //1 Bytes:Att Flag
                    int readTmplLength = 0;
                    // Each pass decodes one unsigned 16-bit parameter into nullDevice and adds the
                    // bytes it used, until readTemplateVerVerBytes bytes have been read.
                    while (readTmplLength < readTemplateVerVerBytes)
                    {
                        IRawDataCodec templateCodec = new UInt16NullDevParam((byte)CANFrameHelper.DeviceDataType16);
                        int len = 0;
                        if (templateCodec != null)
                        {
                            len = templateCodec.DeCode(reader, nullDevice, ref paramIndex, dt, null);
                        }

                        readTmplLength += len;
                    }

                    // Parameter indexes 0, 2 and 4 are read back as template version, device
                    // version and device id.
                    ushort templateVersion = Convert.ToUInt16(nullDevice.GetDoubleValue((byte)CANFrameHelper.DeviceDataType16, 0));
                    ushort devVersion = Convert.ToUInt16(nullDevice.GetDoubleValue((byte)CANFrameHelper.DeviceDataType16, 2));
                    ushort devId = Convert.ToUInt16(nullDevice.GetDoubleValue((byte)CANFrameHelper.DeviceDataType16, 4));
                    if (templateVersion != -1 && devVersion != -1 && devId != -1)
                    {
                        // The version fallback applies here, so the new device may get metadata
                        // from a neighbouring version.
                        DeviceMeta suitDevMeta = FindAvailableDevMeta(groupNo, devAddr, devId, devVersion);
                        if (suitDevMeta == null)
                        {
                            return false;
                        }
                        templateProtocol = suitDevMeta.TemplateProtocol;
                        if (templateProtocol == null)
                        {
                            // Metadata without a template protocol produces no device, but the
                            // record still counts as handled.
                            return true;
                        }

                        //(5)正常情况2:用实际找到的最小兼容ODU替换
                        Device newDevice = suitDevMeta.GenerateDevice();
                        newDevice.IDevUIDataUpdated = iDevDataUpdated;
                        // The header values are stored as text in DevInfo and are also copied onto
                        // the new device as parameters 0, 2 and 4, stamped with this sample time.
                        newDevice.DevInfo.TemplateVersion = templateVersion.ToString();
                        newDevice.DevInfo.Version = devVersion.ToString();
                        newDevice.DevInfo.Id = devId;
                        newDevice.DevInfo.IpAddress = devAddr;
                        newDevice.DevInfo.GroupNO = groupNo;
                        newDevice.AddDoubleValue((byte)CANFrameHelper.DeviceDataType16, 0, nullDevice.GetDoubleValue((byte)CANFrameHelper.DeviceDataType16, 0), dt);
                        newDevice.AddDoubleValue((byte)CANFrameHelper.DeviceDataType16, 2, nullDevice.GetDoubleValue((byte)CANFrameHelper.DeviceDataType16, 2), dt);
                        newDevice.AddDoubleValue((byte)CANFrameHelper.DeviceDataType16, 4, nullDevice.GetDoubleValue((byte)CANFrameHelper.DeviceDataType16, 4), dt);
                        if (CAN.DevCmdCallback.IsMaskTopSecretPart())
                        {
                            // The display number is the address minus AdjustedAddrBase. For
                            // example, address 10 with base 1 and prefix P gives P9, and the
                            // unmasked form adds the raw address: P9 (IP:10).
                            newDevice.DispName = string.Format("{0}{1}", suitDevMeta.DispPrefix, (int)newDevice.DevInfo.IpAddress - suitDevMeta.AdjustedAddrBase);
                        }
                        else
                        {
                            newDevice.DispName = string.Format("{0}{1} (IP:{2})", suitDevMeta.DispPrefix, (int)newDevice.DevInfo.IpAddress - suitDevMeta.AdjustedAddrBase, newDevice.DevInfo.IpAddress);
                        }
                        // Once the device is registered, later records from this group and address
                        // take the existing-device branch.
                        iDevs.AddDeviceBytIp(groupNo, devAddr, newDevice);
                        // IDU categories get three frames and ODU categories get six, each
                        // addressed by the new device's group and address; other categories get
                        // none.
                        if (newDevice.DevMeta.DeviceGroupCat == DevGroupCat.IDU || newDevice.DevMeta.DeviceGroupCat == DevGroupCat.IDU_CTL_BROADCAST)
                        {
                            CANDeF6CmdProcessor.CreateByteFrame(CAN.DevCmdCallback, (byte)newDevice.DevInfo.GroupNO
                                , newDevice.DevInfo.IpAddress, 0x72, (byte)0x02, 0xB4);
                            CANDeF6CmdProcessor.CreateByteFrame(CAN.DevCmdCallback, (byte)newDevice.DevInfo.GroupNO
                                , newDevice.DevInfo.IpAddress, 0x78, (byte)0x01, 0xB4);
                            CANDeF6CmdProcessor.CreateByteFrame(CAN.DevCmdCallback, (byte)newDevice.DevInfo.GroupNO
                                , newDevice.DevInfo.IpAddress, 0x78, (byte)0x01, 0xB5);
                        }
                        //ODU+Void枝
                        else if (newDevice.DevMeta.DeviceGroupCat == DevGroupCat.ODU || newDevice.DevMeta.DeviceGroupCat == DevGroupCat.ODU_CTL)
                        {
                            CANDeF6CmdProcessor.CreateByteFrame(CAN.DevCmdCallback, (byte)newDevice.DevInfo.GroupNO
                                , newDevice.DevInfo.IpAddress, 0x72, (byte)0x02, 0xB4);
                            CANDeF6CmdProcessor.CreateByteFrame(CAN.DevCmdCallback, (byte)newDevice.DevInfo.GroupNO
                                , newDevice.DevInfo.IpAddress, 0x78, (byte)0x01, 0xB4);
                            CANDeF6CmdProcessor.CreateByteFrame(CAN.DevCmdCallback, (byte)newDevice.DevInfo.GroupNO
                                , newDevice.DevInfo.IpAddress, 0x78, (byte)0x01, 0xB5);
                            CANDeF6CmdProcessor.CreateByteFrame(CAN.DevCmdCallback, (byte)newDevice.DevInfo.GroupNO
                                , newDevice.DevInfo.IpAddress, 0x78, (byte)0x04, 0xB6);
                            CANDeF6CmdProcessor.CreateByteFrame(CAN.DevCmdCallback, (byte)newDevice.DevInfo.GroupNO
                                , newDevice.DevInfo.IpAddress, 0x78, (byte)0x04, 0xBA);
                            CANDeF6CmdProcessor.CreateByteFrame(CAN.DevCmdCallback, (byte)newDevice.DevInfo.GroupNO
                                , newDevice.DevInfo.IpAddress, 0x78, (byte)0x04, 0xBE);
                        }

                        //读取剩余数据项
                        for (int i = 0; i < dataCount - 7; i++)
                        {
                            // The remaining parameters are decoded into nullDevice with the
                            // protocol that was found. A byte without a codec is skipped and moves
                            // the index on by one.
                            IRawDataCodec codec = templateProtocol.GetIRawDataCodec((byte)dataType, (byte)paramIndex);
                            int len = 0;
                            if (codec != null)
                            {
                                len = codec.DeCode(reader, nullDevice, ref paramIndex, dt, null);
                            }
                            else
                            {
                                reader.ReadByte();
                                len = 1;
                                ++paramIndex;
                            }
                            i += len;
                        }
                    }
                }
            }
            else
            {
                if (templateProtocol == null) return true;
                paramIndex = reader.ReadByte();
                int readSampleDataLength = 0;
                IDataPeek iDataPeek = null;
                // Type-30 data passes through the project number peeker, and type-1C or 3F data
                // through the power-on password peeker, each pointed at this device. Other types
                // are decoded with no peeker.
                if (dataType == (byte)CANFrameHelper.DeviceDataType30)
                {
                    iduProjNOPeeker.PeekingDevice = existingDevice;
                    iDataPeek = iduProjNOPeeker;
                }
                else if (dataType == (byte)CANFrameHelper.DeviceDataType1C || dataType == (byte)CANFrameHelper.DeviceDataType3F)
                {
                    powerOnPasswordPeeker.CurrentGroupDevice = iDevs.GetCurrentDeviceGroup();
                    powerOnPasswordPeeker.PeekingDevice = existingDevice;
                    iDataPeek = powerOnPasswordPeeker;
                }
                // Decodes until dataCount - 1 bytes have been used after the start index, whether
                // by codecs or by skipped bytes; for example, dataCount 5 reads four bytes.
                while (readSampleDataLength < dataCount - 1)
                {
                    IRawDataCodec codec = templateProtocol.GetIRawDataCodec((byte)dataType, (byte)paramIndex);
                    int len = 0;
                    if (codec != null)
                    {
                        len = codec.DeCode(reader, existingDevice, ref paramIndex, dt, iDataPeek);
                    }
                    else
                    {
                        // A byte of a bit type holds eight positions, as BitParam counts them.
                        reader.ReadByte();
                        len = 1;
                        paramIndex += CANFrameHelper.BitsDT.Contains((byte)dataType) ? 8 : 1;
                    }
                    readSampleDataLength += len;
                }
                // Both peekers are cleared, not just the one used, so neither keeps a reference to
                // this device after the call.
                if (iDataPeek != null)
                {
                    iduProjNOPeeker.PeekingDevice = null;
                    powerOnPasswordPeeker.PeekingDevice = null;
                }

                // The sample time is updated only on this existing-device path; the new-device
                // path never calls it.
                CAN.DevCmdCallback.UpdateCurrentSampleTime(dt);
            }
            return true;
        }
        #endregion
    }
}
