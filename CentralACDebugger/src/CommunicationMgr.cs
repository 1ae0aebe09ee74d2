/*
 * Wraps a SerialBus to send frames and report the port state. Init must run before
 * SetNextReceiver, GetNextReceiver, IsComPortOpen and SetSerialBus, which use _serialPort without
 * a null check; the monitor methods and Send do check it. The bus's Closed event is passed on as
 * CommunicationStopped, and NotifyChanged shows the serial error dialog on the UI thread.
 */
using System;
using System.IO.Ports;

using InterfaceLib;
using System.Windows;

namespace CentralACDebugger
{
	public class CommunicationMgr : ISend, INotify
	{
		private Buses.SerialBus _serialPort;

		private Parity _parity = Parity.None;
		public void SetNextReceiver(IProtocol receiver)
		{
			_serialPort.NextReceiver = receiver;
		}

		public IProtocol GetNextReceiver()
		{
			return _serialPort.NextReceiver;
		}

		/// <summary>
		/// Overwritten by the constructor; only the reference is held, so later changes to that
		/// object are picked up by SetSerialBus.
		/// </summary>
		private CommunicationSetting _commSetting = AppConfig.CommunicationSettings;

		private int _dataBits = 8;
		private StopBits _stopBits = StopBits.One;

		public CommunicationMgr(CommunicationSetting comSetting)
		{
			_commSetting = comSetting;
		}

		public void Init()
		{
			// Passes itself as the last argument; 8 data bits, one stop bit and no parity are
			// fixed.
			_serialPort = new Buses.SerialBus( _commSetting.SelComPortNO, _commSetting.SelComPortBaud, _parity, _dataBits, _stopBits, null, this);
            // Records through the first non-null SavDataHelper of the two windows.
            _serialPort.SetIBinaryDataRecord(MWindow.SavDataHelper ?? P7EMWindow.SavDataHelper);
            _serialPort.Closed += SerialPort_Closed;

            _serialPort.NextReceiver = null;
		}

		public bool IsComPortOpen()
		{
			return _serialPort.IsPortOpen();
		}

		public void SetSerialBus()
		{
            _serialPort.SetPort(_commSetting.SelComPortNO, _commSetting.SelComPortBaud, _parity, _dataBits, _stopBits);
		}

		/// <summary>
		/// Returns true if the port is already open, the result of Start if it is not, and false
		/// before Init.
		/// </summary>
		public bool StartMonitor()
		{
			if(_serialPort != null && !_serialPort.IsPortOpen() )
			{
                bool isStarted = _serialPort.Start();

                return isStarted;
			}
			else if(_serialPort != null && _serialPort.IsPortOpen())
			{
				return true;
			}

			return false;
		}

		public void StopMonitor()
		{
			if(_serialPort != null)
			{
				_serialPort.Close();
			}
		}

		public void Send(byte[] data)
		{
			if(_serialPort != null)
			{
				_serialPort.Send(data);
                // The frame goes out once, or three times in all when the static _flagcontrolIDU
                // flag is false.
                if (!CANLib.ControlIDUsCmd._flagcontrolIDU)
                {
                    _serialPort.Send(data);
                    _serialPort.Send(data);
                }
			}
		}

        public event CommunicationStoppedEventHandler CommunicationStopped;

        private void OnCommunicationStopped()
        {
            if (CommunicationStopped != null)
            {
                CommunicationStopped(this, new EventArgs());
            }
        }

        private void SerialPort_Closed(object sender, EventArgs e)
        {
            OnCommunicationStopped();
        }

        protected void ShowSerialErrInfoInternal()
        {
            MWindow.ShowSerialPortOpenErrDlg();
        }
        
        public delegate void CommunicationStoppedEventHandler(object sender, EventArgs e);

        private delegate void ShowSerialErrInfoDelegate();

		public void NotifyChanged()
		{
			// Invoke blocks the calling thread until the dialog call has finished on the
			// dispatcher thread.
			Application.Current.Dispatcher.Invoke(new ShowSerialErrInfoDelegate(ShowSerialErrInfoInternal));
		}
	}
}
