/*
 * Wraps one serial port with two background threads. The receive thread reads chunks, copies each
 * one, passes it to the next receiver and records it. The send thread drains a queue that an
 * AutoResetEvent signals, writing each buffer with a 15 ms pause between writes. The port, send
 * queue and running flag are static, so every instance shares them. Start opens the port and
 * launches both threads. Close clears the flag, closes the port, empties the queue and signals the
 * event, so both threads can end before Close joins them.
 */
using System;
using System.IO.Ports;
using System.Threading;
using System.Text;
using System.Collections.Concurrent;

using InterfaceLib;
namespace Buses
{
	public class BusBusyExecption : System.Exception
	{
		public BusBusyExecption():base()
		{}
	}
	public class SerialBus : IProtocol, IServerCallback, IModule
	{
		/// <summary>
		/// Bundles everything the static receive thread needs, because a thread start accepts only
		/// one object argument.
		/// </summary>
		private class RecvInfo
		{
			public IProtocol _nextReceiver = null;
			public SerialBus _parent = null;
			public SendInfo _sendInfo = null;
			public INotify	_iNotify = null;
		}
		/// <summary>
		/// The event wakes the send thread, and the queue keeps buffers in the order they were
		/// enqueued.
		/// </summary>
		private class SendInfo
		{
			public AutoResetEvent _sendEvt = new AutoResetEvent(false);
			public ConcurrentQueue<byte[]> _sendQueue = new ConcurrentQueue<byte[]>();
		}
		public delegate void CloesedEventHanlder(object sender, EventArgs e);
        public event CloesedEventHanlder Closed;
		/// <summary>
		/// Raises the event only when at least one handler is attached.
		/// </summary>
		static void OnClosed(object sender, CloesedEventHanlder evt)
		{
            if (evt != null)
            {
                evt(sender, new EventArgs());
            }
		}
        public IProtocol NextReceiver
        {
            get { return _recvInfo._nextReceiver; }
            set { _recvInfo._nextReceiver = value; }
        }

		private INotify _iNotify = null;
		private static int _bufferSize = 4096;
		public static SerialPort			_comPort	= new SerialPort();
		private static bool					_isContinuing = false;
		private static SendInfo				_sendInfo	= new SendInfo();
		private		   RecvInfo				_recvInfo	= new RecvInfo();
		private Thread						_recvThread = null;
		private Thread						_sendThread = null;
		public SerialBus(string portName, int baudRate, Parity parity,int dataBits, StopBits stopBits,
			IProtocol nextReceiver, INotify iNotify)
		{
			_comPort				= new SerialPort(portName,baudRate,parity,dataBits,stopBits);
			_comPort.Handshake		= Handshake.None;
			_iNotify				= iNotify;
			_recvInfo._nextReceiver	= nextReceiver;
			_recvInfo._parent		= this;
			_recvInfo._sendInfo		= _sendInfo;
			_recvInfo._iNotify		= _iNotify;
		}

		/// <summary>
		/// Returns false only on UnauthorizedAccessException; any other exception from Open
		/// propagates. The flag is set before the threads start because both loops exit at once
		/// while it is false.
		/// </summary>
		public bool Start()
		{
			try
			{
				_comPort.Open();
				_isContinuing = true;
				_recvThread = new Thread(RecvThreadFunc);
                _recvThread.Name = "Serialbus:recvThread";
				_sendThread = new Thread(SendThreadFunc);
                _sendThread.Name = "Serialbus:sendThread";
				_recvThread.Start(_recvInfo);
				_sendThread.Start(_sendInfo);
			}
			catch (UnauthorizedAccessException)
			{
				return false;
			}
			return true;
		}

		public void Close()
		{
			_isContinuing = false;
			try
			{
				if (_comPort.IsOpen)
				{
					_comPort.Close();
				}
			}
			catch(Exception)
			{
			}
			// Discards pending buffers so the send thread finds nothing left to write after it
			// wakes.
			while (!_sendInfo._sendQueue.IsEmpty)
			{
				byte[] garbage;
				_sendInfo._sendQueue.TryDequeue(out garbage);
			}
			// Wakes the send thread blocked in WaitOne so it sees the cleared flag and ends.
			// Without this, the Join below would not return.
			_sendInfo._sendEvt.Set();
			if(_recvThread != null && _recvThread.IsAlive)
			{
				_recvThread.Join();
			}
			if(_sendThread != null && _sendThread.IsAlive)
			{
				_sendThread.Join();
			}
            OnClosed(this, Closed);
		}

		/// <summary>
		/// Closes the current port first if it is open; the new settings take effect on the next
		/// Start.
		/// </summary>
		public void SetPort(string portName, int baudRate, Parity parity, int dataBits, StopBits stopBits)
		{
			if (_comPort.IsOpen)
			{
				Close();
			}
			SerialPort comPort = new SerialPort( portName, baudRate, parity, dataBits, stopBits);
			_comPort.Handshake  = Handshake.None;
			_comPort = comPort;
		}

		public bool IsPortOpen()
		{
			return _comPort.IsOpen;
		}

		public static void AddToQueue(byte[] data)
		{
			// Data offered while the bus is not running is dropped. The event is set after Enqueue
			// so the woken thread finds the buffer.
			if (_isContinuing)
			{
				_sendInfo._sendQueue.Enqueue(data);
				_sendInfo._sendEvt.Set();
			}
		}

		static void RecvThreadFunc(object recvInfo)
		{
			RecvInfo rcvInfo	= recvInfo as RecvInfo;
			byte[] buffer		= new byte[_bufferSize];
			while (_isContinuing)
			{
				int  len = 0;
				try
				{
					len = _comPort.Read(buffer, 0, _bufferSize);
				}
				catch(System.IO.IOException)
				{
					// I/O errors are skipped and the read is retried; once Close clears the flag,
					// this path exits the loop.
					continue;
				}
				catch(Exception)
				{
					// Any other failure clears the shared flag and reports the change through
					// INotify.
					_isContinuing = false;
					rcvInfo._iNotify.NotifyChanged();
					break;
				}
				// Copies exactly len bytes so receivers get their own array rather than the reused
				// buffer; a 3-byte read yields a 3-byte array.
				byte[] bufferData = new byte[len];
				Array.Copy(buffer, bufferData, len);
				if (rcvInfo._nextReceiver != null)
				{
					rcvInfo._nextReceiver.Recv(bufferData);
				}
				rcvInfo._parent.Record(bufferData); 
			}
		}

		/// <summary>
		/// Writes each byte as two uppercase hex digits and a space, then the count, so {0x0A,
		/// 0xFF} gives "0A FF 2".
		/// </summary>
		static string FormatData(byte[] data)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < data.Length; ++i)
			{
				sb.Append(String.Format("{0,2:X2} ", data[i]));
			}
			sb.Append(data.Length.ToString());
			return sb.ToString();
		}

		static void SendThreadFunc(object sendInfo)
		{
			SendInfo sdInfo = sendInfo as SendInfo;
			while (_isContinuing)
			{
				// A single Set can cover several queued buffers because the inner loop drains them
				// all.
				sdInfo._sendEvt.WaitOne();
				while (!sdInfo._sendQueue.IsEmpty)
				{
					byte[] buffer;
					sdInfo._sendQueue.TryDequeue(out buffer);
					try
					{
						if (_comPort.IsOpen)
						{
							_comPort.Write(buffer, 0, buffer.Length);
						}
					}
					catch(Exception)
					{
						// A write failure stops the loops and leaves any remaining buffers queued.
						_isContinuing = false;
						break;
					}
					Thread.Sleep(15);
				}
			}
		}
		protected void Record(byte[] data)
		{
			_iBinaryDataRecord.RecordUnFramedData(data);
		}

		public void Recv(byte[] data)
		{
		}
		/// <summary>
		/// Every instance's Send feeds the same static queue and port.
		/// </summary>
		public void Send(byte[] data)
		{
			Buses.SerialBus.AddToQueue(data);
		}

		public void Reset()
		{
		}

		public void RemoveDevice(Device dev)
		{
		}

		public void SetIDevices(IDevices iDev)
		{
		}

		public void SetIDevDataUpdated(IDevDataUpdated iDevDataUpdated)
		{
		}

		private IBinaryDataRecord _iBinaryDataRecord = null;
		public void SetIBinaryDataRecord(IBinaryDataRecord iis)
		{
			_iBinaryDataRecord = iis;
		}

		public virtual void InitializeUICmds(IDeCommandCallback iDeCommandCallback, ref IDeviceGroupCallback iDevGroupCallback)
		{}

		public virtual void InitializeDebugPageContentEx(IDeCommandCallback iDeCommandCallback, ref InterfaceLib.IDeviceGroupCallback iDevGroupCallback)
		{}

		public void Initialize()
		{
		}
	}
}
