/*
 * Loads localized UI strings from a per-language XML file in the culture folder beside the
 * executable and serves them by key. Each string element adds two entries, its key and the key
 * with Tip appended, so a tooltip can be looked up even where no separate tip text exists. Lookups
 * return null for unknown keys, including every key when Load found no file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.IO;

namespace CentralACDebugger
{
    public class AppResourcesDic
    {
        private static Dictionary<string, string> _resources = new Dictionary<string, string>();

        protected static void Add(string key, string val)
        {
            // Existing keys are kept, so the first occurrence in a file wins and a later Load only
            // adds keys not yet present.
            if (!_resources.ContainsKey(key))
            {
                _resources.Add(key, val);
            }
        }

        public static string TryFindResource(string key)
        {
            if (_resources.ContainsKey(key))
            {
                return _resources[key];
            }

            return null;
        }

        public static string TryFindTip(string key)
        {
            var tipKey = key + "Tip";
            if (_resources.ContainsKey(tipKey))
            {
                return _resources[tipKey];
            }

            return null;
        }

        public static void Load()
        {
            var resourceDir = Path.Combine(AppConfig.ExecutableFilePath, "culture");
            string resourceFilePath = string.Empty;

            // Any LanguageId not matched below, including the English culture name, selects
            // engstrings.xml.
            if (AppConfig.LanguageId == LocaleInfo.ChsId)
            {
            	resourceFilePath = Path.Combine(resourceDir, @"chsstrings.xml");
            }
            else if(AppConfig.LanguageId == LocaleInfo.RusId)
            {
            	resourceFilePath = Path.Combine(resourceDir, @"russtrings.xml");
            }
            else if(AppConfig.LanguageId == LocaleInfo.SpaId)
            {
            	resourceFilePath = Path.Combine(resourceDir, @"espstrings.xml");
            }
            else if(AppConfig.LanguageId == LocaleInfo.TurId)
            {
            	resourceFilePath = Path.Combine(resourceDir, @"trkstrings.xml");
            }
            else if(AppConfig.LanguageId == LocaleInfo.GerId)
            {
            	resourceFilePath = Path.Combine(resourceDir, @"gemstrings.xml");
            }
            else if(AppConfig.LanguageId == LocaleInfo.ItaId)
            {
            	resourceFilePath = Path.Combine(resourceDir, @"itastrings.xml");
            }
            else if(AppConfig.LanguageId == LocaleInfo.FreId)
            {
            	resourceFilePath = Path.Combine(resourceDir, @"frestrings.xml");
            }
            else if(AppConfig.LanguageId == LocaleInfo.PorId)
            {
            	resourceFilePath = Path.Combine(resourceDir, @"prtstrings.xml");
            }
            else if (AppConfig.LanguageId == LocaleInfo.ChtId)
            {
                resourceFilePath = Path.Combine(resourceDir, @"chtstrings.xml");
            }
            else
            {
                resourceFilePath = Path.Combine(resourceDir, @"engstrings.xml");
            }

            if (File.Exists(resourceFilePath))
            {
                // DTDs inside the file are parsed, while the null XmlResolver keeps the reader
                // from fetching any external resource they reference.
                var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Parse, XmlResolver = null };
                using (var reader = XmlReader.Create(resourceFilePath, settings))
                {
                    var list = from item in XElement.Load(reader).Descendants("string")
                               select item;

                    foreach (var e in list)
                    {
                        // Every string element needs a Key attribute, or Attribute returns null
                        // and .Value throws; e.Value is the element's combined text.
                        var key = e.Attribute("Key").Value;
                        Add(key, e.Value);
                        var keyTip = key + "Tip";
                        // Without a Tip attribute the tip falls back to the display text: an
                        // element with Key Ok and text OK yields Ok and OkTip, both mapped to OK.
                        if (e.Attribute("Tip") != null)
                        {
                            Add(keyTip, e.Attribute("Tip").Value);
                        }
                        else
                        {
                            Add(keyTip, e.Value);
                        }
                    }
                }
            }
        }
    }
}
