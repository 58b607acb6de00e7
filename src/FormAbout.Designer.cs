namespace MediaFolderWatcher
{
    partial class FormAbout
    {
        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.LblProductName = new Telerik.WinControls.UI.RadLabel();
            this.LblVersion = new Telerik.WinControls.UI.RadLabel();
            this.BtnOK = new Telerik.WinControls.UI.RadButton();
            this.SuspendLayout();
            // 
            // LblProductName
            // 
            this.LblProductName.AutoSize = true;
            this.LblProductName.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.LblProductName.Location = new System.Drawing.Point(16, 16);
            this.LblProductName.Text = "MediaFolderWatcher";
            this.LblProductName.Name = "LblProductName";
            // 
            // LblVersion
            // 
            this.LblVersion.AutoSize = true;
            this.LblVersion.Location = new System.Drawing.Point(16, 48);
            this.LblVersion.Text = "Version";
            this.LblVersion.Name = "LblVersion";
            // 
            // BtnOK
            // 
            this.BtnOK.Location = new System.Drawing.Point(200, 84);
            this.BtnOK.Size = new System.Drawing.Size(80, 28);
            this.BtnOK.Text = "OK";
            this.BtnOK.Name = "BtnOK";
            this.BtnOK.Click += new System.EventHandler(this.BtnOK_Click);
            // 
            // FormAbout
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(296, 124);
            this.Controls.Add(this.LblProductName);
            this.Controls.Add(this.LblVersion);
            this.Controls.Add(this.BtnOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormAbout";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "About";
            this.Load += new System.EventHandler(this.FormAbout_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
