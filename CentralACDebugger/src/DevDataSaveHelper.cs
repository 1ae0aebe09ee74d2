/*
 * Saves device data to the database on one background worker thread that the static constructor
 * starts as soon as the class is first used. Callers hand over snapshots with QueueDevSet; the
 * worker drains the queue under a shared lock, one snapshot at a time. For each snapshot it groups
 * devices by the table metadata they belong to and saves each group under one table identity and
 * sample time. It then writes a join record naming the tables involved. When the queue is empty
 * the worker sleeps for one second and checks the stop flag, which Stop clears.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using InterfaceLib;
using System.Data.OleDb;
using System.Data;

namespace CentralACDebugger
{
    public class DevDataSaveHelper
    {
        protected static Thread _thread;
        /// <summary>
        /// Cleared by Stop and read by the worker only after a drain and a one-second sleep, so a
        /// running drain always finishes first.
        /// </summary>
        protected static bool _isContinue;
        /// <summary>
        /// Guards every access to _deviceDataQueue, both from QueueDevSet callers and from the
        /// worker thread.
        /// </summary>
        protected static Object _synObject;
        /// <summary>
        /// Snapshots wait here in first-in, first-out order until the worker saves them.
        /// </summary>
        protected static Queue<SavingDevs> _deviceDataQueue;

        protected static Object SynObject
        {
            get { return _synObject; }
        }

        /// <summary>
        /// Runs once, on the first use of the class, so queuing the first snapshot also starts the
        /// saving thread.
        /// </summary>
        static DevDataSaveHelper()
        {
            _isContinue = true;
            _synObject = new object();
            _deviceDataQueue = new Queue<SavingDevs>();
            _thread = new Thread(SavingThreadFunc);
            _thread.Name = "DevDataSaveHelper Thread";
            _thread.Start();
        }

        /// <summary>
        /// Each pass of the inner loop takes one snapshot. An empty queue ends the pass, then the
        /// outer loop sleeps one second and checks the stop flag. Sets queued during that last
        /// sleep after Stop stay in the queue.
        /// </summary>
        protected static void SavingThreadFunc()
        {
            SavingDevs savingDevSet = null;
            bool isSaving = true;

            while (true)
            {
                while (isSaving)
                {
                    // Built fresh for every snapshot, so devices from different snapshots are
                    // never saved together.
                    Dictionary<UnitDatabaseTableMeta, List<Device>> tableMetaToDevs = new Dictionary<UnitDatabaseTableMeta, List<Device>>();
                    // Only the dequeue is locked, so callers can keep queuing while a slow
                    // database save runs outside the lock.
                    lock (SynObject)
                    {
                        if (_deviceDataQueue.Count == 0)
                        {
                            isSaving = false;
                            savingDevSet = default(SavingDevs);
                        }
                        else
                        {
                            savingDevSet = _deviceDataQueue.Dequeue();
                        }
                    }

                    if (savingDevSet != null)
                    {
                        // One identity is shared by every table row of this snapshot, and the join
                        // record ties them together.
                        Int32 tableIdentity = TableIdentityMgr.GetTabelIdentity();
                        HashSet<string> tableNames = new HashSet<string>();
                        DateTime currSampleTime = savingDevSet.SampleTime;
                        foreach (Device dev in savingDevSet.DeviceSet)
                        {
                            for (int i = 0; i < dev.DevMeta.TableMetas.Count; i++)
                            {
                                UnitDatabaseTableMeta tabMeta = dev.DevMeta.TableMetas[i];
                                // A table entry is created for every meta of the device, even when
                                // the address check below leaves its list empty.
                                if (!tableMetaToDevs.ContainsKey(tabMeta))
                                {
                                    tableMetaToDevs.Add(tabMeta, new List<Device>());
                                }
                                List<Device> devList = tableMetaToDevs[tabMeta];
                                // A device goes into a table's list only if that table lists the
                                // device's address.
                                if (tabMeta.Addrs.Contains((int)dev.DevInfo.IpAddress))
                                {
                                    devList.Add(dev);
                                }
                            }
                            // A changed project number is handed to DatabaseAidTableHelper as a
                            // DeviceUpdatingInfo. The flag is then cleared so it is reported once
                            // per change.
                            if (dev.IsProjectNOChanged)
                            {
                                Device dv = dev;
                                DeviceUpdatingInfo info = new DeviceUpdatingInfo { GroupNO = dv.DevInfo.GroupNO,
                                                                          ProjectNO = (int)dv.GetDoubleValue((ushort)ACPreGrp1ValDefs.ProjectNO),
                                                                          IpAddress = dv.DevInfo.IpAddress };
                                DatabaseAidTableHelper.AddDevInfo(info);
                                dev.IsProjectNOChanged = false;
                            }
                        }

                        // A new connection is opened for each snapshot and released by the using
                        // block, even when an exception ends the save.
                        using (OleDbConnection conn = new OleDbConnection(App.DbgContext.ConnectionString))
                        {
                            try
                            {
                                conn.Open();
                                foreach (var data in tableMetaToDevs)
                                {
                                    // The same tableNames set goes to every Save, and after the
                                    // loop it is used to build the join record.
                                    data.Key.Save(conn, data.Value, tableIdentity, currSampleTime, tableNames);
                                }
                                // The names are joined with commas and the last comma is cut off.
                                // For example, set {A, B} gives "A,B,", which is trimmed to "A,B".
                                if (tableNames.Count != 0)
                                {
                                    StringBuilder sb = new StringBuilder();
                                    foreach (var name in tableNames)
                                    {
                                        sb.Append(name); sb.Append(",");
                                    }
                                    string tn = sb.ToString();
                                    DatabaseAidTableHelper.InsertJoinRecord(conn, tn.Remove(tn.Length - 1), tableIdentity, currSampleTime);
                                }
                                conn.Close();
                            }
                            catch (OleDbException ex)
                            {
                                // On a database error the snapshot is logged and dropped, not
                                // queued again, and the inner loop goes on with the next queued
                                // snapshot.
                                if (conn.State == ConnectionState.Open)
                                {
                                    conn.Close();
                                }
                                AppDebugInfoHelper.WriteLine("DevDataSaveHelper:" + ex.Message);
                                continue;
                            }
                        }
                    }
                }
                isSaving = true;
                Thread.Sleep(1000);

                if (!_isContinue)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Only sets the flag. The worker stops after its current drain and one-second sleep, and
        /// nothing here waits for it.
        /// </summary>
        public static void Stop()
        {
            _isContinue = false;
        }

        /// <summary>
        /// Safe to call from any thread because the enqueue happens under the same lock the worker
        /// uses to dequeue.
        /// </summary>
        public static void QueueDevSet(SavingDevs devSet)
        {
            lock (SynObject)
            {
                _deviceDataQueue.Enqueue(devSet);
            }
        }
    }
}
