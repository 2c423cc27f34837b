/*
 * Checks the add-in's start and close. It reads values recorded at the fixture's first start from
 * FirstStart, then restarts with settings stored beforehand and checks the server's log after a
 * mark. The German-culture test deletes the Office registry tree, restarts under de-DE, and
 * expects the add-in's entry in the DoNotDisableAddinList key with the value 8. Its finally block
 * restarts without a culture argument, so later tests run under the fixture's usual culture.
 */
using System.Globalization;
using Microsoft.Win32;
using Xunit;

namespace myPortalSmartAddin.Tests
{
    /// <summary>Start and stop, and the start-up's Office registration under a German Windows.</summary>
    [Collection("Outlook")]
    public class StartTests
    {
        private readonly Outlook _o;

        public StartTests(Outlook outlook) => _o = outlook;

        [Fact]
        public void FirstStartAsksForTheServer_StoredLoginLogsInAndChecksForUpdates_ClosingEndsTheSession()
        {
            // the fixture's first start: logging on, old settings, nothing to log in with
            Assert.Equal("True", _o.FirstStart["options shown"]);
            // The first start stores the default schedule, index 6 with the time span Days.
            Assert.Equal("6", _o.FirstStart["SyncIndex"]);
            Assert.Equal("Days", _o.FirstStart["TimeSpan"]);
            Assert.Contains("System Details", _o.FirstStart["log"]);
            Assert.Contains("Enter: ThisAddIn.ThisAddIn_Startup", _o.FirstStart["log"]);
            Assert.Equal("True", _o.FirstStart["sync timer"]);

            var mark = Server.Mark();
            // With a stored address, user and password, the start logs in without showing the
            // options. It also downloads the update description.
            _o.Restart(() => Outlook.Store("ServerIp", "127.0.0.1", "Username", "alice", "Password", "Alice-2024"));
            Assert.False(_o.OptionsShownAtStart);
            Server.Line(mark, "Login user=alice", "-> ok");
            Server.Line(mark, "download myContactsforOutlook.xml");
            Outlook.Until(() => _o.LoggedIn, "logged in");

            mark = Server.Mark();
            // Closing at the restart must stop the events before the logout, and both lines must
            // follow the mark.
            _o.Restart();
            Server.Line(mark, "EventStop user=alice", "-> ok");
            Server.Line(mark, "Logout user=alice", "-> ok");
        }

        [Fact]
        public void StartUnderGermanCultureKeepsTheAddInOnOfficesDoNotDisableList()
        {
            const string key = @"Software\Microsoft\Office\16.0\Outlook\Resiliency\DoNotDisableAddinList";
            try
            {
                _o.Restart(() => Registry.CurrentUser.DeleteSubKeyTree(@"Software\Microsoft\Office", false), culture: new CultureInfo("de-DE"));
                using (var list = Registry.CurrentUser.OpenSubKey(key))
                    Assert.Equal(8, list?.GetValue("Unify.myContactsAddin"));
            }
            finally
            {
                _o.Restart();
            }
        }
    }
}
