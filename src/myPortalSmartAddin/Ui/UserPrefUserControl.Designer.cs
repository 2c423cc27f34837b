namespace myPortalSmartAddin.Ui
{
    partial class UserPrefUserControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // The shared Data outlives this control, so its handler is removed here.
            if (disposing)
                Globals.ThisAddIn.Data.PropertyChanged -= Data_PropertyChanged;
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserPrefUserControl));
            this.contactSyncOptionComboBox = new System.Windows.Forms.ComboBox();
            this.syncContactsLabel = new System.Windows.Forms.Label();
            this.userPrefLabel = new System.Windows.Forms.Label();
            this.chooseSyncLabel = new System.Windows.Forms.Label();
            this.syncNowButton = new System.Windows.Forms.Button();
            this.deleteContactsButton = new System.Windows.Forms.Button();
            this.numOfContactsLabel = new System.Windows.Forms.Label();
            this.IgnoreContactsWithoutPhoneCheckBox = new System.Windows.Forms.CheckBox();
            this.importPicturesCheckbox = new System.Windows.Forms.CheckBox();
            this.numLabel = new System.Windows.Forms.Label();
            this.userPrefPictureBox = new System.Windows.Forms.PictureBox();
            this.ignoredNumLabel = new System.Windows.Forms.LinkLabel();
            this.numOfIgnoredContactsLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.userPrefPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // contactSyncOptionComboBox
            // 
            this.contactSyncOptionComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.contactSyncOptionComboBox.FormattingEnabled = true;
            this.contactSyncOptionComboBox.Items.AddRange(new object[] {
            resources.GetString("contactSyncOptionComboBox.Items"),
            resources.GetString("contactSyncOptionComboBox.Items1"),
            resources.GetString("contactSyncOptionComboBox.Items2"),
            resources.GetString("contactSyncOptionComboBox.Items3"),
            resources.GetString("contactSyncOptionComboBox.Items4"),
            resources.GetString("contactSyncOptionComboBox.Items5"),
            resources.GetString("contactSyncOptionComboBox.Items6"),
            resources.GetString("contactSyncOptionComboBox.Items7"),
            resources.GetString("contactSyncOptionComboBox.Items8"),
            resources.GetString("contactSyncOptionComboBox.Items9"),
            resources.GetString("contactSyncOptionComboBox.Items10")});
            resources.ApplyResources(this.contactSyncOptionComboBox, "contactSyncOptionComboBox");
            this.contactSyncOptionComboBox.Name = "contactSyncOptionComboBox";
            // 
            // syncContactsLabel
            // 
            resources.ApplyResources(this.syncContactsLabel, "syncContactsLabel");
            this.syncContactsLabel.Name = "syncContactsLabel";
            // 
            // userPrefLabel
            // 
            resources.ApplyResources(this.userPrefLabel, "userPrefLabel");
            this.userPrefLabel.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.userPrefLabel.Name = "userPrefLabel";
            // 
            // chooseSyncLabel
            // 
            this.chooseSyncLabel.BackColor = System.Drawing.SystemColors.Menu;
            this.chooseSyncLabel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            resources.ApplyResources(this.chooseSyncLabel, "chooseSyncLabel");
            this.chooseSyncLabel.Name = "chooseSyncLabel";
            // 
            // syncNowButton
            // 
            resources.ApplyResources(this.syncNowButton, "syncNowButton");
            this.syncNowButton.Name = "syncNowButton";
            this.syncNowButton.UseVisualStyleBackColor = true;
            this.syncNowButton.Click += new System.EventHandler(this.syncNowButton_Click);
            // 
            // deleteContactsButton
            // 
            resources.ApplyResources(this.deleteContactsButton, "deleteContactsButton");
            this.deleteContactsButton.Name = "deleteContactsButton";
            this.deleteContactsButton.UseVisualStyleBackColor = true;
            this.deleteContactsButton.Click += new System.EventHandler(this.deleteContactsButton_Click);
            // 
            // numOfContactsLabel
            // 
            resources.ApplyResources(this.numOfContactsLabel, "numOfContactsLabel");
            this.numOfContactsLabel.Name = "numOfContactsLabel";
            // 
            // IgnoreContactsWithoutPhoneCheckBox
            // 
            resources.ApplyResources(this.IgnoreContactsWithoutPhoneCheckBox, "IgnoreContactsWithoutPhoneCheckBox");
            this.IgnoreContactsWithoutPhoneCheckBox.Name = "IgnoreContactsWithoutPhoneCheckBox";
            this.IgnoreContactsWithoutPhoneCheckBox.UseVisualStyleBackColor = true;
            // 
            // importPicturesCheckbox
            // 
            resources.ApplyResources(this.importPicturesCheckbox, "importPicturesCheckbox");
            this.importPicturesCheckbox.Name = "importPicturesCheckbox";
            this.importPicturesCheckbox.UseVisualStyleBackColor = true;
            // 
            // numLabel
            // 
            resources.ApplyResources(this.numLabel, "numLabel");
            this.numLabel.Name = "numLabel";
            this.numLabel.TabStop = true;
            // 
            // userPrefPictureBox
            // 
            resources.ApplyResources(this.userPrefPictureBox, "userPrefPictureBox");
            this.userPrefPictureBox.Image = global::myPortalSmartAddin.Properties.Resources.contactsToolStripButton_Image;
            this.userPrefPictureBox.Name = "userPrefPictureBox";
            this.userPrefPictureBox.TabStop = false;
            // 
            // ignoredNumLabel
            // 
            this.ignoredNumLabel.ActiveLinkColor = System.Drawing.Color.Red;
            resources.ApplyResources(this.ignoredNumLabel, "ignoredNumLabel");
            this.ignoredNumLabel.Name = "ignoredNumLabel";
            this.ignoredNumLabel.TabStop = true;
            this.ignoredNumLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.ignoredNumLabel_LinkClicked);
            // 
            // numOfIgnoredContactsLabel
            // 
            resources.ApplyResources(this.numOfIgnoredContactsLabel, "numOfIgnoredContactsLabel");
            this.numOfIgnoredContactsLabel.Name = "numOfIgnoredContactsLabel";
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.Controls.Add(this.ignoredNumLabel);
            this.Controls.Add(this.numOfIgnoredContactsLabel);
            this.Controls.Add(this.numLabel);
            this.Controls.Add(this.importPicturesCheckbox);
            this.Controls.Add(this.IgnoreContactsWithoutPhoneCheckBox);
            this.Controls.Add(this.numOfContactsLabel);
            this.Controls.Add(this.deleteContactsButton);
            this.Controls.Add(this.syncNowButton);
            this.Controls.Add(this.chooseSyncLabel);
            this.Controls.Add(this.userPrefLabel);
            this.Controls.Add(this.userPrefPictureBox);
            this.Controls.Add(this.syncContactsLabel);
            this.Controls.Add(this.contactSyncOptionComboBox);
            this.Name = "UserPrefUserControl";
            ((System.ComponentModel.ISupportInitialize)(this.userPrefPictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ComboBox contactSyncOptionComboBox;
        private System.Windows.Forms.Label syncContactsLabel;
        private System.Windows.Forms.Label userPrefLabel;
        private System.Windows.Forms.PictureBox userPrefPictureBox;
        private System.Windows.Forms.Label chooseSyncLabel;
        private System.Windows.Forms.Button syncNowButton;
        private System.Windows.Forms.Button deleteContactsButton;
        private System.Windows.Forms.Label numOfContactsLabel;
        private System.Windows.Forms.CheckBox IgnoreContactsWithoutPhoneCheckBox;
        private System.Windows.Forms.CheckBox importPicturesCheckbox;
        private System.Windows.Forms.Label numLabel;
        private System.Windows.Forms.LinkLabel ignoredNumLabel;
        private System.Windows.Forms.Label numOfIgnoredContactsLabel;

    }
}
