using System.Windows;

namespace CentralACDebugger
{
    /// <summary>
    /// The start: the debugger context, the splash (plugins, language, database), then the main
    /// window of the configured protocol.
    /// </summary>
    public partial class App : Application
    {
        public static DebuggerContext DbgContext { get; private set; }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // AppConfig's static constructor loads the settings on this first use.
            DbgContext = new DebuggerContext();

            // While the splash is the only window, only an explicit shutdown ends the application;
            // its Cancel switches back to OnMainWindowClose.
            ShutdownMode = ShutdownMode.OnExplicitShutdown;
            if (new SplashWindow().ShowDialog() != true)
            {
                Shutdown();
                return;
            }

            Window mainWindow = AppConfig.CurrentProtocol.Type == "P7E" ? new P7EMWindow() : (Window)new MWindow();
            MainWindow = mainWindow;
            ShutdownMode = ShutdownMode.OnMainWindowClose;
            mainWindow.Show();
        }
    }
}
