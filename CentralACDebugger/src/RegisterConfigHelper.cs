/*
 * Stores one registration string in the app config under a single fixed key, with load, save and
 * delete all passed on to AppConfigHelper.
 */
using System.Collections.Generic;

namespace CentralACDebugger
{
    public class RegisterConfigHelper
    {
        /// <summary>
        /// All three methods use this key, so changing it leaves any value saved under the old key
        /// unreachable.
        /// </summary>
        protected static string _keyName = "personalInfo";

        /// <summary>
        /// 获得目前的注册信息
        /// </summary>
        /// <returns></returns>
        public static string LoadRegisteringInfo()
        {
            return AppConfigHelper.GetAppConfigItem(_keyName);
        }

        /// <summary>
        /// 保存注册信息
        /// </summary>
        public static void Save(string registeringInfo)
        {
            AppConfigHelper.Save(new Dictionary<string, string> {{_keyName, registeringInfo}});
        }

        public static void Unregister()
        {
            AppConfigHelper.Delete(_keyName);
        }
    }
}
