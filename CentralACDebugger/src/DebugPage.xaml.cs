using System;
using System.Windows;
using System.Windows.Controls;
using InterfaceLib;

namespace CentralACDebugger
{
    /// <summary>
    /// 调试界面: hosts the debug page content that the protocol registered (DebugPageContents) for
    /// the group shown in the device tree.
    /// </summary>
    public partial class DebugPage : Page
    {
        public DebugPage()
        {
            InitializeComponent();
            // Like the text and curve pages, the page follows the group shown in the tree.
            App.DbgContext.CurrentDevGroupChanged += (sender, e) => ResetUI();
        }

        /// <summary>
        /// The content is found by the id of the group's protocol (e.g. CAN_*_10), without its
        /// version.
        /// </summary>
        public void ResetUI()
        {
            UIDeviceGroup group = App.DbgContext.CurrentDeviceGroup;
            DebugContent.Content = group != null ? DebugPageContents.GetPageContent(group.ProtMeta.GetId()) : null;
        }

        public void UpdateDevValues<T>(int devAddr, ushort beginIndex, T val, DateTime sampleTime) where T : IConvertible
        {
            IDevDataUpdated content = DebugContent.Content as IDevDataUpdated;
            if (content != null)
            {
                content.UpdateUIDevData<T>(devAddr, beginIndex, val, sampleTime);
            }
        }

        public void Page_LostFocus(object sender, RoutedEventArgs e)
        {
            CANLib.DebugPageContent content = DebugContent.Content as CANLib.DebugPageContent;
            if (content != null)
            {
                content.OnLostFocus();
            }
        }
    }
}
