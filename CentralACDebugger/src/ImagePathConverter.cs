/*
 * Turns a bound image file name into a BitmapImage loaded from the Images folder under a base
 * directory, for one-way WPF bindings.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace CentralACDebugger
{
    class ImagePathConverter : IValueConverter
    {
        /// <summary>
        /// Defaults to the executable's path and can be replaced before any binding converts.
        /// </summary>
        private string imageDirectory = AppConfig.ExecutableFilePath;
        public string ImageDirectory { 
            get { return imageDirectory; }
            set { imageDirectory = value; }
        }   
	    #region IValueConverter 成员

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a string: "fan.png" becomes ImageDirectory\Images\fan.png. A
            // non-string throws InvalidCastException, and a relative base directory makes the Uri
            // constructor throw.
            return new BitmapImage(new Uri(Path.Combine(ImageDirectory, "Images", (string)value)));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
	    #endregion
    }
}
