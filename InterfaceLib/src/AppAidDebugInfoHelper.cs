/*
 * Writes diagnostic lines to log\aid.txt under the current directory. One shared writer is opened
 * when the type is first used; FileMode.Create empties any existing file at that point. AutoFlush
 * pushes each line to disk at once, and a write error is sent to Trace instead of being thrown.
 */
using System;
using System.IO;

namespace InterfaceLib
{
    public class AppAidDebugInfoHelper
    {
        static string _exeFilePath = Directory.GetCurrentDirectory() + "\\log\\aid.txt";
        static  StreamWriter ws = new StreamWriter(new FileStream(_exeFilePath, FileMode.Create)) { AutoFlush = true };
        public static void WriteLine(string info)
        {
            try
            {                
                ws.WriteLine(info);
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.Write(e.Message);
            }
        }
    }
}
