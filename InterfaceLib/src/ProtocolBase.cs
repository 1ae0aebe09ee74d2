/*
 * Base for protocol plugins that gathers received byte chunks and cuts them into frames on a
 * thread-pool worker. Recv queues each accepted chunk and starts a worker only when none is
 * running. The worker moves queued chunks into one shared buffer, extracts frames with a frame
 * function a subclass supplies, and hands each frame to Dispatch and to the binary recorder. The
 * host must call the Set methods first, since forwarding and recording use those references
 * directly.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace InterfaceLib
{
    public class ProtocolBase : IProtocol, IModule
    {
        /// <summary>
        /// Protocol ID meaning no protocol; while _dispInfo.ProtocolID equals it, chunks are
        /// refused and the worker does nothing.
        /// </summary>
        protected static string _protIdNone = "-1";
        /// <summary>
        /// Calls the ThreadFunc held in the DispInfo, which the constructor binds to the virtual
        /// worker method so that a subclass override runs.
        /// </summary>
        protected static void ThreadPoolCallback(Object stateInfo)
        {
            DispInfo dispInfo = stateInfo as DispInfo;
            dispInfo.ThreadFunc(dispInfo);
        }

        protected virtual void ThreadPoolCallbackInternal(Object stateInfo)
        {
            DispInfo dispInfo = stateInfo as DispInfo;
            if (dispInfo.ProtocolID != _protIdNone)
            {
                while (true)
                {
                    TryReadFrame(dispInfo);
                    // Recv takes this same lock, so a chunk queued before the empty check keeps
                    // this loop going. A chunk queued after the check finds IsContinuing true and
                    // starts a new worker.
                    lock (dispInfo)
                    {
                        if (dispInfo.RecvQueue.IsEmpty)
                        {
                            dispInfo.IsContinuing = true;
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The loop bound is read once before dequeuing, so every chunk queued at that point moves
        /// in this pass.
        /// </summary>
        protected virtual void TryReadFrame(DispInfo dispInfo)
        {
            int count = dispInfo.RecvQueue.Count;
            // Chunks arriving during this loop wait for the next pass of the worker loop.
            for (int i = 0; i < count; i++)
            {
                byte[] tmpBuf;
                if (dispInfo.RecvQueue.TryDequeue(out tmpBuf))
                {
                    dispInfo.InnerBuffer.Write(tmpBuf);
                }
            }
            TryReadFrameInternal(dispInfo);
        }

        protected virtual void TryReadFrameInternal(DispInfo dispInfo)
        {
            byte[] framedData = null;
            if (dispInfo.FrameFunctionInternal != null)
            {
                // A return of 0 yields one frame in framedData; any other value ends the loop.
                // With no frame function set, bytes only pile up in InnerBuffer.
                while (dispInfo.FrameFunctionInternal(dispInfo.InnerBuffer, dispInfo.FrameMinLength, out framedData) == 0)
                {
                    Dispatch(framedData);
                    RecordBinaryData(framedData);
                }
            }
        }

        protected virtual void Dispatch(byte[] framedData)
        {
        }

        /// <summary>
        /// Refuses null chunks and the none protocol ID; overrides can add filters.
        /// </summary>
        protected virtual Boolean IsProcessing(byte[] data)
        {
            if (data != null && _dispInfo.ProtocolID != _protIdNone)
            {
                return true;
            }

            return false;
        }

        protected void RecordBinaryData(byte[] data)
        {
            _iBinaryDataRecord.RecordFramedData(data);
        }

        /// <summary>
        /// Inside the lock, a true IsContinuing means no worker is running, so the flag is cleared
        /// before queuing one to keep later calls from starting a second.
        /// </summary>
        public void Recv(byte[] data)
        {
            if (IsProcessing(data))
            {
                _dispInfo.RecvQueue.Enqueue(data);
                lock (_dispInfo)
                {
                    if (_dispInfo.IsContinuing)
                    {
                        _dispInfo.IsContinuing = false;
                        ThreadPool.QueueUserWorkItem(new WaitCallback(ThreadPoolCallback), _dispInfo);
                    }
                }
            }
        }

        public void Send(byte[] data)
        {
        }

        public virtual void InitializeUICmds(IDeCommandCallback iDeCommandCallback, ref IDeviceGroupCallback iDevGroupCallback)
        {
        }

        public virtual void InitializeDebugPageContentEx(IDeCommandCallback iDeCommandCallback, ref IDeviceGroupCallback iDevGroupCallback)
        {
        }

        public void Initialize()
        {
        }

        public void Reset()
        {
            ResetInternal();
        }

        public void RemoveDevice(Device dev)
        {
            RemoveDeviceInternal(dev);
        }

        protected virtual void RemoveDeviceInternal(Device dev) { }

        protected virtual void ResetInternal() { }

        public void SetIDevices(IDevices iDev)
        {
            _devices = iDev;
        }

        public void SetIDevDataUpdated(IDevDataUpdated iDevDataUpdated)
        {
            _dDevDataUpdated = iDevDataUpdated;
        }

        public void SetIBinaryDataRecord(IBinaryDataRecord iis)
        {
            _iBinaryDataRecord = iis;
        }

        /// <summary>
        /// SetIDevDataUpdated must have been called first.
        /// </summary>
        public void UpdateDevData<T>(int devAddr, int beginPos, T val, DateTime sampleTime) where T : IConvertible
        {
            _dDevDataUpdated.UpdateUIDevData<T>(devAddr, beginPos, val, sampleTime);
        }

        public IProtocol NextReceiver { get; set; }

        /// <summary>
        /// Shared by Recv and the worker and used as their lock. IsContinuing starts true since no
        /// worker runs yet.
        /// </summary>
        protected DispInfo _dispInfo = new DispInfo()
        {
            InnerBuffer = new ByteBuffer(_byteBufSize),
            IsContinuing = true,
            RecvQueue = new ConcurrentQueue<byte[]>(),
            FrameFunctionInternal = null
        };

        protected IDevices _devices;

        public IDevDataUpdated _dDevDataUpdated;
        public IBinaryDataRecord _iBinaryDataRecord;

        /// <summary>
        /// 102400 bytes; being static, it is set before _dispInfo's instance initializer reads it,
        /// though it appears later.
        /// </summary>
        private static int _byteBufSize = 1024 * 100;

        public ProtocolBase()
        {
            _dispInfo.ThreadFunc = ThreadPoolCallbackInternal;
        }
    }
}
