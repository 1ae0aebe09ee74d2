/*
 * Queues ISave items and writes them to the database on a background thread through one shared
 * OleDb connection. The queue is static and shared by all instances, while each instance owns its
 * own thread.
 */
using System.Data.OleDb;
using System.Threading;
using System.Collections.Concurrent;
using InterfaceLib;

namespace CentralACDebugger
{
    public class DatabaseAidTablesSavingHelper
    {
        protected Thread _savingThread = new Thread(new ThreadStart(SavingThreadFunc));
        protected static ConcurrentQueue<ISave> _savingQueue = new ConcurrentQueue<ISave>();
        /// <summary>
        /// Runs once: if items are queued, it opens a connection, drains the queue in FIFO order,
        /// and ends. Items added after the drain are not saved by this thread, so Add calls must
        /// come before Start.
        /// </summary>
        protected static void SavingThreadFunc()
        {
            if (_savingQueue.Count > 0)
            {
                using (OleDbConnection connection = new OleDbConnection(App.DbgContext.ConnectionString))
                {
                    connection.Open();
                    ISave item;
                    while (_savingQueue.TryDequeue(out item))
                    {
                        item.Save(connection);
                    }
                    connection.Close();
                }
            }
        }

        public void Add(ISave item)
        {
            _savingQueue.Enqueue(item);
        }

        /// <summary>
        /// A Thread can be started only once, so a second Start on the same instance throws
        /// ThreadStateException.
        /// </summary>
        public void Start()
        {
            _savingThread.Start();
        }

    }
}
