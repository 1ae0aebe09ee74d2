/*
 * Holds the port and baud lists, the selected port and baud, and the listening port;
 * CommSettingHelper fills the lists and selections but never sets BaudAProList or SelBaudAPro.
 */
using System.Collections.Generic;

namespace CentralACDebugger
{
	public class CommunicationSetting
	{
		private List<string> _comPortNOs = new List<string>();
		private List<int> _comBauds = new List<int>();

		public List<BaudAndProtocol> BaudAProList = new List<BaudAndProtocol>();

		public BaudAndProtocol SelBaudAPro;

		public List<string> ComPortNOs
		{
			get
			{
				return _comPortNOs;
			}

			set
			{
				_comPortNOs = value;
			}
		}

		public List<int> ComBauds
		{
			get
			{
				return _comBauds;
			}

			set
			{
				_comBauds = value;
			}
		}

		public string SelComPortNO
		{
			get;
			set;
		}

		public int SelComPortBaud
		{
			get;
			set;
		}

		public int ListeningPort
		{
			get;
			set;
		}
	}
}
