/*
 * Pins the program's logic that needs no WPF. Each codec is built by class name and must decode
 * one parameter's bytes into a value stored on the Device. The unit and saturation convertors must
 * follow switches set on the one ConvertorInfo they share. DevIdMgr must keep the last category
 * added for an id, and every offered strings file must hold all the English keys.
 */
using System;
using System.Collections.Generic;
using System.IO;
using InterfaceLib;
using Xunit;

namespace CentralACDebugger.Tests
{
    /// <summary>The program's own logic that runs without WPF: codecs, unit convertors, its registries.</summary>
    public class ProgramTests
    {
        /// <summary>The codecs CanProtHelper picks by RawDataType, fed the raw bytes of one parameter.</summary>
        [Theory]
        [InlineData("UInt8Param", "C8", 200.0)]
        [InlineData("UInt8Minus100Param", "5A", -10.0)]
        [InlineData("UInt8Multi2Param", "19", 50.0)]
        [InlineData("UInt8Devide2Param", "2B", 21.5)]
        [InlineData("CFloatParam8Base10", "EB", 23.5)]
        [InlineData("UInt16Devide10Param", "EB00", 23.5)]
        [InlineData("UInt16Devide100Param", "E803", 10.0)]
        [InlineData("UInt16Devide3600Param", "201C", 2.0)]
        [InlineData("UInt16Minus1000Devide10Param", "8403", -10.0)]
        [InlineData("UInt16Minus32768Multi10Param", "9C7F", -1.0)]
        [InlineData("UInt16DecimalsDevide256Param", "8005", 5.5)]
        [InlineData("UInt16IntParam", "1903", 3.25)]
        [InlineData("CFloatParam16Base10", "0517", 23.5)]
        [InlineData("CFloatParamBase256", "4017", 23.25)]
        [InlineData("UInt32Param", "40420F00", 1000000.0)]
        [InlineData("UBytes6Param", "010200000000", 513.0)]
        public void CodecsTurnRawBytesIntoValues(string codec, string hex, double expected)
        {
            byte[] raw = Convert.FromHexString(hex);
            var meta = new ParamItemMeta { DTNO = 0x20 };
            var decoder = (IRawDataCodec)Activator.CreateInstance(typeof(ConvertorInfo).Assembly.GetType("CentralACDebugger." + codec), meta);
            var dev = new Device();
            // The value is stored under DTNO << 8 | pos, so DTNO 0x20 with pos 4 reads back from
            // key 0x2004.
            int pos = 4;

            // Multi-byte data is little-endian: "E803" is 1000, which divided by 100 gives 10, and
            // "40420F00" is 1000000; "5A" is 90, which less 100 gives -10.
            int used = decoder.DeCode(new BinaryReader(new MemoryStream(raw)), dev, ref pos, DateTime.Now, null);

            // DeCode returns the number of bytes it used and advances pos by the same count.
            Assert.Equal(raw.Length, used);
            Assert.Equal(4 + raw.Length, pos);
            Assert.Equal(expected, dev.GetDoubleValue(0x2004), 6);
        }

        [Fact]
        public void UnitConvertorsFollowTheUnitsSetting()
        {
            // All three convertors share this one ConvertorInfo, so a single switch on it changes
            // all of them.
            var info = new ConvertorInfo();
            var temp = new CeVsFaConvertor(info);
            var power = new KWVsKBtuConvertor(info);
            var pres = new KPaVsInWGConvertor(info);

            // Before any switch is set, values pass through unchanged and the temperature unit is
            // empty.
            Assert.Equal((25.0, 10.0, 2.0, ""), (temp.Foward(25.0), power.Foward(10.0), pres.Foward(2.0), temp.GetUnit()));

            info.SetUIConverted(true);
            // Once converted, 25 ℃ is 77 ℉, 10 kW is 34.12 kBtu/h and 2 kPa gives 8 inWG; Back and
            // DBack run the other way.
            Assert.Equal((77.0, 34.12, 8.0), (temp.Foward(25.0), power.Foward(10.0), pres.Foward(2.0)));
            Assert.Equal(("℉", "kBtu/h", "inWG"), (temp.GetUnit(), power.GetUnit(), pres.GetUnit()));
            Assert.Equal((25, 0.5), (temp.Back(77.0), pres.DBack(2.0)));
        }

        [Fact]
        public void SaturationConvertorReadsTheRefrigerantsTableWithinItsRange()
        {
            var info = new ConvertorInfo();
            var conv = new CeVskPaConvertor(info);
            Assert.Equal((21.0, "℃"), (conv.Foward(21), conv.GetUnit()));

            // The input goes through the refrigerant's table only once this switch is set; before
            // that, 21 comes back as 21 in ℃.
            info.SetPresTempADConverted(true);
            // Inputs beyond the table give -100: -56 is still on the default table, and -57 is
            // past it.
            Assert.Equal((497.59, 45.86, -100.0), (conv.Foward(0), conv.Foward(-56), conv.Foward(-57)));
            info.SetRefrigerantType(RefrigerantType.R410A);
            // R410A has its own table and range: -70 is on it and 72 is not.
            Assert.Equal((804.0, 36.0, -100.0), (conv.Foward(0), conv.Foward(-70), conv.Foward(72)));
            Assert.Equal((558.0, 577.0, 597.0, 779.0), (conv.Foward(-11), conv.Foward(-10), conv.Foward(-9), conv.Foward(-1)));
            info.SetUIConverted(true);
            // The UI switch then converts the looked-up pressure, so 804 becomes 3216, four times
            // over, just as 2 became 8 above.
            Assert.Equal((3216.0, "inWG"), (conv.Foward(0), conv.GetUnit()));
        }

        [Fact]
        public void DevIdMgrMapsIdsToCategoriesAndUnknownIdsToEmpty()
        {
            // A second Add for the same id replaces its category. DevIdMgr is static, so this
            // entry stays for any later test.
            DevIdMgr.Add(0x7E01, "P7E");
            DevIdMgr.Add(0x7E01, "CAN");
            Assert.Equal("CAN", DevIdMgr.GetDevCatagory(0x7E01));
            Assert.Equal(string.Empty, DevIdMgr.GetDevCatagory(0x7E02));
        }

        /// <summary>Each language the splash offers has its strings file beside the program, with every
        /// key of the English one (AppResourcesDic loads through AppConfig, which needs WPF: read as XML),
        /// and unit names holding the words the views sort units by (the curve dialog's headers exactly).</summary>
        [Fact]
        public void EachOfferedLanguageHoldsEveryEnglishKey()
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "culture");
            // A key with empty text is listed as "Key (empty)". An empty translation of a
            // non-empty English text therefore fails to match and is reported as missing.
            Func<string, HashSet<string>> keys = f => new HashSet<string>(
                System.Linq.Enumerable.Select(System.Xml.Linq.XElement.Load(Path.Combine(dir, f)).Descendants("string"),
                    e => e.Attribute("Key").Value + (e.Value.Length == 0 ? " (empty)" : "")));
            var english = keys("engstrings.xml");
            foreach (var lang in new[] { "eng", "chs", "rus", "esp", "trk", "gem", "ita", "fre", "prt", "cht" })
            {
                var missing = new HashSet<string>(english);
                missing.ExceptWith(keys(lang + "strings.xml"));
                Assert.True(missing.Count == 0, lang + ": " + string.Join(", ", missing));

                var names = new Dictionary<string, string>();
                foreach (var e in System.Xml.Linq.XElement.Load(Path.Combine(dir, lang + "strings.xml")).Descendants("string"))
                    names[e.Attribute("Key").Value] = e.Value;
                // The ODU name only has to contain one of the two words, while the other three
                // names must equal one of their given texts.
                Assert.True(names["ODU"].Contains("ODU") || names["ODU"].Contains("外机"), lang + ": ODU " + names["ODU"]);
                Assert.Contains(names["IDU"], new[] { "IDU", "内机" });
                Assert.Contains(names["WaterTank"], new[] { "Water tank", "水箱" });
                Assert.Contains(names["HydroBox"], new[] { "Hydro box", "发生器" });
            }
        }
    }
}
