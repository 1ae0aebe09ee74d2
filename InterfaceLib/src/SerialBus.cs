/*
 * Reads raw bytes from one serial port on a background thread and passes each chunk to a next
 * protocol stage and to a binary data recorder. The port and the run flag are static, so every
 * instance and other classes share them and can write frames to that one port. Start opens the
 * port and launches the receive loop. Close clears the flag, closes the port, waits for the thread
 * and raises Closed. The protocol, callback and module members are mostly empty here.
 */
using System;
using System.Linq;
using System.Text;
using System.IO.Ports;
using System.Threading;

namespace InterfaceLib
{
    public class BusBusyExecption : Exception
    {
        public BusBusyExecption() : base() { }
    }
    public class SerialBus : IProtocol, IServerCallback, IModule
    {
        public delegate void CloesedEventHanlder(object sender, EventArgs e);
        public event CloesedEventHanlder Closed;

        private static void OnClosed(object sender, CloesedEventHanlder evt)
        {
            if (evt != null)
                evt(sender, new EventArgs());
        }

        private INotify _iNotify;


        private Thread _recvThread;
        private static int _bufferSize = 4096;

        /// <summary>
        /// Carries what the static thread function needs, since it has no instance of its own.
        /// </summary>
        private class RecvInfo
        {
            public IProtocol _nextReceiver = null;
            public SerialBus _parent;
            public INotify _iNotify;

        }
        private RecvInfo _recvInfo = new RecvInfo();
        private IBinaryDataRecord _iBinaryDataRecord;

        /// <summary>
        /// Writes into _recvInfo, so a change reaches the running receive loop at its next chunk.
        /// </summary>
        public IProtocol NextReceiver
        {
            get
            {
                return _recvInfo._nextReceiver;
            }
            set
            {
                _recvInfo._nextReceiver = value;
            }
        }



        public static SerialPort _comPort = new SerialPort();

        public static bool _isContinuing = false;


        /// <summary>
        /// The new port replaces the static one for every instance; it is not opened until Start.
        /// </summary>
        public SerialBus(string portName, int baudRate, Parity parity, int dataBits,
            StopBits stopBits, IProtocol nextReceiver, INotify iNotify)
        {
            _comPort = new SerialPort(portName, baudRate, parity, dataBits,
                stopBits);
            _comPort.Handshake = Handshake.None;
            _iNotify = iNotify;
            _recvInfo._nextReceiver = nextReceiver;
            _recvInfo._parent = this;
            _recvInfo._iNotify = _iNotify;
        }

        /// <summary>
        /// Returns false only when access to the port is denied; the flag is set after Open
        /// succeeds.
        /// </summary>
        public bool Start()
        {
            try
            {
                _comPort.Open();
                _isContinuing = true;

                _recvThread = new Thread(new ParameterizedThreadStart(RecvThreadFunc));
                _recvThread.Name = "Serialbus:recvThread";
                _recvThread.Start(_recvInfo);
                return true;
            }
            catch (UnauthorizedAccessException ex)
            {
                return false;
            }
        }

        public void Close()
        {
            // Cleared first so that an IOException from the read, once the port closes, is taken
            // as a requested stop and doesn't call NotifyChanged.
            _isContinuing = false;

            try
            {
                if (_comPort.IsOpen)
                {
                    _comPort.Close();
                }

            }
            catch (Exception ex)
            {


            }
            if (_recvThread != null && _recvThread.IsAlive)
            {
                // Waits for the loop to exit before Closed is raised.
                _recvThread.Join();
            }
            OnClosed(this, Closed);
        }

        // Helper Method
        public void SetPort(string portName, int baudRate, Parity parity, int dataBits, StopBits stopBits)
        {
            if (_comPort.IsOpen)
                Close();
            SerialPort newPort = new SerialPort(portName, baudRate, parity, dataBits, stopBits);
            _comPort.Handshake = Handshake.None;
            // The replacement port is left closed; call Start again to read from it.
            _comPort = newPort;
        }

        public bool IsPortOpen()
        {
            return _comPort.IsOpen;
        }

        static void RecvThreadFunc(object recvInfo)
        {
            RecvInfo info = recvInfo as RecvInfo;
            byte[] buffer = new byte[_bufferSize];
            while (_isContinuing)
            {
                int len = 0;
                try
                {
                    // Blocks until bytes arrive; len is how many of the buffer's 4096 were filled.
                    len = _comPort.Read(buffer, 0, _bufferSize);
                }
                catch (System.IO.IOException imex)
                {
                    // Notifies only if no Close is under way, so a read error reports the bus
                    // change once.
                    if (_isContinuing)
                    {
                        _isContinuing = false;
                        info._iNotify.NotifyChanged();
                    }
                    break;

                }
                catch (Exception ex)
                {
                    _isContinuing = false;
                    info._iNotify.NotifyChanged();
                    break;

                }
                // The reused buffer is copied to an array of exact length, so receivers own data
                // the next read can't overwrite.
                byte[] curData = new byte[len];
                Array.Copy(buffer, curData, len);

                if (info._nextReceiver != null)
                    info._nextReceiver.Recv(curData);

                // Recording needs SetIBinaryDataRecord to have been called first.
                info._parent.Record(curData);
            }

        }

        /// <summary>
        /// Each byte becomes two hex digits and a space, with the byte count last; {0x01, 0xAB}
        /// gives "01 AB 2".
        /// </summary>
        static string FormatData(byte[] data)
        {

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < data.Length; i++)
            {
                sb.Append(string.Format("{0,2:X2} ", data[i]));
            }
            sb.Append(data.Length.ToString());
            return sb.ToString();

        }

        protected void Record(byte[] data)
        {
            _iBinaryDataRecord.RecordUnFramedData(data);
        }

        #region IProtocol Members

        public void Recv(byte[] data)
        {
        }

        public void Send(byte[] data)
        {

        }

        #endregion

        #region IServerCallback Members

        public void Reset()
        {

        }

        #endregion



        #region IServerCallback Members


        public void RemoveDevice(Device dev)
        {

        }

        #endregion

        #region IServerCallback Members

        public void SetIDevices(IDevices iDev)
        {

        }

        public void SetIDevDataUpdated(IDevDataUpdated iDevDataUpdated)
        {

        }

        public void SetIBinaryDataRecord(IBinaryDataRecord iis)
        {
            _iBinaryDataRecord = iis;
        }

        #endregion

        #region IModule 成员

        public virtual void InitializeUICmds(IDeCommandCallback iDeCommandCallback, ref IDeviceGroupCallback iDevGroupCallback)
        {
        }


        public virtual void InitializeDebugPageContentEx(IDeCommandCallback iDeCommandCallback, ref IDeviceGroupCallback iDevGroupCallback)
        {
        }


        public void Initialize()
        {
        }

        #endregion
    }
}
