/*
 * Holds the static tree of UI device groups keyed by group address, along with the visibility of
 * the left tree pane. The dispatcher-side methods in Devices fill and trim this tree. Removing the
 * last device of a group also clears the application's current group if it was that group, and
 * then removes the group. Removing a group also asks the main window, MWindow or P7EMWindow, to
 * drop its raw group.
 */
using System.Collections.Generic;
using System.Windows;
using InterfaceLib;
using System.Collections.Concurrent;

namespace CentralACDebugger
{
    public class DevTreePaneInfo
    {
        #region Fields

        private static Visibility _isVisible = Visibility.Visible;

	    protected static SortedNotifyDictionary<int, UIDeviceGroup> _devTreeData = new SortedNotifyDictionary<int, UIDeviceGroup>();

        #endregion Fields

        #region Properties

        /// <summary>
        /// 是否显示左侧树结构,动态变化下
        /// </summary>
        public static Visibility IsVisible
        {
            get { return _isVisible; }
            set { _isVisible = value; }
        }

        public static SortedNotifyDictionary<int,UIDeviceGroup> DeviceTreeData
        {
            get { return _devTreeData; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// The comparison is by reference with the current group, so a different object with the
        /// same address does not count as current.
        /// </summary>
        public static bool IsCurrentGroup(int groupAddr)
        {
            if (_devTreeData.ContainsKey(groupAddr) && _devTreeData[groupAddr] == App.DbgContext.CurrentDeviceGroup)
                return true;
            return false;
        }


        public static void Clear()
        {
            // Each group's devices are emptied as well as the map, so a group object still held
            // elsewhere, such as the current group, is left with no devices.
            foreach(var v in _devTreeData)
            {
                v.Value.Devices.Clear();
            }
           _devTreeData.Clear();
        }

        public static void RemoveDevice(UIDeviceGroup devGroup, int devAddr)
        {
            devGroup.RemoveDevice(devAddr);
            if (devGroup.Devices.Count == 0)
            {
                if (App.DbgContext.CurrentDeviceGroup == devGroup)
                    App.DbgContext.CurrentDeviceGroup = null;
                RemoveDevGroup(devGroup.Addr);
            }
        }
		/// <summary>
		/// Also tells the main window (MWindow or P7EMWindow) to drop the raw group.
		/// </summary>
		public static void RemoveDevGroup(int groupNO)
		{
			_devTreeData.Remove(groupNO);
			if (Application.Current.MainWindow is MWindow)
				(Application.Current.MainWindow as MWindow).RemoveRawDeviceGroup(groupNO);
			else
				(Application.Current.MainWindow as P7EMWindow).RemoveRawDeviceGroup(groupNO);
		}

        public static void UpdateIdleDevWithSameProjNO(int groupAddr,int projNO)
        {
           // A group address that is not in the tree is ignored.
           if(_devTreeData.ContainsKey(groupAddr))
           {
               _devTreeData[groupAddr].RemoveIdleDevWithSameProjNO(projNO);
           }
        }
        #endregion Methods
    }





   
}
