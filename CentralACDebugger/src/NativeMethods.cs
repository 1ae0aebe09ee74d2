/*
 * Declares user32 and gdi32 entry points for getting window device contexts and copying pixels
 * between them with BitBlt. A DC obtained from GetWindowDC is to be released with ReleaseDC, and
 * SRCCOPY is the dwRop value for a plain copy.
 */
using System;
using System.Runtime.InteropServices;

namespace CentralACDebugger
{
    public class NativeMethods
    {
        [DllImport("user32.dll")]
        public static extern  IntPtr GetDesktopWindow();

        [DllImport("user32.dll")]
        public static extern IntPtr GetWindowDC(IntPtr hwnd);

        [DllImport("user32.dll")]
        public static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        [DllImport("user32.dll", ExactSpelling = true, CharSet = CharSet.Auto)]
        public static extern IntPtr GetForegroundWindow();

        [DllImport("gdi32.dll")]
        public static extern ulong BitBlt(IntPtr hDestDC, Int32 x, Int32 y, Int32 nWidth, Int32 nHeight, IntPtr hSrcDC, Int32 xSrc, Int32 ySrc, Int32 dwRop);

        /// <summary>
        /// BitBlt raster operation codes (dwRop).
        /// </summary>
        public static class TernaryRasterOperations
        {
            /// <summary>
            /// Copies the source rectangle directly to the destination.
            /// </summary>
            public const Int32 SRCCOPY = 0x00CC0020;
        }
    }
}
