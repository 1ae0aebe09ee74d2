/*
 * Converts capacity values to kBtu/h for display when the info object reports the UI as converted,
 * and leaves them unchanged otherwise. Back maps them back to an int, and GetUnit names a unit
 * only in the converted case.
 */
using System;

namespace InterfaceLib
{
    /// <summary>
    /// 制冷量/制热量转换 KW <-> KBtu/H
    /// 1 KW = 3.412 KBtu/H
    /// </summary>
    public class KWVsKBtuConvertor : IXConvertorBase
    {
        public KWVsKBtuConvertor(IConvertInfo iConvertInfo) : base(iConvertInfo)
        {
        }

        public override double Foward(int convertingData)
        {
            return Foward((double)convertingData);
        }

        public override double Foward(double convertingData)
        {
            if (_iConvertInfo.HasUIConverted())
            {
                //英制--乘3.412转单位
                return Math.Round(convertingData * 3.412, 2);
            }

            return convertingData;
        }

        public override int Back(double convertedData)
        {
            if (_iConvertInfo.HasUIConverted()) {
                // The result is truncated toward zero after multiplying, so 17.06 gives 5 (5.0003)
                // but 17.0 gives 4 (4.98).
                return (int)((double)convertedData * 0.2931);
            }

            return (int)convertedData;
        }

        public override string GetUnit()
        {
            if (_iConvertInfo.HasUIConverted()) {
                return "kBtu/h";
            }

            return "";
        }
    }
}
