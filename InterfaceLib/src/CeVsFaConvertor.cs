/*
 * Converts temperatures between the device value and the displayed value. When HasUIConverted() is
 * true, the device value is treated as Celsius and shown as whole Fahrenheit; otherwise the value
 * passes through unchanged. Back reverses Foward, and GetUnit reports the matching unit text.
 */
using System;

namespace InterfaceLib
{
    public class CeVsFaConvertor:IXConvertorBase
    {
        public CeVsFaConvertor(IConvertInfo iConvertInfo):base(iConvertInfo)
        {}

        public override double Foward(int convertingData)
        {
            return Foward((double)convertingData);
        }


        public override double Foward(double convertingData)
        {
            if (_iConvertInfo.HasUIConverted())
            {
                // C × 9/5 + 32, rounded half away from zero to a whole number. Examples: 25 gives
                // 77, and 22.5 gives 72.5, which rounds to 73.
                return (int)Math.Round((double)(convertingData * 9.0 / 5.0 + 32), MidpointRounding.AwayFromZero);
            }
            return (int)Math.Round(convertingData, MidpointRounding.AwayFromZero);
        }

        public override double Foward(int convertingData, int style)
        {
            if (_iConvertInfo.HasUIConverted())
            {
                // The style argument is ignored here. convertingData * 9 is integer multiplication
                // before dividing by 5.0. Example: 21 gives 189 / 5.0 + 32 = 69.8, which rounds to
                // 70.
                return (int)Math.Round((double)(convertingData * 9 / 5.0 + 32), MidpointRounding.AwayFromZero);
            }
            return convertingData;
        }


        public override int Back(double convertedData)
        {
            if (_iConvertInfo.HasUIConverted())
            {
                // (F - 32) × 5/9, rounded half away from zero. Example: 73 gives 41 × 5/9 ≈ 22.78,
                // which rounds to 23. Without UI conversion, the value is cut to an int instead.
                return (int)Math.Round((convertedData - 32) * 5.0 / 9.0, MidpointRounding.AwayFromZero);
            }
            else
            {
                return (int)convertedData;
            }
        }


        public override string GetUnit()
        {
            if (_iConvertInfo.HasUIConverted())
            {
                return "℉";
            }
            return "";
        }
    }
}
