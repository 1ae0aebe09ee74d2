using System.IO;
namespace P7ELib
{
    /// <summary>
    /// 从机器接口
    /// </summary>
    public interface IWorker
    {

        /// <summary>
        /// 最终数据读取解析方法
        /// </summary>
        bool Read(BinaryReader reader, int dataCount, int addr, int style, int id, InterfaceLib.IDevices iDevs,
            InterfaceLib.IDevDataUpdated iDevDataUpdated);
    }
}
