/*
 * Exercises contact synchronization through the preferences page and the ribbon, and reads the
 * results from the server's log. Every sync ends with a PhBookImportStage line holding
 * stage=finish; SyncNow waits for that line and returns all of the log since its mark. The seeded
 * contacts give fixed counts: five imported and two ignored with the number rule on. The restart
 * test loads a large generated mailbox so that a sync lasts long enough to be interrupted. Its
 * finally block waits out any running sync and restarts with the normal mailbox.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace myPortalSmartAddin.Tests
{
    /// <summary>Preferences and schedule, synchronize now, a sync while syncing, deleting the synced contacts, and the sync's rules.</summary>
    [Collection("Outlook")]
    public class SyncTests
    {
        /// <summary>
        /// SyncAtDate is written and parsed in en-US here, so the stored text round-trips under
        /// either culture of the machine.
        /// </summary>
        private static readonly CultureInfo Us = CultureInfo.GetCultureInfo("en-US");
        private readonly Outlook _o;

        public SyncTests(Outlook outlook) => _o = outlook;

        private T Control<T>(string name) where T : Control => _o.Ui(() => Outlook.Find<T>(_o.AddIn.AppOptionsForm, name));

        /// <summary>Sets the preferences page as a user does and applies them.</summary>
        private void Preferences(int interval, bool ignoreWithoutNumber, bool pictures)
        {
            _o.OpenOptions("userPrefToolStripButton");
            // The interval is the combo box index, from 0 to 10. Index 1 gives 15 Minutes, index 6
            // gives Days, and index 10 gives an interval of 30.
            _o.Choose(Control<ComboBox>("contactSyncOptionComboBox"), interval);
            _o.Ui(() => Control<CheckBox>("IgnoreContactsWithoutPhoneCheckBox").Checked = ignoreWithoutNumber);
            _o.Ui(() => Control<CheckBox>("importPicturesCheckbox").Checked = pictures);
            _o.Click(Control<Button>("applyButton"));
            _o.UntilUi(() => !_o.AddIn.AppOptionsForm.Visible, "Apply to close the dialog");
        }

        /// <summary>Synchronize now on the ribbon; the server's log of the whole sync.</summary>
        private string SyncNow()
        {
            var mark = Server.Mark();
            // The test waits because the button is enabled only while logged in, and it can lag
            // the login.
            _o.UntilUi(() => _o.RibbonButton("Synchronize now").Enabled, "Synchronize now enabled");
            _o.Click(_o.RibbonButton("Synchronize now"));
            Server.Line(mark, "PhBookImportStage", "stage=finish");
            return Server.Since(mark);
        }

        [Fact]
        public void PreferencesAreSavedOnApply_TheScheduleSyncsWhenDue()
        {
            _o.LogIn();
            _o.OpenOptions("userPrefToolStripButton");
            Assert.Equal(11, _o.Ui(() => Control<ComboBox>("contactSyncOptionComboBox").Items.Count));
            Preferences(1, false, true);
            Assert.Equal(new[] { "1", "Minutes", "15", "False", "True" },
                new[] { "SyncIndex", "TimeSpan", "SyncInterval", "IgnoreContactsWithoutPhoneNumber", "ImportProfilePictures" }.Select(Outlook.Setting));
            // Applying index 1 sets the next due time to about 15 minutes after now. The range
            // allows one minute either side.
            var due = DateTime.Parse(Outlook.Setting("SyncAtDate"), Us);
            Assert.InRange(due, DateTime.Now.AddMinutes(14), DateTime.Now.AddMinutes(16));

            // a later start at which the sync is due a few seconds on
            var mark = Server.Mark();
            // The due time is stored 8 seconds ahead before the restart, so the timer must fire
            // soon after the start. It waits up to 60 seconds for the finish.
            _o.Restart(() => Outlook.Store("SyncAtDate", DateTime.Now.AddSeconds(8).ToString(Us)));
            Outlook.Until(() => Server.Has(mark, "PhBookImportStage", "stage=finish"), "the scheduled sync", 60);
            // The trailing space in "PhBookImport " keeps PhBookImportStage lines from matching.
            Assert.True(Server.Has(mark, "PhBookImport ", "firstname=Tom"));
            // After the scheduled sync, the due time moves 15 minutes on again.
            Assert.InRange(DateTime.Parse(Outlook.Setting("SyncAtDate"), Us), DateTime.Now.AddMinutes(14), DateTime.Now.AddMinutes(16));
        }

        [Fact]
        public void SynchronizeNowImportsTheNamedContactsWithNumbers_CountsAndListsTheIgnoredOnes()
        {
            _o.LogIn();
            // Index 6, contacts without numbers ignored, pictures imported.
            Preferences(6, true, true);
            var log = SyncNow();

            Assert.Contains("firstname=Lena surname=Fischer company=\"Fischer Logistik\" business=+49402211300 mobile=+4915122334455 email=lena.fischer@fischer-logistik.example", log);
            Assert.Matches("SavePicture user=alice .*-> ok picture", log);
            Assert.Contains("company=\"City Taxi\" business=+498921610", log);
            Assert.Contains("firstname=Klaus surname=Meier home=+49891234567", log);
            Assert.Contains("firstname=Maria surname=Lopez", log);      // nested folder
            Assert.Contains("firstname=Ola surname=Nordmann", log);     // second store
            Assert.DoesNotContain("Tom", log);
            Assert.DoesNotContain("Hidden", log);
            Assert.DoesNotContain("unknown.caller", log);
            // Five are imported. With Tom, who has no number, and unknown.caller, who has no name,
            // that makes 7 contacts with 2 ignored.
            Assert.Contains("finish: 5 imported", log);

            _o.OpenOptions("userPrefToolStripButton");
            _o.UntilUi(() => Control<Label>("numLabel").Text == "7" && Control<LinkLabel>("ignoredNumLabel").Text == "2", "7 contacts, 2 ignored");
            _o.Click(Control<LinkLabel>("ignoredNumLabel"));
            var details = _o.Shown<Ui.StatusDetailsForm>("Ignored contacts");
            var rows = _o.Ui(() => details.Controls.OfType<DataGridView>().Single().Rows.Cast<DataGridViewRow>()
                .Select(r => r.Cells[0].Value.ToString().Trim() + ": " + r.Cells[1].Value).ToArray());
            // The first cell is trimmed before the comparison, and each row joins the contact and
            // the reason.
            Assert.Equal(new[] { "Tom Weber Weber Bau: No phone number", "unknown.caller@mail.example: No name" }, rows);
            _o.Ui(details.Close);
            _o.Click(Control<Button>("cancelButton"));
        }

        [Fact]
        public void WithoutTheNumberRuleContactsWithoutNumberAreImported_NamelessOnesStillIgnoredAndCounted()
        {
            _o.LogIn();
            // With the number rule off, Tom is imported as well, giving 6. Only the nameless
            // contact is still ignored.
            Preferences(6, false, false);
            var log = SyncNow();
            Assert.Contains("firstname=Tom surname=Weber", log);
            Assert.DoesNotContain("unknown.caller", log);
            Assert.Contains("finish: 6 imported", log);
            _o.OpenOptions("userPrefToolStripButton");
            _o.UntilUi(() => Control<LinkLabel>("ignoredNumLabel").Text == "1", "1 ignored");
            _o.Click(Control<Button>("cancelButton"));
        }

        [Fact]
        public void DeleteSyncedContactsEmptiesThePhoneBook()
        {
            _o.LogIn();
            // A sync comes first, so the phone book has entries and the regex, which needs at
            // least one deleted, can match.
            SyncNow();
            var mark = Server.Mark();
            _o.OpenOptions("userPrefToolStripButton");
            _o.Click(Control<Button>("deleteContactsButton"));
            var line = Server.Line(mark, "DirectoryDelete user=alice", "all=true", "-> ok");
            Assert.Matches("deleted [1-9][0-9]*, phone book of alice has 0 entries", line);
            _o.Click(Control<Button>("cancelButton"));
        }

        [Fact]
        public void SyncNowDuringASyncAsksAndRestarts_NewCredentialsDuringASyncAbortItAndLogInAgain()
        {
            try
            {
                _o.LogIn();
                // A mailbox of 2900 contacts keeps the sync running long enough for the second
                // click to find it in progress.
                _o.Restart(mailbox: Outlook.BulkMailbox(2900));
                Outlook.Until(() => _o.LoggedIn, "logged in");
                var mark = Server.Mark();
                _o.OpenOptions("userPrefToolStripButton");
                _o.Click(Control<Button>("syncNowButton"));
                _o.UntilUi(() => _o.AddIn.ContactSyncer.SyncInProgress, "a sync running");
                // The current background worker is kept, so that after Yes a different worker
                // proves a new sync started.
                var reader = _o.Ui(() => Outlook.Get(_o.AddIn.ContactSyncer, "_bgwContactReaderChecker"));
                _o.Click(Control<Button>("syncNowButton"));
                var box = _o.Box("Phone Server Outlook Add-in");
                Assert.Equal("A synchronization is already running. Do you want to restart it?", Outlook.Text(box));
                _o.Answer(box, "Yes");
                _o.UntilUi(() => Outlook.Get(_o.AddIn.ContactSyncer, "_bgwContactReaderChecker") != reader && _o.AddIn.ContactSyncer.SyncInProgress,
                    "a new sync started");
                Server.Line(mark, "PhBookImportStage", "stage=finish");
                _o.UntilUi(() => !_o.AddIn.ContactSyncer.SyncInProgress, "the sync done", 60);

                // restarted while uploading: the cancelled upload's end leaves the new one the login it read
                mark = Server.Mark();
                _o.Click(Control<Button>("syncNowButton"));
                Server.Line(mark, "PhBookImportStage", "stage=start");
                _o.Click(Control<Button>("syncNowButton"));
                _o.Answer(_o.Box("Phone Server Outlook Add-in"), "Yes");
                _o.UntilUi(() => !_o.AddIn.ContactSyncer.SyncInProgress, "the restarted sync done", 60);
                // Two finish lines must follow the mark, one for the cancelled upload and one for
                // the restarted sync.
                Outlook.Until(() => Server.Since(mark).Split('\n').Count(l => l.Contains("stage=finish")) == 2, "the restarted sync's finish");
                Assert.DoesNotContain("invalid session", Server.Since(mark));

                // The test switches to the server page, so the credentials can be changed while
                // the ribbon's sync uploads.
                _o.Click(_o.Ui(() => Outlook.Find<ToolStrip>(_o.AddIn.AppOptionsForm, "optionsToolStrip").Items["ucServerToolStripButton"]));
                mark = Server.Mark();
                _o.UntilUi(() => _o.RibbonButton("Synchronize now").Enabled, "Synchronize now enabled");
                _o.Click(_o.RibbonButton("Synchronize now"));
                Server.Line(mark, "PhBookImportStage", "stage=start");   // uploading
                _o.Type(Control<TextBox>("usernameTextBox"), "bob");
                _o.Type(Control<TextBox>("passwordTextBox"), "Bob-Secret7");
                _o.Click(Control<Button>("applyButton"));
                box = _o.Box("Phone Server Outlook Add-in");
                Assert.Equal("A synchronization is running. Do you want to abort it and log in with the new settings?", Outlook.Text(box));
                // Yes aborts the sync, logs alice out, and logs in bob with the new settings.
                _o.Answer(box, "Yes");
                Server.Line(mark, "Logout user=alice", "-> ok");
                Server.Line(mark, "Login user=bob", "-> ok");
                Outlook.Until(() => _o.LoggedIn && Outlook.Setting("Username") == "bob", "logged in as bob");
            }
            finally
            {
                // a sync may still run after the abort: wait for it, answering any message box, before closing
                _o.UntilUi(() =>
                {
                    // The first button of each visible message box is pressed, so no dialog blocks
                    // the end of the sync.
                    foreach (var box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm" && f.Visible).ToList())
                        box.Controls.OfType<Button>().First().PerformClick();
                    return !_o.AddIn.ContactSyncer.SyncInProgress;
                }, "the sync done before closing", 120);
                _o.Restart();
            }
        }

        [Fact]
        public void MonthlyScheduleArmsTheTimerAtTheNextStart()
        {
            _o.LogIn();
            Preferences(10, true, false);
            Assert.Equal("30", Outlook.Setting("SyncInterval"));
            _o.Restart();
            // The private static _timer field is read from ContactSyncer after the restart.
            var timer = (System.Timers.Timer)Outlook.GetStatic(typeof(Contacts.ContactSyncer), "_timer");
            Assert.True(timer != null && timer.Enabled, "no sync timer armed");
            // 24 days is 2,073,600,000 milliseconds, so the monthly interval must be set on the
            // armed timer above that.
            Assert.True(timer.Interval > TimeSpan.FromDays(24).TotalMilliseconds, "timer interval " + timer.Interval);
        }
    }
}
