/*
 * Dialog for sending a date and time to a list of device groups. The constructor pre-fills the
 * date picker and the hour, minute and second boxes from the current time, and hides the OK button
 * so the setting button is the action. On that button the three time fields are range-checked.
 * Then one CANDe24 frame is built per device group from the picked date and the entered time, and
 * the window closes. CurrentValue raises PropertyChanged so bindings see changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using InterfaceLib;



namespace CANLib
{
    /// <summary>
    /// ClockSettingDlg.xaml 的交互逻辑
    /// </summary>
    public partial class ClockSettingDlg : Window, INotifyPropertyChanged
    {
        public ClockSettingDlg(List<IDeviceGroupCallback> devGroups)
        {
            InitializeComponent();
            _devGroups = devGroups;
            datePicker1.SelectedDate = DateTime.Now;
            DateTime nowDt = DateTime.Now;
            Hour.Text  = nowDt.Hour.ToString();
            Minute.Text = nowDt.Minute.ToString();
            Second.Text = nowDt.Second.ToString();
            okButton.Visibility = Visibility.Collapsed;
        }
        private string _currentValue;
        /// <summary>
        /// The caller's list reference. Each entry gets one CreateFrame call when the setting
        /// button is pressed.
        /// </summary>
        protected List<IDeviceGroupCallback> _devGroups;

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

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copies the event to a local first, so a handler removed between the null test and the
        /// call cannot cause a null invocation.
        /// </summary>
        protected void OnPropertyChanged(string info)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(info));
            }
        }

        /// <summary>
        /// ValidateSelection checks the time fields, but the date is only checked for presence.
        /// Without a date a message is shown, and the window still closes without sending anything.
        /// </summary>
        protected void SettingButton_Click(object sender, RoutedEventArgs e)
        {
            if (!ValidateSelection())
            {
                MessageBox.Show(CAN.DevCmdCallback.FindResource("InvalidDate"));
                return;
            }
            if (datePicker1.SelectedDate.HasValue)
            {
                var date = datePicker1.SelectedDate;
                // Cannot throw here, because ValidateSelection has just parsed the same texts
                // successfully.
                byte hour = Convert.ToByte(Hour.Text);
                byte minute = Convert.ToByte(Minute.Text);
                byte second = Convert.ToByte(Second.Text);
                foreach (var dev in _devGroups)
                {
                    CANDe24CmdProcessor.CreateFrame(dev, date.Value, hour, minute, second);
                }
            }
            else
            {
                MessageBox.Show(CAN.DevCmdCallback.FindResource("InvalidDate"));
            }
            this.Close();

        }

        /// <summary>
        /// Accepts hour 0–23 and minute and second 0–59. Text that is not a number, or that lies
        /// outside 0–255, makes Convert.ToByte throw, which also counts as invalid. For example,
        /// "24" and "abc" fail, while "23" passes.
        /// </summary>
        protected bool ValidateSelection()
        {
            try
            {

                byte hour = Convert.ToByte(Hour.Text);
                if (hour >= 24 || hour < 0)
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
            try
            {
                byte minute = Convert.ToByte(Minute.Text);
                if (minute >= 60 || minute < 0)
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
            try
            {
                byte second = Convert.ToByte(Second.Text);
                if (second >= 60 || second < 0)
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;

        }
    }
}
