/*
 * Reads and writes the executable's appSettings through static helpers and through IAppConfig
 * instance methods that forward to those helpers, to AppConfig or to AppResourcesDic. Writes go
 * straight to the config file and refresh the cached section, but they do not update the static
 * AppConfig values, which were read once at startup.
 */
using System;
using System.Configuration;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

using WpfPelriDex;

namespace CentralACDebugger
{
    public class AppConfigHelper : IAppConfig
    {
        #region IAppConfig 成员

        /// <summary>
        /// 批量存储个人配置
        /// </summary>
        /// <param name="items">要修改的项：键/值</param>
        public static void Save(Dictionary<string, string> items)
        {
            // An empty batch returns before the configuration file is opened, so nothing is
            // written.
            if (items.Count == 0)
            {
                return;
            }

            int beginSaveCnt = 0;

            Configuration configFile = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            AppSettingsSection appSection = configFile.AppSettings;

            // Removing each key before adding it leaves exactly the new value under that key,
            // whether or not it existed.
            foreach (var item in items)
            {
                //移除旧的
                appSection.Settings.Remove(item.Key);
                //添加新的
                appSection.Settings.Add(item.Key, item.Value);

                ++beginSaveCnt;
            }

            if (beginSaveCnt != 0)
            {
                //保存
                configFile.Save(ConfigurationSaveMode.Modified);
                // Refreshing appSettings drops the cached section so later ConfigurationManager
                // reads see the saved values.
                ConfigurationManager.RefreshSection("appSettings");
            }
        }

        public static void Delete(string key)
        {
            // The key stays in the file with an empty value rather than being removed, so
            // GetAppConfigItem returns string.Empty for it just as for an unknown key.
            if (key != string.Empty)
            {
                Configuration configFile = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                AppSettingsSection appSection = configFile.AppSettings;

                appSection.Settings.Remove(key);
                appSection.Settings.Add(key, string.Empty);

                configFile.Save(ConfigurationSaveMode.Modified);
                ConfigurationManager.RefreshSection("appSettings");
            }
        }

        public static string GetAppConfigItem(string key)
        {
            AppSettingsSection appSection = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).AppSettings;

            if (! appSection.Settings.AllKeys.Contains(key))
            {
                return string.Empty;
            }

            return appSection.Settings[key].Value;
        }

        public Dictionary<string, string> GetAppConfigItems(List<string> keys)
        {
            AppSettingsSection appSection = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).AppSettings;
            Dictionary<string, string> items = new Dictionary<string, string>();

            foreach (var key in keys)
	        {
                // Unlike GetAppConfigItem, a key missing from the file gives a null setting and
                // throws here, and a key listed twice makes Dictionary.Add throw.
                items.Add(key, appSection.Settings[key].Value);
	        }

            return items;
        }

        public void SaveItem(string key, string value)
        {
            Save(new Dictionary<string, string>() { { key, value } });
        }

        public void SaveItems(Dictionary<string, string> items)
        {
            Save(items);
        }

        public Color GetCanvasBackground()
        {
            return AppConfig.CanvasBackground;
        }

        public void SetCanvasBackground(Color clr)
        {
            // Updates the in-memory value and the file together, since Save alone would leave
            // AppConfig.CanvasBackground unchanged until the next start.
            AppConfig.CanvasBackground = clr;
            Save(new Dictionary<string, string>() { { "canvasBackground", clr.ToString() } });
        }

        #endregion


        #region IAppConfig 成员


        public string FindResource(string key)
        {
            return AppResourcesDic.TryFindResource(key);
        }
        #endregion
    }


}
