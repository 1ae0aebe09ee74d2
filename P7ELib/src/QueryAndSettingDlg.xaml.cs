/*
 * Modal WPF window that shows a prompt and, when options are given, a combo box bound directly to
 * a key-to-label dictionary, with each entry's Value as its text. Clicking the setting button runs
 * the caller's handler and then closes the window. GetSelectedValue turns the current choice back
 * into its key.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace P7ELib
{
    /// <summary>
    /// QueryAndSettingDlg.xaml 的交互逻辑
    /// </summary>
    public partial class QueryAndSettingDlg : Window, INotifyPropertyChanged
    {
        // delegate
        public delegate void OnSettingBtnClickHandler(Object sender, RoutedEventArgs e);

        // 属性
        private Dictionary<int, string> _optionValues = null;
        private readonly OnSettingBtnClickHandler _onSettingBtnClickHandler;

        // 构造函数
        public QueryAndSettingDlg(string str, Dictionary<int, string> options, OnSettingBtnClickHandler settingHandler)
        {
            InitializeComponent();

            // Only the setting button is visible, and as the default button it also fires on
            // Enter.
            okButton.Visibility = Visibility.Collapsed;
            SettingButton.IsDefault = true;
            CurrentTB.Text = str;

            _optionValues = options;
            _onSettingBtnClickHandler = settingHandler;
            if (_optionValues != null)
            {
                OptionCBox.ItemsSource = _optionValues;
                OptionCBox.DisplayMemberPath = "Value";

                if (OptionCBox.HasItems)
                {
                    // Preselecting the first entry means a non-empty list yields a key even if the
                    // user picks nothing.
                    OptionCBox.SelectedIndex = 0;
                }
            }
            else
            {
                OptionCBox.Visibility = Visibility.Hidden;
            }
        }

        // 实现INotifyPropertyChanged接口
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            { PropertyChanged(this, new PropertyChangedEventArgs(info)); };
        }

        // 事件处理
        #region UI事件处理
        protected void SettingButton_Click(object sender, RoutedEventArgs e)
        {
            // The handler runs before Close, so it can still read the selection from this window.
            _onSettingBtnClickHandler(sender, e);
            Close();
        }
        #endregion 

        // public方法 
        public int GetSelectedValue()
        {
            if (OptionCBox.SelectedItem != null)
            {
                return ((KeyValuePair<int, string>)OptionCBox.SelectedItem).Key;
            }

            // -1 marks that nothing is selected; P7EDeCommand skips sending in that case.
            return -1;
        }
    }
}
