/*
 * Drives the options dialog the way a user does, then checks the outcome in three places: the
 * dialog's controls, the stored settings read back through Outlook.Setting and Outlook.Password,
 * and the server's log after a mark. Controls are found by name on AppOptionsForm, and their state
 * is read and written only inside Ui calls. Each test first logs in or out as it needs. Most tests
 * end by logging in again or by closing the dialog, because the next test of the collection starts
 * from whatever state this one leaves.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace myPortalSmartAddin.Tests
{
    /// <summary>The options dialog, logging in and out, the password, logging, the web assistant link, and the login's error answers.</summary>
    [Collection("Outlook")]
    public class OptionsTests
    {
        private const string Product = "Phone Server Outlook Add-in";
        private readonly Outlook _o;

        public OptionsTests(Outlook outlook) => _o = outlook;

        /// <summary>
        /// Items[name] looks the page button up by its key, so the name must match the button's
        /// Name exactly.
        /// </summary>
        private ToolStripItem PageButton(string name) => _o.Ui(() => Outlook.Find<ToolStrip>(_o.AddIn.AppOptionsForm, "optionsToolStrip").Items[name]);

        private T Control<T>(string name) where T : Control => _o.Ui(() => Outlook.Find<T>(_o.AddIn.AppOptionsForm, name));

        private void Apply() => _o.Click(Control<Button>("applyButton"));

        [Fact]
        public void SettingsTogglesTheDialog_PagesAskBeforeLosingChanges_CancelDropsThem()
        {
            _o.LogOut();
            // While logged out, the preferences page button is disabled.
            Assert.False(_o.Ui(() => PageButton("userPrefToolStripButton").Enabled));
            _o.LogIn();
            // A second click on Settings hides the dialog that the first click opened.
            _o.Click(_o.RibbonButton("Settings"));
            _o.UntilUi(() => _o.AddIn.AppOptionsForm.Visible, "Settings to open the dialog");
            _o.Click(_o.RibbonButton("Settings"));
            _o.UntilUi(() => !_o.AddIn.AppOptionsForm.Visible, "Settings to hide the dialog");

            _o.OpenOptions("userPrefToolStripButton");
            Assert.IsType<Ui.UserPrefUserControl>(_o.Page);
            var pictures = Control<CheckBox>("importPicturesCheckbox");
            var stored = _o.Ui(() => pictures.Checked);
            // Apply is disabled until a control changes. Flipping the checkbox is enough to enable
            // it.
            Assert.False(_o.ApplyEnabled);
            _o.Ui(() => pictures.Checked = !stored);
            Assert.True(_o.ApplyEnabled);

            // Leaving a page with an unsaved change asks first. Answering No drops the change, so
            // the stored ImportProfilePictures still equals the value read before the flip.
            _o.Click(PageButton("advancedToolStripButton"));
            var box = _o.Box(Product);
            Assert.Equal("You have unsaved changes.\nDo you want to save them?", Outlook.Text(box));
            _o.Answer(box, "No");
            _o.UntilUi(() => _o.Page is Ui.AdvancedUserControl, "the advanced page");
            Assert.Equal(stored, _o.Ui(() => _o.AddIn.Data.ImportProfilePictures));

            var logging = Control<CheckBox>("enableLoggingCheckBox");
            _o.Ui(() => logging.Checked = !logging.Checked);
            Assert.True(_o.ApplyEnabled);
            // Cancel discards the toggled logging checkbox. The data's bool prints as "True" or
            // "False", the same text as the stored setting.
            _o.Click(Control<Button>("cancelButton"));
            _o.UntilUi(() => !_o.AddIn.AppOptionsForm.Visible, "Cancel to hide the dialog");
            Assert.Equal(Outlook.Setting("EnableLogging"), _o.Ui(() => _o.AddIn.Data.EnableLogging.ToString()));
        }

        [Fact]
        public void ApplySavesTheServerPageAndLogsIn_LogoutAndLoginButtonsDoTheSame()
        {
            _o.LogOut();
            _o.OpenOptions();
            // The server page is filled in by typing, so the dialog's own text change handling
            // runs.
            _o.Type(Control<TextBox>("ipAddressTextBox"), "127.0.0.1");
            _o.Type(Control<TextBox>("usernameTextBox"), "alice");
            _o.Type(Control<TextBox>("passwordTextBox"), "Alice-2024");
            var mark = Server.Mark();
            Apply();
            Outlook.Until(() => _o.LoggedIn, "logged in");
            Server.Line(mark, "Login user=alice", "-> ok");
            Assert.Equal(new[] { "127.0.0.1", "alice" }, new[] { "ServerIp", "Username" }.Select(Outlook.Setting));
            // The stored Password setting must not contain the plain text, yet Outlook.Password
            // must read the original back.
            Assert.DoesNotContain("Alice-2024", Outlook.Setting("Password"));
            Assert.Equal("Alice-2024", Outlook.Password());
            Outlook.Until(() => _o.Status == "Logged in", "the status Logged in");

            _o.OpenOptions();
            // The logout and login buttons act at once, without Apply.
            _o.Click(Control<Button>("logoutButton"));
            Outlook.Until(() => _o.Status == "Logged out", "the status Logged out");
            Assert.False(_o.Ui(() => _o.AddIn.Data.LoggedIn));
            _o.Click(Control<Button>("loginButton"));
            Outlook.Until(() => _o.LoggedIn, "logged in again");
            // The same mark is reused, so this Logout line must come after the Apply above.
            Server.Line(mark, "Logout user=alice", "-> ok");
        }

        [Fact]
        public void WrongPasswordShowsTheServersAnswerAndKeepsTheDialogOpen()
        {
            // Logging in and then out gives a known logged-out state with alice's saved user and
            // address, so only the password differs.
            _o.LogIn();
            _o.LogOut();
            _o.OpenOptions();
            _o.Type(Control<TextBox>("passwordTextBox"), "not-her-password");
            Apply();
            // The status shows the server's answer after the prefix "Login: ".
            Outlook.Until(() => _o.Status == "Login: Wrong user name or password", "the status of a wrong password");
            Assert.False(_o.LoggedIn);
            // A failed login keeps the dialog open and Apply enabled, so the user can correct the
            // entry and try again.
            Assert.True(_o.Ui(() => _o.AddIn.AppOptionsForm.Visible));
            Assert.True(_o.ApplyEnabled);
        }

        [Fact]
        public void MalformedAddressOrEmptyUserShowsTheErrorIcon()
        {
            _o.LogIn();
            _o.OpenOptions();
            // An ErrorProvider is a component, not a control, so it is read as a field of the page
            // through Outlook.Get instead of being found among the controls.
            var errors = (ErrorProvider)_o.Ui(() => Outlook.Get(_o.Page, "ucServerErrorProvider"));
            var address = Control<TextBox>("ipAddressTextBox");
            var user = Control<TextBox>("usernameTextBox");

            // An address with three parts, such as "127.0.0", marks the field and disables Apply.
            _o.Type(address, "127.0.0");
            Assert.NotEqual("", _o.Ui(() => errors.GetError(address)));
            Assert.False(_o.ApplyEnabled);
            _o.Type(address, "127.0.0.1");
            _o.Type(user, "");
            // GetError gives an empty string for a control without an error, so the corrected
            // address is clear while the emptied user name is marked.
            Assert.Equal("", _o.Ui(() => errors.GetError(address)));
            Assert.NotEqual("", _o.Ui(() => errors.GetError(user)));
            _o.Type(user, "alice");
            // The test ends by applying valid entries, so the collection stays logged in.
            Apply();
            Outlook.Until(() => _o.LoggedIn, "logged in again");
        }

        [Fact]
        public void ChangePasswordChecksTheEntries_OkChangesItOnTheServerAndInTheSettings()
        {
            _o.LogOut();
            _o.OpenOptions();
            // While logged out, the link only shows a message box and opens no password form.
            _o.Click(Control<LinkLabel>("changePasswordLinkLabel"));
            var box = _o.Box(Product);
            Assert.Equal("Please log in before you change your password.", Outlook.Text(box));
            _o.Answer(box, "OK");

            _o.LogIn("bob", "Bob-Secret7");
            _o.OpenOptions();
            _o.Click(Control<LinkLabel>("changePasswordLinkLabel"));
            var cancelled = _o.Shown<Ui.ChangePasswordForm>();
            _o.Click(_o.Ui(() => Outlook.Find<Button>(cancelled, "cancelButton")));
            // The options dialog is disabled while the password form is open, and Cancel enables
            // it again.
            _o.UntilUi(() => _o.AddIn.AppOptionsForm.Enabled, "Cancel to enable the options dialog again");
            _o.Click(Control<LinkLabel>("changePasswordLinkLabel"));
            var form = _o.Shown<Ui.ChangePasswordForm>();
            var errors = (ErrorProvider)Outlook.Get(form, "changePwdFormErrorProvider");
            TextBox Box(string name) => _o.Ui(() => Outlook.Find<TextBox>(form, name));
            var mark = Server.Mark();

            // The new password and its confirmation differ, so the first OK is expected to mark
            // the confirmation field.
            _o.Type(Box("oldPasswordTextBox"), "Bob-Secret7");
            _o.Type(Box("newPasswordTextBox"), "Bob-Secret8");
            _o.Type(Box("confirmPasswordTextBox"), "Bob-Secret9");
            _o.Click(_o.Ui(() => Outlook.Find<Button>(form, "okButton")));
            _o.UntilUi(() => errors.GetError(Box("confirmPasswordTextBox")) == "Passwords do not match", "the mismatch mark");

            _o.Type(Box("confirmPasswordTextBox"), "Bob-Secret8");
            // Now the new entries match but the old password is wrong. The field is marked and the
            // form stays open.
            _o.Type(Box("oldPasswordTextBox"), "Bob-Secret6");
            _o.Click(_o.Ui(() => Outlook.Find<Button>(form, "okButton")));
            _o.UntilUi(() => errors.GetError(Box("oldPasswordTextBox")) == "Old Password is incorrect", "the wrong old password mark");
            Assert.True(_o.Ui(() => form.Visible));

            _o.Type(Box("oldPasswordTextBox"), "Bob-Secret7");
            _o.Click(_o.Ui(() => Outlook.Find<Button>(form, "okButton")));
            // If the change succeeded, the server and the settings must both hold Bob-Secret8.
            try
            {
                Server.Line(mark, "ChangePw user=bob", "-> ok password changed");
                Outlook.Until(() => Outlook.Password() == "Bob-Secret8", "the new password stored");
                Assert.False(Server.Has(mark, "ChangePw", "error"));
            }
            finally
            {
                // bob's password as the other tests know it, set back on the server directly
                var session = (string)System.Xml.Linq.XElement.Parse(Server.Send("cmd=Login&user=bob&gsPass=Bob-Secret8")).Element("session")?.Attribute("id");
                Server.Send("cmd=ChangePw&user=bob&session=" + session + "&gsPass=Bob-Secret8&gsPassNew=Bob-Secret7");
            }
        }

        [Fact]
        public void LoggingWritesEntriesOfTheChosenLevel_OpenLogFolderShowsTheFileOrSaysThereIsNone()
        {
            // Set opens the advanced page, sets the checkbox and the level index, and applies.
            // Apply closes the dialog, so each call starts a fresh one.
            void Set(bool enabled, int level)
            {
                _o.OpenOptions("advancedToolStripButton");
                _o.Ui(() => Control<CheckBox>("enableLoggingCheckBox").Checked = enabled);
                _o.Choose(Control<ComboBox>("logLevelComboBox"), level);
                Apply();
                _o.UntilUi(() => !_o.AddIn.AppOptionsForm.Visible, "Apply to close the dialog");
            }
            // Written measures the log file's length before the action and returns only the text
            // added after it.
            string Written(System.Action action)
            {
                var before = Outlook.ReadShared(_o.LogFile).Length;
                action();
                return Outlook.ReadShared(_o.LogFile).Substring(before);
            }
            _o.LogIn();

            // Level index 2 is stored as "Warnings and Errors", and index 0 is stored as
            // "Everything".
            var warnings = Written(() => Set(true, 2));
            Assert.Equal("Warnings and Errors", Outlook.Setting("LogLevel"));
            Assert.DoesNotContain("\tDebug", Written(() => _o.OpenOptions()));
            // With logging switched off, not even the Apply that turns it off adds any text.
            Assert.Equal("", Written(() => Set(false, 0)));
            Assert.Contains("\tDebug", Written(() => Set(true, 0)));
            Assert.Equal("Everything", Outlook.Setting("LogLevel"));

            _o.OpenOptions("advancedToolStripButton");
            _o.Click(Control<LinkLabel>("openLogFolderLinkLabel"));
            // The link starts explorer with /select on the log file. The expected command includes
            // its trailing newline.
            Outlook.Until(() => _o.Opened.Contains("explorer.exe /select, " + _o.LogFile + "\n"), "the log file shown");
            // The log file is moved aside, so the folder holds no log file. The link then shows a
            // message and opens the folder itself.
            File.Move(_o.LogFile, _o.LogFile + ".old");
            _o.Click(Control<LinkLabel>("openLogFolderLinkLabel"));
            var box = _o.Box(Product);
            Assert.Equal("The log folder holds no log files yet.", Outlook.Text(box));
            _o.Answer(box, "OK");
            Outlook.Until(() => _o.Opened.Contains("explorer.exe /select, " + Path.GetDirectoryName(_o.LogFile) + "\n"), "the log folder shown");
            _o.Click(Control<Button>("cancelButton"));
        }

        [Fact]
        public void WebAssistantLinkOpensTheBrowserAtTheServersAddress()
        {
            _o.LogIn();
            // Logging is stored as Everything before the restart, so the url: entry reaches the
            // log file whatever its level.
            _o.Restart(() => Outlook.Store("EnableLogging", "True", "LogLevel", "Everything"));
            _o.OpenOptions();
            _o.Click(Control<LinkLabel>("smartAssistantLinkLabel"));
            // Mono here hands a URL to no browser (its shell-execute fails before it starts xdg-open): the add-in logs the
            // URL it opens, and that is what is checked
            Outlook.Until(() => Outlook.ReadShared(_o.LogFile).Contains("url:https://127.0.0.1:8803/LasAdminPortal/jsp/sclogin.jsp?sclogin=true&scuser=alice"),
                "the browser opened at the server's address");
            _o.Click(Control<Button>("cancelButton"));
        }
    }
}
