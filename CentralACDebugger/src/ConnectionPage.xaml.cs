/*
 * WPF page for choosing a serial port and a machine type, then starting or stopping monitoring.
 * Machine entries come from MachineBaud.xml. The port list is refreshed each time the page loads
 * and preselects the last used port. Connect saves the choices into
 * AppConfig.CommunicationSettings and then asks the main window to set up the serial bus and start
 * monitoring. The static IsConnecting flag gates which of the two commands is enabled. checkBox1
 * shows the state: false when idle and indeterminate (null) after a connect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.XPath;
using System.Windows.Input;

namespace CentralACDebugger
{
    public partial class ConnectionPage : Page
    {
        private RoutedCommand ConnectCmd = new RoutedCommand();
        private RoutedCommand DisconnectCmd = new RoutedCommand();

        /// <summary>
        /// Static, so the connecting state is shared by every ConnectionPage instance.
        /// </summary>
        private static bool _isConnecting = false;

        public static bool IsConnecting
        {
            get
            {
                return _isConnecting;
            }
            set
            {
                _isConnecting = value;
            }
        }

        public ConnectionPage()
        {
            InitializeComponent();

            InitCmds();

            LoadMachineXML();

            this.Loaded += new RoutedEventHandler(ConnectGuide_Loaded);

            //禁止手工显示CheckBox中的值，必须通过后台运行设置
            checkBox1.IsHitTestVisible = false;
        }

        /// <summary>
        /// The file path is relative, so it is resolved against the process's current directory.
        /// Each Machine node must have Name, Baud and Imageen children, since InnerXml is read
        /// straight from each result. A Baud that does not parse leaves TryParse at 0.
        /// </summary>
        protected void LoadMachineXML()
        {
            XPathDocument doc = new XPathDocument("MachineBaud.xml");
            XPathNodeIterator xiter = doc.CreateNavigator().Select("/Machines/Machine");
            while (xiter.MoveNext())
            {
                XPathNavigator nav = xiter.Current;
                BaudAndProtocol machine = new BaudAndProtocol();
                machine.ProtocolName = nav.SelectSingleNode("Name").InnerXml;
                int baud;
                Int32.TryParse(nav.SelectSingleNode("Baud").InnerXml, out baud);
                machine.Baud = baud;
                machine.Image = nav.SelectSingleNode("Imageen").InnerXml;

                // Entries are appended to the shared AppConfig list, which also becomes the
                // ItemsSource of MachinesCb.
                AppConfig.CommunicationSettings.BaudAProList.Add(machine);
            }
            MachinesCb.ItemsSource = AppConfig.CommunicationSettings.BaudAProList;
        }


        /// <summary>
        /// Selection order: no ports gives no selection (-1); otherwise the saved SelComPortNO if
        /// it is still present, else the first port.
        /// </summary>
        private void SetSelComPortNO()
        {
            if (ComsCb.Items.Count == 0)
            {
                ComsCb.SelectedIndex = -1;
            }
            else
            {
                if (ComsCb.Items.Contains(AppConfig.CommunicationSettings.SelComPortNO))
                {
                    ComsCb.SelectedIndex = ComsCb.Items.IndexOf(AppConfig.CommunicationSettings.SelComPortNO);
                }
                else
                {
                    ComsCb.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// This runs on every Loaded event, so returning to the page resets it to the disconnected
        /// state and re-enumerates serial ports.
        /// </summary>
        void ConnectGuide_Loaded(object sender, RoutedEventArgs e)
        {
            this.checkBox1.IsChecked = false;
            IsConnecting = false;
            App.DbgContext.IsMonitoring = MonitorStatus.ConnectUI;

            ComsCb.ItemsSource = new SerialList().GetSerials();
            SetSelComPortNO();
        }

        void InitCmds()
        {
            this.ConnectBtn.Command = this.ConnectCmd;
            this.DisConnectBtn.Command = this.DisconnectCmd;
            // The bindings are on the page, so the sender in the handlers below is the page
            // itself, which they cast to ConnectionPage.
            this.CommandBindings.Add(new CommandBinding(this.ConnectCmd, ExeConnectCmd, CanExeConnectCmd));
            this.CommandBindings.Add(new CommandBinding(this.DisconnectCmd, ExeDisconnectCmd, CanExeDisconnectCmd));
        }

        private void ExeConnectCmd(object sender, ExecutedRoutedEventArgs e)
        {
            // MachinesCb must hold a BaudAndProtocol; CanExeConnectCmd enforces this, otherwise
            // reading .Baud would fail on null.
            ConnectionPage page = (ConnectionPage)sender;
            string strSelComPortNO = page.ComsCb.Text;
            int selBaud = (page.MachinesCb.SelectedItem as BaudAndProtocol).Baud;

            //back up configurations
            AppConfig.CommunicationSettings.SelComPortNO = page.ComsCb.Text;
            AppConfig.CommunicationSettings.SelComPortBaud = selBaud;
            // This assumes SerialList.GetSerials returned a List<string>, since ItemsSource is
            // cast directly.
            AppConfig.CommunicationSettings.ComPortNOs = (List<string>)page.ComsCb.ItemsSource;
            AppConfig.CommunicationSettings.SelBaudAPro = page.MachinesCb.SelectedItem as BaudAndProtocol;

            ((MWindow)Application.Current.MainWindow).SetSerialBus();
            MWindow.ExeStartMonitorCmd(null, null);
            IsConnecting = true;
            // default(Nullable<bool>) is null, which puts the read-only checkbox into its
            // indeterminate state while connected.
            page.checkBox1.IsChecked = default(Nullable<bool>);
        }

        private void CanExeConnectCmd(object sender, CanExecuteRoutedEventArgs e)
        {
            // Connect and Disconnect are enabled in turn by IsConnecting, so only one is available
            // at a time. Connect also needs a selected machine.
            if (IsConnecting || !(this.MachinesCb.SelectedItem is BaudAndProtocol))
            {
                e.CanExecute = false;
            }
            else
            {
                e.CanExecute = true;
            }
        }

        /// <summary>
        /// Reverses the connect: monitoring stops, the context returns to ConnectUI, and
        /// IsConnecting is cleared, which re-enables Connect.
        /// </summary>
        private void ExeDisconnectCmd(object sender, ExecutedRoutedEventArgs e)
        {
            MWindow.ExeStopMonitorCmd();
            App.DbgContext.IsMonitoring = MonitorStatus.ConnectUI;
            IsConnecting = false;
            ConnectionPage page = (ConnectionPage)sender;
            page.checkBox1.IsChecked = false;
        }

        private void CanExeDisconnectCmd(object sender, CanExecuteRoutedEventArgs e)
        {
            if (IsConnecting)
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
