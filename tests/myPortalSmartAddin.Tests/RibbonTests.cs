/*
 * Checks the add-in's ribbon tab as Windows Forms controls: the buttons found by their text, the
 * group boxes around them, and the tooltips read from the ribbon's _tips field. It also checks the
 * About box, reached from the ribbon and from the options toolstrip. The update check is verified
 * through the server's log and the downloaded file. Presence is verified in both directions: a
 * choice in the gallery must reach the server, and a change the test makes through a second server
 * session must reach the presence group's caption.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;

namespace myPortalSmartAddin.Tests
{
    /// <summary>The tab, About, the check for updates and presence.</summary>
    [Collection("Outlook")]
    public class RibbonTests
    {
        private readonly Outlook _o;

        public RibbonTests(Outlook outlook) => _o = outlook;

        private string PresenceGroup => _o.Ui(() => _o.RibbonButton("Change Presence").Parent.Parent.Text);

        [Fact]
        public void TabShowsItsButtonsWithLabelsTipsAndImages_SyncNowOnlyWhileLoggedIn()
        {
            _o.LogIn();
            var tab = _o.Ui(() => Outlook.All(_o.Window).OfType<TabPage>().Single());
            // ToolTip is a component, so it is fetched as a field of the ribbon object, not found
            // among the controls.
            var tips = (ToolTip)Outlook.Get(Outlook.Get(_o.Window, "_ribbon"), "_tips");
            // ToDictionary throws if two buttons share a text, so the button texts must be unique.
            var buttons = _o.Ui(() => Outlook.All(tab).OfType<Button>().ToDictionary(b => b.Text));

            Assert.Equal("Phone Server", _o.Ui(() => tab.Text));
            Assert.Equal(new[] { "Settings", "Synchronize now", "Check for updates", "About", "Change Presence" }, buttons.Keys);
            // Only the first four groups are compared, because the caption of the fifth, the
            // presence group, follows the current state.
            Assert.Equal(new[] { "Settings", "Contacts", "Updates", "About" }, _o.Ui(() => Outlook.All(tab).OfType<GroupBox>().Take(4).Select(g => g.Text).ToArray()));
            Assert.All(buttons.Values, b => Assert.NotNull(_o.Ui(() => b.Image)));
            Assert.Equal("Synchronize now" + Environment.NewLine + "Import your Outlook contacts into your phone book on the server. Available while you are logged in.",
                _o.Ui(() => tips.GetToolTip(buttons["Synchronize now"])));
            // The test waits for the button instead of asserting it, because it can lag the login.
            _o.UntilUi(() => buttons["Synchronize now"].Enabled, "Synchronize now enabled while logged in");
            _o.LogOut();
            _o.UntilUi(() => !buttons["Synchronize now"].Enabled, "Synchronize now disabled after the logout");
            // The options form's login button is clicked directly, without opening the dialog, to
            // log in again.
            _o.Click(_o.Ui(() => Outlook.Find<Button>(_o.AddIn.AppOptionsForm, "loginButton")));
            _o.UntilUi(() => buttons["Synchronize now"].Enabled, "Synchronize now enabled after the login");
        }

        [Fact]
        public void AboutShowsProductAndVersion_FromTheRibbonAndFromTheOptions()
        {
            _o.Click(_o.RibbonButton("About"));
            var about = _o.Shown<Ui.AboutWindowForm>();
            // The label holds the product name, a blank line and the installed version, joined by
            // CRLF.
            Assert.Equal("Phone Server Outlook Add-in\r\n\r\nVersion 1.0.0.0", _o.Ui(() => about.Controls.OfType<Label>().Single().Text));
            _o.Ui(about.Close);
            _o.UntilUi(() => !about.Visible, "About closed");

            var options = _o.OpenOptions();
            _o.Click(_o.Ui(() => Outlook.Find<ToolStrip>(options, "optionsToolStrip").Items["aboutToolStripButton"]));
            about = _o.Shown<Ui.AboutWindowForm>();
            Assert.Contains("Version 1.0.0.0", _o.Ui(() => about.Controls.OfType<Label>().Single().Text));
            _o.Ui(about.Close);
            _o.Click(Outlook.Find<Button>(options, "cancelButton"));
        }

        [Fact]
        public void CheckForUpdatesOffersTheServersVersion_YesDownloadsIt()
        {
            _o.LogIn();
            var file = Path.Combine(Path.GetTempPath(), "myContactsforOutlook.exe");
            // The old file is deleted first, so the File.Exists check below is satisfied only by
            // this download.
            File.Delete(file);
            var mark = Server.Mark();

            _o.Click(_o.RibbonButton("Check for updates"));
            var box = _o.Box("Update available");
            Assert.Equal("Version 1.2.0.0 is available. You have version 1.0.0.0.\nDo you want to download the update now?", Outlook.Text(box));
            _o.Answer(box, "Yes");

            Server.Line(mark, "download myContactsforOutlook.exe");
            // The test waits until the file exists and compares its text.
            Assert.Equal("stand-in update package myContactsforOutlook 1.2.0.0\n",
                Outlook.Until(() => File.Exists(file) ? File.ReadAllText(file) : null, "the downloaded update"));
        }

        [Fact]
        public void PresenceShowsTheServersState_ChoosingSetsIt_AServerChangeArrives()
        {
            _o.LogIn();
            var mark = Server.Mark();
            // Gallery index 6 is Lunch, and the server receives state=7, one higher than the
            // index.
            var lunch = _o.Gallery()[6];
            Assert.Equal("Lunch", _o.Labels(new[] { lunch })[0]);
            _o.Click(lunch);
            Server.Line(mark, "SetPresence user=alice", "state=7", "-> ok");
            Outlook.Until(() => PresenceGroup == "Lunch", "the presence group to show Lunch");

            // another client of the same user changes the presence on the server
            var session = (string)XElement.Parse(Server.Send("cmd=Login&user=alice&gsPass=Alice-2024")).Element("session").Attribute("id");
            Server.Send("cmd=SetPresence&user=alice&session=" + session + "&state=2");
            // The wait is up to 30 seconds, because the change reaches the add-in only through the
            // server's events. State 2 is shown as "Meeting".
            Outlook.Until(() => PresenceGroup == "Meeting", "the presence group to follow the server (Meeting)", 30);
            // The extra session is logged out, so the server holds no stray session for alice.
            Server.Send("cmd=Logout&user=alice&session=" + session);
        }
    }
}
