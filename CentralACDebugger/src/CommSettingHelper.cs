/*
 * Reads and writes serial and listening-port settings in the executable's appSettings.
 * LoadCommSettings parses the port and baud lists from comma-separated strings. Save rewrites only
 * the selected port, the selected baud and the listening port, then refreshes the section so later
 * reads see the new values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Configuration;

namespace CentralACDebugger
{
	public class CommSettingHelper
	{
		private static string _comportsKey = "comPortNOs";
		private static string _combaudsKey = "comBauds";
		private static string _selComPort = "selComPortNO";
		private static string _selComBaud = "selComBaud";
		private static string _listeningPort = "listeningPort";

		/// <summary>
		/// Every numeric value must parse as an integer, or Convert.ToInt32 throws FormatException.
		/// </summary>
		public static CommunicationSetting LoadCommSettings()
		{
			AppSettingsSection appsetting = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).AppSettings;

			CommunicationSetting settings = new CommunicationSetting()
			{ 
				ComPortNOs = GetComPorts(appsetting.Settings[_comportsKey].Value), 
				ComBauds = GetComBauds(appsetting.Settings[_combaudsKey].Value), 
				SelComPortNO = appsetting.Settings[_selComPort].Value, 
				SelComPortBaud = Convert.ToInt32(appsetting.Settings[_selComBaud].Value),
				ListeningPort = Convert.ToInt32(appsetting.Settings[_listeningPort].Value)
			};

			return settings;
		}

		public static void Save(CommunicationSetting settings)
		{
			Configuration cfa = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
			AppSettingsSection aps = cfa.AppSettings;

			// Calling Remove and then Add replaces any existing value for the key.
			aps.Settings.Remove(_selComPort);
			aps.Settings.Add(_selComPort, settings.SelComPortNO.ToString());

			aps.Settings.Remove(_selComBaud);
			aps.Settings.Add(_selComBaud, settings.SelComPortBaud.ToString());

			aps.Settings.Remove(_listeningPort);
			aps.Settings.Add(_listeningPort, settings.ListeningPort.ToString());

			cfa.Save();
			ConfigurationManager.RefreshSection("appSettings");
		}

		private static List<string> GetComPorts(string value)
		{
			// Example: "COM1,COM3" gives ["COM1", "COM3"]; entries are not trimmed, so spaces
			// stay.
			return value.Split(',').ToList();
		}

		private static List<int> GetComBauds(string value)
		{
			List<int> bauds = new List<int>();
			// Example: "9600,19200" gives [9600, 19200]; an empty entry throws FormatException.
			foreach(var item in value.Split(','))
			{
				bauds.Add(Convert.ToInt32(item));
			}

			return bauds;
		}
	}
}
