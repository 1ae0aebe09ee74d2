/*
 * Keeps the collected raw device groups keyed by node index and mirrors each change into the
 * shared tree in DevTreePaneInfo on the WPF dispatcher thread. Adding runs under a lock on
 * SynObject. It creates a RawDeviceGroup for a new node only when the device's meta is standalone,
 * stores the device, records it unless replaying, and queues AddDeviceBytIpInternal with
 * BeginInvoke. Removals drop the raw entry first and then run the matching internal method
 * synchronously with Invoke. The internal methods keep the current group key and group in step
 * with the tree.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using InterfaceLib;

namespace CentralACDebugger
{
	public	class Devices:IDevices
    {

        #region Fields

		/// <summary>
		/// AddDeviceBytIp takes this lock, so callers that also lock SynObject are serialized with
		/// additions.
		/// </summary>
		protected object _synObject=new object();
        /// <summary>
        /// Raw groups are keyed by node index, and each group's DeviceSet holds its devices keyed
        /// by internal index.
        /// </summary>
        private ConcurrentDictionary<ushort, RawDeviceGroup> _ipDevices = new ConcurrentDictionary<ushort, RawDeviceGroup>();

        #endregion Fields

        #region Properties

        public object SynObject { get { return _synObject; } }

        /// <summary>
        /// 包含采集到得原始设备
        /// </summary>
        public ConcurrentDictionary<ushort, RawDeviceGroup> IpDevices
        {
            get { return _ipDevices; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// read dev through ipaddress
        /// </summary>
        /// <param name="nodeIndex">NodeIndex should start with 0</param>
        /// <param name="internalIndex">internalIndex should start with 0,0</param>
        public Device GetDeviceByIp(ushort nodeIndex, ushort internalIndex)
        {
            // Each level is checked before indexing, so an unknown node, a null group or an
            // unknown internal index gives null instead of throwing. The lookup runs without the
            // lock.
            if (!_ipDevices.ContainsKey(nodeIndex))
                return null;
            if (_ipDevices[nodeIndex] == null)
                return null;

            if (!_ipDevices[nodeIndex].DeviceSet.ContainsKey(internalIndex))
                return null;

            return _ipDevices[nodeIndex].DeviceSet[internalIndex];
        }

        /// <summary>
        /// 添加device
        /// </summary>
        /// <param name="nodeIndex"></param>
        /// <param name="internalIndex"></param>
        /// <param name="dev"></param>
        public void AddDeviceBytIp(ushort nodeIndex, ushort internalIndex, Device dev)
        {
            lock (SynObject)
            {
                // A group is created only for a node not yet seen and only when this device's meta
                // is standalone. For a non-standalone device on an unknown node nothing is
                // created, and the check below then skips storing it.
                if (!_ipDevices.ContainsKey(nodeIndex) && dev.DevMeta.IsStandaloneUI)
                {
                    RawDeviceGroup rDG = new RawDeviceGroup
                    {
                        Addr = nodeIndex,
                        DevType = dev.DevMeta.UIKey,
                        ProtMeta = dev.DevMeta.TemplateProtocol,
                        DeviceGroupCat = dev.DevMeta.DeviceGroupCat,
                        IsShowOneOutdoor = dev.DevMeta.IsShowOneOutdoor
                    };
                    // The group name is a dictionary label, a colon and a number. Categories not
                    // listed leave Name unset.
                    switch (dev.DevMeta.DeviceGroupCat)
                    {
                        case DevGroupCat.ODU:
                            // ODU groups show nodeIndex + 1, so node 0 becomes System:1. Node 127
                            // is numbered 127 - 126 = 1.
                            if (nodeIndex == 127)
                                rDG.Name = AppDictionary.Items["System"] + ":" + (nodeIndex - 126).ToString();
                            else
                                rDG.Name = AppDictionary.Items["System"] + ":" + (nodeIndex + 1).ToString();
                            break;
                        // Gateway and controller groups show the node index itself; for example,
                        // node 5 of a Modbus gateway gives ModbusGW:5.
                        case DevGroupCat.BACNetGW:
                            rDG.Name = AppDictionary.Items["BACNetGW"] + ":" + (nodeIndex).ToString();
                            break;
                        case DevGroupCat.IOController:
                            rDG.Name = AppDictionary.Items["IOController"] + ":" + (nodeIndex).ToString();
                            break;
                        case DevGroupCat.ModbusGW:
                            rDG.Name = AppDictionary.Items["ModbusGW"] + ":" + (nodeIndex).ToString();
                            break;

                        default:

                            break;
                    }
                    _ipDevices.TryAdd(nodeIndex, rDG);
                    // The node's UI meta is registered together with the new group, and
                    // RemoveDevGroup removes it again.
                    App.DbgContext.AddDevUIMeta(nodeIndex, dev.DevMeta.UIKey);
                }
                // This runs for both new and existing groups. Nothing is stored when there is no
                // WPF Application, because the UI update below needs its Dispatcher.
                if (_ipDevices.ContainsKey(nodeIndex) && System.Windows.Application.Current != null)
                {
                    _ipDevices[nodeIndex].DeviceSet.TryAdd(internalIndex, dev);
                    // New device info is recorded while live (not replaying), so replayed devices
                    // are not recorded again.
                    if (App.DbgContext.IsMonitoring != MonitorStatus.Replay)
                    {
                        // ProjectNO is the device's double value for key 4112 cast to int, which
                        // truncates toward zero. Both version fields go through Convert.ToInt32.
                        DatabaseAidTableHelper.AddDevInfo(new NewDeviceInfo()
                                                                 {
                                                                     GroupNO = dev.DevInfo.GroupNO,
                                                                     IpAddress = dev.DevInfo.IpAddress,
                                                                     MainProtVer = Convert.ToInt32(dev.DevMeta.TemplateProtocol.Version),
                                                                     DeviceVer = Convert.ToInt32(dev.DevMeta.DevVersion),
                                                                     DeviceId = dev.DevInfo.Id,
                                                                     ProjectNO = (int)dev.GetDoubleValue(4112)
                                                                 });
                    }
                    // BeginInvoke queues the tree update without waiting, so the lock is released
                    // before AddDeviceBytIpInternal runs. The UI side receives the same
                    // RawDeviceGroup object that is held in _ipDevices.
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(
                        new AddDeviceBytIpDelegate(AddDeviceBytIpInternal), DispatcherPriority.Normal,
                        _ipDevices[nodeIndex], nodeIndex, internalIndex, dev);
                }
            }
        }


        public void UpdateCurrentClock(ushort nodeIndex, string clockString)
        {
            // A node with no raw group is ignored.
            if (_ipDevices.ContainsKey(nodeIndex))
            {
                _ipDevices[nodeIndex].UpdateClock(clockString);
            }
        }



		public void RemoveDevGroup(ushort nodeIndex)
		{
		    RawDeviceGroup rdg;
		   
		    // TryRemove just returns false for an absent node, so this is safe to repeat. The
		    // node's UI meta key is dropped, and the tree update runs synchronously with Invoke,
		    // so once this returns the tree no longer holds the group.
		    _ipDevices.TryRemove(nodeIndex,out rdg);
		    App.DbgContext.RemoveDevUIMetaKey(nodeIndex);
            System.Windows.Application.Current.Dispatcher.Invoke(new RemoveDevGroupDelegate(RemoveDevGroupInternal), DispatcherPriority.Normal,nodeIndex);
		}

        public void RemoveDevice(ushort nodeIndex,ushort internalIndex)
        {
            if(_ipDevices.ContainsKey(nodeIndex))
            {
                Device dev;
                _ipDevices[nodeIndex].DeviceSet.TryRemove(internalIndex, out  dev);
            }
          

            // The dispatcher call runs even when the node is unknown, in which case
            // RemoveDeviceInternal finds no tree entry and does nothing.
            System.Windows.Application.Current.Dispatcher.Invoke(new RemoveDeviceDelegate(RemoveDeviceInternal), DispatcherPriority.Normal, nodeIndex,internalIndex);
        }


        public UIDeviceGroup GetCurrentDeviceGroup()
        {
            return App.DbgContext.CurrentDeviceGroup;
        }
    #endregion Methods


        #region Invoker Method

        /// <summary>
        /// These delegate types match the internal methods so the Dispatcher can call them with the
        /// argument lists passed to BeginInvoke and Invoke.
        /// </summary>
        private delegate void AddDeviceBytIpDelegate(RawDeviceGroup rDG, ushort nodeIndex, ushort internalIndex, Device dev);

        /// <summary>
        /// Runs on the dispatcher thread. It builds the UI group from the raw group for a new node
        /// and stores the device by internal index. It then picks a current group if none is set,
        /// tries to select that group in the tree, and passes the device to the main window when it
        /// belongs to the current group. Any exception is logged and not rethrown.
        /// </summary>
        private void AddDeviceBytIpInternal(RawDeviceGroup rDG, ushort nodeIndex, ushort internalIndex, Device dev)
        {
            try
            {
                UIDeviceGroup uiDG = null;
                // IsAddingDev is true while the group is created and the tree item selected, and
                // it is reset to false afterwards.
                App.DbgContext.IsAddingDev = true;
                if (!DevTreePaneInfo.DeviceTreeData.ContainsKey(nodeIndex))
                {
                    // CommMgr comes from MWindow when that is the main window, and otherwise from
                    // P7EMWindow.
                    uiDG = new UIDeviceGroup(rDG, (System.Windows.Application.Current.MainWindow as MWindow)?.CommMgr ?? (System.Windows.Application.Current.MainWindow as P7EMWindow).CommMgr);
                    DevTreePaneInfo.DeviceTreeData.Add(nodeIndex, uiDG);
                }

                // The device is stored in the tree group whether or not the group was just
                // created.
                DevTreePaneInfo.DeviceTreeData[nodeIndex].Devices[internalIndex] = dev;

                // A key of -1 means no current group, so the first node to report becomes current.
                // If its group already existed in the tree, uiDG is null and only the key is set.
                if (App.DbgContext.CurrentDeviceGroupKey == -1)
                {
                    App.DbgContext.CurrentDeviceGroupKey = nodeIndex;
                    if (uiDG != null)
                        App.DbgContext.CurrentDeviceGroup = uiDG;
                }
                //如果采集到当前设备组的回复，则自动选择
                if (App.DbgContext.CurrentDeviceGroupKey != -1 &&
                        System.Windows.Application.Current.MainWindow != null &&
                            (System.Windows.Application.Current.MainWindow as MWindow)?.DevTree.ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
                    {
                        // Selection is tried only for an MWindow whose tree has generated its item
                        // containers. For P7EMWindow the null-conditional gives null and this step
                        // is skipped. The search uses the current key, which may differ from
                        // nodeIndex.
                        TreeViewItem tvi = GetTreeViewItem((System.Windows.Application.Current.MainWindow as MWindow).DevTree, App.DbgContext.CurrentDeviceGroupKey);
                        if (tvi!=null)
                        {
                            // A failure while setting IsSelected is only traced, so the rest of
                            // the add still runs.
                            try { tvi.IsSelected = true; }
                            catch (System.Exception ex)
                            {
                                Trace.WriteLine(ex.Message);
                            }
                        }
                    }


            
                App.DbgContext.IsAddingDev = false;

                // The device reaches the main window's view only when its group is the current
                // one.
                if(App.DbgContext.CurrentDeviceGroup != null && App.DbgContext.CurrentDeviceGroup.Addr == nodeIndex && System.Windows.Application.Current.MainWindow != null)
                {
                   if (System.Windows.Application.Current.MainWindow is MWindow)
                       (System.Windows.Application.Current.MainWindow as MWindow).AddDev(dev);
                   else
                       (System.Windows.Application.Current.MainWindow as P7EMWindow).AddDev(dev);
                }
            
            }
            catch (Exception ex)
            {
                AppDebugInfoHelper.WriteLine("AddDeviceBytIpInternal:" + ex.Message);
            }
        }

        /// <summary>
        /// Searches depth-first for the TreeViewItem whose DataContext is a KeyValuePair&lt;int,
        /// UIDeviceGroup&gt; with Key equal to item. A container with a non-null DataContext of
        /// another type ends its branch with null. A container with a null DataContext, such as the
        /// TreeView itself, is searched through its children.
        /// </summary>
        private TreeViewItem GetTreeViewItem(ItemsControl container, object item)
        {
            if (container != null)
            {
                if (container.DataContext != null)
                {
                    try
                    {
                        if (container.DataContext.GetType() == typeof(KeyValuePair<int, UIDeviceGroup>))
                        {
                            KeyValuePair<int, UIDeviceGroup> devgrp = ((KeyValuePair<int, UIDeviceGroup>)container.DataContext);
                            // (int)item unboxes the item. An item that is not a boxed int throws
                            // InvalidCastException, which is caught below and turned into null.
                            if (devgrp.Key == (int)item)
                            {
                                return container as TreeViewItem;
                            }
                        }
                        else
                        {
                            return null;
                        }
                    }
                    catch (InvalidCastException ex)
                    {
                        return null;
                    }
                }
                //Expand all the way down to the list item.
                if (container is TreeViewItem && !((TreeViewItem)container).IsExpanded)
                {
                    // Expanding a container lets its child containers be generated so the loop
                    // below can reach them.
                    container.SetValue(TreeViewItem.IsExpandedProperty, true);
                }

                for (int i = 0, count = container.Items.Count; i < count; i++)
                {
                    TreeViewItem subContainer = (TreeViewItem)container.ItemContainerGenerator.ContainerFromIndex(i);
                    // A child whose container has not been generated yet gives null from
                    // ContainerFromIndex and is skipped.
                    if (subContainer != null)
                    {
                        TreeViewItem resultContainer = GetTreeViewItem(subContainer, item);

                        //Find the container.
                        if (resultContainer != null)
                            return resultContainer;
                        // A subtree that did not hold the match is collapsed again, so only the
                        // path to the match stays expanded.
                        subContainer.IsExpanded = false;
                    }
                }
            }
            return null;
        }

        private delegate Device GetDeviceByIpDelegate(ushort nodeIndex, ushort internalIndex);
        /// <summary>
        /// Reads from the UI tree rather than from _ipDevices. A missing node or index is traced
        /// and null is returned.
        /// </summary>
        private Device GetDeviceByIpInternal(ushort nodeIndex, ushort internalIndex)
        {
            Device dev = null;
            try
            {
                dev = DevTreePaneInfo.DeviceTreeData[nodeIndex].Devices[internalIndex];
            }
            catch (KeyNotFoundException ex)
            {
                Trace.WriteLine(string.Format("node is {0},pos is {1}", nodeIndex, internalIndex));
                Trace.WriteLine(ex.Message);
            }
            return dev;
        }

        private delegate void RemoveDevGroupDelegate(ushort nodeIndex);
        private void RemoveDevGroupInternal(ushort nodeIndex)
        {
            // The current key and group are cleared before the group is removed, so neither keeps
            // pointing at a group that is no longer in the tree.
            if (App.DbgContext.CurrentDeviceGroupKey == nodeIndex)
            {
                App.DbgContext.CurrentDeviceGroupKey = -1;
                App.DbgContext.CurrentDeviceGroup = null;
            }
            DevTreePaneInfo.DeviceTreeData.Remove(nodeIndex);
        }
        private delegate void RemoveDeviceDelegate(ushort nodeIndex,ushort internalIndex);
        private void RemoveDeviceInternal(ushort nodeIndex, ushort internalIndex)
        {
            if(DevTreePaneInfo.DeviceTreeData.ContainsKey(nodeIndex ))
            {
                DevTreePaneInfo.DeviceTreeData[nodeIndex].Devices.Remove(internalIndex);
                // A group left with no devices is removed too, through the same method, which also
                // resets the current selection when needed.
                if(DevTreePaneInfo.DeviceTreeData[nodeIndex].Devices.Count==0)
                {
                    RemoveDevGroupInternal(nodeIndex);
                }
            }
        }
        #endregion
    }
}
