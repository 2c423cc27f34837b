/*
 * Stops the server to check that the add-in notices an outage, shows it, and logs in again once
 * the server is back. It also checks what the update check answers when the server is away and
 * when the server offers only the installed version. Every Server.Stop has a Server.Start in a
 * finally block, so a failed assertion never leaves the later tests of the collection without a
 * server.
 */
using Xunit;

namespace myPortalSmartAddin.Tests
{
    /// <summary>A server outage, and the update check while the server is away or offers no newer version.</summary>
    [Collection("Outlook")]
    public class OutageTests
    {
        private readonly Outlook _o;

        public OutageTests(Outlook outlook) => _o = outlook;

        /// <summary>
        /// The presence group's caption is the text of the Change Presence button's grandparent,
        /// and it names the current state.
        /// </summary>
        private string PresenceGroup => _o.Ui(() => _o.RibbonButton("Change Presence").Parent.Parent.Text);

        [Fact]
        public void ServerAwayIsShown_TheAddInProbesAndLogsInWhenItIsBack()
        {
            _o.LogIn();
            try
            {
                Server.Stop();
                // The wait is up to 60 seconds. The status then shows the failed GetEvents
                // request, and the presence group shows that no state is available.
                _o.UntilUi(() => !_o.AddIn.Data.LoggedIn, "the outage noticed", 60);
                Outlook.Until(() => _o.Status.StartsWith("GetEvents: "), "the status of the outage");
                Outlook.Until(() => PresenceGroup == "State Not Available", "presence not available");
            }
            finally
            {
                Server.Start();
            }
            // The wait is up to 90 seconds, because the add-in must probe the restarted server
            // before it logs in.
            Outlook.Until(() => _o.LoggedIn, "logged in again when the server is back", 90);
            _o.UntilLoginDone("the login's end taken in");   // the dialog hides then: the next test finds it so
            Server.Line(0, "Getversion -> ok");
            Server.Line(0, "Login user=alice", "-> ok");
        }

        [Fact]
        public void CheckForUpdatesWhileTheServerIsAwaySaysTheCheckFailed_WithTheInstalledVersionOfferedSaysThereIsNone()
        {
            _o.LogIn();
            try
            {
                Server.Stop();
                _o.Click(_o.RibbonButton("Check for updates"));
                var box = _o.Box("Update check failed");
                Assert.Equal("The check for updates failed. Please try again later.", Outlook.Text(box));
                _o.Answer(box, "OK");
            }
            finally
            {
                Server.Start("1.0.0.0");
            }
            try
            {
                _o.Click(_o.RibbonButton("Check for updates"));
                var box = _o.Box("No update available");
                Assert.Equal("You have the latest version.", Outlook.Text(box));
                _o.Answer(box, "OK");
            }
            finally
            {
                // Started again without a version, so the other tests see the newer offer that
                // RibbonTests expects, 1.2.0.0.
                Server.Start();
            }
        }
    }
}
