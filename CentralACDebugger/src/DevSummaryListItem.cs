/*
 * Holds one line of device summary text and a tip for data binding. Setting Content to a different
 * value raises PropertyChanged so a bound view refreshes. Tip raises no notification.
 */
using System;
using System.ComponentModel;

namespace CentralACDebugger
{
    public class DevSummaryListItem: INotifyPropertyChanged
    {
        #region implements of INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Properties

        protected String _content;
        public String Content
        {
            get { return _content; }
            set
            {
                // Assigning an equal string raises no event, so repeated refreshes with the same
                // text cause no rebinding.
                if (_content != value)
                {
                    _content = value;
                    OnPropertyChanged("Content");
                }
            }
        }

        public String Tip
        {
            get;
            set;
        }

        #endregion
        protected void OnPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}
