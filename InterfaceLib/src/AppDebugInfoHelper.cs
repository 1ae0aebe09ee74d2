/*
 * Appends diagnostic text to log\log.txt under the current directory. Each call opens the file,
 * writes one line and closes it again, so the file is not held open between calls.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace InterfaceLib
{
    public class AppDebugInfoHelper
    {
        static string _exeFilePath = Directory.GetCurrentDirectory() + "\\log\\log.txt";
        public static void WriteLine(string info)
        {
            try
            {
                StreamWriter ws = new StreamWriter(new FileStream(_exeFilePath, FileMode.Append));
                ws.WriteLine(info);
                ws.Close();
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.Write(e.Message);
            }
        }

        public static void WriteStream(byte[] arr)
        {
            StringBuilder sb = new StringBuilder();
            for(int i=0;i<arr.Length;i++)
            {
                // Each byte becomes two uppercase hex digits followed by a space. Example: the
                // bytes 0x0A and 0xFF are written as "0A FF ".
                sb.Append(string.Format("{0:X2}",arr[i]));
                sb.Append(" ");
            }
            StreamWriter ws = new StreamWriter(new FileStream( _exeFilePath, FileMode.Append ));
            ws.WriteLine( sb.ToString());
            ws.Close();
        }
    }
}
