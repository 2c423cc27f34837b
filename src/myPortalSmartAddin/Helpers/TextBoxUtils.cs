/*
 * Imports four caret functions from user32 so that text box code can read, move, show and create
 * the caret. GetCaretPos fills a Point in client coordinates, and the return values report success
 * as nonzero or true.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing;

namespace myPortalSmartAddin.Helpers
{
    internal static class TextBoxUtils
    {
        //TextBox using DllImport
        [DllImport("user32", EntryPoint = "GetCaretPos")]
        public static extern int GetCaretPos(out Point p);

        [DllImport("user32", EntryPoint = "SetCaretPos")]
        public static extern int SetCaretPos(int x, int y);

        [DllImport("user32", EntryPoint = "ShowCaret")]
        public static extern bool ShowCaret(IntPtr hwnd);

        [DllImport("user32", EntryPoint = "CreateCaret")]
        public static extern int CreateCaret(IntPtr hwnd, IntPtr hBitmap, int width, int height);
    }
}
