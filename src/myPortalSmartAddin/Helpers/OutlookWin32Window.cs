using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace myPortalSmartAddin.Helpers
{
    /// <summary>
    /// The window handle of an Outlook window (Application.ActiveWindow()), to own dialogs. Outlook's
    /// explorers and inspectors give it through IOleWindow; a window that is a .NET window gives it
    /// directly. Otherwise the handle is zero and dialogs have no owner.
    /// </summary>
    internal class OutlookWin32Window : IWin32Window
    {
        [ComImport]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        [Guid("00000114-0000-0000-C000-000000000046")]
        private interface IOleWindow
        {
            void GetWindow(out IntPtr phwnd);
            void ContextSensitiveHelp([MarshalAs(UnmanagedType.Bool)] bool fEnterMode);
        }

        public OutlookWin32Window(object outlookWindow)
        {
            var window = outlookWindow as IWin32Window;
            var oleWindow = outlookWindow as IOleWindow;
            if (window != null)
            {
                Handle = window.Handle;
            }
            else if (oleWindow != null)
            {
                IntPtr hwnd;
                oleWindow.GetWindow(out hwnd);
                Handle = hwnd;
            }
        }

        public IntPtr Handle { get; private set; }
    }
}
