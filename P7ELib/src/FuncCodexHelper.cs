/*
 * Turns a decoded P7E data block into device state. ReadDevStaInfoInternal looks the device up by
 * group and address. A block from an unknown device only creates and registers it, using the meta
 * found by FindAvailableDevMeta. Later blocks are decoded field by field through the template
 * protocol's codecs. It relies on P7E.idsum set by P7E.Dispatch, and on P7E.DevCmdCallback for
 * language and sample time.
 */
using System;
using InterfaceLib;
using System.IO;
using System.Windows.Media.Media3D;

namespace P7ELib
{
    public class FuncCodexHelper
    {
        public static DeviceMeta FindAvailableDevMeta(byte style, byte addr, int id)
        {
            // Gives ids such as "P7E_7E01_2" for id 32257 and style 2, since the id is formatted
            // in upper-case hex.
            string empty = "P7E_{0}_{1}";
            string metaid = "";
            if (style == 1 || style == 2 || style == 3)
            { 

                if (addr >= 1 && addr <= 10)
                {
                    metaid = string.Format(empty, id.ToString("X"), style);
                }
            }
            var ret = DeviceMetas.GetDevMeta(metaid);
            return ret;
        }

        public static bool ReadDevStaInfoInternal(BinaryReader reader, int dataCount, int addr, int style, int id, IDevices iDevs, IDevDataUpdated iDevDataUpdated)
        {
            // P7E.Dispatch sets idsum on frames for address 1 or 5; while it is zero nothing is
            // read.
            if (P7E.idsum == 0)
            {
                return false;
            }
            int ds = 0;
            int ads = 0;
            var dev = iDevs.GetDeviceByIp((ushort)style, (ushort)addr);
            DateTime currentDT = DateTime.Now;
            ProtocolMeta protocolMeta = dev?.DevMeta.TemplateProtocol;

            // A block from a new device creates the device without consuming the reader, so its
            // data is decoded from the next block on. This path returns false with no meta, and
            // true when the meta lacks a template protocol.
            if (dev == null)
            {
                var templateID = 1;
                var devMeta = FindAvailableDevMeta((byte)style, (byte)addr, id);
                if (devMeta == null)
                {
                    return false;
                }
                protocolMeta = devMeta.TemplateProtocol;
                if (protocolMeta == null)
                {
                    return true;
                }

                var deviceData = devMeta.GenerateDevice();
                deviceData.IDevUIDataUpdated = iDevDataUpdated;

                deviceData.DevInfo.TemplateVersion = templateID.ToString();

                deviceData.DevInfo.Version = "";
                deviceData.DevInfo.Id = Convert.ToUInt16(id);
                deviceData.DevInfo.IpAddress = (byte)addr;
                deviceData.DevInfo.GroupNO = style;

                // The display name comes from the address. Addresses 1, 2, 5 and 6 get a localized
                // label; other addresses keep an empty Version and name.
                if (style == 1 || style == 2 || style == 3)
                { 
                    if (addr == 1)
                    {
                        if (P7E.DevCmdCallback.LanguageIDNum() ==0)
                            { deviceData.DevInfo.Version = "内机"; }
                            else
                            { deviceData.DevInfo.Version = "IDU"; }
                    }
                    else if (addr == 2)
                    {
                        if (P7E.DevCmdCallback.LanguageIDNum() == 0)
                            { deviceData.DevInfo.Version = "线控器"; }
                            else
                            { deviceData.DevInfo.Version = "Wired controller"; }
                    }
                    else if (addr == 5)
                    {
                        if (P7E.DevCmdCallback.LanguageIDNum() == 0)
                            { deviceData.DevInfo.Version = "外机"; }
                            else
                            { deviceData.DevInfo.Version = "ODU"; }
                    }
                    else if (addr == 6)
                    {
                        if (P7E.DevCmdCallback.LanguageIDNum() == 0)
                            { deviceData.DevInfo.Version = "外机2"; }
                            else
                            { deviceData.DevInfo.Version = "ODU2"; }
                    }
                }
                
                deviceData.DispName = string.Format("{0}", deviceData.DevInfo.Version);
                iDevs.AddDeviceBytIp((ushort)style, (ushort)addr, deviceData);
            }
            else
            {
                if (protocolMeta == null) { return true; }

                var dataCountList = 0;
                ds = 0;
                if (style == 1 ||style == 2 ||style == 3)
                { 
                    // ads is the base offset for the codec lookup: 16 for address 2, 32 for 3 or
                    // 4, 48 for 5 or 6, and 0 otherwise.
                    if (addr == 2)
                    {
                        ads = 16;
                    }
                    else if (addr == 3 || addr == 4)
                    {
                        ads = 32;
                    }
                    else if (addr == 5 || addr == 6)
                    {
                        ads = 48;
                    }
                }
                // ds counts the bytes consumed and keys the next codec lookup. Each codec returns
                // how many bytes it read, which advances ds and dataCountList alike. When no codec
                // matches, exactly one byte is skipped.
                while (dataCountList <= dataCount)
                {
                    var dsTmpX = 0;

                    var codec = protocolMeta.GetIRawDataCodec((byte)ds, (byte)ads);
                    int result = 0;

                    if (codec != null)
                    {
                        dsTmpX = ads;

                        result = codec.DeCode(reader, dev, ref dsTmpX, currentDT, null);
                        
                        dsTmpX = ads;
                        ds += result;
                    }
                    else
                    {
                        reader.ReadByte();
                        result = 1;
                        ds += result;
                    }

                    dataCountList += result;
                }

                // The sample time is stamped only after a decode pass, not when a device is just
                // created.
                P7E.DevCmdCallback.UpdateCurrentSampleTime(currentDT);

            }

            return true;
        }

    
    }
}
