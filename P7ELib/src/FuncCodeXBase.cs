/*
 * Implements IWorker by passing every argument unchanged to FuncCodexHelper.ReadDevStaInfoInternal
 * and returning its result.
 */
using System.IO;
using InterfaceLib;
using System.Linq.Expressions;

namespace P7ELib
{
    public class FuncCodeXBase : IWorker
    {
        public bool Read(BinaryReader reader, int dataCount, int addr, int style, int id, IDevices iDevs, IDevDataUpdated iDevDataUpdated)
        {
            return FuncCodexHelper.ReadDevStaInfoInternal(reader, dataCount, addr, style, id, iDevs, iDevDataUpdated);
        }

    }
}
