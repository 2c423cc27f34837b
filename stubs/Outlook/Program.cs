// Part of the stand-in Outlook: the start. It reads the mailbox file, loads the add-in as the add-in runtime does
// (ThisAddIn with a Factory and the Application as service provider, Load = Initialize .. Startup, then the ribbon
// object) and shows the main window until it is closed, which unloads the add-in (Shutdown).
using System;
using System.IO;
using System.Threading;
using Microsoft.Office.Tools.Outlook;
using myPortalSmartAddin;
using OutlookStandIn.Model;
using Forms = System.Windows.Forms;

namespace OutlookStandIn
{
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            var path = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample-mailbox.xml");
            Forms.Application.EnableVisualStyles();
            Forms.Application.SetUnhandledExceptionMode(Forms.UnhandledExceptionMode.CatchException);
            Forms.Application.ThreadException += (s, e) => Console.Error.WriteLine("Unhandled exception in the UI: " + e.Exception);
            OutlookApplication app;
            try
            {
                app = new OutlookApplication(path);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Cannot read the mailbox {0}: {1}", path, ex.Message);
                return 1;
            }
            Console.WriteLine("Stand-in Outlook: mailbox {0}", Path.GetFullPath(path));

            var addIn = new ThisAddIn(new Factory(), app);
            addIn.Load();
            var ribbonObject = addIn.GetRibbonExtensibility();
            Forms.Application.Run(new ExplorerForm(app, addIn, ribbonObject));
            // Like Outlook, the process lingers a moment after Shutdown, so the add-in's last requests
            // (event stop, logout), which it sends asynchronously, reach the server.
            for (var until = DateTime.Now.AddSeconds(2); DateTime.Now < until; Thread.Sleep(50))
                Forms.Application.DoEvents();
            return 0;
        }
    }
}
