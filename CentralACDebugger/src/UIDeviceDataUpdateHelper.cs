/*
 * Receives parameter samples, possibly off the UI thread, and queues them onto the WPF dispatcher.
 * There they are forwarded by display name to whichever main window type is open.
 */
namespace CentralACDebugger
{
    using InterfaceLib;
    using System;
    using System.Windows;
    using System.Windows.Threading;

    public class UIDeviceDataUpdateHelper : IDevDataUpdated
    {
        /// <summary>
        /// Runs on the UI thread. Drops the sample when there is no main window or no current
        /// device group; otherwise treats any main window that is not an MWindow as a P7EMWindow.
        /// </summary>
        private void UpdateDevValueInternal<T>(string dispName, int devAddr, ushort beginIndex, T vals, DateTime sampleTime) where T: IConvertible
        {
            if (Application.Current.MainWindow != null && App.DbgContext.CurrentDeviceGroup != null)
            {
                if (Application.Current.MainWindow is MWindow)
                    ((Application.Current.MainWindow as MWindow)).UpdateDevValuesWithName<T>(dispName, devAddr, beginIndex, vals, sampleTime);
                else
                    ((Application.Current.MainWindow as P7EMWindow)).UpdateDevValuesWithName<T>(dispName, devAddr, beginIndex, vals, sampleTime);
            }
        }

        protected void UpdateDevValue<T>(string dispName, int devAddr, ushort beginIndex, T val, DateTime sampleTime) where T: IConvertible
        {
            if (Application.Current != null)
            {
                // BeginInvoke returns at once, so samples are applied later in queue order and the
                // caller never waits on the UI.
                Application.Current.Dispatcher.BeginInvoke(new  UpdateDevValueDelegate<T>(UpdateDevValueInternal<T>), 
                    DispatcherPriority.Normal, 
                    new object[] { dispName, devAddr, beginIndex, val, sampleTime});
            }
            
        }

        public void UpdateUIDevData<T>(int devAddr, int beginPos, T val, DateTime sampleTime) where T : IConvertible
        {
        }

        public void UpdateUIDevDataWithDevName<T>(string devDispName, int devAddr, int beginPos, T val, DateTime sampleTime) where T : IConvertible
        {
            // beginPos is narrowed to ushort, so positions above 65535 wrap; for example, 65537
            // becomes 1.
            UpdateDevValue<T>(devDispName, devAddr, (ushort)beginPos, val, sampleTime);
        }

        public void OnLostFocus()
        {
        }

        // Nested Types
        private delegate void UpdateDevValueDelegate<T>(string dispName, int devAddr, ushort beginIndex, T val, DateTime sampleTime);
    }
}
