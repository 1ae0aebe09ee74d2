/*
 * Dialog that keeps a registration code given at construction and puts it in its text box only
 * when the button wired to Button_Click is pressed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Dynamic;

namespace CentralACDebugger
{
    /// <summary>
    /// RegisteringInfoOutputDlg.xaml 的交互逻辑
    /// </summary>
    public partial class RegisteringInfoOutputDlg : Window
    {
        private string _registercode;
        public RegisteringInfoOutputDlg(string registercode)
        {
            InitializeComponent();
            this._registercode = registercode;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.registerCodeTxtBox.Text = this._registercode;
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // Valid only when the dialog was opened with ShowDialog; it closes with a false
            // result.
            this.DialogResult = false;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            
        }
    }
}
