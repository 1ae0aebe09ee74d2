/*
 * Startup window where the user picks a language and units while plugins load in the background.
 * The constructor selects combo items from the saved settings, or from the OS culture on first
 * start, and then starts a worker thread. The worker loads plugins, enables the buttons through
 * the dispatcher, and waits on a shared event. OK saves the choices, reloads resources and
 * releases the worker, which then creates the database and sets DialogResult to true. Cancel marks
 * the run as closing, releases the worker and sets DialogResult to false. Closing is cancelled
 * until IsNormalClosing is set, so the window only really closes once the worker allows it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

using InterfaceLib;
using Microsoft.Win32;
using PluginMgr;

namespace CentralACDebugger
{
    /// <summary>
    /// SplashWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SplashWindow : Window
    {
        /// <summary>
        /// Shared between the UI thread and the worker; the worker reads IsClosing after the event
        /// fires, and both sides set IsNormalClosing.
        /// </summary>
        public class InitThreadParamsInfo
        {
            public bool IsClosing { get; set; }
            public string CANTemplateProtFileName { get; set; }
            public TextBlock DispTextBlock { get; set; }
            public string DispContent { get; set;}
            public string ExeDir { get; set; }
            public string PluginDirName { get; set; }
            public bool IsNormalClosing { get; set;}
            public SplashWindow ParentWindow { get; set; }
            public Thread InitThread { get; set; }
        }

        /// <summary>
        /// Static and auto-reset: the worker blocks on it until OK or Cancel calls Set, and each
        /// Set releases one wait.
        /// </summary>
        private static AutoResetEvent _continueEvt = new AutoResetEvent(false);
        /// <summary>
        /// Path of the CAN protocol folder under the executable's plugin directory.
        /// </summary>
        private string _currentDir = AppConfig.ExecutableFilePath + "\\plugin\\protocol\\CAN\\";

        /// <summary>
        /// Created with the window but only started at the end of the constructor, once _initInfo
        /// has been filled in.
        /// </summary>
        private Thread _pThread = new Thread(new ParameterizedThreadStart(GlobalDataInitThreadFunc));
        private InitThreadParamsInfo _initInfo = new InitThreadParamsInfo();

        public SplashWindow()
        {
            InitializeComponent();

            if (AppConfig.IsNoCard)
            {
                // Removes 简体中文 (index 9), the last item, so the selections and switch below
                // keep the full ten-item order.
                this.langCBox.Items.RemoveAt(9);
                this.image1.Visibility = Visibility.Collapsed;
            }

            // The indices chosen here (0 English, 1 to 8 the other languages, 9 Simplified
            // Chinese) must match the switch in OkButton_Click.
            if (AppConfig.IsFirstStartup)
            {
                if (AppConfig.IsNoCard)
                {
                    this.langCBox.SelectedIndex = 0; // English
                }
                else
                {
                    // On first start, only a Chinese OS culture picks index 9; any other culture
                    // gets English.
                    if (System.Globalization.CultureInfo.CurrentCulture.Name == LocaleInfo.ChsId)
                    {
                        this.langCBox.SelectedIndex = 9; // 简体中文
                    }
                    else
                    {
                        this.langCBox.SelectedIndex = 0; // English
                    }
                }
            }
            else
            {
                if (AppConfig.LanguageId == LocaleInfo.ChsId)
                {
                    this.langCBox.SelectedIndex = 9;
                }
                else if (AppConfig.LanguageId == LocaleInfo.RusId)
                {
                    this.langCBox.SelectedIndex = 1;
                }
                else if (AppConfig.LanguageId == LocaleInfo.SpaId)
                {
                    this.langCBox.SelectedIndex = 2;
                }
                else if (AppConfig.LanguageId == LocaleInfo.TurId)
                {
                    this.langCBox.SelectedIndex = 3;
                }
                else if (AppConfig.LanguageId == LocaleInfo.GerId)
                {
                    this.langCBox.SelectedIndex = 4;
                }
                else if (AppConfig.LanguageId == LocaleInfo.ItaId)
                {
                    this.langCBox.SelectedIndex = 5;
                }
                else if (AppConfig.LanguageId == LocaleInfo.FreId)
                {
                    this.langCBox.SelectedIndex = 6;
                }
                else if (AppConfig.LanguageId == LocaleInfo.PorId)
                {
                    this.langCBox.SelectedIndex = 7;
                }
                else if (AppConfig.LanguageId == LocaleInfo.ChtId)
                {
                    this.langCBox.SelectedIndex = 8;
                }
                else
                {
                    this.langCBox.SelectedIndex = 0; // English
                }
            }

            // Index 0 means MS units with no UI conversion, and index 1 means IS units with
            // conversion; OkButton_Click uses the same mapping.
            if (AppConfig.UnitsId == LocaleInfo.MSId)
            {
                unitCBox.SelectedIndex = 0;
                AppConfig.ConvertingInfo.SetUIConverted(false);
            }
            else
            {
                unitCBox.SelectedIndex = 1;
                AppConfig.ConvertingInfo.SetUIConverted(true);
            }

            // All fields are set before Start, because the worker reads them as soon as it runs.
            this._initInfo.IsNormalClosing = false;
            this._initInfo.ExeDir = this._currentDir;
            this._initInfo.CANTemplateProtFileName = this._currentDir + "CANMain.xml";
            this._initInfo.PluginDirName = "\\plugin";
            this._initInfo.ParentWindow = this;
            this._initInfo.InitThread = this._pThread;
            this._initInfo.IsClosing = false;
            this._pThread.Start(this._initInfo);
        }

        private static void GlobalDataInitThreadFunc(object info)
        {
            InitThreadParamsInfo paramsInfo = info as InitThreadParamsInfo;

            AppDebugInfoHelper.WriteLine("begin loadPlugins");
            // Plugins are loaded before the buttons are enabled, so the user cannot confirm until
            // loading is done.
            LoadPlugin(paramsInfo.PluginDirName);
            AppDebugInfoHelper.WriteLine("loadPlugins successful");

            // WPF controls can only be touched on the UI thread; Invoke marshals the call there
            // and blocks the worker until it finishes.
            Application.Current.Dispatcher.Invoke(new Action<SplashWindow>(EnableButton), paramsInfo.ParentWindow);

            // Waits here until OK or Cancel sets the event.
            _continueEvt.WaitOne();

            // Start of Create Database
            if (paramsInfo.IsClosing != true)
            {
                // IsClosing is true only after Cancel, so in that case the database step is
                // skipped.
                AppDebugInfoHelper.WriteLine("begin CreateDatabase");
                try
                {
                    CreateDatabase(paramsInfo.DispTextBlock);
                    AppDebugInfoHelper.WriteLine("CreateDatabase successful");
                    // By now OK has set IsNormalClosing, so closing through DialogResult is not
                    // cancelled and ShowDialog returns true.
                    Application.Current.Dispatcher.Invoke(new Action<SplashWindow>(SetDialgoResult), paramsInfo.ParentWindow);
                }
                catch (Exception ex)
                {
                    // The window then closes with no result, so the program ends.
                    Application.Current.Dispatcher.Invoke(new Action(() => MessageBox.Show(paramsInfo.ParentWindow, "CreateDatabase Fail:" + ex.Message)));
                }
            }
            // ends of Create Database

            paramsInfo.IsNormalClosing = true;
            // After Cancel, this is the call that actually closes the window, because
            // IsNormalClosing was only just set.
            Application.Current.Dispatcher.Invoke(new Action<SplashWindow>(CloseWindow), paramsInfo.ParentWindow);
        }

        private static void SetDialgoResult(SplashWindow dlg)
        {
            dlg.DialogResult = true;
        }

        /// <summary>
        /// Loads a CAN protocol description from the given XML file into a ProtocolMeta and
        /// registers it by category, id and version.
        /// </summary>
        private static void InitTemplateProtocol(string fileName)
        {
            ProtocolMeta meta = new ProtocolMeta();
            CanProtHelper.Load(false, fileName, meta);
            ProtocolMetas.AddProtocolMeta(meta.Catagory, meta.Id, meta.Version, meta);
        }

        private static void LoadPlugin(string pluginDirName)
        {
            // PluginDir must be set before Initialize, which loads from that directory.
            SingletonObjFactory.CommObjMgr.PluginDir = AppConfig.ExecutableFilePath + pluginDirName;
            SingletonObjFactory.CommObjMgr.Initialize();
        }

        private static void ShowContent(TextBlock tb, string cont)
        {
            tb.Text = cont;
        }

        /// <summary>
        /// Exceptions are logged and rethrown to the init thread, which shows them and closes the window.
        /// </summary>
        private static void CreateDatabase(TextBlock dispTB)
        {
            try
            {
                CreateDbHelper.CreateMdb();
            }
            catch(Exception ex)
            {
                AppDebugInfoHelper.WriteLine("CreateDatabase Fail:" + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Runs each SQL clause from DatabaseAidTableHelper over one OleDb connection. A failing
        /// statement is logged with its text and error, and the rest still run; with no clauses, no
        /// connection is opened.
        /// </summary>
        private static void CreateDatabaseAidTables()
        {
            List<String>.Enumerator sqlEnum = DatabaseAidTableHelper.SqlClauses.GetEnumerator();

            if (DatabaseAidTableHelper.SqlClauses.Count != 0)
            {
                using (System.Data.OleDb.OleDbConnection conn = new System.Data.OleDb.OleDbConnection(App.DbgContext.ConnectionString))
                {
                    conn.Open();

                    System.Data.OleDb.OleDbCommand cmd = new System.Data.OleDb.OleDbCommand();
                    cmd.Connection = conn;
                    cmd.CommandType = System.Data.CommandType.Text;

                    while (sqlEnum.MoveNext())
                    {
                        cmd.CommandText = sqlEnum.Current;
                        try
                        {
                            cmd.ExecuteNonQuery();
                        }
                        catch (System.Data.OleDb.OleDbException ex)
                        {
                            StringBuilder sb = new StringBuilder();
                            sb.Append("CreateDatabaseAidTables Fail:");
                            sb.Append(cmd.CommandText);
                            sb.Append(" ");
                            sb.Append(ex.Message);
                            AppDebugInfoHelper.WriteLine(sb.ToString());
                        }
                    }
                    
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Called through the dispatcher, so it runs on the UI thread.
        /// </summary>
        private static void EnableButton(SplashWindow parentWindow)
        {
            parentWindow.okButton.IsEnabled = true;
            parentWindow.cancelButton.IsEnabled = true;
        }

        private static void CloseWindow(SplashWindow parentWindow)
        {
            parentWindow.Close();
        }

        /// <summary>
        /// Cancelling here blocks every close, including the title-bar button and a DialogResult
        /// assignment, until IsNormalClosing is set.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (this._initInfo.IsNormalClosing == false)
            {
                e.Cancel = true;
            }
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
           
            // Disabling both buttons stops a second press from signalling the event again.
            this.okButton.IsEnabled = false;
            this.cancelButton.IsEnabled = false;
            Dictionary<string, string> items = new Dictionary<string, string>();

            string lang = "";
            // The index follows the order used in the constructor; index 0, or any index not
            // listed, falls back to English.
            switch (this.langCBox.SelectedIndex)
            {
                case 9: // 简体中文
                    lang = LocaleInfo.ChsId;
                    break;
                case 1: // Русский
                    lang = LocaleInfo.RusId;
                    break;
                case 2: // Español(España)
                    lang = LocaleInfo.SpaId;
                    break;
                case 3: // Türk
                    lang = LocaleInfo.TurId;
                    break;
                case 4: // Deutsch
                    lang = LocaleInfo.GerId;
                    break;
                case 5: // Italiano
                    lang = LocaleInfo.ItaId;
                    break;
                case 6: // Français
                    lang = LocaleInfo.FreId;
                    break;
                case 7: // Português(Brasil)
                    lang = LocaleInfo.PorId;
                    break;
                case 8: // 中文（繁體）
                    lang = LocaleInfo.ChtId;
                    break;
                default: // English
                    lang = LocaleInfo.EngId;
                    break;
            }
            items.Add("languageId", lang);

            items.Add("units", this.unitCBox.SelectedIndex == 0 ? LocaleInfo.MSId : LocaleInfo.ISId);
            

            // The choices are saved before the first-start flag is cleared, so the next launch
            // reads LanguageId instead of the OS culture.
            AppConfigHelper.Save(items);
            AppConfig.SetNoFirstStartup();

            AppConfig.ConvertingInfo.SetUIConverted(this.unitCBox.SelectedIndex == 0 ? false : true);
            AppConfig.LanguageId = lang;
            AppConfig.UnitsId = this.unitCBox.SelectedIndex == 0 ? LocaleInfo.MSId : LocaleInfo.ISId;
            // Resources are reloaded after LanguageId changes, so later lookups use the new
            // language.
            AppResourcesDic.Load();
            // Releases the worker to create the database and then close the window.
            _continueEvt.Set();
            this._initInfo.IsNormalClosing = true;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // Changes the shutdown mode so that this window closing with a false result can let
            // the application end.
            Application.Current.ShutdownMode = ShutdownMode.OnMainWindowClose;
            this._initInfo.IsClosing = true;
            _continueEvt.Set();
            this.DialogResult = false;
        }

        private void langCBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }
    }
}
