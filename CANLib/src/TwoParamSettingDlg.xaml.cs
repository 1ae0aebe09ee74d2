/*
 * Shows two drop-down lists filled from int-to-string dictionaries and runs a caller's handler
 * when the setting button is clicked. Each list displays the dictionary values and starts on its
 * first entry. The handler runs while the window is still open, so it can read the chosen keys
 * through GetSelectedValue1 and GetSelectedValue2; the window closes afterwards.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.ComponentModel;

namespace CANLib
{
    /// <summary>
    /// TwoParamSettingDlg.xaml 的交互逻辑
    /// </summary>
    public partial class TwoParamSettingDlg : Window, INotifyPropertyChanged
    {
        public delegate void OnSettingBtnClickHandler(object sender, RoutedEventArgs e);
        private Dictionary<int, string> _option1Values;
        private Dictionary<int, string> _option2Values;

        private OnSettingBtnClickHandler _onSettingBtnClickHandler;

        public TwoParamSettingDlg(string initValue, Dictionary<int, string> options1, Dictionary<int, string> options2, OnSettingBtnClickHandler settingHandler)
        {
            InitializeComponent();

            
            // Makes Enter trigger SettingButton.
            this.SettingButton.IsDefault = true;

            _option1Values = options1;
            _option2Values = options2;

            _onSettingBtnClickHandler = settingHandler;
            if (_option1Values != null)
            {
                // Binding a dictionary makes each item a KeyValuePair<int, string>;
                // DisplayMemberPath shows the string, while GetSelectedValue1 returns the key. A
                // null or empty dictionary leaves nothing selected.
                this.Option1CBox.ItemsSource = _option1Values;
                this.Option1CBox.DisplayMemberPath = "Value";
                if (this.Option1CBox.HasItems)
                {
                    this.Option1CBox.SelectedIndex = 0;
                }
            }
            if (_option2Values != null)
            {
                this.Option2CBox.ItemsSource = _option2Values;
                this.Option2CBox.DisplayMemberPath = "Value";
                if (this.Option2CBox.HasItems)
                {
                    this.Option2CBox.SelectedIndex = 0;
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string info)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(info));
        }

        /// <summary>
        /// The handler runs first, while the selections can still be read, and the window closes
        /// only after it returns.
        /// </summary>
        protected void SettingButton_Click(Object sender, RoutedEventArgs e)
        {
            _onSettingBtnClickHandler(sender, e);
            this.Close();
        }

        /// <summary>
        /// Returns the selected key, or -1 when nothing is selected, so a real key of -1 cannot be
        /// told apart from no selection. Example: options {0: "Off", 1: "On"} with the second entry
        /// chosen returns 1.
        /// </summary>
        public int GetSelectedValue1()
        {
            if (Option1CBox.SelectedItem != null)
            {
                return ((KeyValuePair<int, string>)Option1CBox.SelectedItem).Key;
            }
            return -1;
        }

        public int GetSelectedValue2()
        {
            if (Option2CBox.SelectedItem != null)
            {
                return ((KeyValuePair<int, string>)Option2CBox.SelectedItem).Key;
            }
            return -1;
        }

        public void SetUnitTxt1(string unit)
        {
            this.UnitTxtBlock1.Text = unit;
        }
        public void SetUnitTxt2(string unit)
        {
            this.UnitTxtBlock2.Text = unit;
        }
    }
}
