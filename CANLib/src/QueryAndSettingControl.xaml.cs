/*
 * Fills a combo box with the caller's options plus a "--" placeholder and preselects the option
 * whose text equals the initial value. Setting-button clicks are forwarded to the stored handler
 * only when a real option is selected. InitialControl must run first, because it stores the
 * options and the handler the click relies on.
 */
namespace CANLib
{
	using System;
	using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
	using System.ComponentModel;
	
    public partial class QueryAndSettingControl : UserControl, INotifyPropertyChanged
    {

		public delegate void OnSettingBtnClickHandler(object sender, RoutedEventArgs e);
		private Dictionary<int,string> _optionValues;
		private string _currentValue;
        private OnSettingBtnClickHandler _onSettingBtnClickHandler;
		public string CurrentValue
		{
			get
			{
				return _currentValue;
			}
			set
			{
				_currentValue = value;
				OnPropertyChanged("CurrentValue");
			}
		}

		public QueryAndSettingControl()
		{
			InitializeComponent();
		}

		public void InitialControl(string initValue, Dictionary<int, string> options, OnSettingBtnClickHandler settingHandler)
		{
			// The field is assigned directly, so no PropertyChanged is raised for the initial
			// value.
			_currentValue = initValue;
			_optionValues = options;
		    _onSettingBtnClickHandler = settingHandler;

			if (_optionValues != null)//Must Selections
			{
				// Key -1 is the placeholder, matching what GetSelectedValue returns when nothing
				// is chosen. An option that already uses key -1 makes Add throw ArgumentException.
				var sourceWithOne = new Dictionary<int, string> {{-1, "--"}};
				foreach (var pair in _optionValues)
				{
					sourceWithOne.Add(pair.Key, pair.Value);
				}
				OptionCBox.ItemsSource = sourceWithOne;
				OptionCBox.DisplayMemberPath = "Value";
                if (_currentValue != null && _currentValue != "Invalid")
                {
                    try
                    {
                        // First throws InvalidOperationException when no option text matches, and
                        // the catch then selects index 0, the placeholder. If several texts match,
                        // the first in enumeration order wins. The pair compares equal by value to
                        // the source entry.
                        var matchOption =
                            _optionValues.Where(
                                e => e.Value == _currentValue).First();
                        OptionCBox.SelectedItem = matchOption;

                    }
                    catch (InvalidOperationException)
                    {
                        if (OptionCBox.HasItems)
                            OptionCBox.SelectedIndex = 0;
                    }
                }
                else
                {
                    if (OptionCBox.HasItems)
                        OptionCBox.SelectedIndex = 0;
                }

			}
			else //Need input device code
			{
				// With null options the combo box stays empty, so GetSelectedValue returns -1 and
				// clicks are ignored.
				OptionCBox.Visibility = Visibility.Hidden;

			}
			
			return;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string info)
		{
			// Copying the event to a local keeps the null check and the call on the same delegate
			// even if a subscriber detaches in between.
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(info));
		}

		public void SettingButton_Click(object sender, RoutedEventArgs e)
		{
		    if(GetSelectedValue()!=-1)
                _onSettingBtnClickHandler(sender, e);
		}

        public int GetSelectedValue()
        {
            if(OptionCBox.SelectedItem!=null)
                return ((KeyValuePair<int, string>)OptionCBox.SelectedItem).Key;
            return -1;
        }



        public void SetUnitTxt(string unit)
        {

        }

        public void SetCurrentText(string caption)
        {

        }
    }
}
