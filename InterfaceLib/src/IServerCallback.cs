/*
 * Setters through which the host hands a protocol its device registry, data-update sink and binary
 * recorder, plus UI and debug-page hooks. The group callback is passed by ref, so a hook can
 * replace it.
 */
namespace InterfaceLib
{
    public interface IServerCallback
    {
        void SetIDevices(IDevices iDev);

        void SetIDevDataUpdated(IDevDataUpdated iDevDataUpdated);

        void SetIBinaryDataRecord(IBinaryDataRecord iis);

        void InitializeUICmds(
            IDeCommandCallback iDeCommandCallback, ref IDeviceGroupCallback iDevGroupCallback);

        void InitializeDebugPageContentEx(
            IDeCommandCallback iDeCommandCallback, ref IDeviceGroupCallback iDevGroupCallback);
    }
}
