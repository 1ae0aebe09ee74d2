/*
 * Converts values for display by cutting them to whole tens when the info object reports the user
 * as unregistered, and passes them through otherwise. Back truncates to an int, and there is no
 * unit.
 */
namespace InterfaceLib
{
    public class BlurConvertor : IXConvertorBase
    {
        public BlurConvertor(IConvertInfo iConvertInfo):base(iConvertInfo)
        {
        }

        public override double Foward(int convertingData)
        {
            return Foward((double)convertingData);
        }

        public override double Foward(double convertingData)
        {
            //没有注册的用户只能看到个位抹零后的值
            if (!_iConvertInfo.IsRegisterd())
            {
                // Example: 57.8 becomes 57, then 57 - 7 = 50; the C# remainder keeps the sign, so
                // -57 gives -50.
                return (int)convertingData - (int)convertingData % 10;
            }
            return convertingData;
        }

        public override int Back(double convertedData)
        {
            return (int)convertedData;
        }


        public override string GetUnit()
        {
            return string.Empty;
        }
    }
}
