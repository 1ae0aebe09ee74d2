/*
 * Hands the frame to FuncCodexHelper.ReadDevStaInfoInternal together with this instance's own
 * project-number and power-on-password peekers. Because the peekers are fields, the same two
 * objects serve every frame read by this instance.
 */
using System.IO;

using InterfaceLib;

namespace CANLib
{
    class FuncCodexD6 : FuncCodeXBase
    {
        IDUProjectNODataPeeker _iduProjNOPeeker = new IDUProjectNODataPeeker();

        PowerOnPasswordDataPeeker _powerOnPasswordPeeker = new PowerOnPasswordDataPeeker();

        protected override bool ReadInternal(BinaryReader reader, int dataCount, IDevices iDevs, IDevDataUpdated iDevDataUpdated)
        {
            return FuncCodexHelper.ReadDevStaInfoInternal(reader, dataCount, iDevs, iDevDataUpdated, _iduProjNOPeeker, _powerOnPasswordPeeker);
        }
    }
}
