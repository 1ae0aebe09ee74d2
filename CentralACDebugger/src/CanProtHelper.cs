/*
 * Reads two kinds of XML metadata into in-memory models: CAN protocol metadata into a
 * ProtocolMeta, and device metadata into a DeviceMeta plus a TextUIMeta. Either kind can come from
 * an embedded resource in the CXRes assembly or from a file on disk. Load first fills the static
 * ConvertRules registry from the protocol file, then builds one ParamItemMeta per parameter and
 * registers a codec for it in the ProtocolMeta. LoadDevMeta finds a protocol template through
 * ProtocolMetas, using nearest-version fallback. Every later section it reads (database tables and
 * UI panes) is then filtered against that template, so the protocol metadata must already be
 * findable through ProtocolMetas. Database tables are also registered in the shared
 * UnitDatabaseTableMetas registry.
 */
using System;
using System.Reflection;
using System.IO;
using System.Xml.Linq;
using System.Xml;
using System.Windows;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Diagnostics;
using InterfaceLib;

namespace CentralACDebugger
{
    /// <summary>
    /// Holds only static members and keeps no state of its own. The state it reads and writes lives
    /// in the static registries ConvertRules, ProtocolMetas and UnitDatabaseTableMetas, and in the
    /// objects passed in by the caller.
    /// </summary>
    public class CanProtHelper        
    {        
        #region methods
        /// <summary>
        /// When loadFromDll is true, canXmlName is used as the manifest resource name exactly as
        /// given; LoadDevMeta adds a "CXRes." prefix instead. When reading from disk, a missing
        /// file returns at once and leaves protParser untouched. Required elements are read through
        /// .Value with no null check, so a missing Version, DataType, RawDataType or Index element
        /// throws.
        /// </summary>
        public static void Load(bool loadFromDll, string canXmlName, ProtocolMeta protParser)
        {           
            XElement canRoot = null;
            if (loadFromDll)
            {
                // GetManifestResourceStream returns null for an unknown resource name, so a wrong
                // name makes the following doc.Load fail instead of returning quietly as the file
                // path does.
                Assembly curAssem = Assembly.Load("CXRes");
                Stream stream = curAssem.GetManifestResourceStream(canXmlName);
                XmlDocument doc = new XmlDocument();
                doc.Load(stream);
                // The XmlDocument only does the loading from the stream; its InnerXml is parsed
                // again so that the rest of the method can use the same XElement API as the file
                // path.
                canRoot = XElement.Parse(doc.InnerXml);
            }
            else
            {
                if (!File.Exists(canXmlName))
                    return;
                canRoot = XElement.Load(canXmlName);
            }
            AppDebugInfoHelper.WriteLine("Load protocol Meta File:" + canXmlName);
            // Catagory and Id are fixed values for every protocol file read here; only Version
            // comes from the XML.
            protParser.Catagory = "CAN";
            protParser.Id = "*";
            protParser.Version = canRoot.Element("Version").Value;
            // The ConvertRules section is optional. A rule whose Name is not one of the five
            // listed cases is silently ignored, and each convertor that is created gets the shared
            // AppConfig.ConvertingInfo.
            if (canRoot.Element("ConvertRules") != null)
            {
                // Rules are read before any parameter, so that the Convertor and Bluror names in
                // the NameParam entries below can be resolved by name from the same registry.
                foreach (XElement it in from XElement items in canRoot.Element("ConvertRules").Elements("Rule") select items)
                {
                    string paramName = it.Element("Name").Value;
                    switch (paramName)
                    {
                        case "CeVsFa":
                            ConvertRules.Add(paramName, new CeVsFaConvertor(AppConfig.ConvertingInfo));
                            break;
                        case "kWVskBtuh":
                            ConvertRules.Add(paramName, new KWVsKBtuConvertor(AppConfig.ConvertingInfo));
                            break;
                        case "kPaVsinWG":
                            ConvertRules.Add(paramName, new KPaVsInWGConvertor(AppConfig.ConvertingInfo));
                            break;
                        case "CeVskPa":
                            ConvertRules.Add(paramName, new CeVskPaConvertor(AppConfig.ConvertingInfo));
                            break;
                        case "Blur":
                            ConvertRules.Add(paramName, new BlurConvertor(AppConfig.ConvertingInfo));
                            break;
                    }
                }
            }
            // Each AnonymousParam describes a bit range (BeginIndex to EndIndex) inside data type
            // DTNO. It is always decoded with a BitParam, whatever its RawDataType element says,
            // and no name, unit or values are read for it.
            foreach (XElement it in from XElement param in canRoot.Elements("AnonymousParam") select param)
            {
                ParamItemMeta paramMeta = new ParamItemMeta();
                paramMeta.DTNO = Convert.ToByte(it.Element("DataType").Value);
                paramMeta.BeginIndex = Convert.ToByte(it.Element("BeginIndex").Value);
                paramMeta.EndIndex = Convert.ToByte(it.Element("EndIndex").Value);
                paramMeta.RawDataType = it.Element("RawDataType").Value;
                
                UInt8Param param = new UInt8Param();
                if (protParser != null)
                {
                   protParser.SetIRawDataCodec(paramMeta.DTNO , paramMeta.Index , new BitParam(paramMeta ));
                }
                
            }
            // Each NameParam becomes one fully described parameter. DataType and Index go through
            // Convert.ToByte as decimal text, so a value above 255 throws OverflowException. The
            // optional flags keep the ParamItemMeta defaults when their elements are absent.
            foreach (XElement it in from XElement param in canRoot.Elements("NameParam") select param)
            {
                ParamItemMeta paramMeta = new ParamItemMeta();
                paramMeta.DTNO = Convert.ToByte(it.Element("DataType").Value);
                paramMeta.RawDataType = it.Element("RawDataType").Value;
                paramMeta.Index = Convert.ToByte(it.Element("Index").Value);
                XElement cur = it.Element("IsEnum");
                if (cur != null)
                    paramMeta.IsEnum = Convert.ToBoolean(cur.Value);
                cur = it.Element("Multi");
                if (cur != null)
                    paramMeta.IsMultiValueCollection = Convert.ToBoolean(cur.Value);
                cur = it.Element("IsLanguageNeutral");
                if (cur != null)
                    paramMeta.IsLanguageNeutral = Convert.ToBoolean(cur.Value);

                cur = it.Element("Unit");
                if (cur != null)
                    paramMeta.Unit = cur.Value;
                // Convertor and Bluror are both resolved by rule name through the ConvertRules
                // registry filled above.
                cur = it.Element("Convertor");
                if (cur != null)
                    paramMeta.IXConvertor = ConvertRules.GetConvertor(cur.Value);
                cur = it.Element("Bluror");
                if (cur != null)
                    paramMeta.BlurConvertor = ConvertRules.GetConvertor(cur.Value);
                // RefrenceName keeps the raw XML key, while Name gets the localized text. Name
                // falls back to the raw key when the resource lookup gives an empty string.
                cur = it.Element("Name");
                if (cur != null)
                {
                    paramMeta.RefrenceName = cur.Value;
                    paramMeta.Name = AppResourcesDic.TryFindResource(cur.Value);
                    if (paramMeta.Name == string.Empty)
                        paramMeta.Name = cur.Value;
                }
                // Values builds two maps keyed by the Offset, parsed as hex (Offset "0A" becomes
                // 10): padded holds the localized text with a fallback to the raw name, and nopad
                // holds the raw name. A Value without a Name child is skipped entirely. A repeated
                // offset makes Dictionary.Add throw ArgumentException.
                cur = it.Element("Values");
                if (cur != null)
                {

                    // ValueFields is a list, but at most one dictionary is ever added here;
                    // readers such as LoadDatabaseMeta use element [0].
                    List<Dictionary<Int32, string>> valuePairs = new  List<Dictionary<Int32, string>>();
                    Dictionary<Int32, string> nopad = new Dictionary<Int32, string>();
                    Dictionary<Int32, string> padded = new Dictionary<Int32, string>();

                    // BoolDispContents is created only for bit parameters, so for every other raw
                    // type it keeps its default value.
                    if (paramMeta.RawDataType == "bits")
                    {
                        paramMeta.BoolDispContents = new Dictionary<Int32, string[]>();
                    }
                    foreach (XElement itValue in it.Element("Values").Elements("Value"))
                    {
                        if (itValue.Element("Name") != null)
                        {
                            string value = itValue.Element("Name").Value;
                            string pvalue = AppResourcesDic.TryFindResource(value);
                            // Both null and empty results count as a failed lookup here, so either
                            // one falls back to the raw name.
                            if (pvalue != null && pvalue != string.Empty)
                                padded.Add(Convert.ToInt32(itValue.Element("Offset").Value, 16), pvalue);
                            else
                                padded.Add(Convert.ToInt32(itValue.Element("Offset").Value, 16), value);
                            nopad.Add(Convert.ToInt32(itValue.Element("Offset").Value, 16), value);
                            // For a bit parameter, a True/False pair gives the display text for
                            // the two states of that bit: index 0 holds the False text and index 1
                            // the True text. Both elements must be present or no entry is added.
                            // For example, Offset "3" with False "Off" and True "On" gives
                            // BoolDispContents[3] = {"Off", "On"}, or the localized texts when
                            // they are found.
                            if (paramMeta.RawDataType == "bits")
                            {
                                XElement trues = itValue.Element("True");
                                XElement falses = itValue.Element("False");
                                if (trues != null && falses != null)
                                {
                                    string[] values = new string[2];
                                    string test = AppResourcesDic.TryFindResource(falses.Value);
                                    if (test != string.Empty)
                                        values[0] = test;
                                    else
                                        values[0] = falses.Value;
                                    test = string.Empty;
                                    test = AppResourcesDic.TryFindResource(trues.Value);
                                    if (test != string.Empty)
                                        values[1] = test;
                                    else
                                        values[1] = trues.Value;
                                    paramMeta.BoolDispContents.Add(Convert.ToInt32(itValue.Element("Offset").Value, 16), values);
                                }
                            }
                        }
                    }
                    // padded is non-empty exactly when at least one Value had a Name. Only then
                    // are ValueFields and RefrenceValueFields set, and the two share the same
                    // offset keys. With no named values both stay unset.
                    if (padded.Count > 0)
                        valuePairs.Add(padded);
                    if (valuePairs.Count > 0)
                    {
                        paramMeta.ValueFields = valuePairs;
                        paramMeta.RefrenceValueFields = nopad;
                    }                        
                }
                // Maps the RawDataType text to its codec class. An unknown text leaves param null,
                // and that parameter is then not registered, even though its meta was built.
                // "bits" is the only case that sets IsBits, which LoadDatabaseMeta later checks to
                // choose its per-bit name lookup.
                IRawDataCodec param = null;
                switch (paramMeta.RawDataType)
                {
                    case "bits":
                        paramMeta.IsBits = true;
                        param = new BitParam(paramMeta);
                        break;
                    case "uint8":
                        param = new UInt8Param(paramMeta);
                        break ;
                    case "uint16":
                        param = new UInt16Param(paramMeta);
                        break;
                    case "uint16DecimalsDevide256":
                        param = new UInt16DecimalsDevide256Param(paramMeta);
                        break;
                    case "uint16multi256":
                        param = new UInt16Multi256Param(paramMeta);
                        break;
                    case "uint16Multi10":
                        param = new UInt16Multi10Param(paramMeta);
                        break;
                    case "uint16Multi1000":
                        param = new UInt16Multi1000Param(paramMeta);
                        break;
                    case "uint16Minus32768Multi10":
                        param = new UInt16Minus32768Multi10Param(paramMeta);
                        break;
                    case "uint16Minus32768Multi1000":
                        param = new UInt16Minus32768Multi1000Param(paramMeta);
                        break;
                    case "uint16Int":
                        param = new UInt16IntParam(paramMeta);
                        break;
                    case "uint32":
                        param = new UInt32Param(paramMeta);
                        break;
                    case "cfloat16base10":
                        param = new CFloatParam16Base10(paramMeta);
                        break;
                    case "cfloat16base256":
                        param = new CFloatParamBase256(paramMeta);
                        break;
                    case "cfloat8base10":
                        param = new CFloatParam8Base10(paramMeta);
                        break;
                    case "uint8M2":
                        param = new UInt8Multi2Param(paramMeta);
                        break;
                    case "uint8Devide2":
                        param = new UInt8Devide2Param(paramMeta);
                        break;
                    case "ubytes6":
                        param = new UBytes6Param(paramMeta);
                        break;
                    case "uint8Minus100":
                        param = new UInt8Minus100Param(paramMeta);
                        break;
                    case "uint16Devide10":
                        param = new UInt16Devide10Param(paramMeta);
                        break;
                    case "uint16Devide100":
                        param = new UInt16Devide100Param(paramMeta);
                        break;
                    case "uint16Minus1000Devide10":
                        param = new UInt16Minus1000Devide10Param(paramMeta);
                        break;
                    case "uint16Devide3600":
                        param = new UInt16Devide3600Param(paramMeta);
                        break;
                        
                }
                if (protParser != null)
                {
                    // Codecs are keyed by data type number and index, the same pair used for the
                    // override key in LoadDevMeta.
                    if(param != null)
                        protParser.SetIRawDataCodec(paramMeta.DTNO, paramMeta.Index, param);
                }
              }  
            return;                      
        }

        /// <summary>
        /// Looks for the exact template version first, then searches upward from protTemplateVer+1
        /// to 255, then downward to 0. For example, if 5 is requested and only 3 and 7 exist, 7 is
        /// returned, because the upward search runs first. A request above 255 skips the upward
        /// loop, and a negative request gets only the exact lookup.
        /// </summary>
        protected static ProtocolMeta FindAvailableProtMeta(string protType, string id, int protTemplateVer)
        {            
            ProtocolMeta protMeta = ProtocolMetas.GetProtocolMeta(protType, id, protTemplateVer.ToString());
            if (protMeta != null)
                return protMeta;
            for (int j = protTemplateVer + 1; j < 256; j++)
            {
                protMeta = ProtocolMetas.GetProtocolMeta(protType, id, j.ToString());
                if (protMeta != null)
                {
                    // The fallback log records the version key that was actually used, so a
                    // mismatch between the device file and the loaded protocols can be traced.
                    AppDebugInfoHelper.WriteLine(string.Format("{0}:Exactly matched protMeta is not existing .Used protMeta key :{1}_{2}_{3}! Dev id is{2},TemplateVer is {3}", System.DateTime.Now.ToString(), protType, id, j, id, protTemplateVer));
                    return protMeta;
                }
            }
            for (int j = protTemplateVer - 1; j >= 0; j--)
            {
                protMeta = ProtocolMetas.GetProtocolMeta(protType, id, j.ToString());
                if (protMeta != null)
                {
                    AppDebugInfoHelper.WriteLine(string.Format("{0}:Exactly matched protMeta is not existing .Used protMeta key :{1}_{2}_{3}! Dev id is{2},TemplateVer is {3}", System.DateTime.Now.ToString(),protType, id, j, id, protTemplateVer));
                    return protMeta;
                }
            }
            // On reaching this point every lookup has returned null, so the method logs the miss
            // and returns null.
            AppDebugInfoHelper.WriteLine(string.Format("{0}:Exactly matched protMeta is not existing . Unused protMeta key :{1}_{2}_{3}! Dev id is{2},TemplateVer is {3}", System.DateTime.Now.ToString(), protType, id, protTemplateVer, id, protTemplateVer));
            return protMeta;
           
        }

        /// <summary>
        /// Reads device metadata into devMeta and the pane layouts into textUIInfo. When
        /// loadFromDll is true, the resource name is devIdXmlName with "CXRes." in front. A missing
        /// file returns before anything is changed.
        /// </summary>
        public static void LoadDevMeta(bool loadFromDll, string devIdXmlName, DeviceMeta devMeta, TextUIMeta textUIInfo)
        {            
            XElement devRoot = null;
            if (loadFromDll)
            {
                Assembly curAssem = Assembly.Load("CXRes");
                Stream stream = curAssem.GetManifestResourceStream("CXRes." + devIdXmlName);
                XmlDocument doc = new XmlDocument();
                doc.Load(stream);
                devRoot = XElement.Parse(doc.InnerXml);
            }
            else
            {
                if (!File.Exists(devIdXmlName))
                    return;
                // The catch only rethrows, so XML parse errors reach the caller unchanged.
                try
                {
                    devRoot = XElement.Load(devIdXmlName);
                }
                catch (Exception)
                {
                    throw;
                }
            }
            AppDebugInfoHelper.WriteLine("Load Dev Meta File:" + devIdXmlName);
            //填关联协议模板
            ProtocolMeta protMeta = null;
            
            //加载关联的协议
            XElement tempPro = devRoot.Element("TemplateProtocol");
            // TemplateProtocol/Version must be integer text, because it goes through
            // Convert.ToInt32. If no protocol is found and devMeta has no template yet, the method
            // returns with only TemplateVersion set. A template that devMeta already holds always
            // wins over the one just found, and protMeta is then pointed at it for all the loading
            // below.
            if (tempPro != null)
            {
                string outDevId = tempPro.Element("Id").Value;
                string proptpSubCatagory = tempPro.Element("Type").Value; 
                devMeta.TemplateVersion = tempPro.Element("Version").Value;
                protMeta = FindAvailableProtMeta(proptpSubCatagory, outDevId, Convert.ToInt32(devMeta.TemplateVersion));
                if (protMeta == null && devMeta.TemplateProtocol == null)
                {
                    return;
                }
                if (devMeta.TemplateProtocol == null)
                    devMeta.TemplateProtocol = protMeta;
                protMeta = devMeta.TemplateProtocol;
            }                       
            if (devRoot.Element("DevIds") != null)
            {
                // Ids are appended to whatever devMeta already holds; nothing is cleared first.
                foreach (XElement it in from XElement id in devRoot.Element("DevIds").Elements("DevId") select id)
                {
                    devMeta.Ids.Add(it.Value);
                }
            }
            if (devRoot.Element("IsShowOneOutdoor") != null)
                devMeta.IsShowOneOutdoor = (bool)devRoot.Element("IsShowOneOutdoor");
            devMeta.DevVersion = devRoot.Element("DevVersion").Value;
            // DevVersion and IsStandaloneUI are required. UIKey is required only when
            // IsStandaloneUI is true.
            devMeta.IsStandaloneUI = Convert.ToBoolean(devRoot.Element("IsStandaloneUI").Value);
            if (devMeta.IsStandaloneUI)
                devMeta.UIKey = devRoot.Element("UIKey").Value;
            if (devRoot.Element("DispNamePrefix") != null)
            {
                string prefix = devRoot.Element("DispNamePrefix").Value;
                string t = AppResourcesDic.TryFindResource(prefix);
                // Here only a null lookup result falls back to the raw prefix text.
                devMeta.DispPrefix = t == null ? prefix : t;
            }
            if (devRoot.Element("AdjustedAddrBase") != null)
            {
                devMeta.AdjustedAddrBase = Convert.ToInt32(devRoot.Element("AdjustedAddrBase").Value);
            }
            if (devRoot.Element("DevGroupCat") != null)
            {
                string devCat = devRoot.Element("DevGroupCat").Value;
                // "IO" maps to IOController, so it is not an enum name. In the default branch,
                // Enum.TryParse is case-sensitive and also accepts numeric text; text it cannot
                // parse gives DevGroupCat.None.
                switch (devCat)
                {
                    case "AC":
                        devMeta.DeviceGroupCat = DevGroupCat.AC;
                        break;
                    case "BACNetGW":
                        devMeta.DeviceGroupCat = DevGroupCat.BACNetGW;
                        break;
                    case "ModbusGW":
                        devMeta.DeviceGroupCat = DevGroupCat.ModbusGW;
                        break;
                    case "IO":
                        devMeta.DeviceGroupCat = DevGroupCat.IOController;
                        break;
                    default:
                        // The other categories (ODU, IDU, System ...) are read by their names.
                        DevGroupCat namedCat;
                        devMeta.DeviceGroupCat = Enum.TryParse(devCat, out namedCat) ? namedCat : DevGroupCat.None;
                        break;
                }                
            }
            if (devRoot .Element("DevSummaryInfo")!= null && devRoot.Element("DevSummaryInfo").Element("DataItems") != null )
            {
                foreach (XElement item in from XElement items in devRoot.Element("DevSummaryInfo").Element("DataItems").Elements("DataItem") select items)
                {
                    // Index is hex text parsed into a ushort. An item with a Permission element is
                    // kept only when the debugger context is registered; an item without one is
                    // always kept.
                    ushort addr = Convert.ToUInt16(item.Element("Index").Value, 16);
                    XElement ppermission = item.Element("Permission");
                    if (ppermission == null || (ppermission != null && App.DbgContext.IsRegistered))
                        devMeta.DevSummaryInfo.Add((int)addr);
                }
            }
            // Overrides are processed only when at least one NameParam exists. Each is parsed like
            // a NameParam in Load, but RefrenceName and RefrenceValueFields are not filled, and
            // every Value must have a Name child.
            if (devRoot.Element("Overrides") != null && devRoot.Element("Overrides").Element("NameParam") != null)
            {
                foreach (XElement it in from XElement items in devRoot.Element("Overrides").Elements("NameParam") select items)
                {
                    ParamItemMeta paramMeta = new ParamItemMeta();
                    paramMeta.DTNO = Convert.ToByte(it.Element("DataType").Value);
                    paramMeta.RawDataType = it.Element("RawDataType").Value;
                    paramMeta.Index = Convert.ToByte(it.Element("Index").Value);
                    XElement cur = it.Element("IsEnum");
                    if (cur != null)
                        paramMeta.IsEnum = Convert.ToBoolean(cur.Value);
                    cur = it.Element("Multi");
                    if (cur != null)
                        paramMeta.IsMultiValueCollection = Convert.ToBoolean(cur.Value);
                    cur = it.Element("IsLanguageNeutral");
                    if (cur != null)
                        paramMeta.IsLanguageNeutral = Convert.ToBoolean(cur.Value);
                    cur = it.Element("Unit");
                    if (cur != null)
                        paramMeta.Unit = cur.Value;
                    cur = it.Element("Convertor");
                    if (cur != null)
                        paramMeta.IXConvertor = ConvertRules.GetConvertor(cur.Value);
                    cur = it.Element("Bluror");
                    if (cur != null)
                        paramMeta.BlurConvertor = ConvertRules.GetConvertor(cur.Value);
                    cur = it.Element("Name");
                    if (cur != null)
                    {
                        paramMeta.Name = AppResourcesDic.TryFindResource(cur.Value);
                        if (paramMeta.Name == string.Empty)
                            paramMeta.Name = cur.Value;
                    }
                    cur = it.Element("Values");
                    if (cur != null)
                    {
                        
                        List<Dictionary<Int32, string>> valuePairs = new List<Dictionary<Int32, string>>();
                        Dictionary<Int32, string> padded = new Dictionary<Int32, string>();
                        if (paramMeta.RawDataType == "bits")
                        {
                            paramMeta.BoolDispContents = new Dictionary<Int32, string[]>();
                        }
                        foreach (XElement itValue in it.Element("Values").Elements("Value"))
                        {
                            string test = AppResourcesDic.TryFindResource(itValue.Element("Name").Value);
                            if (test != null && test != string.Empty)
                                padded.Add(Convert.ToInt32(itValue.Element("Offset").Value, 16), test);
                            else
                                padded.Add(Convert.ToInt32(itValue.Element("Offset").Value, 16), itValue.Element("Name").Value);
                            if (paramMeta.RawDataType == "bits")
                            {
                                XElement trues = itValue.Element("True");
                                XElement falses = itValue.Element("False");
                                if (trues != null && falses != null)
                                {
                                    string[] values = new string[2];
                                    string ptest = AppResourcesDic.TryFindResource(falses.Value);
                                    if (ptest != string.Empty)
                                        values[0] = ptest;
                                    else
                                        values[0] = falses.Value;
                                    ptest = string.Empty;
                                    ptest = AppResourcesDic.TryFindResource(trues.Value);
                                    if (ptest != string.Empty)
                                        values[1] = ptest;
                                    else
                                        values[1] = trues.Value;
                                    paramMeta.BoolDispContents.Add(Convert.ToInt32(itValue.Element("Offset").Value, 16), values);
                                }
                            }
                        }
                        if (padded.Count > 0)
                            valuePairs.Add(padded);
                        if (valuePairs.Count > 0)
                            paramMeta.ValueFields = valuePairs;
                    }
                    // The key packs the data type into the high byte and the index into the low
                    // byte. For example, DTNO 2 and Index 5 give 0x0205, which is 517.
                    devMeta.Overrides.Add((paramMeta.DTNO << 8) + paramMeta.Index , paramMeta);
                }
            }

            #region 加载颠倒显示的开关量列表
            if (devRoot.Element("DispInvertedBoolParam") != null)
            {
                foreach (XElement operate in from XElement items in devRoot.Element("DispInvertedBoolParam").Elements("Index") select items)
                {
                    // These indices are hex text parsed to int, in the same form as the DataItem
                    // indices.
                    devMeta.DispInvertedBoolParams.Add(Convert.ToInt32(operate.Value, 16));
                }
            }
            #endregion

            // A failure anywhere in the Database section is only traced, so the pane layouts below
            // still load. Tables registered before the failure stay registered.
            try
            {
                LoadDatabaseMeta(devRoot, protMeta, devMeta);
            }
            catch (Exception e)
            {
                Trace.WriteLine(e); 
            }

            
            // Each pane loader returns null when its element is absent. The two left panes use the
            // list-based loader; all the other panes use the position-keyed one. Registration
            // state decides whether Permission-marked items appear.
            textUIInfo.TopMidDataPaneInfo = LoadDataPaneRawInfo(devRoot, protMeta, "TopMidDataPane", App.DbgContext.IsRegistered);                 
            textUIInfo.LeftTopDataPaneInfo = LoadLeftPaneRawInfo(devRoot, protMeta, "LeftTopDataPane", App.DbgContext.IsRegistered);
            textUIInfo.BottomMidDataPaneInfo = LoadDataPaneRawInfo(devRoot, protMeta, "BottomMidDataPane" , App.DbgContext.IsRegistered);
            textUIInfo.WaterTankDataPaneInfo = LoadDataPaneRawInfo(devRoot, protMeta, "WaterTankDataPane", App.DbgContext.IsRegistered);
            textUIInfo.HotWaterProducerDataPaneInfo = LoadDataPaneRawInfo(devRoot, protMeta, "HotWaterProducerDataPane", App.DbgContext.IsRegistered);
            textUIInfo.LeftBottomDataPaneInfo = LoadLeftPaneRawInfo(devRoot, protMeta, "LeftBottomDataPane", App.DbgContext.IsRegistered);
            textUIInfo.MasterDataPaneInfo = LoadDataPaneRawInfo(devRoot, protMeta, "MasterDataPane", App.DbgContext.IsRegistered);
            textUIInfo.DevSummaryPaneInfo = LoadDataPaneRawInfo(devRoot, protMeta, "DevSummaryDataPane", App.DbgContext.IsRegistered);
            textUIInfo.StandaloneWindow = LoadDataPaneRawInfo(devRoot, protMeta, "Window", App.DbgContext.IsRegistered);
            textUIInfo.DevTreePaneInfo = LoadDevTreeRawInfo(devRoot , protMeta);
            textUIInfo.CurveLayerInfo = LoadLayerMeta(devRoot, protMeta);
            textUIInfo.XaixsPlaneInfo = LoadXPlaneMeta(devRoot, protMeta);
        }
        /// <summary>
        /// Each Layer requires Filters and all its style elements. Colour values are hex text, so
        /// "FF0000" becomes 16711680. Only filter indices that exist in the protocol are kept, and
        /// OriginYOffsetBase defaults to 0 when absent.
        /// </summary>
        private static List<LayerMeta> LoadLayerMeta(XElement root, ProtocolMeta protMeta)
        {
            List<LayerMeta> layerMetas = new List<LayerMeta>();
            XElement panes = root.Element("CurveUI");
            if (panes != null)
            {
                foreach (XElement pane in panes.Elements("Layer"))
                {
                    IEnumerable<XElement> filters = from XElement items in pane.Element("Filters").Elements("Index") select items;
                    HashSet<int> devPaneFilters = new HashSet<int>();
                    foreach (var item in filters)
                    {
                        int addr = Convert.ToInt32(item.Value, 16);
                        if (protMeta.IsParamExisting((ushort)addr))
                            devPaneFilters.Add(addr);
                    }
                    layerMetas.Add(new LayerMeta() 
                    {
                        Name = pane.Element("Name").Value , 
                        IsVisible = Convert.ToBoolean(pane.Element("IsVisible").Value),
                        Background = Convert.ToInt32(pane.Element("Background").Value , 16), 
                        GridlineColor = Convert.ToInt32(pane.Element("GridlineColor").Value , 16),
                        MaxScale = Convert.ToInt32(pane.Element("MaxScale").Value), 
                        MinScale = Convert.ToInt32(pane.Element("MinScale").Value), 
                        ScaleStep = Convert.ToInt32(pane.Element("ScaleStep").Value), 
                        Foreground = Convert.ToInt32(pane.Element("Foreground").Value , 16),                       
                        HasBackgound = Convert.ToBoolean(pane.Element("HasBackground").Value), 
                        HasGridline = Convert.ToBoolean(pane.Element("HasGridline").Value),
                        OriginYOffsetBase = pane.Element("OriginYOffsetBase") != null ? Convert.ToInt32(pane.Element("OriginYOffsetBase").Value):0,                         
                        Filters = devPaneFilters});    
                }
            }
            return layerMetas;
        }
        /// <summary>
        /// Returns null when there is no CurveUI element or it has no XPlane child. Otherwise every
        /// listed element is required, and the colours are parsed as hex.
        /// </summary>
        private static XPlaneMeta LoadXPlaneMeta(XElement root, ProtocolMeta protMeta)
        {
            XPlaneMeta planeMeta = null;            
            XElement panes = root.Element("CurveUI");
            if (panes != null)
            {
                XElement xplane = panes.Element("XPlane");
                if (xplane != null)
                {
                    return new XPlaneMeta()
                    { 
                        Background = Convert.ToInt32(xplane.Element("Background").Value , 16),
                        XSpan = Convert.ToInt32(xplane.Element("XSpan").Value),
                        YSpan = Convert.ToInt32(xplane.Element("YSpan").Value),
                        Foreground = Convert.ToInt32(xplane.Element("Foreground").Value , 16),
                        GridlineColor = Convert.ToInt32(xplane.Element("GridlineColor").Value , 16),
                        AxisSpan = Convert.ToInt32(xplane.Element("AxisSpan").Value),
                        OriginXOffset = Convert.ToInt32(xplane.Element("OriginXOffset").Value),
                        TextOffset = Convert.ToInt32(xplane.Element("TextOffset").Value),
                        HasGridline = Convert.ToBoolean(xplane.Element("HasGridline").Value)
                    };
                }
            }
            return planeMeta;
        }
        /// <summary>
        /// Returns null when DevTreePane is absent. Only the Visibility flag is read from it.
        /// </summary>
        private static DevTreePaneMeta LoadDevTreeRawInfo(XElement root, ProtocolMeta protMeta)
        {
            DevTreePaneMeta devTreeMeta = new DevTreePaneMeta();
            XElement devPane = root.Element("DevTreePane");
            if (devPane == null)
                return null;
            if (Convert.ToBoolean(devPane.Element("Visibility").Value))
                devTreeMeta.Visibility = Visibility.Visible;
            else
                devTreeMeta.Visibility = Visibility.Collapsed;

            return devTreeMeta;
        }
        /// <summary>
        /// Returns null when the pane element is absent. Visibility, Header, BeginDevAddr,
        /// EndDevAddr and DataItems are all required; SubAreaCount is optional.
        /// </summary>
        private static MidDataPaneMeta LoadDataPaneRawInfo(XElement root, ProtocolMeta protMeta, string paneName, bool isRegistered)
        {
            MidDataPaneMeta devPaneMeta = new MidDataPaneMeta(isRegistered);
            XElement devPane = root.Element(paneName);
            if (devPane == null)
                return null;
            HashSet<string> layers = new HashSet<string>();
            bool isVisi = Convert.ToBoolean(devPane.Element("Visibility").Value);
            devPaneMeta.Visibility = isVisi == true ? Visibility.Visible : Visibility.Collapsed;          

            #region 分区
            XElement subArea = devPane.Element("SubAreaCount");
            if (subArea != null)
            {
                devPaneMeta.SubAreaCount = Convert.ToInt32(subArea.Value);
            }
            #endregion

            #region 面板表头
            string header = devPane.Element("Header").Value;
            string test = AppResourcesDic.TryFindResource(header);
            // Only a null lookup result falls back to the raw header text.
            devPaneMeta.Header = test == null ? header : test;            
            devPaneMeta.MetaKey = protMeta.Key;
            #endregion

            #region DevAddresses
            // The address range is inclusive: Begin 1 and End 3 give the addresses 1, 2 and 3. An
            // End smaller than Begin gives no addresses.
            int beginDevAddr = Convert.ToInt32(devPane.Element("BeginDevAddr").Value);
            int endDevAddr = Convert.ToInt32(devPane.Element("EndDevAddr").Value);
            for (int i = beginDevAddr; i <= endDevAddr; i++)
            {
                devPaneMeta.DevAddrs.Add(i);
            }
            #endregion

            #region DispItems
            // DispItems maps the display position to the parameter address, in XML order. Items
            // are skipped when they are Permission-marked and the context is unregistered, when
            // they are unknown to the protocol, or when their label name is empty. An item whose
            // label name was already used is also skipped, so only the first one shows. The index
            // grows only when an item is added, so the keys stay contiguous. For example, with
            // three items where the second has an empty name, the keys are 0 and 1.
            IEnumerable<XElement> progCheckups = from it in devPane.Element("DataItems").Elements("DataItem") select it;
            int index = 0;
            foreach (XElement item in progCheckups)
            {
                int addr = Convert.ToInt32(item.Element("Index").Value, 16);
                XElement permission = item.Element("Permission");
                if (permission != null)
                {
                    if (permission != null && !isRegistered)
                        continue;
                }
                if (protMeta.GetParamItemMeta((ushort)addr) != null)
                {
                    ParamLabelInfo label = protMeta.GetParamLabelInfo((ushort)addr);
                    if (label.Name == null || label.Name == string.Empty || label.Name.Length == 0)
                        continue;
                    string layer = label.Name;
                    if (protMeta.IsParamExisting((ushort)addr) && !layers.Contains(layer))
                    {
                        devPaneMeta.DispItems.Add(index, addr);
                        layers.Add(layer);
                        ++index;
                    }
                }
            }
            #endregion
            return devPaneMeta;
        }
        /// <summary>
        /// Reads the same header, visibility and address range as LoadDataPaneRawInfo but no
        /// SubAreaCount. DispItems here is a flat list in XML order, filtered only by permission
        /// and by whether the parameter exists. Label names are not checked, and nothing is removed
        /// as a duplicate.
        /// </summary>
        private static LeftDataPaneMeta LoadLeftPaneRawInfo(XElement root, ProtocolMeta protMeta, string paneName , bool isRegistered)
        {
            LeftDataPaneMeta devPaneMeta = new LeftDataPaneMeta (isRegistered);            
            XElement devPane = root.Element(paneName);
            if (devPane == null)
                return null;
            bool isVisi = Convert.ToBoolean(devPane.Element("Visibility").Value);
            devPaneMeta.Visibility = isVisi == true ? Visibility.Visible : Visibility.Collapsed; 
            //面板表头
            string header = devPane.Element("Header").Value;
            string test = AppResourcesDic.TryFindResource(header);
            devPaneMeta.Header = test == null ? header : test;
            devPaneMeta.MetaKey = protMeta.Key;
            //DevAddresses
            int beginDevAddr = Convert.ToInt32(devPane.Element("BeginDevAddr").Value);
            int endDevAddr = Convert.ToInt32(devPane.Element("EndDevAddr").Value);
            for (int i = beginDevAddr; i <= endDevAddr; i++)
            {
                devPaneMeta.DevAddrs.Add(i);
            }
            //DispItems
            var displayAreas = from XElement items in devPane.Element("DataItems").Elements("DataItem") select items;            
            HashSet<int> temp = new HashSet<int>();
            foreach (XElement item in displayAreas)
            {
                int addr = Convert.ToInt32(item.Element("Index").Value, 16);
                XElement permission = item.Element("Permission");
                if (permission != null)
                {
                    if (permission != null && !isRegistered)
                        continue;
                }
                if (protMeta.IsParamExisting((ushort)addr))
                {
                    devPaneMeta.DispItems.Add(addr);
                }
            }
            return devPaneMeta;
        }

        /// <summary>
        /// Builds one column list per Table. The Identity column always comes first, and each
        /// DataItem column follows only if its parameter exists in the protocol or its index is
        /// 0xffff, which is kept without further checks. Permission on a column sets IsTopSecret.
        /// </summary>
        private static void LoadDatabaseMeta(XElement root, ProtocolMeta protMeta, DeviceMeta devMeta)
        {
            XElement tbls = root.Element("Database");            
            if (tbls != null)
            {                
                foreach (XElement tbl in from XElement tbl in tbls.Elements("Table") select tbl)
                {
                    UnitDatabaseTableMeta tableMeta = null;
                    string name = tbl.Element("Name").Value;
                    // A table name that is already registered is skipped, and later tables in the
                    // same file are still loaded.
                    if (UnitDatabaseTableMetas.GetDatabaseTableMeta(name) != null)
                        continue;
                    IEnumerable<XElement> cols = from XElement col in tbl.Element("Columns").Elements("DataItem") select col;
                    List<ColumnMeta> columns = new List<ColumnMeta>();
                    XElement first = tbl.Element("Columns").Element("Identity");
                    columns.Add(new ColumnMeta() { 
                        ParamIndex = Convert.ToInt32(first.Element("Index").Value, 16) });
                    foreach (XElement col in cols)
                    {
                        int paramIndex = Convert.ToInt32(col.Element("Index").Value, 16);
                        //bit类型位一致，需要对于指定位显示Name
                        if (protMeta.IsParamExisting((ushort)paramIndex) || paramIndex == 0xffff)
                        {
                            if (paramIndex != 0xffff)
                            {
                                ParamItemMeta tempParam = protMeta.GetParamItemMeta((ushort)paramIndex);
                                if (tempParam != null)
                                {
                                    if (tempParam.IsBits)
                                    {
                                        // For a bit parameter, the bit number is the low byte of
                                        // the index modulo 8. For example, 0x030B has low byte
                                        // 0x0B, which is 11, and 11 % 8 gives bit 3. The column is
                                        // kept only if ValueFields[0] has a non-empty name for
                                        // that bit; otherwise it is dropped.
                                        byte bitIndex = (byte)((paramIndex & 0xff) % 8);
                                        if (tempParam.ValueFields != null && tempParam.ValueFields[0] != null && tempParam.ValueFields[0].ContainsKey(bitIndex))
                                        {
                                            string bitDispName = tempParam.ValueFields[0][bitIndex];
                                            if (bitDispName == null || bitDispName == string.Empty || bitDispName.Length == 0)
                                                continue;
                                            else
                                            {
                                                columns.Add(new ColumnMeta() { ParamIndex = paramIndex,
                                                    IsTopSecret = col.Element("Permission") != null ? true : false });
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // A non-bit parameter needs a non-empty display Name, or
                                        // its column is dropped.
                                        string dispName = tempParam.Name;
                                        if (dispName == null || dispName == string.Empty || dispName.Length == 0)
                                            continue;
                                        else
                                        {
                                            columns.Add(new ColumnMeta()
                                            {
                                                ParamIndex = paramIndex,
                                                IsTopSecret = col.Element("Permission") != null ? true : false 
                                            });
                                        }
                                    }
                                }
                            }
                            else
                                columns.Add(new ColumnMeta()
                                {
                                    ParamIndex = paramIndex,
                                    IsTopSecret = col.Element("Permission") != null ? true : false 
                                });
                        }
                    }
                
                    // A table needs at least one column besides Identity; otherwise it is neither
                    // created nor registered.
                    if (columns.Count != 0 && columns.Count != 1)
                    {
                        tableMeta = new
                       UnitDatabaseTableMeta(protMeta, DebuggerContext.guid, AppConfig.LanguageId);
                        tableMeta.Name = name;
                        tableMeta.ColumnMetas = columns;
                        // BeginAddr and EndAddr are decimal text and form an inclusive address
                        // set, in the same way as the pane address ranges.
                        int bAddr = Convert.ToInt32(tbl.Element("BeginAddr").Value);
                        int eAddr = Convert.ToInt32(tbl.Element("EndAddr").Value);
                        HashSet<int> addrs = new HashSet<int>();
                        for (int i = bAddr; i <= eAddr; ++i)
                        {
                            addrs.Add(i);
                        }
                        tableMeta.Addrs = addrs;
                    }
                    if (tableMeta != null)
                    {
                        // The table goes into the shared registry by name and into this device's
                        // list. The name check at the top of the loop consults the same registry.
                        UnitDatabaseTableMetas.AddDatabaseTableMeta(name, tableMeta);
                        devMeta.TableMetas.Add(tableMeta);
                    }
                }
            }
        }
        #endregion
    }
}
