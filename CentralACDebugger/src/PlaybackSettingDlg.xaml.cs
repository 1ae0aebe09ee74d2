/*
 * Dialog for choosing an Access database file (.accdb or .mdb) for playback. The path box starts
 * at the debugger context's default database path, and Browse opens a file picker that writes its
 * choice back into the box. OK accepts the path only if the file exists and the full path contains
 * at least two underscores. Otherwise it shows a warning and leaves the dialog open: a missing
 * file gets an InfoWindow with resource strings, and a bad name gets a message box in the
 * configured language. Cancel closes the dialog with a false result.
 */
using System.Windows;
using System.Windows.Controls;
using System.IO;

namespace CentralACDebugger
{
    /// <summary>
    /// PlaybackSettingDlg.xaml 的交互逻辑
    /// </summary>
    public partial class PlaybackSettingDlg : Window
    {
        public PlaybackSettingDlg()
        {
            InitializeComponent();
            browseBtn.Click += browseBtn_Click;
            // Pre-filling the box lets OK succeed without browsing when the default database
            // already exists.
            databaseFilePath.Text = App.DbgContext.DefaultDatabaseFilePath;
        }

        private void browseBtn_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog ofd = new Microsoft.Win32.OpenFileDialog();
            // The picker opens on the current text and in the application's data directory, and
            // its filter lists only .accdb and .mdb files.
            ofd.FileName = databaseFilePath.Text;
            ofd.Filter = "database files|*.accdb;*.mdb";
            ofd.InitialDirectory = AppConfig.DataDir;
            // ShowDialog returns a nullable bool, and only true means a file was picked;
            // cancelling the picker leaves the box unchanged.
            if (ofd.ShowDialog() == true)
            {
                databaseFilePath.Text = ofd.FileName;
            }
        }

        private void okBtn_Click(object sender, RoutedEventArgs e)
        {
            // Existence is checked before the name, so a missing file never reaches the version
            // warnings.
            if (File.Exists(databaseFilePath.Text))
            {
                // The version test only counts underscores in the whole path, directories
                // included: "D:\\data\\log_v2_1.mdb" splits into 3 parts and passes, while
                // "D:\\data\\log_v2.mdb" splits into 2 and gets the warning.
                if (databaseFilePath.Text.Split('_').Length > 2)
                {
                    // On a modally shown window, setting DialogResult closes it and returns true
                    // to the caller.
                    this.DialogResult = true;
                }
                else if (AppConfig.LanguageId == LocaleInfo.ChsId)
                {
                    MessageBox.Show("数据库版本错误", "警告", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
                else if (AppConfig.LanguageId == LocaleInfo.RusId)
                {
                    MessageBox.Show("Недействительная версия базы данных", "Предупреждение", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
                else if (AppConfig.LanguageId == LocaleInfo.SpaId)
                {
                    MessageBox.Show("Versión inválida de la base de datos", "Advertencia", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
                else if (AppConfig.LanguageId == LocaleInfo.TurId)
                {
                    MessageBox.Show("Hatalı veritabanı sürümü", "Uyarı", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
                else if (AppConfig.LanguageId == LocaleInfo.GerId)
                {
                    MessageBox.Show("Ungültige Datenbankversion", "Warnung", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
                else if (AppConfig.LanguageId == LocaleInfo.ItaId)
                {
                    MessageBox.Show("Versione database non corretta", "Attenzione", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
                else if (AppConfig.LanguageId == LocaleInfo.FreId)
                {
                    MessageBox.Show("Version de base de données non valide", "Avertissement", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
                else if (AppConfig.LanguageId == LocaleInfo.PorId)
                {
                    MessageBox.Show("Versão de banco de dados inválido", "Aviso", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
                else if (AppConfig.LanguageId == LocaleInfo.ChtId)
                {
                    MessageBox.Show("資料庫版本錯誤", "警告", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
                else
                {
                    // Any language id not matched above, English included, gets this message.
                    MessageBox.Show("Invalid database version！", "Warning", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
            else
            {
                // Title and message are looked up by resource key, so they follow whatever
                // language the resource dictionary was loaded with.
                string dbg_title = AppResourcesDic.TryFindResource("Warning");
                string dbg_msg = AppResourcesDic.TryFindResource("InvalidPath");
                InfoWindow dlg = new InfoWindow(dbg_title, dbg_msg, true, false);
                dlg.ShowDialog();
            }
        }

        private void cancelBtn_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult to false closes the dialog and tells the caller nothing was
            // chosen.
            this.DialogResult = false;
        }
    }
}
