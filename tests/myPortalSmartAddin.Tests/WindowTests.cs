/*
 * Runs against the Outlook fixture shared by the "Outlook" test collection. The first test wraps
 * the add-in's ribbon in a recording ribbon, selects a mail and checks that the main explorer tab
 * was asked to refresh, always putting the original ribbon back afterwards. The second test grows
 * a contact window and then a mail window by 120 by 80 and expects only the contact window to
 * return to its earlier size.
 */
using System.Collections.Generic;
using System.Drawing;
using Microsoft.Office.Core;
using OutlookStandIn.Model;
using Xunit;

namespace myPortalSmartAddin.Tests
{
    /// <summary>The add-in follows the explorer's selection and keeps a contact window's size.</summary>
    [Collection("Outlook")]
    public class WindowTests
    {
        private readonly Outlook _o;

        public WindowTests(Outlook outlook) => _o = outlook;

        /// <summary>The host's ribbon, recording what the add-in asks it to refresh.</summary>
        private sealed class RecordingRibbon : IRibbonUI
        {
            private readonly IRibbonUI _host;
            public readonly List<string> Refreshed = new List<string>();
            public RecordingRibbon(IRibbonUI host) => _host = host;
            /// <summary>
            /// A whole-ribbon refresh is recorded as "*". Both methods then forward to the wrapped
            /// host ribbon.
            /// </summary>
            public void Invalidate() { Refreshed.Add("*"); _host.Invalidate(); }
            public void InvalidateControl(string controlId) { Refreshed.Add(controlId); _host.InvalidateControl(controlId); }
        }

        [Fact]
        public void SelectionChangeRefreshesTheTab()
        {
            var host = _o.Ui(() => _o.AddIn.MRibbon);
            var recording = new RecordingRibbon(host);
            _o.Ui(() => _o.AddIn.MRibbon = recording);
            try
            {
                _o.Select(_o.Item<OutlookMail>(m => m.Subject == "Delivery dates"));
                Assert.Contains("mainExplorerTab", _o.Ui(() => recording.Refreshed.ToArray()));
            }
            finally
            {
                // Restoring the ribbon in finally keeps the recording wrapper away from later
                // tests in the shared fixture, even when the assertion fails.
                _o.Ui(() => _o.AddIn.MRibbon = host);
            }
        }

        [Fact]
        public void ContactWindowKeepsItsSize_AMailWindowDoesNot()
        {
            var contact = _o.OpenItem(_o.Item<OutlookContact>(c => c.FirstName == "Lena"));
            var size = _o.Ui(() => contact.Size);
            _o.Ui(() => contact.Size = size + new Size(120, 80));
            _o.Ui(() => { });
            Assert.Equal(size, _o.Ui(() => contact.Size));
            _o.Ui(contact.Close);

            var mail = _o.OpenItem(_o.Item<OutlookMail>(m => m.Subject == "Delivery dates"));
            size = _o.Ui(() => mail.Size);
            _o.Ui(() => mail.Size = size + new Size(120, 80));
            // The mail window keeps the new size, so a window of 800 by 600 is expected to read
            // back as 920 by 680.
            Assert.Equal(size + new Size(120, 80), _o.Ui(() => mail.Size));
            _o.Ui(mail.Close);
        }
    }
}
