/*
 * Dialog that proposes the parent folder of the current database path and lets the user pick
 * another folder. The dialog closes with a true result only if the chosen folder exists. The
 * chosen folder is exposed through DatabaseSavingPath.
 */
using System.Windows;
using System.Windows.Controls;

namespace CentralACDebugger
{
    /// <summary>
    /// Interaction logic for ChangePathDlg.xaml
    /// </summary>
    public partial class ChangePathDlg : Window
    {
        public string DatabaseSavingPath { get; set; }
        public ChangePathDlg(string databaseSavingPath)
        {
            InitializeComponent();
            // The last character is dropped before searching, so a trailing backslash does not
            // count. Example: "C:\data\db\" becomes "C:\data\db", the last "\" is at index 7, and
            // the result is "C:\data\". The same result comes from "C:\data\db.mdb".
            string parentDir = databaseSavingPath.Substring(0,
                databaseSavingPath.Remove(databaseSavingPath.Length - 1).LastIndexOf("\\")) + "\\";
            DatabaseSavingPath = parentDir;
            changeToTxtBox.Text = DatabaseSavingPath;
            this.okButton.Click += new RoutedEventHandler(okButton_Click);
            this.browseBtn.Click += new RoutedEventHandler(browseBtn_Click);
        }

        void browseBtn_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog();
            dlg.RootFolder = System.Environment.SpecialFolder.MyComputer;
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Browsing only fills the text box; DatabaseSavingPath changes only when OK
                // accepts an existing directory.
                changeToTxtBox.Text = dlg.SelectedPath;
            }
        }

        void okButton_Click(object sender, RoutedEventArgs e)
        {
            // If the folder does not exist, the dialog stays open and shows a warning. Setting
            // DialogResult closes it.
            if (System.IO.Directory.Exists(changeToTxtBox.Text))
            {
                DatabaseSavingPath = changeToTxtBox.Text;
                DialogResult = true;
            }
            else
            {
                string _title = AppResourcesDic.TryFindResource("Warning");
                string _msg = AppResourcesDic.TryFindResource("InvalidPath");
                InfoWindow infoWindow = new InfoWindow(_title, _msg, true, false);
                infoWindow.ShowDialog();
            }
        }
    }
}
