/*
 * The base convertor between device values and displayed values. Every method returns its input
 * unchanged, apart from conversion to int where the return type needs it. Subclasses override the
 * methods they change and get data, such as HasUIConverted, through the IConvertInfo passed to the
 * constructor.
 */
namespace InterfaceLib
{
    public class IXConvertorBase
    {
        protected IConvertInfo _iConvertInfo;
        
        public IXConvertorBase(IConvertInfo iConvertInfo)
        {
            _iConvertInfo = iConvertInfo;
        }

        public virtual double Foward(int convertingData)
        {
            return convertingData;
        }

        public virtual double Foward(int convertingData, int style)
        {
            return convertingData;
        }

        public virtual double Foward(double convertingData)
        {
            return convertingData;
        }

        /// <summary>
        /// The cast to int truncates toward zero. Example: 2.9 gives 2, and -2.5 gives -2.
        /// </summary>
        public virtual int Back(double convertedData)
        {
            return (int)convertedData;
        }

        /// <summary>
        /// DBack also truncates through an int even though it returns a double. Example: 3.7 gives
        /// 3.0.
        /// </summary>
        public virtual double DBack(double convertedData)
        {
            return (int)convertedData;
        }

        public virtual string GetUnit()
        {
            return string.Empty;
        }
    }
}
