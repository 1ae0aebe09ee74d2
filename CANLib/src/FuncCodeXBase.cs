/*
 * Base for function-code payload parsers: the public Read hands its arguments to the virtual
 * ReadInternal, which subclasses override to consume bytes from the reader.
 */
using System.IO;
using InterfaceLib;

namespace CANLib
{
    /// <summary>
    /// 功能码解析接口
    /// </summary>
    public class FuncCodeXBase:IWorker
    {

        public bool Read(BinaryReader reader,int dataCount, IDevices iDevs, IDevDataUpdated iDevDataUpdated)
        {
            return ReadInternal(reader, dataCount, iDevs, iDevDataUpdated);
        }

        /// <summary>
        /// The default consumes nothing and reports success, leaving the reader's position
        /// unchanged.
        /// </summary>
        protected virtual bool ReadInternal(BinaryReader reader, int dataCount ,IDevices iDevs, IDevDataUpdated iDevDataUpdated)
        {
            return true;
        }
    }
}
