/*
 * Passes the frame to FuncCodexHelper.ReadDevStaInfoInternal with this instance's project-number
 * and power-on-password peekers. These peekers are kept as fields, so they last as long as the
 * instance does.
 */
using System.IO;

using InterfaceLib;

namespace CANLib
{
    public class FuncCodexF7 : FuncCodeXBase
    {
        IDUProjectNODataPeeker _iduProjNOPeeker = new IDUProjectNODataPeeker();

        PowerOnPasswordDataPeeker _powerOnPasswordPeeker = new PowerOnPasswordDataPeeker();

        protected override bool ReadInternal(BinaryReader reader, int dataCount, IDevices iDevs, IDevDataUpdated iDevDataUpdated)
        {
            return FuncCodexHelper.ReadDevStaInfoInternal(reader, dataCount, iDevs, iDevDataUpdated, _iduProjNOPeeker, _powerOnPasswordPeeker);
        }
    }
}
