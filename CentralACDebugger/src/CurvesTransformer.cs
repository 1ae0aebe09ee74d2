/*
 * Maps a packed curve key to a device parameter and answers two questions for a curve display: the
 * scale factor and the text shown for a Y value. Lookups go through the Devices set, the device's
 * template protocol and its ParamItemMeta. Any missing link falls back to scale 1 or the raw
 * value's ToString.
 */
using System.IO.Ports;
using System.Windows;
using WpfPelriDex;
using InterfaceLib;

namespace CentralACDebugger
{
    public class CurvesTransformer : ICurveTransform
    {
        protected Devices _deviceSet { get; set; }

        public CurvesTransformer(Devices devices)
        {
            _deviceSet = devices;
        }

        public void SetDeviceSet(Devices deviceSet)
        {
            _deviceSet = deviceSet;
        }

        /// <summary>
        /// 获取对应项的比例
        /// </summary>
        /// <param name="curveKey"></param>
        /// <returns></returns>
        public int GetScale(int curveKey)
        {
            int addr = (byte)(curveKey >> 24);
            int devNO = (byte)(curveKey >> 16);
            ushort pi = (ushort)(curveKey & 0xFFFF);

            if (_deviceSet == null)
                return 1;

            Device _device = _deviceSet.GetDeviceByIp((byte)addr, (byte)devNO);

            if (_device == null)
                return 1;

            if (_device.DevMeta == null)
                return 1;

            return GetScale(_device.DevMeta.TemplateProtocol, pi);
        }

        /// <summary>
        /// 获取对应项的Y坐标显示
        /// </summary>
        /// <param name="curveKey"></param>
        /// <returns></returns>
        public string GetDispValue(int curveKey,double transformingVal)
        {
            int addr = (byte)(curveKey >> 24);
            if (addr == 0)
                addr = (int)(App.DbgContext.CurrentDeviceGroup.Addr);
            int devNO = (byte)(curveKey >> 16);
            ushort pi = (ushort)(curveKey & 0xFFFF);

            if (_deviceSet == null)
                return transformingVal.ToString();

            Device _device = _deviceSet.GetDeviceByIp((byte)addr, (byte)devNO);

            if (_device == null)
                return transformingVal.ToString();

            if (_device.DevMeta == null)
                return transformingVal.ToString();

            ParamItemMeta itemMeta = _device.DevMeta.TemplateProtocol.GetParamItemMeta(pi);
            if (itemMeta == null)
                return transformingVal.ToString();

            return itemMeta.GetDispValue(pi,transformingVal);
        }

        /// <summary>
        /// 返回指定参数的比例系数
        /// </summary>
        /// <param name="protMeta"></param>
        /// <param name="paramIndex"></param>
        /// <returns></returns>
        public static int GetScale(ProtocolMeta protMeta, ushort paramIndex)
        {
            if (protMeta == null) return 1;

            ParamItemMeta item = protMeta.GetParamItemMeta(paramIndex);
            if (item == null) return 1;

            if (item.IsBits)
            {
                return AppConfig.BoolTimes;
            }
            return 1;
        }

    }
}
