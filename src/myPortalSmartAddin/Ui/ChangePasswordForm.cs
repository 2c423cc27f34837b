/*
 * Collects an old password, a new one and its confirmation in a dialog, and asks the add-in
 * session to change the password once the entries pass its checks. Each box is masked and limited
 * in length. Validating handlers reject empty or whitespace-only input by showing the box's
 * tooltip text through the error provider, and TextChanged handlers pass the edited box to
 * Validation.IsValid. The OK handler requires the new and confirm entries to match, the old entry
 * to equal the password stored in Globals.ThisAddIn.Data, and no validation errors; it then
 * records the new password, calls ChangePw and closes the form, while Cancel only hides it. Every
 * handler wraps its work in SmartInspect enter/leave logging inside try/finally, so the leave
 * entry is written even when the body throws.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using myPortalSmartAddin.Helpers;

using Gurock.SmartInspect;

namespace myPortalSmartAddin.Ui
{
    public class ChangePasswordForm : Form
    {
        // Declares a delegate for the form calls
        private delegate void BlankDelegate();
        /// <summary>
        /// Limits typed input in all three boxes to 15 characters through MaxLength, which the
        /// constructor sets after the designer code has built the boxes.
        /// </summary>
        private const Int32 PasswordLength = 15;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.TextBox confirmPasswordTextBox;
        private System.Windows.Forms.Label confirmPasswordLabel;
        private System.Windows.Forms.TextBox newPasswordTextBox;
        private System.Windows.Forms.Label newPasswordLabel;
        private System.Windows.Forms.CheckBox showCharactersCheckBox;
        /// <summary>
        /// Shows per-box error icons; the designer sets its ContainerControl to this form and turns
        /// off blinking, and the validate methods set or clear its text.
        /// </summary>
        private System.Windows.Forms.ErrorProvider changePwdFormErrorProvider;
        /// <summary>
        /// Besides giving hover help, its text for each box is reused by UpdateErrorStatus as the
        /// error message for an empty field.
        /// </summary>
        private System.Windows.Forms.ToolTip changePwdToolTip;
        private System.Windows.Forms.TextBox oldPasswordTextBox;
        private System.Windows.Forms.Label oldPasswordLabel;

        public ChangePasswordForm()
        {
            SiAuto.Main.LogMessage("----------ChangePasswordForm------------");
            SiAuto.Main.EnterMethod(Level.Debug, this, "ChangePasswordForm");
            try
            {
                // InitializeComponent must run first, because every control field used below is
                // null until it creates the controls.
                this.InitializeComponent();

                oldPasswordTextBox.MaxLength = PasswordLength;
                newPasswordTextBox.MaxLength = PasswordLength;
                confirmPasswordTextBox.MaxLength = PasswordLength;

                // WinForms reports InvokeRequired as false while no handle exists, even on another
                // thread, so creating the handle here lets CloseForm and HideForm marshal
                // correctly if they are called off the UI thread before the form is shown.
                if (!this.IsHandleCreated)
                {
                    this.CreateHandle();
                }

                SiAuto.Main.LogMessage("Set up the events for content changes");
                oldPasswordTextBox.TextChanged += this.oldPasswordTextBox_TextChanged;
                newPasswordTextBox.TextChanged += this.newPasswordTextBox_TextChanged;
                confirmPasswordTextBox.TextChanged += this.confirmPasswordTextBox_TextChanged;
                showCharactersCheckBox.CheckedChanged += this.showCharactersCheckBox_CheckedChanged;

                SiAuto.Main.LogMessage("Set up the events for validation");
                oldPasswordTextBox.Validating += this.oldPasswordTextBox_Validating;
                newPasswordTextBox.Validating += this.newPasswordTextBox_Validating;
                confirmPasswordTextBox.Validating += this.confirmPasswordTextBox_Validating;

                // Masks are set here rather than in the designer;
                // showCharactersCheckBox_CheckedChanged switches between this character and none.
                oldPasswordTextBox.PasswordChar = '●';
                newPasswordTextBox.PasswordChar = '●';
                confirmPasswordTextBox.PasswordChar = '●';

                // With CausesValidation off, clicking Cancel or the checkbox does not fire the
                // focused box's Validating handler, so an empty box that would cancel validation
                // and hold focus cannot block leaving the dialog or toggling the mask.
                this.cancelButton.CausesValidation = false;
                this.showCharactersCheckBox.CausesValidation = false;
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "ChangePasswordForm");
                SiAuto.Main.LogMessage("----------ChangePasswordForm------------");
            }
        }

        private void showCharactersCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "showCharactersCheckBox_CheckedChanged");
            try
            {
                SiAuto.Main.LogMessage("showCharactersCheckBox_CheckedChanged");
                if (this.showCharactersCheckBox.Checked)
                {
                    // A PasswordChar of '\0' turns masking off, so the boxes show the typed text.
                    this.oldPasswordTextBox.PasswordChar = '\0';
                    this.newPasswordTextBox.PasswordChar = '\0';
                    this.confirmPasswordTextBox.PasswordChar = '\0';
                }
                else
                {
                    this.oldPasswordTextBox.PasswordChar = '●';
                    this.newPasswordTextBox.PasswordChar = '●';
                    this.confirmPasswordTextBox.PasswordChar = '●';
                }
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "showCharactersCheckBox_CheckedChanged");
            }
        }

        private void oldPasswordTextBox_TextChanged(object sender, EventArgs e)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "oldPasswordTextBox_TextChanged");
            try
            {
                // Each edit runs Validation.IsValid on the box that changed, so the check follows
                // typing instead of waiting for focus to leave.
                Validation.IsValid((Control)sender);
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "oldPasswordTextBox_TextChanged");
            }
        }

        private void newPasswordTextBox_TextChanged(object sender, EventArgs e)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "newPasswordTextBox_TextChanged");
            try
            {
                Validation.IsValid((Control)sender);
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "newPasswordTextBox_TextChanged");
            }
        }


        private void confirmPasswordTextBox_TextChanged(object sender, EventArgs e)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "confirmPasswordTextBox_TextChanged");
            try
            {
                Validation.IsValid((Control)sender);
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "confirmPasswordTextBox_TextChanged");
            }
        }

        private String OldPassword
        {
            get { return this.oldPasswordTextBox.Text;}
        }

        private String NewPassword
        {
            get { return this.newPasswordTextBox.Text; }
        }

        private String ConfirmPassword
        {
            get { return this.confirmPasswordTextBox.Text; }
        }

        private void CloseForm()
        {
            // When called off the UI thread, the method queues itself through Invoke and returns;
            // the repeated call finds InvokeRequired false and closes the form on the UI thread.
            if (InvokeRequired)
            {
                SiAuto.Main.LogMessage("Invoke Required CloseForm");
                this.Invoke(new BlankDelegate(this.CloseForm));
                return;
            }
            this.Close();
        }
            
        private void HideForm()
        {
            if (InvokeRequired )
            {
                SiAuto.Main.LogMessage("Invoke Required HideForm");
                this.Invoke(new BlankDelegate(this.HideForm));
                return;
            }
            this.Hide();
        }


        private void okButton_Click(object sender, EventArgs e)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "okButton_Click");

            try
            {
                // The && operator evaluates left to right and stops at the first false: with new
                // "abc" and confirm "abd", ValidateEqualPasswords marks both boxes and returns
                // false, so the old password is not rechecked and any earlier error icon on it
                // stays.
                if (ValidateEqualPasswords() && ValidateOldPassword() && !Validation.HasValidationErrors(this.Controls))                
                {
                    // The new password is kept for the server's answer, which makes it the stored
                    // one; the catch below drops it when ChangePw throws.
                    Globals.ThisAddIn.Data.NewPassword = this.NewPassword;
                    // The stored Data.Password is sent as the current password;
                    // ValidateOldPassword has just confirmed that the typed old password equals it
                    // ordinally.
                    Globals.ThisAddIn.Session.ChangePw(Globals.ThisAddIn.Data.Password, this.NewPassword);
                    // Reached only when ChangePw returns without throwing.
                    CloseForm();                                            
                }
            }
            catch (Exception ex)
            {
                // Any failure, including one from ChangePw, is logged and shown, the new password
                // is dropped, and the dialog stays open with its input.
                SiAuto.Main.LogException(ex);
                Globals.ThisAddIn.Data.NewPassword = string.Empty;
                // The message box is owned by this form and shows the exception's own message.
                MessageBoxEx.Show(this, ex.Message, AssemblyDetails.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "okButton_Click");
            }
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "cancelButton_Click");
            try
            {
                // Hiding keeps the form instance and whatever was typed in it; the designer also
                // gives this button DialogResult.Cancel.
                HideForm();
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "cancelButton_Click");
            }
        }

        private void oldPasswordTextBox_Validating(object sender, CancelEventArgs e)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "oldPasswordTextBox_Validating");
            try
            {
                // Trim makes whitespace-only input such as "   " count as empty and fail, although
                // the untrimmed text is what gets compared and sent.
                UpdateErrorStatus(((Control)sender).Text.Trim().Length != 0, (Control)sender, e);
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "oldPasswordTextBox_Validating");
            }
        }

        private void newPasswordTextBox_Validating(object sender, CancelEventArgs e)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "newPasswordTextBox_Validating");
            try
            {
                UpdateErrorStatus(((Control)sender).Text.Trim().Length != 0, (Control)sender, e);
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "newPasswordTextBox_Validating");
            }
        }

        private void confirmPasswordTextBox_Validating(object sender, CancelEventArgs e)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "confirmPasswordTextBox_Validating");
            try
            {
                UpdateErrorStatus(((Control)sender).Text.Trim().Length != 0, (Control)sender, e);
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "confirmPasswordTextBox_Validating");
            }
        }

        private bool ValidateEqualPasswords()
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "ValidateEqualPasswords");
            try
            {
                // Ordinal comparison is case-sensitive and ignores culture, so "Secret" and
                // "secret" differ; two empty boxes compare equal and pass here.
                if (!NewPassword.Equals(ConfirmPassword,StringComparison.Ordinal))
                {
                    SiAuto.Main.LogMessage("Passwords not equal");
                     // Both boxes get the icon because either one may hold the mistake; the
                     // success branch clears both.
                     changePwdFormErrorProvider.SetError(this.newPasswordTextBox, "Passwords do not match");
                    changePwdFormErrorProvider.SetError(this.confirmPasswordTextBox, "Passwords do not match");
                    return false;
                }
                else
                {
                    SiAuto.Main.LogMessage("Password equal");
                    changePwdFormErrorProvider.SetError(this.newPasswordTextBox, String.Empty);
                    changePwdFormErrorProvider.SetError(this.confirmPasswordTextBox, String.Empty);
                    return true;
                }
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "ValidateEqualPasswords");
            }
        }

        private bool ValidateOldPassword()
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "ValidateOldPassword");
            try
            {
                // Compares the typed old password with Globals.ThisAddIn.Data.Password, using the
                // same ordinal rule as ValidateEqualPasswords.
                if (!OldPassword.Equals(Globals.ThisAddIn.Data.Password,StringComparison.Ordinal))
                {
                    SiAuto.Main.LogMessage("Old password doesn't match with user input");
                    changePwdFormErrorProvider.SetError(this.oldPasswordTextBox, "Old Password is incorrect");                                          
                    return false;
                }
                else
                {
                    SiAuto.Main.LogMessage("Old Password is equal");
                    changePwdFormErrorProvider.SetError(this.oldPasswordTextBox,String.Empty);
                    return true;
                }
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "ValidateOldPassword");
            }
        }

        /// <summary>
        /// isValid comes from each Validating handler's non-empty check. On failure the box's
        /// tooltip text becomes its error text and e.Cancel is set; on success the error is
        /// cleared.
        /// </summary>
        private void UpdateErrorStatus(Boolean isValid, Control control, CancelEventArgs e)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "UpdateErrorStatus");

            try
            {

                var errorText = this.changePwdToolTip.GetToolTip(control);

                if (isValid)
                {
                    // Passing null removes the error icon for this control.
                    this.changePwdFormErrorProvider.SetError(control, null);
                }
                else
                {
                    this.changePwdFormErrorProvider.SetError(control, errorText);
                    // Cancelling the Validating event keeps focus in the box, so controls that
                    // cause validation, such as OK, do not get focus and do not act on the click.
                    e.Cancel = true;
                }
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "UpdateErrorStatus");
            }
        }

        #region Windows Form Designer generated code

        protected override void Dispose(Boolean disposing)
        {
            // The components container owns the error provider and tooltip created in
            // InitializeComponent, so disposing it releases them along with the form.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer code builds each control, then loads its layout, text, tooltip, error text and
        /// icon placement from the form's resource file, keyed by control name. The error provider
        /// is wrapped in BeginInit/EndInit, and layout stays suspended while the controls are
        /// added. ControlBox is off, so the title bar shows no close button.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChangePasswordForm));
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.confirmPasswordTextBox = new System.Windows.Forms.TextBox();
            this.confirmPasswordLabel = new System.Windows.Forms.Label();
            this.newPasswordTextBox = new System.Windows.Forms.TextBox();
            this.newPasswordLabel = new System.Windows.Forms.Label();
            this.showCharactersCheckBox = new System.Windows.Forms.CheckBox();
            this.changePwdFormErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.oldPasswordTextBox = new System.Windows.Forms.TextBox();
            this.oldPasswordLabel = new System.Windows.Forms.Label();
            this.changePwdToolTip = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.changePwdFormErrorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.changePwdFormErrorProvider.SetError(this.cancelButton, resources.GetString("cancelButton.Error"));
            this.changePwdFormErrorProvider.SetIconAlignment(this.cancelButton, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("cancelButton.IconAlignment"))));
            this.changePwdFormErrorProvider.SetIconPadding(this.cancelButton, ((int)(resources.GetObject("cancelButton.IconPadding"))));
            this.cancelButton.Name = "cancelButton";
            this.changePwdToolTip.SetToolTip(this.cancelButton, resources.GetString("cancelButton.ToolTip"));
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.changePwdFormErrorProvider.SetError(this.okButton, resources.GetString("okButton.Error"));
            this.changePwdFormErrorProvider.SetIconAlignment(this.okButton, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("okButton.IconAlignment"))));
            this.changePwdFormErrorProvider.SetIconPadding(this.okButton, ((int)(resources.GetObject("okButton.IconPadding"))));
            this.okButton.Name = "okButton";
            this.changePwdToolTip.SetToolTip(this.okButton, resources.GetString("okButton.ToolTip"));
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // confirmPasswordTextBox
            // 
            resources.ApplyResources(this.confirmPasswordTextBox, "confirmPasswordTextBox");
            this.changePwdFormErrorProvider.SetError(this.confirmPasswordTextBox, resources.GetString("confirmPasswordTextBox.Error"));
            this.changePwdFormErrorProvider.SetIconAlignment(this.confirmPasswordTextBox, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("confirmPasswordTextBox.IconAlignment"))));
            this.changePwdFormErrorProvider.SetIconPadding(this.confirmPasswordTextBox, ((int)(resources.GetObject("confirmPasswordTextBox.IconPadding"))));
            this.confirmPasswordTextBox.Name = "confirmPasswordTextBox";
            this.changePwdToolTip.SetToolTip(this.confirmPasswordTextBox, resources.GetString("confirmPasswordTextBox.ToolTip"));
            // 
            // confirmPasswordLabel
            // 
            resources.ApplyResources(this.confirmPasswordLabel, "confirmPasswordLabel");
            this.changePwdFormErrorProvider.SetError(this.confirmPasswordLabel, resources.GetString("confirmPasswordLabel.Error"));
            this.changePwdFormErrorProvider.SetIconAlignment(this.confirmPasswordLabel, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("confirmPasswordLabel.IconAlignment"))));
            this.changePwdFormErrorProvider.SetIconPadding(this.confirmPasswordLabel, ((int)(resources.GetObject("confirmPasswordLabel.IconPadding"))));
            this.confirmPasswordLabel.Name = "confirmPasswordLabel";
            this.changePwdToolTip.SetToolTip(this.confirmPasswordLabel, resources.GetString("confirmPasswordLabel.ToolTip"));
            // 
            // newPasswordTextBox
            // 
            resources.ApplyResources(this.newPasswordTextBox, "newPasswordTextBox");
            this.changePwdFormErrorProvider.SetError(this.newPasswordTextBox, resources.GetString("newPasswordTextBox.Error"));
            this.changePwdFormErrorProvider.SetIconAlignment(this.newPasswordTextBox, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("newPasswordTextBox.IconAlignment"))));
            this.changePwdFormErrorProvider.SetIconPadding(this.newPasswordTextBox, ((int)(resources.GetObject("newPasswordTextBox.IconPadding"))));
            this.newPasswordTextBox.Name = "newPasswordTextBox";
            this.changePwdToolTip.SetToolTip(this.newPasswordTextBox, resources.GetString("newPasswordTextBox.ToolTip"));
            // 
            // newPasswordLabel
            // 
            resources.ApplyResources(this.newPasswordLabel, "newPasswordLabel");
            this.changePwdFormErrorProvider.SetError(this.newPasswordLabel, resources.GetString("newPasswordLabel.Error"));
            this.changePwdFormErrorProvider.SetIconAlignment(this.newPasswordLabel, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("newPasswordLabel.IconAlignment"))));
            this.changePwdFormErrorProvider.SetIconPadding(this.newPasswordLabel, ((int)(resources.GetObject("newPasswordLabel.IconPadding"))));
            this.newPasswordLabel.Name = "newPasswordLabel";
            this.changePwdToolTip.SetToolTip(this.newPasswordLabel, resources.GetString("newPasswordLabel.ToolTip"));
            // 
            // showCharactersCheckBox
            // 
            resources.ApplyResources(this.showCharactersCheckBox, "showCharactersCheckBox");
            this.changePwdFormErrorProvider.SetError(this.showCharactersCheckBox, resources.GetString("showCharactersCheckBox.Error"));
            this.changePwdFormErrorProvider.SetIconAlignment(this.showCharactersCheckBox, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("showCharactersCheckBox.IconAlignment"))));
            this.changePwdFormErrorProvider.SetIconPadding(this.showCharactersCheckBox, ((int)(resources.GetObject("showCharactersCheckBox.IconPadding"))));
            this.showCharactersCheckBox.Name = "showCharactersCheckBox";
            this.changePwdToolTip.SetToolTip(this.showCharactersCheckBox, resources.GetString("showCharactersCheckBox.ToolTip"));
            this.showCharactersCheckBox.UseVisualStyleBackColor = true;
            // 
            // changePwdFormErrorProvider
            // 
            this.changePwdFormErrorProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
            this.changePwdFormErrorProvider.ContainerControl = this;
            resources.ApplyResources(this.changePwdFormErrorProvider, "changePwdFormErrorProvider");
            // 
            // oldPasswordTextBox
            // 
            resources.ApplyResources(this.oldPasswordTextBox, "oldPasswordTextBox");
            this.changePwdFormErrorProvider.SetError(this.oldPasswordTextBox, resources.GetString("oldPasswordTextBox.Error"));
            this.changePwdFormErrorProvider.SetIconAlignment(this.oldPasswordTextBox, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("oldPasswordTextBox.IconAlignment"))));
            this.changePwdFormErrorProvider.SetIconPadding(this.oldPasswordTextBox, ((int)(resources.GetObject("oldPasswordTextBox.IconPadding"))));
            this.oldPasswordTextBox.Name = "oldPasswordTextBox";
            this.changePwdToolTip.SetToolTip(this.oldPasswordTextBox, resources.GetString("oldPasswordTextBox.ToolTip"));
            // 
            // oldPasswordLabel
            // 
            resources.ApplyResources(this.oldPasswordLabel, "oldPasswordLabel");
            this.changePwdFormErrorProvider.SetError(this.oldPasswordLabel, resources.GetString("oldPasswordLabel.Error"));
            this.changePwdFormErrorProvider.SetIconAlignment(this.oldPasswordLabel, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("oldPasswordLabel.IconAlignment"))));
            this.changePwdFormErrorProvider.SetIconPadding(this.oldPasswordLabel, ((int)(resources.GetObject("oldPasswordLabel.IconPadding"))));
            this.oldPasswordLabel.Name = "oldPasswordLabel";
            this.changePwdToolTip.SetToolTip(this.oldPasswordLabel, resources.GetString("oldPasswordLabel.ToolTip"));
            // 
            // ChangePasswordForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.ControlBox = false;
            this.Controls.Add(this.oldPasswordTextBox);
            this.Controls.Add(this.oldPasswordLabel);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.confirmPasswordTextBox);
            this.Controls.Add(this.confirmPasswordLabel);
            this.Controls.Add(this.newPasswordTextBox);
            this.Controls.Add(this.newPasswordLabel);
            this.Controls.Add(this.showCharactersCheckBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "ChangePasswordForm";
            this.changePwdToolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
            ((System.ComponentModel.ISupportInitialize)(this.changePwdFormErrorProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
