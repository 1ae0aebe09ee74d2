/*
 * A process-wide static registry of DeviceMeta objects keyed by string. Registering keeps the
 * first meta given for a key.
 */
using System.Collections.Generic;

namespace InterfaceLib
{
    /// <summary>
    /// 设备元信息
    /// </summary>
    public class DeviceMetas
    {
        /// <summary>
        /// 设备元信息集合
        /// </summary>
        private static Dictionary<string, DeviceMeta> _deviceMetas = new Dictionary<string, DeviceMeta>();

        /// <summary>
        /// 返回设备元信息集合
        /// </summary>
        /// <param name="key"></param>
        /// <param name="devMeta"></param>
        public static void AddDevMeta(string key, DeviceMeta devMeta)
        {
            // A duplicate key is ignored rather than throwing, so the first registration wins.
            if (!_deviceMetas.ContainsKey(key))
            {
                _deviceMetas.Add(key, devMeta);
            }
        }

        /// <summary>
        /// 指定键值时，返回改键值对应的设备元信息集合
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static DeviceMeta GetDevMeta(string key)
        {
            // An unknown key yields null rather than KeyNotFoundException. A null key makes
            // ContainsKey throw.
            if (_deviceMetas.ContainsKey(key))
            {
                return _deviceMetas[key];
            }
            return null;
        }

        
    }
}
