/*
 * Maps protocol keys to implementation class names. ProtocolCfgHelper.Load reads every Rule
 * element under the XML root and adds its ProtKey text and ClassName text as one entry, and
 * GetImplClassName looks an entry up by key.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace CentralACDebugger
{
    public class ProtocolConfig
    {
        private Dictionary<string, string> _devIdMap = new Dictionary<string, string>();
        public void AddDevIdMap(string protKey, string reusedKey)
        {
            // Dictionary.Add throws on a key that is already present, so a repeated ProtKey stops
            // Load partway through.
            this._devIdMap.Add(protKey, reusedKey);
        }
        public string GetImplClassName(string protKey)
        {
            // A key with no entry throws KeyNotFoundException rather than returning null.
            return this._devIdMap[protKey];
        }
    }

    public class ProtocolCfgHelper
    {
        public static void Load(string protConfigXmlName, ProtocolConfig pConfig)
        {
            XElement protCfgRoot = XElement.Load(protConfigXmlName);
            IEnumerable<XElement> ruleNode = from el in protCfgRoot.Elements("Rule") select el;

            foreach (var item in ruleNode)
            {
                // A Rule without a ProtKey or ClassName child makes Element return null, so
                // reading Value throws.
                pConfig.AddDevIdMap(item.Element("ProtKey").Value, item.Element("ClassName").Value);
            }
        }
    }
}
