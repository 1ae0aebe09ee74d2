/*
 * Message window with a caption, a text and Yes/No buttons. Shown modally, it returns the choice
 * through DialogResult; shown modelessly, either button just closes it.
 */
using System.Windows;
using System.Windows.Controls;

namespace CentralACDebugger
{
    /// <summary>
    /// InfoWindow.xaml 的交互逻辑
    /// </summary>
    public partial class InfoWindow : Window
    {
        bool _isModeless;

        public InfoWindow(string caption,string infoText,bool isSingleBtn,bool isModeless)
        {
            InitializeComponent();
            _isModeless = isModeless;
            
            this.Title = caption;
            infoTxtBlock.Text = infoText;

            // Single-button mode hides Yes and relabels No as Ok, so the only outcomes are false
            // or a plain close.
            if (isSingleBtn)
            {
                YesBtn.Visibility = System.Windows.Visibility.Collapsed;

                NoBtn.Content = AppResourcesDic.TryFindResource("Ok"); 
            }
        }

        private void NoBtn_Click(object sender, RoutedEventArgs e)
        {
            if (!_isModeless)
            {
                // Setting DialogResult closes the window but is valid only after ShowDialog, which
                // is why modeless mode calls Close instead.
                this.DialogResult = false; 

            }
            else
            {
                this.Close();
            }            
        }

        private void YesBtn_Click(object sender, RoutedEventArgs e)
        {
            if (!_isModeless)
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
