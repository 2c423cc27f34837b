// Stand-in for the update library the add-in uses (namespace AutoUpdaterDotNET; no registry serves it
// here): a small working replacement with only the members the add-in calls. Start(url) reads the
// update XML at url, e.g.
//   <item><version>1.2.0.0</version><url>https://host/management/downloads/file.exe</url></item>
// (url absolute or relative to the XML), compares the offered version with VstoFileVersion and raises
// CheckForUpdateEvent, with null when the check fails. DownloadUpdate() saves the offered file in the
// temp folder.
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Xml.Linq;

namespace AutoUpdaterDotNET
{
    public delegate void CheckForUpdateEventHandler(UpdateInfoEventArgs args);

    public class UpdateInfoEventArgs : EventArgs
    {
        public bool IsUpdateAvailable { get; set; }

        /// <summary>The version the server offers.</summary>
        public Version CurrentVersion { get; set; }

        public Version InstalledVersion { get; set; }

        internal Uri DownloadUri { get; set; }
    }

    public static class AutoUpdater
    {
        private static Uri _downloadUri;

        public static string VstoCompanyName { get; set; }
        public static string VstoProductName { get; set; }
        public static string VstoProductTitle { get; set; }
        public static string VstoFileVersion { get; set; }
        public static string VstoProductVersion { get; set; }
        public static int OutlookUiCulture { get; set; }

        public static event CheckForUpdateEventHandler CheckForUpdateEvent;

        /// <summary>
        /// Checks in the background; the event is raised on the caller's synchronization context
        /// (the UI thread in the add-in).
        /// </summary>
        public static void Start(string url)
        {
            var worker = new BackgroundWorker();
            worker.DoWork += (s, e) => e.Result = Check(url);
            worker.RunWorkerCompleted += (s, e) =>
            {
                var args = e.Error == null ? (UpdateInfoEventArgs) e.Result : null;
                if (args != null)
                    _downloadUri = args.DownloadUri;
                CheckForUpdateEvent?.Invoke(args);
            };
            worker.RunWorkerAsync();
        }

        private static UpdateInfoEventArgs Check(string url)
        {
            var uri = new Uri(url);
            string xml;
            using (var client = new WebClient())
                xml = client.DownloadString(uri);

            var item = XDocument.Parse(xml).Root;
            var offered = Version.Parse(item.Element("version").Value.Trim());
            var installed = Version.Parse(VstoFileVersion);
            return new UpdateInfoEventArgs
            {
                CurrentVersion = offered,
                InstalledVersion = installed,
                IsUpdateAvailable = offered > installed,
                DownloadUri = new Uri(uri, item.Element("url").Value.Trim())
            };
        }

        /// <summary>
        /// Fetches the offered file into the temp folder, under the file name of its address.
        /// </summary>
        public static void DownloadUpdate()
        {
            if (_downloadUri == null)
                throw new InvalidOperationException("No update has been offered.");

            var path = Path.Combine(Path.GetTempPath(), Path.GetFileName(_downloadUri.LocalPath));
            using (var client = new WebClient())
                client.DownloadFile(_downloadUri, path);
        }
    }
}
