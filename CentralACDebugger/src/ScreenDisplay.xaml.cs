/*
 * Window that lets the user open a screen directory, given by the caller, in Windows Explorer, or
 * close the window.
 */
using System.Windows;
using System.Windows.Controls;

using System.Diagnostics;
using System.IO;

namespace CentralACDebugger
{
    /// <summary>
    /// ScreenDisplay.xaml 的交互逻辑
    /// </summary>
    public partial class ScreenDisplay : Window
    {
        string _screenDir;
        string _screenNewFile;

        public ScreenDisplay(string dir,string file )
        {
            InitializeComponent();
            _screenDir = dir;
            _screenNewFile = file;
        }

        private void OpenDir_Click(object sender, RoutedEventArgs e)
        {
            if (Directory.Exists(_screenDir))
            {
                try
                {
                    // Quoting keeps a path with spaces as one argument. A missing directory does
                    // nothing and launch failures are swallowed, so the button then gives no
                    // feedback.
                    Process.Start("Explorer", "\"" + _screenDir + "\"");
                }
                catch{ }
            }            
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
