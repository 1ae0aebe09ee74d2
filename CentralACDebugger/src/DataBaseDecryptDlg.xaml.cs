/*
 * Derives a database password from a file name entered in the dialog and shows it in the password
 * box, while the clear button empties both text boxes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

namespace CentralACDebugger
{
    public partial class DataBaseDecryptDlg : System.Windows.Window
    {
        public DataBaseDecryptDlg()
        {
            InitializeComponent();
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            if ((this.DataBaseFileTextBox.Text != ""))
            {
                // Splitting on '_' turns a name such as "Plant_0042_a.mdb" into
                // ["Plant","0042","a.mdb"]; only the second piece, "0042", with a fixed suffix
                // appended, goes to Utils.GenerateDbPwd.
                string[] dbvars = DataBaseFileTextBox.Text.Split(new char[] { '_' });
                if ((dbvars.Length>=2))
                {
                    DataBasePwdTextBox.Text = Utils.GenerateDbPwd(dbvars[1] + "Jalsato");
                }
                else
                {
                    // A name without any underscore splits into a single piece and ends up here.
                    MessageBox.Show("数据库名称错误", "警告", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                
            }
            else
            {
                MessageBox.Show("数据库文件名不能为空！", "警告", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private void clearButton_Click(object sender, RoutedEventArgs e)
        {
            this.DataBaseFileTextBox.Text = "";
            this.DataBasePwdTextBox.Text = "";
        }

        private void browseBtn_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog1 = new OpenFileDialog();
           openFileDialog1.Filter = "database files|*.mdb";
            openFileDialog1.InitialDirectory = AppConfig.DataDir;
        }
    }
}
