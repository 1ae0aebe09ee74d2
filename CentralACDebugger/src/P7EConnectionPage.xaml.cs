/*
 * Serial connection page that lists serial ports, preselects the saved one and offers Connect and
 * Disconnect as routed commands. A static connecting flag enables exactly one of the two commands
 * at a time. Connect stores the chosen port, has the main window set up the serial bus, clears the
 * P7EFrameHelper tables and starts monitoring. Disconnect stops monitoring and returns the monitor
 * state to ConnectUI.
 */
using System;
using InterfaceLib;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.IO.Ports;
using System.Net.Sockets;


namespace CentralACDebugger
{
    /// <summary>
    /// P7EConnectionPage.xaml 的交互逻辑
    /// </summary>
    public partial class P7EConnectionPage : Page
    {
        /// <summary>
        /// Static, so every instance of the page shares it and it outlives a single page until
        /// Loaded resets it.
        /// </summary>
        private static bool _isConnecting = false;


        public static bool IsConnecting
        {
            get { return P7EConnectionPage._isConnecting; }
            set { P7EConnectionPage._isConnecting = value; }
        }

        private RoutedCommand ConnectCmd = new RoutedCommand();
        private RoutedCommand DisconnectCmd = new RoutedCommand();

        public P7EConnectionPage()
        {
            InitializeComponent();
            InitCmds();

            this.Loaded += new RoutedEventHandler(this.ConnectGuide_Loaded);
        }
        
        /// <summary>
        /// Selects the saved port when the list contains it, otherwise the first port, and nothing
        /// when no port is found.
        /// </summary>
        private void SetSelComPortNO()
        {
            if (ComsCb.Items.Count == 0)
            {
                this.ComsCb.SelectedIndex = -1;
                return;
            }

            if (ComsCb.Items.Contains(AppConfig.CommunicationSettings.SelComPortNO))
            {
                this.ComsCb.SelectedIndex = ComsCb.Items.IndexOf(AppConfig.CommunicationSettings.SelComPortNO);
            }
            else
            {
                this.ComsCb.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Each load resets the flag and refills the port list, so ports attached since the last
        /// load appear.
        /// </summary>
        private void ConnectGuide_Loaded(object sender, RoutedEventArgs e)
        {
            IsConnecting = false;
            App.DbgContext.IsMonitoring = MonitorStatus.ConnectUI;

            this.ComsCb.ItemsSource = new SerialList().GetSerials();
            this.SetSelComPortNO();
        }

        /// <summary>
        /// The bindings are added to the page's own CommandBindings, so the buttons' commands are
        /// handled here.
        /// </summary>
        private void InitCmds()
        {
            this.ConnectBtn.Command = this.ConnectCmd;
            this.DisConnectBtn.Command = this.DisconnectCmd;

            this.CommandBindings.Add(new CommandBinding(this.ConnectCmd, this.ExeConnectCmd, this.CanExeConnectCmd));
            this.CommandBindings.Add(new CommandBinding(this.DisconnectCmd, this.ExeDisconnectCmd, this.CanExeDisconnectCmd));
        }

        //设定串口连接命令
        private void ExeConnectCmd(object sender, ExecutedRoutedEventArgs e)
        {
            // The sender is the element holding the binding, so the cast yields this page.
            P7EConnectionPage p7e = sender as P7EConnectionPage;

            AppConfig.CommunicationSettings.SelComPortNO = p7e.ComsCb.Text;
            // The baud rate is the saved one (selComBaud); the user cannot choose it here, and
            // BaudAProList is filled by the CAN connection page only.
            ((P7EMWindow)Application.Current.MainWindow).SetSerialBus();
            // The frame tables are emptied before the flag is set and monitoring starts, so a new
            // session begins with empty tables.
            P7EFrameHelper.BitsDT.Clear();
            P7EFrameHelper.CompDT.Clear();
            IsConnecting = true;
            ((P7EMWindow)Application.Current.MainWindow).ExeStartMonitorCmd(null, null);
        }

        private void CanExeConnectCmd(object sender, CanExecuteRoutedEventArgs e)
        {
            if (IsConnecting == true)
            {
                e.CanExecute = false;
            }
            else
            {
                e.CanExecute = true;
            }
        }

        private void ExeDisconnectCmd(object sender, ExecutedRoutedEventArgs e)
        {
            IsConnecting = false;
            // Monitoring is stopped through the main window's static method, and the state then
            // returns to ConnectUI as it does on load.
            P7EMWindow.ExeStopMonitorCmd();
            App.DbgContext.IsMonitoring = MonitorStatus.ConnectUI; 
        }

        private void CanExeDisconnectCmd(object sender, CanExecuteRoutedEventArgs e)
        {
            if (IsConnecting == true)
            {
                e.CanExecute = true;
            }
            else
            {
                e.CanExecute = false;
            }
        }
    }


}
