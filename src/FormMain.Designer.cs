namespace MediaFolderWatcher
{
    partial class FormMain
    {
        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.MenuMain = new Telerik.WinControls.UI.RadMenu();
            this.MenuFile = new Telerik.WinControls.UI.RadMenuItem();
            this.MenuItemFilePrefs = new Telerik.WinControls.UI.RadMenuItem();
            this.MenuItemFileActionPrefs = new Telerik.WinControls.UI.RadMenuItem();
            this.radMenuSeparatorItem1 = new Telerik.WinControls.UI.RadMenuSeparatorItem();
            this.MenuItemFileExit = new Telerik.WinControls.UI.RadMenuItem();
            this.MenuInstances = new Telerik.WinControls.UI.RadMenuItem();
            this.MnuInstNew = new Telerik.WinControls.UI.RadMenuItem();
            this.radMenuSeparatorItem5 = new Telerik.WinControls.UI.RadMenuSeparatorItem();
            this.MnuInstStartAll = new Telerik.WinControls.UI.RadMenuItem();
            this.MnuInstStopAll = new Telerik.WinControls.UI.RadMenuItem();
            this.radMenuSeparatorItem6 = new Telerik.WinControls.UI.RadMenuSeparatorItem();
            this.MnuInstStartWatchOnLaunch = new Telerik.WinControls.UI.RadMenuItem();
            this.MenuHelp = new Telerik.WinControls.UI.RadMenuItem();
            this.MenuItemHelpShowLogs = new Telerik.WinControls.UI.RadMenuItem();
            this.MenuItemHelpClearLogs = new Telerik.WinControls.UI.RadMenuItem();
            this.radMenuSeparatorItem2 = new Telerik.WinControls.UI.RadMenuSeparatorItem();
            this.MenuItemHelpOnline = new Telerik.WinControls.UI.RadMenuItem();
            this.MenuItemHelpNotes = new Telerik.WinControls.UI.RadMenuItem();
            this.MenuItemHelpSupport = new Telerik.WinControls.UI.RadMenuItem();
            this.radMenuSeparatorItem3 = new Telerik.WinControls.UI.RadMenuSeparatorItem();
            this.MenuItemHelpCheckForUpdates = new Telerik.WinControls.UI.RadMenuItem();
            this.radMenuSeparatorItem4 = new Telerik.WinControls.UI.RadMenuSeparatorItem();
            this.MenuItemHelpContact = new Telerik.WinControls.UI.RadMenuItem();
            this.MenuItemHelpAbout = new Telerik.WinControls.UI.RadMenuItem();
            this.TabMain = new Telerik.WinControls.UI.RadPageView();
            this.TbpgInstance1 = new Telerik.WinControls.UI.RadPageViewPage();
            this.LblContentGroup1 = new Telerik.WinControls.UI.RadLabel();
            this.CboHub1 = new Telerik.WinControls.UI.RadDropDownList();
            this.LblMediaBin1 = new Telerik.WinControls.UI.RadLabel();
            this.CboBins1 = new Telerik.WinControls.UI.RadPopupEditor();
            this.PopupTreeBins1 = new Telerik.WinControls.UI.RadPopupContainer();
            this.TvwBins1 = new Telerik.WinControls.UI.RadTreeView();
            this.LblAllowedFiles1 = new Telerik.WinControls.UI.RadLabel();
            this.TbxAllowedFiles1 = new Telerik.WinControls.UI.RadTextBox();
            this.BtnSetAllowedFiles1 = new Telerik.WinControls.UI.RadButton();
            this.LblWatchFolder1 = new Telerik.WinControls.UI.RadLabel();
            this.TbxWatchFolder1 = new Telerik.WinControls.UI.RadTextBox();
            this.BtnBrowseFolder1 = new Telerik.WinControls.UI.RadButton();
            this.BtnStart1 = new Telerik.WinControls.UI.RadButton();
            this.BtnClearMsgs1 = new Telerik.WinControls.UI.RadButton();
            this.TbxLogs1 = new Telerik.WinControls.UI.RadTextBox();
            this.FolderDlg = new Telerik.WinControls.UI.RadOpenFolderDialog();
            this.FileSysWatcher1 = new System.IO.FileSystemWatcher();
            this.BgwrkrFileSys = new System.ComponentModel.BackgroundWorker();
            this.TmrFileWatch = new System.Windows.Forms.Timer(this.components);
            this.TmrFileChanged = new System.Windows.Forms.Timer(this.components);
            this.TmrWatchFolderChanged1 = new System.Windows.Forms.Timer(this.components);
            this.TmrFillBins1 = new System.Windows.Forms.Timer(this.components);
            this.TmrInit = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.FileSysWatcher1)).BeginInit();
            this.TabMain.SuspendLayout();
            this.TbpgInstance1.SuspendLayout();
            this.PopupTreeBins1.SuspendLayout();
            this.SuspendLayout();
            // 
            // MenuMain
            // 
            this.MenuMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.MenuFile,
            this.MenuInstances,
            this.MenuHelp});
            this.MenuMain.Location = new System.Drawing.Point(0, 0);
            this.MenuMain.Name = "MenuMain";
            this.MenuMain.Size = new System.Drawing.Size(784, 24);
            // 
            // MenuFile
            // 
            this.MenuFile.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.MenuItemFilePrefs,
            this.MenuItemFileActionPrefs,
            this.radMenuSeparatorItem1,
            this.MenuItemFileExit});
            this.MenuFile.Name = "MenuFile";
            this.MenuFile.Text = "&File";
            // 
            // MenuItemFilePrefs
            // 
            this.MenuItemFilePrefs.Name = "MenuItemFilePrefs";
            this.MenuItemFilePrefs.Text = "Preferences...";
            this.MenuItemFilePrefs.Click += new System.EventHandler(this.MenuItemFilePrefs_Click);
            // 
            // MenuItemFileActionPrefs
            // 
            this.MenuItemFileActionPrefs.Name = "MenuItemFileActionPrefs";
            this.MenuItemFileActionPrefs.Text = "File Action Preferences...";
            this.MenuItemFileActionPrefs.Click += new System.EventHandler(this.MenuItemFileActionPrefs_Click);
            // 
            // radMenuSeparatorItem1
            // 
            this.radMenuSeparatorItem1.Name = "radMenuSeparatorItem1";
            // 
            // MenuItemFileExit
            // 
            this.MenuItemFileExit.Name = "MenuItemFileExit";
            this.MenuItemFileExit.Text = "Exit";
            this.MenuItemFileExit.Click += new System.EventHandler(this.MenuItemFileExit_Click);
            // 
            // MenuInstances
            // 
            this.MenuInstances.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.MnuInstNew,
            this.radMenuSeparatorItem5,
            this.MnuInstStartAll,
            this.MnuInstStopAll,
            this.radMenuSeparatorItem6,
            this.MnuInstStartWatchOnLaunch});
            this.MenuInstances.Name = "MenuInstances";
            this.MenuInstances.Text = "&Instances";
            // 
            // MnuInstNew
            // 
            this.MnuInstNew.Name = "MnuInstNew";
            this.MnuInstNew.Text = "New Instance";
            this.MnuInstNew.Click += new System.EventHandler(this.MnuInstNew_Click);
            // 
            // radMenuSeparatorItem5
            // 
            this.radMenuSeparatorItem5.Name = "radMenuSeparatorItem5";
            // 
            // MnuInstStartAll
            // 
            this.MnuInstStartAll.Name = "MnuInstStartAll";
            this.MnuInstStartAll.Text = "Start All";
            this.MnuInstStartAll.Click += new System.EventHandler(this.MnuInstStartAll_Click);
            // 
            // MnuInstStopAll
            // 
            this.MnuInstStopAll.Name = "MnuInstStopAll";
            this.MnuInstStopAll.Text = "Stop All";
            this.MnuInstStopAll.Click += new System.EventHandler(this.MnuInstStopAll_Click);
            // 
            // radMenuSeparatorItem6
            // 
            this.radMenuSeparatorItem6.Name = "radMenuSeparatorItem6";
            // 
            // MnuInstStartWatchOnLaunch
            // 
            this.MnuInstStartWatchOnLaunch.CheckOnClick = true;
            this.MnuInstStartWatchOnLaunch.Name = "MnuInstStartWatchOnLaunch";
            this.MnuInstStartWatchOnLaunch.Text = "Start Watching on Launch";
            this.MnuInstStartWatchOnLaunch.Click += new System.EventHandler(this.MnuInstStartWatchOnLaunch_Click);
            // 
            // MenuHelp
            // 
            this.MenuHelp.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.MenuItemHelpShowLogs,
            this.MenuItemHelpClearLogs,
            this.radMenuSeparatorItem2,
            this.MenuItemHelpOnline,
            this.MenuItemHelpNotes,
            this.MenuItemHelpSupport,
            this.radMenuSeparatorItem3,
            this.MenuItemHelpCheckForUpdates,
            this.radMenuSeparatorItem4,
            this.MenuItemHelpContact,
            this.MenuItemHelpAbout});
            this.MenuHelp.Name = "MenuHelp";
            this.MenuHelp.Text = "&Help";
            // 
            // MenuItemHelpShowLogs
            // 
            this.MenuItemHelpShowLogs.Name = "MenuItemHelpShowLogs";
            this.MenuItemHelpShowLogs.Text = "Show Logs";
            this.MenuItemHelpShowLogs.Click += new System.EventHandler(this.MenuItemHelpShowLogs_Click);
            // 
            // MenuItemHelpClearLogs
            // 
            this.MenuItemHelpClearLogs.Name = "MenuItemHelpClearLogs";
            this.MenuItemHelpClearLogs.Text = "Clear Logs";
            this.MenuItemHelpClearLogs.Click += new System.EventHandler(this.MenuItemHelpClearLogs_Click);
            // 
            // radMenuSeparatorItem2
            // 
            this.radMenuSeparatorItem2.Name = "radMenuSeparatorItem2";
            // 
            // MenuItemHelpOnline
            // 
            this.MenuItemHelpOnline.Name = "MenuItemHelpOnline";
            this.MenuItemHelpOnline.Text = "Online Help";
            this.MenuItemHelpOnline.Click += new System.EventHandler(this.MenuItemHelpOnline_Click);
            // 
            // MenuItemHelpNotes
            // 
            this.MenuItemHelpNotes.Name = "MenuItemHelpNotes";
            this.MenuItemHelpNotes.Text = "Release Notes";
            this.MenuItemHelpNotes.Click += new System.EventHandler(this.MenuItemHelpNotes_Click);
            // 
            // MenuItemHelpSupport
            // 
            this.MenuItemHelpSupport.Name = "MenuItemHelpSupport";
            this.MenuItemHelpSupport.Text = "Support";
            this.MenuItemHelpSupport.Click += new System.EventHandler(this.MenuItemHelpSupport_Click);
            // 
            // radMenuSeparatorItem3
            // 
            this.radMenuSeparatorItem3.Name = "radMenuSeparatorItem3";
            // 
            // MenuItemHelpCheckForUpdates
            // 
            this.MenuItemHelpCheckForUpdates.Name = "MenuItemHelpCheckForUpdates";
            this.MenuItemHelpCheckForUpdates.Text = "Check for Updates";
            this.MenuItemHelpCheckForUpdates.Click += new System.EventHandler(this.MenuItemHelpCheckForUpdates_Click);
            // 
            // radMenuSeparatorItem4
            // 
            this.radMenuSeparatorItem4.Name = "radMenuSeparatorItem4";
            // 
            // MenuItemHelpContact
            // 
            this.MenuItemHelpContact.Name = "MenuItemHelpContact";
            this.MenuItemHelpContact.Text = "Contact";
            this.MenuItemHelpContact.Click += new System.EventHandler(this.MenuItemHelpContact_Click);
            // 
            // MenuItemHelpAbout
            // 
            this.MenuItemHelpAbout.Name = "MenuItemHelpAbout";
            this.MenuItemHelpAbout.Text = "About ";
            this.MenuItemHelpAbout.Click += new System.EventHandler(this.MenuItemHelpAbout_Click);
            // 
            // TabMain
            // 
            this.TabMain.Controls.Add(this.TbpgInstance1);
            this.TabMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TabMain.Location = new System.Drawing.Point(0, 24);
            this.TabMain.Name = "TabMain";
            this.TabMain.Size = new System.Drawing.Size(784, 537);
            this.TabMain.PageRemoving += new System.EventHandler<Telerik.WinControls.UI.RadPageViewCancelEventArgs>(this.TabMain_PageRemoving);
            // 
            // TbpgInstance1
            // 
            this.TbpgInstance1.Controls.Add(this.PopupTreeBins1);
            this.TbpgInstance1.Controls.Add(this.LblContentGroup1);
            this.TbpgInstance1.Controls.Add(this.CboHub1);
            this.TbpgInstance1.Controls.Add(this.LblMediaBin1);
            this.TbpgInstance1.Controls.Add(this.CboBins1);
            this.TbpgInstance1.Controls.Add(this.LblAllowedFiles1);
            this.TbpgInstance1.Controls.Add(this.TbxAllowedFiles1);
            this.TbpgInstance1.Controls.Add(this.BtnSetAllowedFiles1);
            this.TbpgInstance1.Controls.Add(this.LblWatchFolder1);
            this.TbpgInstance1.Controls.Add(this.TbxWatchFolder1);
            this.TbpgInstance1.Controls.Add(this.BtnBrowseFolder1);
            this.TbpgInstance1.Controls.Add(this.BtnStart1);
            this.TbpgInstance1.Controls.Add(this.BtnClearMsgs1);
            this.TbpgInstance1.Controls.Add(this.TbxLogs1);
            this.TbpgInstance1.Location = new System.Drawing.Point(4, 24);
            this.TbpgInstance1.Name = "TbpgInstance1";
            this.TbpgInstance1.Size = new System.Drawing.Size(776, 509);
            this.TbpgInstance1.Text = "Instance #1";
            // 
            // LblContentGroup1
            // 
            this.LblContentGroup1.AutoSize = true;
            this.LblContentGroup1.Location = new System.Drawing.Point(12, 16);
            this.LblContentGroup1.Name = "LblContentGroup1";
            this.LblContentGroup1.Text = "Content Group:";
            // 
            // CboHub1
            // 
            this.CboHub1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.CboHub1.BackColor = System.Drawing.Color.Cornsilk;
            this.CboHub1.Location = new System.Drawing.Point(130, 12);
            this.CboHub1.Name = "CboHub1";
            this.CboHub1.Size = new System.Drawing.Size(634, 24);
            this.CboHub1.ThemeName = "ControlDefault";
            this.CboHub1.SelectedIndexChanged += new System.EventHandler<Telerik.WinControls.UI.Data.PositionChangedEventArgs>(this.CboHub_SelectedIndexChanged);
            // 
            // LblMediaBin1
            // 
            this.LblMediaBin1.AutoSize = true;
            this.LblMediaBin1.Location = new System.Drawing.Point(12, 48);
            this.LblMediaBin1.Name = "LblMediaBin1";
            this.LblMediaBin1.Text = "Media Bin:";
            // 
            // CboBins1
            // 
            this.CboBins1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.CboBins1.AssociatedControl = this.PopupTreeBins1;
            this.CboBins1.BackColor = System.Drawing.Color.Cornsilk;
            this.CboBins1.Location = new System.Drawing.Point(130, 44);
            this.CboBins1.Name = "CboBins1";
            this.CboBins1.Size = new System.Drawing.Size(634, 24);
            this.CboBins1.Text = "-- Select a Media Bin --";
            this.CboBins1.ThemeName = "ControlDefault";
            // 
            // PopupTreeBins1
            // 
            this.PopupTreeBins1.BackColor = System.Drawing.Color.Cornsilk;
            this.PopupTreeBins1.Controls.Add(this.TvwBins1);
            this.PopupTreeBins1.Location = new System.Drawing.Point(130, 68);
            this.PopupTreeBins1.Name = "PopupTreeBins1";
            this.PopupTreeBins1.Size = new System.Drawing.Size(634, 260);
            // 
            // TvwBins1
            // 
            this.TvwBins1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.TvwBins1.BackColor = System.Drawing.Color.Cornsilk;
            this.TvwBins1.Location = new System.Drawing.Point(0, 0);
            this.TvwBins1.Name = "TvwBins1";
            this.TvwBins1.ShowLines = true;
            this.TvwBins1.Size = new System.Drawing.Size(632, 258);
            this.TvwBins1.SelectedNodeChanged += new System.EventHandler<Telerik.WinControls.UI.RadTreeViewEventArgs>(this.TvwBins_SelectedNodeChanged);
            this.TvwBins1.NodeMouseClick += new System.EventHandler<Telerik.WinControls.UI.RadTreeViewEventArgs>(this.TvwBins_NodeMouseClick);
            this.TvwBins1.NodeFormatting += new System.EventHandler<Telerik.WinControls.UI.TreeNodeFormattingEventArgs>(this.TvwBins_NodeFormatting);
            // 
            // LblAllowedFiles1
            // 
            this.LblAllowedFiles1.AutoSize = true;
            this.LblAllowedFiles1.Location = new System.Drawing.Point(12, 80);
            this.LblAllowedFiles1.Name = "LblAllowedFiles1";
            this.LblAllowedFiles1.Text = "Allowed Files:";
            // 
            // TbxAllowedFiles1
            // 
            this.TbxAllowedFiles1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.TbxAllowedFiles1.BackColor = System.Drawing.Color.PaleGoldenrod;
            this.TbxAllowedFiles1.Location = new System.Drawing.Point(130, 76);
            this.TbxAllowedFiles1.Name = "TbxAllowedFiles1";
            this.TbxAllowedFiles1.ReadOnly = true;
            this.TbxAllowedFiles1.Size = new System.Drawing.Size(593, 24);
            this.TbxAllowedFiles1.TextChanged += new System.EventHandler(this.TbxAllowedExts_TextChanged);
            // 
            // BtnSetAllowedFiles1
            // 
            this.BtnSetAllowedFiles1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.BtnSetAllowedFiles1.Location = new System.Drawing.Point(729, 75);
            this.BtnSetAllowedFiles1.Name = "BtnSetAllowedFiles1";
            this.BtnSetAllowedFiles1.Size = new System.Drawing.Size(35, 26);
            this.BtnSetAllowedFiles1.Text = "...";
            this.BtnSetAllowedFiles1.Click += new System.EventHandler(this.BtnSetAllowedFiles_Click);
            // 
            // LblWatchFolder1
            // 
            this.LblWatchFolder1.AutoSize = true;
            this.LblWatchFolder1.Location = new System.Drawing.Point(12, 112);
            this.LblWatchFolder1.Name = "LblWatchFolder1";
            this.LblWatchFolder1.Text = "Watch Folder:";
            // 
            // TbxWatchFolder1
            // 
            this.TbxWatchFolder1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.TbxWatchFolder1.BackColor = System.Drawing.Color.Cornsilk;
            this.TbxWatchFolder1.Location = new System.Drawing.Point(130, 108);
            this.TbxWatchFolder1.Name = "TbxWatchFolder1";
            this.TbxWatchFolder1.Size = new System.Drawing.Size(553, 24);
            this.TbxWatchFolder1.TextChanged += new System.EventHandler(this.TbxWatchFolder_TextChanged);
            // 
            // BtnBrowseFolder1
            // 
            this.BtnBrowseFolder1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.BtnBrowseFolder1.Location = new System.Drawing.Point(689, 107);
            this.BtnBrowseFolder1.Name = "BtnBrowseFolder1";
            this.BtnBrowseFolder1.Size = new System.Drawing.Size(75, 26);
            this.BtnBrowseFolder1.Text = "Browse";
            this.BtnBrowseFolder1.Click += new System.EventHandler(this.BtnBrowseFolder_Click);
            // 
            // BtnStart1
            // 
            this.BtnStart1.Enabled = false;
            this.BtnStart1.Location = new System.Drawing.Point(130, 144);
            this.BtnStart1.Name = "BtnStart1";
            this.BtnStart1.Size = new System.Drawing.Size(140, 30);
            this.BtnStart1.Text = "Start Watching";
            this.BtnStart1.Click += new System.EventHandler(this.BtnStart_Click);
            // 
            // BtnClearMsgs1
            // 
            this.BtnClearMsgs1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.BtnClearMsgs1.Location = new System.Drawing.Point(624, 144);
            this.BtnClearMsgs1.Name = "BtnClearMsgs1";
            this.BtnClearMsgs1.Size = new System.Drawing.Size(140, 30);
            this.BtnClearMsgs1.Text = "Clear Messages";
            this.BtnClearMsgs1.Click += new System.EventHandler(this.BtnClearMsgs_Click);
            // 
            // TbxLogs1
            // 
            this.TbxLogs1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.TbxLogs1.BackColor = System.Drawing.Color.Cornsilk;
            this.TbxLogs1.Location = new System.Drawing.Point(12, 186);
            this.TbxLogs1.Multiline = true;
            this.TbxLogs1.Name = "TbxLogs1";
            this.TbxLogs1.Size = new System.Drawing.Size(752, 316);
            // 
            // FileSysWatcher1
            // 
            this.FileSysWatcher1.EnableRaisingEvents = false;
            // 
            // BgwrkrFileSys
            // 
            this.BgwrkrFileSys.WorkerReportsProgress = true;
            this.BgwrkrFileSys.WorkerSupportsCancellation = true;
            this.BgwrkrFileSys.DoWork += new System.ComponentModel.DoWorkEventHandler(this.BgwrkrFileSys_DoWork);
            this.BgwrkrFileSys.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.BgwrkrFileSys_ProgressChanged);
            // 
            // TmrFileWatch
            // 
            this.TmrFileWatch.Interval = 1000;
            this.TmrFileWatch.Tick += new System.EventHandler(this.TmrFileWatch_Tick);
            // 
            // TmrFileChanged
            // 
            this.TmrFileChanged.Interval = 100;
            this.TmrFileChanged.Tick += new System.EventHandler(this.TmrFileChanged_Tick);
            // 
            // TmrWatchFolderChanged1
            // 
            this.TmrWatchFolderChanged1.Interval = 1000;
            this.TmrWatchFolderChanged1.Tick += new System.EventHandler(this.TmrWatchFolderChanged_Tick);
            // 
            // TmrFillBins1
            // 
            this.TmrFillBins1.Interval = 100;
            this.TmrFillBins1.Tick += new System.EventHandler(this.TmrFillBins_Tick);
            // 
            // TmrInit
            // 
            this.TmrInit.Interval = 100;
            this.TmrInit.Tick += new System.EventHandler(this.TmrInit_Tick);
            // 
            // FormMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(784, 561);
            this.Controls.Add(this.TabMain);
            this.Controls.Add(this.MenuMain);
            this.MainMenuStrip = this.MenuMain;
            this.MinimumSize = new System.Drawing.Size(700, 450);
            this.Name = "FormMain";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Media Folder Watcher";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormMain_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FormMain_FormClosed);
            this.Load += new System.EventHandler(this.FormMain_Load);
            ((System.ComponentModel.ISupportInitialize)(this.FileSysWatcher1)).EndInit();
            this.PopupTreeBins1.ResumeLayout(false);
            this.TbpgInstance1.ResumeLayout(false);
            this.TbpgInstance1.PerformLayout();
            this.TabMain.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
