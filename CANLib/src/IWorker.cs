using System.IO;
using InterfaceLib;

namespace CANLib
{
    /// <summary>
    /// 功能码解析接口: reads the rest of a frame after its function code
    /// </summary>
    public interface IWorker
    {
        bool Read(BinaryReader reader, int dataCount, IDevices iDevs, IDevDataUpdated iDevDataUpdated);
    }
}
