/*
 * A WPF window that shows a current value and a combo box of int-keyed text options. When the
 * Setting button is clicked, it runs a handler supplied by the caller and then closes itself. The
 * Dictionary constructor binds the options and pre-selects the entry whose text matches the
 * current value, falling back to the first entry. It hides the value row or the option row when
 * the matching input is empty or null. The chosen key is read back through GetSelectedValue, which
 * returns -1 when nothing is selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Controls;

namespace CANLib
{
    public partial class QueryAndSettingDlg : Window, INotifyPropertyChanged
    {
        public delegate void OnSettingBtnClickHandler(object sender, RoutedEventArgs e); //click_event的委托
        /// <summary>
        /// Handler supplied by the constructor and invoked once by SettingButton_Click, before the
        /// window closes.
        /// </summary>
        protected OnSettingBtnClickHandler _onSettingBtnClickHandler;
                
        protected Dictionary<int, string> _optionValues;

        protected string _currentValue;
        /// <summary>
        /// Setting this raises PropertyChanged; the constructors write _currentValue directly, so
        /// no notification is raised during construction.
        /// </summary>
        public string CurrentValue
        {
            get { return _currentValue; }
            set
            {
                _currentValue = value;
                OnPropertyChanged("CurrentValue");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string info)
        {
            // Copying the event to a local means a handler removed between the null check and the
            // call cannot cause a NullReferenceException.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(info));
            }
        }

        public QueryAndSettingDlg(string initValue, ObservableCollection<int> options, OnSettingBtnClickHandler settingHandler)
        {
            InitializeComponent();

            _currentValue = initValue;
            _onSettingBtnClickHandler = settingHandler;
            OptionCBox.ItemsSource = _optionValues;
            okButton.Visibility = System.Windows.Visibility.Collapsed;
            // With okButton collapsed and SettingButton marked IsDefault, pressing Enter triggers
            // the setting handler.
            SettingButton.IsDefault = true;
        }

        public QueryAndSettingDlg(string initValue, Dictionary<int, string> options, OnSettingBtnClickHandler settingHandler)
        {
            InitializeComponent();
            okButton.Visibility = System.Windows.Visibility.Collapsed;
            SettingButton.IsDefault = true;

            _currentValue = initValue;
            // An empty or null initial value hides both the caption and the value text instead of
            // showing a blank entry.
            if (_currentValue == string.Empty || _currentValue == null)
            {
                CurrValCap.Visibility = System.Windows.Visibility.Collapsed;
                CurrentTB.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                CurrentTB.Text = _currentValue;
            }
            _optionValues = options;
            _onSettingBtnClickHandler = settingHandler;
            if (_optionValues != null)
            {
                OptionCBox.ItemsSource = _optionValues;
                // Items are KeyValuePair<int, string>, so this displays each option's text while
                // SelectedItem stays the whole pair.
                OptionCBox.DisplayMemberPath = "Value";

                // Example: options {1:"A", 2:"B"} with current "B" selects the pair with key 2. A
                // current value of "Invalid", null, or text found in no option selects the first
                // item instead.
                if (_currentValue != null && _currentValue != "Invalid")
                {
                    try
                    {
                        KeyValuePair<int, string> selItem = (from e in _optionValues
                                                            where e.Value == _currentValue
                                                            select e).First();
                        OptionCBox.SelectedItem = selItem;
                    }
                    catch (System.InvalidOperationException)
                    {
                        if (OptionCBox.HasItems)
                        {
                            OptionCBox.SelectedIndex = 0;
                        }
                    }
                }
                else
                {
                    if (OptionCBox.HasItems)
                    {
                        OptionCBox.SelectedIndex = 0;
                    }
                }
            }
            else
            {
                // With null options both the combo box and its label are hidden, so
                // GetSelectedValue returns -1.
                OptionCBox.Visibility = System.Windows.Visibility.Hidden;
                OptionTB.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        protected void SettingButton_Click(object sender, RoutedEventArgs e)
        {
            // The handler runs while the window is still open, so it can still read
            // GetSelectedValue before Close.
            _onSettingBtnClickHandler(sender, e);
            this.Close();
        }

        public int GetSelectedValue()
        {
            // The cast assumes the selected item is a KeyValuePair<int, string>, which holds for
            // items bound from the Dictionary constructor.
            if (OptionCBox.SelectedItem != null)
            {
                KeyValuePair<int, string> selItem = (KeyValuePair<int, string>)OptionCBox.SelectedItem;
                return selItem.Key;
            }
            
            return -1;
        }

        public void SetUnitTxt(string unit)
        {
            UnitTxtBlock.Text = unit;
        }

        public void SetCurrentText(string caption)
        {
            CurrValCap.Text = caption;                                                                    
        }
    }
}
