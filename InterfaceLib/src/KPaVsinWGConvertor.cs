/*
 * Scales a pressure value for display when the info object reports the UI as converted, and DBack
 * reverses the scaling; otherwise values pass through and GetUnit returns an empty string.
 */
namespace InterfaceLib
{
    /// <summary>
    /// kPa vs inWG转换， 乘以4或除以4
    /// </summary>
    public class KPaVsInWGConvertor : IXConvertorBase
    {
        public KPaVsInWGConvertor(IConvertInfo iConvertInfo) : base(iConvertInfo)
        {
        }

        public override double Foward(double convertingData)
        {
            if (_iConvertInfo.HasUIConverted())
            {
                return convertingData * 4;
            }
            return convertingData;
        }

        public override double DBack(double convertedData)
        {
            if (_iConvertInfo.HasUIConverted())
            {
                return (convertedData / 4);
            }
            // The unconverted path truncates to a whole number while the converted path keeps
            // fractions, so 10.7 comes back as 10 unconverted but as 2.675 converted.
            return (int)convertedData;
        }

        public override string GetUnit()
        {
            if (_iConvertInfo.HasUIConverted())
            {
                return "inWG";
            }
            return "";
        }
    }
}
