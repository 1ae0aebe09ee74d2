/*
 * Captures the foreground window into a bitmap and saves it as a PNG in a screens folder beside
 * the executable. It then shows the saved image in a modal ScreenDisplay dialog owned by the main
 * window. The file-name counter is static, so numbering continues across captures within one run.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Drawing;

namespace CentralACDebugger
{
    public class CapturingScreenHelper
    {
        /// <summary>
        /// Target folder for captures; it is built once from AppConfig.ExecutableFilePath when the
        /// class is first used.
        /// </summary>
        protected static string _screensDir = AppConfig.ExecutableFilePath + "\\screens\\";
        /// <summary>
        /// Counter passed by ref to Utils.FindAvailableImgFileName, which can update it so the next
        /// capture starts searching from there.
        /// </summary>
        protected static int _cnt = 0;
        protected static string _prefix = "scr";

        public static void CaptureScreen()
        {
            SaveScreen();
        }

        protected static void SaveScreen()
        {
            // The bitmap is sized to the primary screen's working area, but the copy below uses
            // the full screen bounds, so any part outside the bitmap is clipped.
            Bitmap bmp = new Bitmap(System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width,
                System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height);
            Graphics g = Graphics.FromImage(bmp);
            IntPtr h_dest_dc = g.GetHdc();
            IntPtr foreground_wnd = NativeMethods.GetForegroundWindow();
            IntPtr windown_dc = NativeMethods.GetWindowDC(foreground_wnd);
            // The copy reads from the foreground window's device context at its origin (0,0), so
            // the image shows that window and not the whole desktop.
            NativeMethods.BitBlt(h_dest_dc, System.Windows.Forms.Screen.PrimaryScreen.Bounds.X, System.Windows.Forms.Screen.PrimaryScreen.Bounds.Y,
                System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width, System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height, windown_dc, 0, 0, NativeMethods.TernaryRasterOperations.SRCCOPY);

            // The HDC must be released before the bitmap is saved, because GDI+ cannot use the
            // Graphics object while its HDC is held; the window DC is released back to its window.
            g.ReleaseHdc(h_dest_dc);
            NativeMethods.ReleaseDC(foreground_wnd, windown_dc);

            string filename = Utils.FindAvailableImgFileName(_screensDir, _prefix, ref _cnt);
            bmp.Save(filename, System.Drawing.Imaging.ImageFormat.Png);

            string _title = AppResourcesDic.TryFindResource("Information");

            string _msg = AppResourcesDic.TryFindResource("CapturingScreenInfo");

            ScreenDisplay dlg = new ScreenDisplay(_screensDir, filename);
            dlg.Title = _title;
            dlg.textBlock1.Text = _msg;
            dlg.Owner = Application.Current.MainWindow;
            dlg.ShowDialog();
        }
    }
}
