namespace MediaFolderWatcher
{
    partial class FormFilePrefs
    {
        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ChkDeleteFileAfterEventProcessed = new Telerik.WinControls.UI.RadCheckBox();
            this.ChkIgnoreFileEventDelete = new Telerik.WinControls.UI.RadCheckBox();
            this.ChkIgnoreFileEventRename = new Telerik.WinControls.UI.RadCheckBox();
            this.BtnOK = new Telerik.WinControls.UI.RadButton();
            this.BtnCancel = new Telerik.WinControls.UI.RadButton();
            this.SuspendLayout();
            // 
            // ChkDeleteFileAfterEventProcessed
            // 
            this.ChkDeleteFileAfterEventProcessed.AutoSize = true;
            this.ChkDeleteFileAfterEventProcessed.Location = new System.Drawing.Point(16, 16);
            this.ChkDeleteFileAfterEventProcessed.Text = "Delete File After Event Processed";
            this.ChkDeleteFileAfterEventProcessed.Name = "ChkDeleteFileAfterEventProcessed";
            // 
            // ChkIgnoreFileEventDelete
            // 
            this.ChkIgnoreFileEventDelete.AutoSize = true;
            this.ChkIgnoreFileEventDelete.Location = new System.Drawing.Point(16, 46);
            this.ChkIgnoreFileEventDelete.Text = "Ignore File Event Delete";
            this.ChkIgnoreFileEventDelete.Name = "ChkIgnoreFileEventDelete";
            // 
            // ChkIgnoreFileEventRename
            // 
            this.ChkIgnoreFileEventRename.AutoSize = true;
            this.ChkIgnoreFileEventRename.Location = new System.Drawing.Point(16, 76);
            this.ChkIgnoreFileEventRename.Text = "Ignore File Event Rename";
            this.ChkIgnoreFileEventRename.Name = "ChkIgnoreFileEventRename";
            // 
            // BtnOK
            // 
            this.BtnOK.Location = new System.Drawing.Point(150, 116);
            this.BtnOK.Size = new System.Drawing.Size(80, 28);
            this.BtnOK.Text = "OK";
            this.BtnOK.Name = "BtnOK";
            this.BtnOK.Click += new System.EventHandler(this.BtnOK_Click);
            // 
            // BtnCancel
            // 
            this.BtnCancel.Location = new System.Drawing.Point(236, 116);
            this.BtnCancel.Size = new System.Drawing.Size(80, 28);
            this.BtnCancel.Text = "Cancel";
            this.BtnCancel.Name = "BtnCancel";
            this.BtnCancel.Click += new System.EventHandler(this.BtnCancel_Click);
            // 
            // FormFilePrefs
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(328, 156);
            this.Controls.Add(this.ChkDeleteFileAfterEventProcessed);
            this.Controls.Add(this.ChkIgnoreFileEventDelete);
            this.Controls.Add(this.ChkIgnoreFileEventRename);
            this.Controls.Add(this.BtnOK);
            this.Controls.Add(this.BtnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormFilePrefs";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "File Action Preferences";
            this.Load += new System.EventHandler(this.FormFilePrefs_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
