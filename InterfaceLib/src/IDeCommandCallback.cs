/*
 * Callback the host gives protocol plugins while they build their UI. Through it a plugin
 * registers commands and debug-page content and sets the active command for each view kind. It can
 * also read the device tree, protocol metadata, language, style and resources, show an info
 * dialog, update the sample time and send bytes to a group and device address. Locking comes from
 * ILockUI.
 */
using System;
using System.Windows.Media.Animation;

namespace InterfaceLib
{
    public interface IDeCommandCallback : ILockUI
    {
        void RegisterCmd(DeCommands commands);

        /// <summary>
        /// T must have a public parameterless constructor.
        /// </summary>
        void RegisterDebugPageContentEx<T>(string key, UIPartCreator<T> content) where T : new();

        void SetActiveCmd(DeCommandBase cmd);

        void SetActiveWTCmd(DeCommandBase cmd);

        void SetActiveHWPCmd(DeCommandBase cmd);

        void SetActiveNewFANCmd(DeCommandBase cmd);

        IDeviceGroupCallback GetDeviceGroupCallback();

        ProtocolMeta GetNewestProtocolMeta(string protType);

        SortedNotifyDictionary<int, UIDeviceGroup> GetDevicesTreeData();

        bool HasUIConverted();

        bool IsMaskTopSecretPart();

        int LanguageIDNum();

        int StyleIDNum();

        string FindResource(string key);

        void DispInfoDlg(string caption, string info);

        void UpdateCurrentSampleTime(DateTime currSampleTime);

        void SendCmd(int groupAddr, int devAddr, byte[] data);

        bool IsGMV6();

    }
}
