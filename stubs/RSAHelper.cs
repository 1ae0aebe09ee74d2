// Stand-in for the registration tool's RSAHelper (RegisterTool), a library that neither this
// machine nor NuGet has. It does the plain work (a machine id, Base64) and always refuses a
// registration code: it holds no key and decrypts nothing.
using System;
using System.Collections.Generic;
using System.Text;

namespace RegisterTool
{
    public class RSAHelper
    {
        /// <summary>This machine's id: its name and processor count.</summary>
        public static string GetCpuID()
        {
            return Environment.MachineName + "-" + Environment.ProcessorCount.ToString();
        }

        public static string EncodeBase64(string encodingName, string text)
        {
            return Convert.ToBase64String(Encoding.GetEncoding(encodingName).GetBytes(text));
        }

        public static string ComponentKey(byte[] exponent, byte[] modulus)
        {
            return Convert.ToBase64String(exponent) + "," + Convert.ToBase64String(modulus);
        }

        /// <summary>No code is ever decrypted here.</summary>
        public static string DecryptString(string cipherText, string componentKey)
        {
            return null;
        }

        /// <summary>Parses "key=value;key=value"; nothing (null) when there is no text.</summary>
        public static Dictionary<string, string> Dec(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            var items = new Dictionary<string, string>();
            foreach (string pair in text.Split(';', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] kv = pair.Split('=', 2);
                items[kv[0]] = kv.Length > 1 ? kv[1] : string.Empty;
            }
            return items;
        }

        /// <summary>True while the end date has not passed.</summary>
        public static bool CompareDate(string endDate)
        {
            return DateTime.TryParse(endDate, out DateTime end) && DateTime.Now.Date <= end.Date;
        }
    }
}
