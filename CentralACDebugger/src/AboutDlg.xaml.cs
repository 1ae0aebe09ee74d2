/*
 * Shows a modal about window whose second text block holds a localized word for version followed
 * by the fixed version string, and closes with a positive dialog result when OK is pressed.
 */
using System;
using System.Windows;
using System.Windows.Controls;


namespace CentralACDebugger
{
    /// <summary>
    /// AboutDlg.xaml 的交互逻辑
    /// </summary>
    public partial class AboutDlg : Window
    {
        /// <summary>
        /// This is the only source of the number shown; every language branch appends it unchanged.
        /// </summary>
        string ver = "3.1.3";

        public AboutDlg()
        {
            InitializeComponent();

            TextBlock1.Text = "VRF Debugger";

            // Each branch compares LanguageId with a LocaleInfo culture name by string value; any
            // value not listed, including the English name or null, falls through to the English
            // text.
            if (AppConfig.LanguageId == LocaleInfo.ChsId)
            {
                TextBlock2.Text = "版本 " + ver;
            }
            else if (AppConfig.LanguageId == LocaleInfo.RusId)
            {
                TextBlock2.Text = "Версия "+ ver;
            }
            else if (AppConfig.LanguageId == LocaleInfo.SpaId)
            {
                TextBlock2.Text = "Versión " + ver;
            }
            else if (AppConfig.LanguageId == LocaleInfo.TurId)
            {
                TextBlock2.Text = "Version " + ver;
            }
            else if (AppConfig.LanguageId == LocaleInfo.GerId)
            {
                TextBlock2.Text = "Version " + ver;
            }
            else if (AppConfig.LanguageId == LocaleInfo.ItaId)
            {
                TextBlock2.Text = "Versione " + ver;
            }
            else if (AppConfig.LanguageId == LocaleInfo.FreId)
            {
                TextBlock2.Text = "Version " + ver;
            }
            else if (AppConfig.LanguageId == LocaleInfo.PorId)
            {
                TextBlock2.Text = "Versão " + ver;
            }
            else if (AppConfig.LanguageId == LocaleInfo.ChtId)
            {
                TextBlock2.Text = "版本 " + ver;
            }
            else
            {
                TextBlock2.Text = "Version " + ver;
            }
        }

        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the window, so ShowDialog returns true to the caller.
            this.DialogResult = true;
        }
    }
}
