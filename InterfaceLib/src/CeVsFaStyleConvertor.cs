/*
 * Does the same Celsius-to-Fahrenheit conversion as the plain convertor, but for whole Celsius
 * values from 16 to 30 it can take the Fahrenheit figure from one of two fixed tables chosen by
 * style. Values outside the table, and any other style, fall back to the formula. Back always uses
 * the formula.
 */
using System;

namespace InterfaceLib
{
    public class CeVsFaStyleConvertor:IXConvertorBase
    {
         /// <summary>
         /// T, F1 and F0 are parallel arrays: the entry at the same index in F1 or F0 is the
         /// Fahrenheit value for that Celsius value in T.
         /// </summary>
         public int[] T = new int[] { 16, 17, 18, 19, 20, 21, 22, 23, 24, 25, 26, 27, 28, 29, 30 };
        public int[] F1 = new int[] { 61, 63, 65, 67, 68, 70, 72, 74, 76, 77, 79, 81, 83, 85, 86 };
        public int[] F0 = new int[] { 61, 62, 64, 66, 68, 69, 71, 73, 75, 77, 78, 80, 82, 84, 86 };

        public CeVsFaStyleConvertor(IConvertInfo iConvertInfo):base(iConvertInfo)
        {}

        public override double Foward(int convertingData)
        {
            return Foward((double)convertingData);
        }


        public override double Foward(double convertingData)
        {
            if (_iConvertInfo.HasUIConverted())
            {
                return (int)Math.Round((double)(convertingData * 9.0 / 5.0 + 32), MidpointRounding.AwayFromZero);
            }
            return (int)Math.Round(convertingData, MidpointRounding.AwayFromZero);
        }

        public override double Foward(int convertingData, int style)
        {
            if (_iConvertInfo.HasUIConverted())
            {
                // Example: 17 °C is at index 1, so style 1 gives 63 and style 0 gives 62. The
                // formula would give 62.6, which rounds to 63.
                int index = Array.IndexOf<int>(T, convertingData);
                if (style == 1 && (index != -1))
                {
                    return F1[index];
                }
                else if (style == 0 && index != -1)
                {
                    return F0[index];
                }
                else
                {
                    // Used for Celsius values not in T, or for a style other than 0 or 1. Example:
                    // 31 gives 279 / 5.0 + 32 = 87.8, which rounds to 88.
                    return (int)Math.Round((double)(convertingData * 9 / 5.0 + 32), MidpointRounding.AwayFromZero);
                }
            }
            return convertingData;
        }

        public override int Back(double convertedData)
        {
            if (_iConvertInfo.HasUIConverted())
            {
                // Back ignores the tables. Example: 64 gives 32 × 5/9 ≈ 17.78, which rounds to 18,
                // and 18 °C is the value that F0 maps to 64.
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
