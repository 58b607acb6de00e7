namespace MediaFolderWatcher
{
    partial class FormFileFilters
    {
        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.radLabel1 = new Telerik.WinControls.UI.RadLabel();
            this.radLabel3 = new Telerik.WinControls.UI.RadLabel();
            this.LvwAvailExts = new Telerik.WinControls.UI.RadListView();
            this.LvwSelectedExts = new Telerik.WinControls.UI.RadListView();
            this.BtnSetSelectedExts = new Telerik.WinControls.UI.RadButton();
            this.BtnRmvSelectedExts = new Telerik.WinControls.UI.RadButton();
            this.BtnOK = new Telerik.WinControls.UI.RadButton();
            this.BtnCancel = new Telerik.WinControls.UI.RadButton();
            this.TmrExtClick = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // radLabel1
            // 
            this.radLabel1.AutoSize = true;
            this.radLabel1.Location = new System.Drawing.Point(12, 12);
            this.radLabel1.Name = "radLabel1";
            this.radLabel1.Text = "Available File Types:";
            // 
            // radLabel3
            // 
            this.radLabel3.AutoSize = true;
            this.radLabel3.Location = new System.Drawing.Point(262, 12);
            this.radLabel3.Name = "radLabel3";
            this.radLabel3.Text = "Allowed File Types:";
            // 
            // LvwAvailExts
            // 
            this.LvwAvailExts.Location = new System.Drawing.Point(12, 36);
            this.LvwAvailExts.Name = "LvwAvailExts";
            this.LvwAvailExts.Size = new System.Drawing.Size(150, 240);
            this.LvwAvailExts.Click += new System.EventHandler(this.LvwAvailExts_Click);
            // 
            // LvwSelectedExts
            // 
            this.LvwSelectedExts.Location = new System.Drawing.Point(262, 36);
            this.LvwSelectedExts.Name = "LvwSelectedExts";
            this.LvwSelectedExts.Size = new System.Drawing.Size(150, 240);
            this.LvwSelectedExts.Click += new System.EventHandler(this.LvwSelectedExts_Click);
            // 
            // BtnSetSelectedExts
            // 
            this.BtnSetSelectedExts.Enabled = false;
            this.BtnSetSelectedExts.Location = new System.Drawing.Point(172, 110);
            this.BtnSetSelectedExts.Name = "BtnSetSelectedExts";
            this.BtnSetSelectedExts.Size = new System.Drawing.Size(80, 28);
            this.BtnSetSelectedExts.Text = "Add >";
            this.BtnSetSelectedExts.Click += new System.EventHandler(this.BtnSetSelectedExts_Click);
            // 
            // BtnRmvSelectedExts
            // 
            this.BtnRmvSelectedExts.Enabled = false;
            this.BtnRmvSelectedExts.Location = new System.Drawing.Point(172, 148);
            this.BtnRmvSelectedExts.Name = "BtnRmvSelectedExts";
            this.BtnRmvSelectedExts.Size = new System.Drawing.Size(80, 28);
            this.BtnRmvSelectedExts.Text = "< Remove";
            this.BtnRmvSelectedExts.Click += new System.EventHandler(this.BtnRmvSelectedExts_Click);
            // 
            // BtnOK
            // 
            this.BtnOK.Location = new System.Drawing.Point(246, 290);
            this.BtnOK.Name = "BtnOK";
            this.BtnOK.Size = new System.Drawing.Size(80, 28);
            this.BtnOK.Text = "OK";
            this.BtnOK.Click += new System.EventHandler(this.BtnOK_Click);
            // 
            // BtnCancel
            // 
            this.BtnCancel.Location = new System.Drawing.Point(332, 290);
            this.BtnCancel.Name = "BtnCancel";
            this.BtnCancel.Size = new System.Drawing.Size(80, 28);
            this.BtnCancel.Text = "Cancel";
            this.BtnCancel.Click += new System.EventHandler(this.BtnCancel_Click);
            // 
            // TmrExtClick
            // 
            this.TmrExtClick.Interval = 100;
            this.TmrExtClick.Tick += new System.EventHandler(this.TmrExtClick_Tick);
            // 
            // FormFileFilters
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(424, 330);
            this.Controls.Add(this.radLabel1);
            this.Controls.Add(this.radLabel3);
            this.Controls.Add(this.LvwAvailExts);
            this.Controls.Add(this.LvwSelectedExts);
            this.Controls.Add(this.BtnSetSelectedExts);
            this.Controls.Add(this.BtnRmvSelectedExts);
            this.Controls.Add(this.BtnOK);
            this.Controls.Add(this.BtnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormFileFilters";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "File Filters";
            this.Load += new System.EventHandler(this.FormFileFilters_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
