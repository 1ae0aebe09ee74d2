using System;
using System.IO;
using System.Text;

namespace CentralACDebugger
{
    public class Utils
    {
        /// <summary>
        /// Tries prefix+cnt from the given cnt upward and returns the first name not present in
        /// dir. cnt is left one past the number used, so the next call starts after it; e.g. with
        /// "log0.txt" taken and cnt 0, returns "log1.txt" and cnt becomes 2.
        /// </summary>
        static public string FindAvailableTxtFileName(string dir, string prefix, ref Int32 cnt)
        {
            string fileName;
            do
            {
                fileName = prefix + cnt.ToString() + ".txt";
                cnt++;
            }
            while(File.Exists(Path.Combine(dir, fileName)));
            return Path.Combine(dir, fileName);
        }
        static public string FindAvailableImgFileName(string dir, string prefix, ref Int32 cnt)
        {
            string fileName;
            do
            {
                fileName = prefix + cnt.ToString() + ".png";
                cnt++;
            }
            while (File.Exists(Path.Combine(dir, fileName)));
            return Path.Combine(dir, fileName);
        }

        /// <summary>
        /// Produces 32 lowercase hex characters, two per hash byte.
        /// </summary>
        public static string GetMd5Hash(System.Security.Cryptography.MD5 md5Hash, string input)
        {

            // Convert the input string to a byte array and compute the hash. 
            byte[] data = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(input));

            // Create a new Stringbuilder to collect the bytes 
            // and create a string.
            StringBuilder sBuilder = new StringBuilder();

            // Loop through each byte of the hashed data  
            // and format each one as a hexadecimal string. 
            for (int i = 0; i < data.Length; i++)
            {
                sBuilder.Append(data[i].ToString("x2"));
            }

            // Return the hexadecimal string. 
            return sBuilder.ToString();
        }

        public static int getRandomNum()
        {
            Random rand = new Random();
            // Upper bound is exclusive, so the result is 10 to 31.
            int i = rand.Next(10, 32);

            return i;
        }

        static public string GenerateDbPwd(string guid)
        {
            using (System.Security.Cryptography.MD5 md5Hash = System.Security.Cryptography.MD5.Create())
            {
                // Keeps the first 20 of the 32 hex characters of the MD5 of the guid.
                return GetMd5Hash(md5Hash, guid).Substring(0, 20);
            }


        }
    }
}
