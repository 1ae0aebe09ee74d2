using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using InterfaceLib;
using Xunit;

namespace CentralACDebugger.Tests
{
    /// <summary>
    /// The shipped CAN template read by the program's ProtocolMeta and codecs.
    /// CanProtHelper.Load itself goes through AppConfig (WPF); here its NameParam rules register
    /// the codecs: DataType/Index, the codec of RawDataType, names through engstrings.xml.
    /// </summary>
    public class CANDataTests
    {
        static readonly string Dir = AppContext.BaseDirectory;
        static readonly XElement Template = XElement.Load(Path.Combine(Dir, "plugin", "protocol", "CAN", "CANMain.xml"));
        static readonly Dictionary<string, string> Strings = XElement.Load(Path.Combine(Dir, "culture", "engstrings.xml"))
            .Descendants("string").ToDictionary(e => (string)e.Attribute("Key"), e => e.Value);

        static string Find(string key) => Strings.TryGetValue(key, out var s) ? s : null;

        static ProtocolMeta LoadTemplate()
        {
            var meta = new ProtocolMeta();
            foreach (XElement p in Template.Elements("NameParam"))
            {
                string raw = (string)p.Element("RawDataType");
                var values = p.Elements("Values").Elements("Value").ToDictionary(v => Convert.ToInt32((string)v.Element("Offset"), 16));
                var item = new ParamItemMeta
                {
                    DTNO = (byte)(int)p.Element("DataType"), Index = (byte)(int)p.Element("Index"), RawDataType = raw,
                    Name = Find((string)p.Element("Name")), IsEnum = (bool?)p.Element("IsEnum") ?? false, IsBits = raw == "bits",
                    ValueFields = values.Count == 0 ? null : new List<Dictionary<int, string>> { values.ToDictionary(v => v.Key, v => Find((string)v.Value.Element("Name"))) },
                    RefrenceValueFields = values.ToDictionary(v => v.Key, v => (string)v.Value.Element("Name")),
                    BoolDispContents = values.Where(v => v.Value.Element("True") != null)
                        .ToDictionary(v => v.Key, v => new[] { Find((string)v.Value.Element("False")), Find((string)v.Value.Element("True")) }),
                };
                IRawDataCodec codec = item.IsBits ? new BitParam(item)
                    : (IRawDataCodec)Activator.CreateInstance(typeof(ConvertorInfo).Assembly.GetType("CentralACDebugger.UInt" + raw.Substring(4) + "Param"), item);
                meta.SetIRawDataCodec(item.DTNO, item.Index, codec);
            }
            return meta;
        }

        /// <summary>
        /// Bytes of one status frame of the master outdoor unit: each goes to the codec the template
        /// has for its position, as FuncCodexHelper.ReadDevStaInfoInternal hands them on (that
        /// method itself loads UIDeviceGroup, a WPF type).
        /// </summary>
        static void Read(ProtocolMeta meta, Device dev, byte dt, int pos, params byte[] data)
        {
            var reader = new BinaryReader(new MemoryStream(data));
            while (reader.BaseStream.Position < data.Length)
            {
                meta.GetIRawDataCodec(dt, (byte)pos).DeCode(reader, dev, ref pos, DateTime.Now, null);
            }
        }

        [Fact]
        public void ShippedTemplateDefinesEveryIndexTheDebugPageAndItsStepsRead()
        {
            Assert.All(Template.Elements("NameParam").Descendants().Where(e => e.Name == "Name" || e.Name == "True" || e.Name == "False"),
                e => Assert.Contains(e.Value, Strings.Keys));
            ProtocolMeta meta = LoadTemplate();
            var dev = new Device { DevMeta = new DeviceMeta { TemplateProtocol = meta } };

            // DebugPageContent.UpdateUIDevData: in debug, finished, step, status, U6, counters.
            Read(meta, dev, 0x1F, 0x50, 0x10, 0x02);
            Read(meta, dev, 0x21, 0x50, 6);
            Read(meta, dev, 0x21, 0x5A, 1);
            Read(meta, dev, 0x21, 0x60, 0, 0, 1);
            Read(meta, dev, 0x28, 0x50, 3, 12, 0, 0, 5);
            Assert.True(dev.GetBoolValue(8020) && dev.GetBoolValue(8025));
            Assert.Equal(new double[] { 6, 1, 1, 3, 12, 5 }, new ushort[] { 8528, 8538, 8546, 10320, 10321, 10324 }.Select(dev.GetDoubleValue));

            // What the settings dialogs read: a project number conflict (IDUProjectNODataPeeker, 7702),
            // the master indoor unit (SetMasterIDUCmd, 7937), the fan static pressure (IDUSettingsCmd,
            // 0x2110) and the fault records' error codes (DemandCmd, 12880..12888).
            Read(meta, dev, 0x1E, 0x10, 0x40);
            Read(meta, dev, 0x1F, 0x00, 0x02);
            Read(meta, dev, 0x21, 0x10, 3);
            Assert.True(dev.GetBoolValue(7702) && dev.GetBoolValue(7937));
            Assert.Equal("Static pressure 3", dev.GetParamDispValue(0x2110));
            // UInt16Param.DeCode names App (WPF): the error codes' entry is checked by its codec.
            Assert.All(new ushort[] { 12880, 12882, 12884, 12886, 12888 }, i =>
                Assert.Equal("UInt16Param", meta.GetIRawDataCodec((byte)(i >> 8), (byte)i).GetType().Name));

            // The SampleData of steps 3 to 8 and 10 (DebugStepController.Initialize): the info list's
            // name, and for a bit the text the fault list shows.
            int[] sampleData = { 10320, 10321, 7845, 7877, 7909, 7597, 7792, 7794, 7798, 7784, 7785, 7802, 7803, 7797, 7796,
                                 7640, 7569, 7570, 7793, 7795, 7692, 7693, 7694, 7691, 10324, 8546 };
            Assert.All(sampleData, i =>
            {
                ParamItemMeta item = meta.GetParamItemMeta((ushort)i);
                Assert.False(string.IsNullOrEmpty(item.GetDispName((ushort)i)));
                Assert.NotNull(item.IsBits ? item.GetBoolDispContent((ushort)i, true) : dev.GetParamDispValue((ushort)i));
            });
        }
    }
}
