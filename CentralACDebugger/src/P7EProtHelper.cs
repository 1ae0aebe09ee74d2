/*
 * Reads XML metadata for the P7E protocol family and for single devices and turns it into
 * ProtocolMeta, DeviceMeta and TextUIMeta objects. The XML comes either from embedded resources of
 * the CXRes assembly or from files on disk. Load parses a protocol file: it rebuilds the global
 * ConvertRules, builds a ParamItemMeta for each parameter, records bit and combined parameters in
 * P7EFrameHelper.BitsDT and CompDT, and registers one raw data codec per parameter on the
 * ProtocolMeta. LoadDevMeta then reads a device file: it picks a template ProtocolMeta by version
 * through FindAvailableProtMeta, applies per-device parameter overrides in the same way, and fills
 * database tables, data panes and the curve layout through the private loaders. Call Load before
 * LoadDevMeta, because overrides resolve convertors from ConvertRules, and in this code only Load
 * fills that registry (and clears it first).
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Linq;
using System.Xml.Linq;
using System.Xml;
using System.Diagnostics;
using System.Windows.Documents;
using InterfaceLib;

namespace CentralACDebugger
{
    /// <summary>
    /// Holds no state of its own; all of its methods are static and write into the objects passed
    /// in or into shared static registries (ConvertRules, P7EFrameHelper.BitsDT and CompDT,
    /// UnitDatabaseTableMetas).
    /// </summary>
    public class P7EProtHelper
    {
        /// <summary>
        /// Parses one protocol XML file into protParser. The order matters: convertor rules are
        /// read first so that each parameter's Convertor name can be resolved. Each NameParam then
        /// becomes a ParamItemMeta, its Values become display tables, and its RawDataType selects
        /// the codec that is registered on protParser.
        /// </summary>
        public static void Load(bool loadFromDll, string canXmlName, ProtocolMeta protParser)
        {
            // Cleared on every call, so rules from an earlier protocol file never leak into this
            // one. It is cleared even when the file then turns out to be missing and the method
            // returns early.
            ConvertRules.Clear();

            XElement root = null;
            if (loadFromDll)
            {
                // The resource name is used exactly as passed in. LoadDevMeta, by contrast, puts
                // "CXRes." in front of its name, so callers of Load must pass the full manifest
                // resource name.
                Stream lyoutinfo = Assembly.Load("CXRes").GetManifestResourceStream(canXmlName);
                XmlDocument doc = new XmlDocument();
                doc.Load(lyoutinfo);
                // The resource stream is read through XmlDocument and its InnerXml is re-parsed,
                // so both branches end with the same kind of XElement root.
                root = XElement.Parse(doc.InnerXml);
            }
            else
            {
                // A missing file ends the load silently with no exception. protParser stays
                // untouched and ConvertRules stays empty.
                if (!File.Exists(canXmlName))
                {
                    return;
                }
                root = XElement.Load(canXmlName);
            }

            AppDebugInfoHelper.WriteLine("Load protocol Meta File:" + canXmlName);

            protParser.Catagory = "P7E";
            protParser.Id = "*";
            // The root must contain a Version element; without one, .Value is read on null and the
            // load fails.
            protParser.Version = root.Element("Version").Value;
            if (root.Element("ConvertRules") != null)
            {
                // Only the rule names "CeVsFa" and "CeVsFaStyle" create convertors, both built
                // from AppConfig.ConvertingInfo. Any other name is read and then ignored.
                foreach (var rule in from param in root.Element("ConvertRules").Elements("Rule")
                                     select param)
                {
                    // Every Rule needs a Name child. Element returns null when it is missing, and
                    // reading .Value on it throws.
                    string ruleName = rule.Element("Name").Value;
                    if (ruleName == null)
                    {
                        continue;
                    }
                    switch (ruleName)
                    {
                        case "CeVsFa":
                            ConvertRules.Add(ruleName, new CeVsFaConvertor(AppConfig.ConvertingInfo));
                            break;
                        case "CeVsFaStyle":
                            ConvertRules.Add(ruleName, new CeVsFaStyleConvertor(AppConfig.ConvertingInfo));
                            break;
                    }
                }
            }

            // Each top-level NameParam describes one parameter, identified by the pair DataType
            // (DTNO) and Index.
            foreach (var paramElement in from param in root.Elements("NameParam")
                                         select param)
            {
                ParamItemMeta param = new ParamItemMeta();
                // DataType and Index are parsed as decimal and must fit a byte (0..255). A value
                // such as "300" makes Convert.ToByte throw OverflowException, and the whole load
                // stops.
                param.DTNO = Convert.ToByte(paramElement.Element("DataType").Value);
                param.RawDataType = paramElement.Element("RawDataType").Value;
                param.Index = Convert.ToByte(paramElement.Element("Index").Value);
                // IsEnum, Unit, Convertor and Name are optional. When one is absent, the matching
                // property keeps the default that ParamItemMeta gives it.
                XElement temp = paramElement.Element("IsEnum");
                if (temp != null)
                {
                    param.IsEnum = Convert.ToBoolean(temp.Value);
                }
                temp = paramElement.Element("Unit");
                if (temp != null)
                {
                    param.Unit = temp.Value;
                }
                temp = paramElement.Element("Convertor");
                if (temp != null)
                {
                    // The name is looked up in the ConvertRules filled just above, so only rules
                    // declared in this same protocol file can be found here.
                    param.IXConvertor = ConvertRules.GetConvertor(temp.Value);
                }
                temp = paramElement.Element("Name");
                if (temp != null)
                {
                    // RefrenceName keeps the raw resource key. Name receives the text that
                    // AppResourcesDic resolves for that key.
                    param.RefrenceName = temp.Value;
                    param.Name = AppResourcesDic.TryFindResource(temp.Value);
                }

                temp = paramElement.Element("Values");
                if (temp != null)
                {
                    List<Dictionary<int, string>> fieldMetas = new List<Dictionary<int, string>>();
                    Dictionary<int, string> refFields = new Dictionary<int, string>();
                    Dictionary<int, string> valueTerms = new Dictionary<int, string>();
                    // A "bits" parameter needs a table of true/false display texts, keyed by bit
                    // offset, which is filled in the Value loop below.
                    if (param.RawDataType == "bits")
                    {
                        param.BoolDispContents = new Dictionary<int, string[]>();

                        // The key packs DTNO above Index. For example DTNO 3 and Index 5 give (3
                        // << 4) + 5 = 0x35 = 53. Registration in BitsDT only happens when the
                        // parameter has a Values element.
                        P7EFrameHelper.BitsDT.Add(Convert.ToInt16((param.DTNO << 4) + param.Index));
                    }

                    // Both combined raw types share the same three per-offset tables: display
                    // contents, units and convertors.
                    if (param.RawDataType == "uint8Combine" || param.RawDataType == "uint8CombinePlus16")
                    {
                        param.CompDispContents = new Dictionary<int, Tuple<int, Dictionary<int, string>>>();
                        param.CompUnit = new Dictionary<int, string>();
                        param.CompConvertor = new Dictionary<int, IXConvertorBase>();
                        // Uses the same packed key as BitsDT, e.g. DTNO 3 and Index 5 give 0x35.
                        P7EFrameHelper.CompDT.Add(Convert.ToInt16((param.DTNO << 4) + param.Index));
                    }

                    // Every Value child is handled for every raw type. The type checks below only
                    // add extra type-specific tables on top of the common name tables.
                    foreach (var valueItem in paramElement.Element("Values").Elements("Value"))
                    {
                        if (param.RawDataType == "bits")
                        {
                            var trueNode = valueItem.Element("True");
                            var falseNode = valueItem.Element("False");
                            // A bits Value that lacks either True or False gets no
                            // BoolDispContents entry. Its Name still goes into the common tables
                            // below.
                            if (trueNode != null && falseNode != null)
                            {
                                string[] tfpairs = new string[2];
                                tfpairs[0] = AppResourcesDic.TryFindResource(falseNode.Value);
                                tfpairs[1] = AppResourcesDic.TryFindResource(trueNode.Value);
                                // Offset is parsed as hexadecimal ("0A" is 10). The array holds
                                // the false text at index 0 and the true text at index 1.
                                param.BoolDispContents.Add(Convert.ToInt32(valueItem.Element("Offset").Value, 16), tfpairs);
                            }
                        }
                        if (param.RawDataType == "uint8Combine" || param.RawDataType == "uint8CombinePlus16")
                        {
                            // End is read as a decimal byte. It is stored next to the offset as
                            // the field's end bit.
                            int endBit = Convert.ToByte(valueItem.Element("End").Value);
                            Dictionary<int, string> enumDic = new Dictionary<int, string>();
                            XElement enumInfoNode = valueItem.Element("IsEnum");
                            // Only the presence of an IsEnum child matters here, not its text. The
                            // enum entries come from nested Value children, each with its own hex
                            // Offset and Name.
                            if (enumInfoNode != null)
                            {
                                foreach (var item in valueItem.Elements("Value"))
                                {
                                    enumDic.Add(Convert.ToInt32(item.Element("Offset").Value, 16),
                                        AppResourcesDic.TryFindResource(item.Element("Name").Value));
                                }
                            }
                            var bitsItem = new Tuple<int, Dictionary<int, string>>(endBit, enumDic);
                            // Each combined field is keyed by its start Offset and maps to the
                            // pair (end bit, enum names). The enum table is empty when IsEnum was
                            // absent.
                            param.CompDispContents.Add(Convert.ToInt32(valueItem.Element("Offset").Value, 16), bitsItem);
                            enumInfoNode = valueItem.Element("Unit");
                            if (enumInfoNode != null)
                            {
                                // Unit and Convertor for a combined field are optional and keyed
                                // by the same hex Offset as the field itself.
                                param.CompUnit.Add(Convert.ToInt32(valueItem.Element("Offset").Value, 16),
                                    valueItem.Element("Unit").Value);
                            }
                            enumInfoNode = valueItem.Element("Convertor");
                            if (enumInfoNode != null)
                            {
                                param.CompConvertor.Add(Convert.ToInt32(valueItem.Element("Offset").Value, 16),
                                        ConvertRules.GetConvertor(enumInfoNode.Value));
                            }
                        }

                        // Dictionary.Add throws ArgumentException on a repeated key. Two Value
                        // entries with the same Offset inside one parameter therefore abort the
                        // load.
                        valueTerms.Add(Convert.ToInt32(valueItem.Element("Offset").Value, 16),
                            AppResourcesDic.TryFindResource(valueItem.Element("Name").Value));
                        // refFields keeps the raw name keys next to the localized texts in
                        // valueTerms, indexed by the same offsets.
                        refFields.Add(Convert.ToInt32(valueItem.Element("Offset").Value, 16),
                            valueItem.Element("Name").Value);

                    }

                    // ValueFields becomes a list with exactly one dictionary. It is assigned only
                    // when at least one Value was read; an empty Values element leaves ValueFields
                    // and RefrenceValueFields untouched.
                    if (valueTerms.Count > 0)
                    {
                        fieldMetas.Add(valueTerms);
                    }
                    if (fieldMetas.Count > 0)
                    {
                        param.ValueFields = fieldMetas;
                        param.RefrenceValueFields = refFields;
                    }
                }

                // Picks the codec from RawDataType. Only "bits", the two combined types and
                // "ubytes1" also set a flag on param. An unrecognised type leaves codec null, so
                // that parameter gets no codec.
                IRawDataCodec codec = null;
                switch (param.RawDataType)
                {
                    case "bits":
                        param.IsBits = true;
                        codec = new BitParam(param);
                        break;
                    case "uint8Combine":
                        param.IsCombine = true;
                        codec = new UInt8CombineParam(param);
                        break;
                    case "uint8CombinePlus16":
                        param.IsCombineData = true;
                        codec = new UInt8CombinePlus16Param(param);
                        break;
                    case "uint8":
                        codec = new UInt8Param(param);
                        break;
                    case "uint16":
                        codec = new UInt16Param(param);
                        break;
                    case "uint16ReverseDecimalsDevide256":
                        codec = new UInt16ReverseDecimalsDevide256Param(param);
                        break;
                    case "uint8Multi10":
                        codec = new UInt8Multi10Param(param);
                        break;
                    case "uint8Multi2":
                        codec = new UInt8Multi2Param(param);
                        break;
                    case "uint8Devide10":
                        codec = new UInt8Devide10Param(param);
                        break;
                    case "ubytes1":
                        param.IsString = true;
                        codec = new UBytes1Param(param);
                        break;
                    case "uint8Minus100":
                        codec = new UInt8Minus100Param(param);
                        break;
                    case "uint16ReverseDevide10Minus100":
                        codec = new UInt16ReverseDevide10Minus100Param(param);
                        break;
                    case "uint16Reverse":
                        codec = new UInt16ReverseParam(param);
                        break;
                }
                // Both protParser and a codec must be present. Note that the BitsDT and CompDT
                // entries above are made whatever happens here.
                if (protParser != null && codec != null)
                {
                    // The codec key moves Index into the high nibble of a byte: Index 5 gives
                    // 0x50. For Index 16 or more, the byte cast drops the high bits; for example
                    // 17 << 4 = 0x110 becomes 0x10.
                    protParser.SetIRawDataCodec(param.DTNO, (byte)(param.Index << 4), codec);
                }
            }
        }

        /// <summary>
        /// Returns the ProtocolMeta registered for protType and id at protTemplateVer, or else the
        /// nearest one found by searching upward and then downward. It returns null if no version
        /// between 0 and 255 matches.
        /// </summary>
        protected static ProtocolMeta  FindAvailableProtMeta(string protType, string id, int protTemplateVer)
        {
            ProtocolMeta protMeta = ProtocolMetas.GetProtocolMeta(protType, id, protTemplateVer.ToString());
            if (protMeta != null)
            {
                 return protMeta;
            }
            else//find nearby versions
            {
                // Higher versions are tried before lower ones. If 5 is requested and only 3 and 8
                // exist, 8 is returned, even though both are equally close. A requested version of
                // 255 or more skips this upward loop.
                for (int ver = protTemplateVer + 1; ver < 256; ver++)
                {
                     protMeta = ProtocolMetas.GetProtocolMeta(protType, id, ver.ToString());
                     if (protMeta != null)
                     {
                         AppDebugInfoHelper.WriteLine(String.Format("{0}:Exactly matched protMeta is not existing .Used protMeta key :{1}_{2}_{3}! Dev id is{2},TemplateVer is {3}",
                             DateTime.Now.ToString(),protType, id, ver, id, protTemplateVer));
                         return protMeta;
                     }
                }
                // Reached only when no higher version (up to 255) exists. It walks down to 0 and
                // returns the first match it finds.
                for (int ver = protTemplateVer - 1; ver >= 0; ver--)
                {
                    protMeta = ProtocolMetas.GetProtocolMeta(protType, id, ver.ToString());
                    if (protMeta != null)
                    {
                            AppDebugInfoHelper.WriteLine(String.Format("{0}:Exactly matched protMeta is not existing .Used protMeta key :{1}_{2}_{3}! Dev id is{2},TemplateVer is {3}",
                            DateTime.Now.ToString(), protType, id, ver, id, protTemplateVer));
                        return protMeta;
                    }
                }
                AppDebugInfoHelper.WriteLine(String.Format("{0}:Exactly matched protMeta is not existing . Unused protMeta key :{1}_{2}_{3}! Dev id is{2},TemplateVer is {3}",
                             DateTime.Now.ToString(), protType, id, protTemplateVer, id, protTemplateVer));
                // protMeta is still null at this point, so the caller receives null after the
                // message has been logged.
                return protMeta;
            }
        }
        /// <summary>
        /// Reads one device XML file into devMeta and textUIInfo. The steps run in order: choose
        /// the template protocol, read the common device fields, apply parameter overrides to
        /// protParser, build database tables, and finally build the pane and curve metadata. The
        /// last two steps rely on the template chosen in the first step.
        /// </summary>
        public static void LoadDevMeta(bool loadFromDll, string devIdXmlName, DeviceMeta devMeta, TextUIMeta textUIInfo, ProtocolMeta protParser)
        {
          
            XElement root = null;
            if (loadFromDll)
            {
                // Unlike Load, the given name is prefixed with "CXRes." to form the manifest
                // resource name.
                Stream lyoutinfo = Assembly.Load("CXRes").GetManifestResourceStream("CXRes." + devIdXmlName);
                XmlDocument doc = new XmlDocument();
                doc.Load(lyoutinfo);
                root = XElement.Parse(doc.InnerXml);
            }
            else
            {
                // A missing file ends the load silently and leaves devMeta and textUIInfo as they
                // were.
                if (!File.Exists(devIdXmlName))
                {
                    return;
                }
                // Parse errors from XElement.Load are passed on to the caller unchanged.
                try
                {
                    root = XElement.Load(devIdXmlName);
                }
                catch (Exception)
                {

                    throw;
                }
                
            }

            AppDebugInfoHelper.WriteLine("Load Dev Meta File:" + devIdXmlName);

            //1. Load Templateversion
            ProtocolMeta templateProtMeta = null;
            // TemplateProtocol is optional. Its Id, Type and Version select a ProtocolMeta that
            // was loaded earlier and is held by ProtocolMetas.
            var templateProtocolNode = root.Element("TemplateProtocol");
            if (templateProtocolNode != null)
            {
                string templateId = templateProtocolNode.Element("Id").Value;
                string templateType = templateProtocolNode.Element("Type").Value;
                devMeta.TemplateVersion = templateProtocolNode.Element("Version").Value;
                // The template version must be a decimal integer. A non-number makes
                // Convert.ToInt32 throw before any lookup happens.
                templateProtMeta = FindAvailableProtMeta(templateType, templateId, Convert.ToInt32(devMeta.TemplateVersion));
                // The device load stops only when no template is found and the device has none set
                // yet. If a template is already set it is kept and used for the steps below.
                if (templateProtMeta == null &&
                    devMeta.TemplateProtocol == null)
                {
                    return;
                }
                else if(devMeta.TemplateProtocol == null)
                {
                    devMeta.TemplateProtocol = templateProtMeta;
                }
            }

            // A template found in this file is the one used by the steps below, even when devMeta
            // already had another one set. devMeta.TemplateProtocol fills in only when there was
            // no TemplateProtocol node or no match was found.
            templateProtMeta = templateProtMeta ?? devMeta.TemplateProtocol;

            //1.   Load Devices
            if (root.Element("DevIds") != null)
            {
                foreach (var id in from id in root.Element("DevIds").Elements("DevId")
                                   select id)
                {
                    // Ids are appended and never replaced. Loading the same devMeta twice
                    // therefore lists each id twice.
                    devMeta.Ids.Add(id.Value);
                }
            }
            if (root.Element("IsShowOneOutdoor") != null)
            {
                // The explicit XElement-to-bool conversion follows XML boolean rules, so "1" and
                // "0" work here as well as "true" and "false". The Convert.ToBoolean calls
                // elsewhere accept only "true" or "false".
                devMeta.IsShowOneOutdoor = (bool)root.Element("IsShowOneOutdoor");
            }
            //2. Load common
            devMeta.DevVersion = root.Element("DevVersion").Value;
            devMeta.IsStandaloneUI = Convert.ToBoolean(root.Element("IsStandaloneUI").Value);
            if (devMeta.IsStandaloneUI)
            {
                devMeta.UIKey = root.Element("UIKey").Value;
            }
            if (root.Element("DispNamePrefix") != null)
            {
                string temp1 = root.Element("DispNamePrefix").Value;
                string temp2 = AppResourcesDic.TryFindResource(temp1);
                // The prefix is localized when AppResourcesDic resolves the key; otherwise the raw
                // element text is used as the prefix.
                devMeta.DispPrefix = temp2 == null ? temp1 : temp2;
            }
            if (root.Element("AdjustedAddrBase") != null)
            {
                // AdjustedAddrBase is parsed as decimal, and only when present.
                devMeta.AdjustedAddrBase = Convert.ToInt32(root.Element("AdjustedAddrBase").Value);
            }
            if (root.Element("DevGroupCat") != null)
            {
                string temp = root.Element("DevGroupCat").Value;
                // Only the exact texts "7E01", "7E02" and "7E03" map to their groups. Every other
                // text, including an empty one, becomes P7E04. Without the element, DeviceGroupCat
                // keeps its earlier value.
                if (temp == "7E01")
                {
                    devMeta.DeviceGroupCat = DevGroupCat.P7E01;
                }
                else if (temp == "7E02")
                {
                    devMeta.DeviceGroupCat = DevGroupCat.P7E02;
                }
                else if (temp == "7E03")
                {
                    devMeta.DeviceGroupCat = DevGroupCat.P7E03;
                }
                else
                {
                    devMeta.DeviceGroupCat = DevGroupCat.P7E04;
                }
            }
            if (root.Element("DevSummaryInfo") != null &&
                root.Element("DevSummaryInfo").Element("DataItems") != null)
            {
                foreach (var item in from item in root.Element("DevSummaryInfo").Element("DataItems").Elements("DataItem")
                                     select item)
                {

                    // Summary indexes are hexadecimal 16-bit values; "0305" gives 0x0305 = 773.
                    UInt16 index = Convert.ToUInt16(item.Element("Index").Value, 16);
                    XElement temp = item.Element("Permission");
                    devMeta.DevSummaryInfo.Add(index);
                }
            }

            //3. Load Overrides
            if (root.Element("Overrides") != null && root.Element("Overrides").Element("NameParam") != null)
            {
                // Each override is parsed like a NameParam in Load and then registered again on
                // protParser, so it takes the place of the template's description for that DTNO
                // and Index.
                foreach (var paramElement in from param in root.Element("Overrides").Elements("NameParam")
                                             select param)
                {
                    ParamItemMeta param = new ParamItemMeta();
                    // As in Load, DataType and Index are decimal bytes, and an out-of-range value
                    // throws OverflowException.
                    param.DTNO = Convert.ToByte(paramElement.Element("DataType").Value);
                    param.RawDataType = paramElement.Element("RawDataType").Value;
                    param.Index = Convert.ToByte(paramElement.Element("Index").Value);
                    XElement temp = paramElement.Element("IsEnum");
                    if (temp != null)
                    {
                        param.IsEnum = Convert.ToBoolean(temp.Value);
                    }
                    temp = paramElement.Element("Unit");
                    if (temp != null)
                    {
                        param.Unit = temp.Value;
                    }
                    temp = paramElement.Element("Convertor");
                    if (temp != null)
                    {
                        // Resolved against the ConvertRules left by the most recent Load call. A
                        // rule name that Load did not register cannot be found here.
                        param.IXConvertor = ConvertRules.GetConvertor(temp.Value);
                    }
                    temp = paramElement.Element("Name");
                    if (temp != null)
                    {
                        param.RefrenceName = temp.Value;
                        param.Name =  AppResourcesDic.TryFindResource(temp.Value);
                    }

                    // If an override changes a parameter away from "bits", its packed key (DTNO <<
                    // 4) + Index is taken out of BitsDT, so frames stop treating it as bits.
                    if (param.RawDataType != "bits")
                    {
                        P7EFrameHelper.BitsDT.Remove(Convert.ToInt16((param.DTNO << 4) + param.Index));
                    }
                    // Likewise, a parameter that is no longer a combined type leaves CompDT. The
                    // matching Add calls below run only when the override has a Values element.
                    if (param.RawDataType != "uint8Combine" && param.RawDataType != "uint8CombinePlus16")
                    {
                        P7EFrameHelper.CompDT.Remove(Convert.ToInt16((param.DTNO << 4) + param.Index));
                    }  
                    temp = paramElement.Element("Values");
                    if (temp != null)
                    {
                      
                        List<Dictionary<int, string>> fieldMetas = new List<Dictionary<int, string>>();
                        Dictionary<int, string> refFields = new  Dictionary<int, string>();
                        Dictionary<int, string> valueTerms = new Dictionary<int, string>();
                        // An override that stays or becomes "bits" is added to BitsDT with the
                        // same packed key, e.g. 0x35 for DTNO 3 and Index 5.
                        if (param.RawDataType == "bits")
                        {
                            param.BoolDispContents = new Dictionary<int, string[]>();
                            P7EFrameHelper.BitsDT.Add(Convert.ToInt16((param.DTNO << 4) + param.Index));
                        }

                        if (param.RawDataType == "uint8Combine" || param.RawDataType == "uint8CombinePlus16")
                        {
                            param.CompDispContents = new Dictionary<int, Tuple<int, Dictionary<int, string>>>();
                            param.CompUnit = new Dictionary<int, string>();
                            param.CompConvertor = new Dictionary<int, IXConvertorBase>();

                            P7EFrameHelper.CompDT.Add(Convert.ToInt16((param.DTNO << 4) + param.Index));
                        }

                        // Same Value handling as in Load. Type-specific tables come first, then
                        // the common offset-to-name tables.
                        foreach (var valueItem in paramElement.Element("Values").Elements("Value"))
                        {
                            if (param.RawDataType == "bits")
                            {
                                var trueNode = valueItem.Element("True");
                                var falseNode = valueItem.Element("False");
                                // A bits Value needs both True and False to get display texts; it
                                // is still added to the name tables below.
                                if (trueNode != null && falseNode != null)
                                {
                                    string[] tfpairs = new string[2];
                                    tfpairs[0] =  AppResourcesDic.TryFindResource(falseNode.Value);
                                    tfpairs[1] =AppResourcesDic.TryFindResource(trueNode.Value);
                                    param.BoolDispContents.Add(Convert.ToInt32(valueItem.Element("Offset").Value, 16), tfpairs);
                                }
                            }
                            if (param.RawDataType == "uint8Combine" || param.RawDataType == "uint8CombinePlus16")
                            {
                                int endBit = Convert.ToByte(valueItem.Element("End").Value);
                                Dictionary<int, string> enumDic = new Dictionary<int, string>();
                                XElement enumInfoNode = valueItem.Element("IsEnum");
                                // Only the presence of IsEnum matters. The enum names come from
                                // the nested Value children.
                                if (enumInfoNode != null)
                                {
                                    foreach (var item in valueItem.Elements("Value"))
                                    {
                                        enumDic.Add(Convert.ToInt32(item.Element("Offset").Value, 16),
                                              AppResourcesDic.TryFindResource(item.Element("Name").Value));
                                    }
                                }
                                var bitsItem = new Tuple<int, Dictionary<int, string>>(endBit, enumDic);
                                param.CompDispContents.Add(Convert.ToInt32(valueItem.Element("Offset").Value, 16), bitsItem);
                                enumInfoNode = valueItem.Element("Unit");
                                if (enumInfoNode != null)
                                {
                                    param.CompUnit.Add(Convert.ToInt32(valueItem.Element("Offset").Value, 16),
                                        valueItem.Element("Unit").Value);
                                }
                                enumInfoNode = valueItem.Element("Convertor");
                                if (enumInfoNode != null)
                                {
                                    param.CompConvertor.Add(Convert.ToInt32(valueItem.Element("Offset").Value, 16),
                                         ConvertRules.GetConvertor(enumInfoNode.Value));
                                }
                            }

                            // A repeated hex Offset within one override throws ArgumentException
                            // from Dictionary.Add.
                            valueTerms.Add(Convert.ToInt32(valueItem.Element("Offset").Value, 16),
                                AppResourcesDic.TryFindResource(valueItem.Element("Name").Value));
                            refFields.Add(Convert.ToInt32(valueItem.Element("Offset").Value, 16),
                                valueItem.Element("Name").Value);

                        }
                        // ValueFields is set only when at least one Value was read, and then
                        // always as a single-element list.
                        if (valueTerms.Count > 0)
                        {
                            fieldMetas.Add(valueTerms);
                        }

                        if (fieldMetas.Count > 0)
                        {
                            param.ValueFields = fieldMetas;
                            param.RefrenceValueFields = refFields;
                        }
                    }

                    // This key shifts DTNO by 8, not by 4 as the BitsDT key does. DTNO 3 and Index
                    // 5 give (3 << 8) + 5 = 0x305 = 773.
                    devMeta.Overrides.Add((param.DTNO << 8) + param.Index, param);
                    IRawDataCodec codec = null;
                    // Same mapping from RawDataType to codec as in Load. An unknown type adds the
                    // override to devMeta but registers no codec.
                    switch (param.RawDataType)
                    {
                        case "bits":
                            param.IsBits = true;
                            codec = new BitParam(param);
                            break;
                        case "uint8Combine":
                            param.IsCombine = true;
                            codec = new UInt8CombineParam(param);
                            break;
                        case "uint8CombinePlus16":
                            param.IsCombineData = true;
                            codec = new UInt8CombinePlus16Param(param);
                            break;
                        case "uint8":
                            codec = new UInt8Param(param);
                            break;
                        case "uint16":
                            codec = new UInt16Param(param);
                            break;
                        case "uint16ReverseDecimalsDevide256":
                            codec = new UInt16ReverseDecimalsDevide256Param(param);
                            break;
                        case "uint8Multi10":
                            codec = new UInt8Multi10Param(param);
                            break;
                        case "uint8Multi2":
                            codec = new UInt8Multi2Param(param);
                            break;
                        case "uint8Devide10":
                            codec = new UInt8Devide10Param(param);
                            break;
                        case "ubytes1":
                            param.IsString = true;
                            codec = new UBytes1Param(param);
                            break;
                        case "uint8Minus100":
                            codec = new UInt8Minus100Param(param);
                            break;
                        case "uint16ReverseDevide10Minus100":
                            codec = new UInt16ReverseDevide10Minus100Param(param);
                            break;
                        case "uint16Reverse":
                            codec = new UInt16ReverseParam(param);
                            break;
                    }
                    if (protParser != null && codec != null)
                    {
                        // Uses the same key form as Load, the DTNO plus Index shifted into the
                        // high nibble, so the override registers on the key the template's codec
                        // used.
                        protParser.SetIRawDataCodec(param.DTNO, (byte)(param.Index << 4), codec);
                    }
                }
            }
  
            
            //4. Load Table Meta
            try
            {
                // Any exception while building tables is only traced, and the UI steps below still
                // run. Tables registered before the failure stay registered.
                LoadDatabaseMeta(root, templateProtMeta, devMeta);
            }
            catch (Exception e)
            {
                Trace.WriteLine(e);
            }
         
            //5. Load UI Meta
            textUIInfo.LeftTopDataPaneInfo = LoadLeftPaneRawInfo(root,templateProtMeta, "LeftTopDataPane", App.DbgContext.IsRegistered);
            textUIInfo.MasterDataPaneInfo =  LoadDataPaneRawInfo(root,templateProtMeta, "MasterDataPane", App.DbgContext.IsRegistered);
            textUIInfo.TopMidDataPaneInfo = LoadDataPaneRawInfo(root,templateProtMeta, "TopMidDataPane", App.DbgContext.IsRegistered);
            textUIInfo.LeftMidDataPaneInfo = LoadDataPaneRawInfo(root,templateProtMeta, "LeftMidDataPane", App.DbgContext.IsRegistered);
            textUIInfo.DevSummaryPaneInfo = LoadDataPaneRawInfo(root,templateProtMeta, "DevSummaryDataPane", App.DbgContext.IsRegistered);
            textUIInfo.StandaloneWindow = LoadDataPaneRawInfo(root, templateProtMeta, "Window", App.DbgContext.IsRegistered);
            // The tree pane records only its visibility.
            textUIInfo.DevTreePaneInfo = LoadDevTreeRawInfo(root, templateProtMeta);
            //6. Load originUI Meta
            textUIInfo.CurveLayerInfo = LoadLayerMeta(root,templateProtMeta);
            textUIInfo.XaixsPlaneInfo = LoadXPlaneMeta(root, templateProtMeta);
        }

        //Load Device Table(Dev table) and Device logic table(Param Table)
        static void LoadDatabaseMeta(XElement root, ProtocolMeta protMeta, DeviceMeta devMeta)
        {
            // Each Table becomes a UnitDatabaseTableMeta. The first column is always the table's
            // Identity index, followed by those DataItem columns that the template protocol can
            // name. A table is kept only if it ends up with at least one data column.
            var dbNode = root.Element("Database");
            if (dbNode != null)
            {
                foreach (var tableNode in from tbl in dbNode.Elements("Table")
                                          select tbl)
                {
                    UnitDatabaseTableMeta table = null;
                    // Every Table needs a Name; tables are registered globally under that name.
                    string name = tableNode.Element("Name").Value;
                    // Table names are global across devices. When a name is already registered,
                    // that table is skipped and the later tables in this file are still loaded.
                    if (UnitDatabaseTableMetas.GetDatabaseTableMeta(name) != null)
                    {
                        continue;
                    }
                    // Columns must exist, and so must its Identity child. A missing one throws,
                    // and LoadDevMeta's catch then stops the table step.
                    var columnNodes = from col in tableNode.Element("Columns").Elements("DataItem")
                                      select col;
                    List<ColumnMeta> columnMetas = new List<ColumnMeta>();

                    //Add identiy
                    XElement identityNode = tableNode.Element("Columns").Element("Identity");
                    // The identity column is added without any existence or name check, and it
                    // never carries a permission flag.
                    columnMetas.Add(new ColumnMeta
                    {
                        ParamIndex = Convert.ToInt32(identityNode.Element("Index").Value, 16)
                    });

                    foreach (var col in columnNodes)
                    {
                        int index = Convert.ToInt32(col.Element("Index").Value, 16);
                        // 0xFFFF is let through even though the protocol has no parameter with
                        // that index. It is added below with no name check.
                        if (protMeta.IsParamExisting((UInt16)index) || index == 0xFFFF)
                        {
                            if (index != 0xFFFF)
                            {
                                ParamItemMeta name2 = protMeta.GetParamItemMeta((UInt16)index);
                                if (name2 != null)
                                {
                                    if (name2.IsBits || name2.IsCombine || name2.IsCombineData)
                                    {
                                        // For bit and combined parameters, the sub-field is picked
                                        // by the low byte of the index modulo 8. For example
                                        // 0x030B has low byte 0x0B = 11, and 11 % 8 = 3, so offset
                                        // 3 in ValueFields[0] must carry a name.
                                        byte bitIndex = (byte)(((int)index & 0xFF) % 8);
                                        // ValueFields is only ever set as a non-empty list, so
                                        // checking it for null is enough before reading element 0.
                                        if (name2.ValueFields != null &&
                                            name2.ValueFields[0] != null &&
                                            name2.ValueFields[0].ContainsKey((int)bitIndex))
                                        {
                                            string subName = name2.ValueFields[0][(int)bitIndex];
                                            if (subName != null && subName != String.Empty && subName.Length != 0)
                                            {
                                                columnMetas.Add(new ColumnMeta
                                                {
                                                    ParamIndex = index,
                                                    IsTopSecret = col.Element("Permission") == null ? false : true,
                                                });
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Ordinary parameters qualify as columns only when their
                                        // resolved display Name is non-empty.
                                        string subName = name2.Name;
                                        if (subName != null && subName != String.Empty && subName.Length != 0)
                                        {
                                            columnMetas.Add(new ColumnMeta
                                            {
                                                ParamIndex = index,
                                                IsTopSecret = col.Element("Permission") == null ? false : true,
                                            });
                                        }
                                    }
                                }
                            }
                            else
                            {
                                columnMetas.Add(new ColumnMeta
                                {
                                    ParamIndex = index,
                                    IsTopSecret = col.Element("Permission") == null ? false : true,
                                });
                            }
                        }
                    }
                    // A count of 1 means only the identity column survived, so the table is
                    // skipped and never registered.
                    if (columnMetas.Count == 0 || columnMetas.Count == 1)
                    {
                        continue;
                    }
                    else
                    {
                        table = new UnitDatabaseTableMeta(protMeta, AppConfig.LanguageId);
                        table.Name = name;
                        table.ColumnMetas = columnMetas;
                        // The address range is decimal and inclusive: BeginAddr 1 and EndAddr 4
                        // give {1, 2, 3, 4}. If BeginAddr is greater than EndAddr the set is
                        // empty.
                        int start = Convert.ToInt32(tableNode.Element("BeginAddr").Value);
                        int end = Convert.ToInt32(tableNode.Element("EndAddr").Value);
                        HashSet<int> addrs = new HashSet<int>();
                        for (int addr = start; addr <= end; addr++)
                        {
                            addrs.Add(addr);
                        }

                        table.Addrs = addrs;
                    }

                    if (table != null)
                    {
                        // Registered both in the global registry, which blocks the same name in
                        // later files, and on this device's own list.
                        UnitDatabaseTableMetas.AddDatabaseTableMeta(name, table);
                        devMeta.TableMetas.Add(table);
                    }

                }
            }
        }

        /// <summary>
        /// Builds one LayerMeta per Layer under CurveUI. The result is an empty list when CurveUI
        /// is absent.
        /// </summary>
        static List<LayerMeta> LoadLayerMeta(XElement root, ProtocolMeta protMeta)
        {
            List<LayerMeta> layerMetas = new List<LayerMeta>();
            var curveNode = root.Element("CurveUI");
            if (curveNode != null)
            {
                foreach (var layer in curveNode.Elements("Layer"))
                {

                    // Every Layer needs a Filters element. Its Index children are hexadecimal
                    // parameter indexes.
                    var paramIndexItems = from items in layer.Element("Filters").Elements("Index")
                                          select items;
                    HashSet<int> paramIndexs = new HashSet<int>();

                    foreach (var index in paramIndexItems)
                    {
                        int indexValue = Convert.ToInt32(index.Value, 16);
                        // Indexes the template protocol does not contain are dropped. Repeats
                        // collapse because Filters is a HashSet.
                        if (protMeta.IsParamExisting((UInt16)indexValue))
                        {
                            paramIndexs.Add(indexValue);
                        }
                    }

                    // Colour values are parsed as hexadecimal. Eight digits with the top bit set
                    // give a negative int, e.g. "FF000000" becomes -16777216. The scale values are
                    // decimal.
                    layerMetas.Add(new LayerMeta
                    {
                        Name = layer.Element("Name").Value,
                        IsVisible = Convert.ToBoolean(layer.Element("IsVisible").Value),
                        Background = Convert.ToInt32(layer.Element("Background").Value, 16),
                        GridlineColor = Convert.ToInt32(layer.Element("GridlineColor").Value, 16),
                        MaxScale = Convert.ToInt32(layer.Element("MaxScale").Value),
                        MinScale = Convert.ToInt32(layer.Element("MinScale").Value),
                        ScaleStep = Convert.ToInt32(layer.Element("ScaleStep").Value),
                        Foreground = Convert.ToInt32(layer.Element("Foreground").Value, 16),
                        HasBackgound = Convert.ToBoolean(layer.Element("HasBackground").Value),
                        HasGridline = Convert.ToBoolean(layer.Element("HasGridline").Value),
                        OriginYOffsetBase =
                            layer.Element("OriginYOffsetBase") != null ?
                            Convert.ToInt32(layer.Element("OriginYOffsetBase").Value) : 0,
                        Filters = paramIndexs,
                    });
                }
            }
            return layerMetas;
        }

        /// <summary>
        /// Returns null unless both CurveUI and its XPlane child exist. Inside XPlane every element
        /// is required; colours are hexadecimal and spans and offsets are decimal.
        /// </summary>
        static XPlaneMeta LoadXPlaneMeta(XElement root, ProtocolMeta protMeta)
        {
            XElement curveNode = root.Element("CurveUI");
            if (curveNode != null)
            {
                XElement xNode = curveNode.Element("XPlane");
                if (xNode != null)
                {
                    return new XPlaneMeta
                    {
                        Background = Convert.ToInt32(xNode.Element("Background").Value, 16),
                        XSpan = Convert.ToInt32(xNode.Element("XSpan").Value),
                        YSpan = Convert.ToInt32(xNode.Element("YSpan").Value),
                        Foreground = Convert.ToInt32(xNode.Element("Foreground").Value, 16),
                        GridlineColor = Convert.ToInt32(xNode.Element("GridlineColor").Value, 16),
                        AxisSpan = Convert.ToInt32(xNode.Element("AxisSpan").Value),
                        OriginXOffset = Convert.ToInt32(xNode.Element("OriginXOffset").Value),
                        TextOffset = Convert.ToInt32(xNode.Element("TextOffset").Value),
                        HasGridline = Convert.ToBoolean(xNode.Element("HasGridline").Value),
                    };
                }
            }
            return null;
        }

        /// <summary>
        /// Returns null when the DevTreePane element is missing. Otherwise only Visibility is read,
        /// and its text must be "true" or "false".
        /// </summary>
        static DevTreePaneMeta LoadDevTreeRawInfo(XElement root, ProtocolMeta protMeta)
        {
            DevTreePaneMeta dataPaneInfo = new DevTreePaneMeta();
 
            var paneNode = root.Element("DevTreePane");
            if (paneNode == null)
            {
                return null;
            }

            if (Convert.ToBoolean(paneNode.Element("Visibility").Value) == true)
            {
                dataPaneInfo.Visibility = Visibility.Visible;
            }
            else
            {
                dataPaneInfo.Visibility = Visibility.Collapsed;
            }
 
            return dataPaneInfo;
        }

        /// <summary>
        /// Builds a data pane from the element named paneName, or returns null when that element is
        /// absent. Items are filtered against the template protocol and de-duplicated by display
        /// name.
        /// </summary>
        static MidDataPaneMeta LoadDataPaneRawInfo(XElement root, ProtocolMeta protMeta, string paneName, bool isRegistered)
        {
            MidDataPaneMeta dataPaneInfo = new MidDataPaneMeta(isRegistered);
            HashSet<string> paramNames = new HashSet<string>();
            var paneNode = root.Element(paneName);
            if (paneNode == null)
            {
                return null;
            }

            if (Convert.ToBoolean(paneNode.Element("Visibility").Value) == true)
            {
                dataPaneInfo.Visibility = Visibility.Visible;
            }
            else
            {
                dataPaneInfo.Visibility = Visibility.Collapsed;
            }
            // A pane built here always has exactly one sub-area.
            dataPaneInfo.SubAreaCount = 1;

            string headerRef = paneNode.Element("Header").Value;
            String header = AppResourcesDic.TryFindResource(headerRef);
            // The header falls back to the raw key text when AppResourcesDic yields null for it.
            dataPaneInfo.Header = header == null ? headerRef : header;
            // MetaKey links the pane to the template ProtocolMeta. protMeta must not be null once
            // the pane element exists.
            dataPaneInfo.MetaKey = protMeta.Key;

            int beginCurveAddr = Convert.ToInt32(paneNode.Element("BeginCurveAddr").Value);
            int endCurveAddr = Convert.ToInt32(paneNode.Element("EndCurveAddr").Value);
            // Both address ranges are decimal and inclusive. BeginCurveAddr 2 and EndCurveAddr 3
            // add 2 and 3, and a reversed range adds nothing.
            for (int addr = beginCurveAddr; addr <= endCurveAddr; addr++)
            {
                dataPaneInfo.DevCurveAddrs.Add(addr);
            }

            int beginDevAddr = Convert.ToInt32(paneNode.Element("BeginDevAddr").Value);
            int endDevAddr = Convert.ToInt32(paneNode.Element("EndDevAddr").Value);
            for (int addr = beginDevAddr; addr <= endDevAddr; addr++)
            {
                dataPaneInfo.DevAddrs.Add(addr);
            }

            var dataItems = from it in paneNode.Element("DataItems").Elements("DataItem")
                            select it;
            // paramCount advances only when an item is kept, so DispItems keys run 0, 1, 2 … with
            // no gaps.
            int paramCount = 0;
            foreach (var item in dataItems)
            {
                int index = Convert.ToInt32(item.Element("Index").Value, 16);
                // An item is skipped when the template has no ParamItemMeta for it, when its label
                // name is empty, or when IsParamExisting rejects it.
                if (protMeta.GetParamItemMeta((UInt16)index) == null)
                {
                    continue;
                }

                ParamLabelInfo paramItem = protMeta.GetParamLabelInfo((UInt16)index);
                if (paramItem.Name == null || paramItem.Name == String.Empty || paramItem.Name.Length == 0)
                {
                    continue;
                }
                if (protMeta.IsParamExisting((UInt16)index) == false)
                {
                    continue;
                }
                string name = paramItem.Name;
                // The first item with a given display name wins. For items 0x101 "Temp", 0x102
                // "Temp" and 0x103 "Fan", the result is {0: 0x101, 1: 0x103}.
                if (paramNames.Contains(name) == false)
                {
                    dataPaneInfo.DispItems.Add(paramCount, index);
                    paramNames.Add(name);
                    paramCount += 1;
                }
            }
            return dataPaneInfo;
        }

        /// <summary>
        /// Builds the left pane from the element named paneName, or returns null when that element
        /// is absent. Unlike LoadDataPaneRawInfo it reads no curve addresses, checks no names and
        /// does no de-duplication by name.
        /// </summary>
        static LeftDataPaneMeta LoadLeftPaneRawInfo(XElement root, ProtocolMeta protMeta, string paneName, bool isRegistered)
        {
            LeftDataPaneMeta dataPaneInfo = new LeftDataPaneMeta(isRegistered);
            var paneNode = root.Element(paneName);
            if (paneNode == null)
            {
                return null;
            }

            bool isv = Convert.ToBoolean(paneNode.Element("Visibility").Value);
            dataPaneInfo.Visibility = isv == true ? Visibility.Visible : Visibility.Collapsed;

            string headerRef = paneNode.Element("Header").Value;
            String header = AppResourcesDic.TryFindResource(headerRef);
            dataPaneInfo.Header = header == null ? headerRef : header;

            dataPaneInfo.MetaKey = protMeta.Key;

            // The device address range is decimal and inclusive; a reversed range adds no
            // addresses.
            int beginDevAddr = Convert.ToInt32(paneNode.Element("BeginDevAddr").Value);
            int endDevAddr = Convert.ToInt32(paneNode.Element("EndDevAddr").Value);
            for (int addr = beginDevAddr; addr <= endDevAddr; addr++)
            {
                dataPaneInfo.DevAddrs.Add(addr);
            }

            var dataItems = from it in paneNode.Element("DataItems").Elements("DataItem")
                            select it;
            HashSet<int> displayedParamIndexs = new HashSet<int>();
            foreach (var item in dataItems)
            {
                int index = Convert.ToInt32(item.Element("Index").Value, 16);
                // Only parameters that the template protocol contains are shown. Their hexadecimal
                // indexes are added in document order.
                if (protMeta.IsParamExisting((UInt16)index) == false)
                {
                    continue;
                }
                dataPaneInfo.DispItems.Add(index);
            }
            return dataPaneInfo;
        }
    }
}
