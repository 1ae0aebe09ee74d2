/*
 * Shows a message with Yes and No buttons, or only No when isSingleBtn is set. In a window opened
 * with ShowDialog, either button sets DialogResult, which closes it and makes ShowDialog return
 * true or false. With isModeless the buttons just close the window, since WPF throws if
 * DialogResult is set on a window not shown as a dialog.
 */
using System.Windows;
using System.Windows.Controls;

namespace P7ELib
{
    /// <summary>
    /// InfoWindow.xaml 的交互逻辑
    /// </summary>
    public partial class InfoWindow : Window
    {
        private bool _isModeless = false;


        public InfoWindow(string caption, string infoText, bool isSingleBtn, bool isModeless)
        {
            InitializeComponent();
            this._isModeless = isModeless;
            this.Title = caption;
            infoTxtBlock.Text = infoText;
            if (isSingleBtn)
            {
                YesBtn.Visibility = Visibility.Collapsed;
            }
        }


        private void NoBtn_Click(object sender, RoutedEventArgs e)
        {
            if (!this._isModeless)
            {
                this.DialogResult = false;
            }
            else
            {
                this.Close();
            }
        }

        private void YesBtn_Click(object sender, RoutedEventArgs e)
        {
            if (!this._isModeless)
            {
                this.DialogResult = true;
            }
            else
            {
                this.Close();
            }
        }
    }
}
