/*
 * Watches boolean samples for parameter index 7702. When a device is being peeked and a WPF
 * application exists, it forwards the sample as a collision flag to IDUProjectNOMgr.Update on the
 * UI dispatcher. Double samples and all other indexes are ignored.
 */
using System;
using System.Windows;

using InterfaceLib;

namespace CANLib
{
    public class IDUProjectNODataPeeker : IDataPeek
    {
        protected delegate void UpdateDelegate(Device dev, DateTime refreshedTime, bool isCollision);

        public void PeekBool(int paramIndex, bool bres, DateTime sampleTime)
        {
            if (paramIndex == 7702 && PeekingDevice != null && Application.Current != null)
            {
                // Dispatcher.Invoke runs synchronously on the UI thread, so the caller waits until
                // the shared collision dictionary has been updated there.
                Application.Current.Dispatcher.Invoke(new UpdateDelegate(UpdateInternal), PeekingDevice, sampleTime, bres);
            }
        }

        public void PeekDouble(int paramIndex, double dres, DateTime sampleTime)
        {
        }

        public Device PeekingDevice
        {
            get;
            set;
        }

        protected void UpdateInternal(Device dev, DateTime refreshedTime, bool isCollision)
        {
            IDUProjectNOMgr.Update(dev, refreshedTime, isCollision);
        }
    }
}
