namespace MediaFolderWatcher
{
    partial class FormPrefs
    {
        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.LblFlowURL = new Telerik.WinControls.UI.RadLabel();
            this.TbxFlowURL = new Telerik.WinControls.UI.RadTextBox();
            this.LblFlowUser = new Telerik.WinControls.UI.RadLabel();
            this.TbxFlowUser = new Telerik.WinControls.UI.RadTextBox();
            this.LblFlowPassword = new Telerik.WinControls.UI.RadLabel();
            this.TbxFlowPassword = new Telerik.WinControls.UI.RadTextBox();
            this.LblFlowApiKey = new Telerik.WinControls.UI.RadLabel();
            this.TbxFlowApiKey = new Telerik.WinControls.UI.RadTextBox();
            this.BtnOK = new Telerik.WinControls.UI.RadButton();
            this.BtnCancel = new Telerik.WinControls.UI.RadButton();
            this.SuspendLayout();
            // 
            // LblFlowURL
            // 
            this.LblFlowURL.AutoSize = true;
            this.LblFlowURL.Location = new System.Drawing.Point(12, 16);
            this.LblFlowURL.Text = "Flow URL:";
            this.LblFlowURL.Name = "LblFlowURL";
            // 
            // TbxFlowURL
            // 
            this.TbxFlowURL.Location = new System.Drawing.Point(110, 12);
            this.TbxFlowURL.Size = new System.Drawing.Size(300, 24);
            this.TbxFlowURL.Name = "TbxFlowURL";
            // 
            // LblFlowUser
            // 
            this.LblFlowUser.AutoSize = true;
            this.LblFlowUser.Location = new System.Drawing.Point(12, 48);
            this.LblFlowUser.Text = "User:";
            this.LblFlowUser.Name = "LblFlowUser";
            // 
            // TbxFlowUser
            // 
            this.TbxFlowUser.Location = new System.Drawing.Point(110, 44);
            this.TbxFlowUser.Size = new System.Drawing.Size(300, 24);
            this.TbxFlowUser.Name = "TbxFlowUser";
            // 
            // LblFlowPassword
            // 
            this.LblFlowPassword.AutoSize = true;
            this.LblFlowPassword.Location = new System.Drawing.Point(12, 80);
            this.LblFlowPassword.Text = "Password:";
            this.LblFlowPassword.Name = "LblFlowPassword";
            // 
            // TbxFlowPassword
            // 
            this.TbxFlowPassword.Location = new System.Drawing.Point(110, 76);
            this.TbxFlowPassword.Size = new System.Drawing.Size(300, 24);
            this.TbxFlowPassword.PasswordChar = '*';
            this.TbxFlowPassword.Name = "TbxFlowPassword";
            // 
            // LblFlowApiKey
            // 
            this.LblFlowApiKey.AutoSize = true;
            this.LblFlowApiKey.Location = new System.Drawing.Point(12, 112);
            this.LblFlowApiKey.Text = "API Key:";
            this.LblFlowApiKey.Name = "LblFlowApiKey";
            // 
            // TbxFlowApiKey
            // 
            this.TbxFlowApiKey.Location = new System.Drawing.Point(110, 108);
            this.TbxFlowApiKey.Size = new System.Drawing.Size(300, 24);
            this.TbxFlowApiKey.Name = "TbxFlowApiKey";
            // 
            // BtnOK
            // 
            this.BtnOK.Location = new System.Drawing.Point(244, 148);
            this.BtnOK.Size = new System.Drawing.Size(80, 28);
            this.BtnOK.Text = "OK";
            this.BtnOK.Name = "BtnOK";
            this.BtnOK.Click += new System.EventHandler(this.BtnOK_Click);
            // 
            // BtnCancel
            // 
            this.BtnCancel.Location = new System.Drawing.Point(330, 148);
            this.BtnCancel.Size = new System.Drawing.Size(80, 28);
            this.BtnCancel.Text = "Cancel";
            this.BtnCancel.Name = "BtnCancel";
            this.BtnCancel.Click += new System.EventHandler(this.BtnCancel_Click);
            // 
            // FormPrefs
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(424, 188);
            this.Controls.Add(this.LblFlowURL);
            this.Controls.Add(this.TbxFlowURL);
            this.Controls.Add(this.LblFlowUser);
            this.Controls.Add(this.TbxFlowUser);
            this.Controls.Add(this.LblFlowPassword);
            this.Controls.Add(this.TbxFlowPassword);
            this.Controls.Add(this.LblFlowApiKey);
            this.Controls.Add(this.TbxFlowApiKey);
            this.Controls.Add(this.BtnOK);
            this.Controls.Add(this.BtnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormPrefs";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Preferences";
            this.Load += new System.EventHandler(this.FormPrefs_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
