namespace MediaFolderWatcher
{
    using MineRia;
    using ReaderUtils;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Windows.Forms;
    using Telerik.WinControls;
    using Telerik.WinControls.Data;
    using Telerik.WinControls.Enumerations;
    using Telerik.WinControls.UI;
    using Telerik.WinControls.UI.Data;
    using Timer = System.Windows.Forms.Timer;

    /// <summary>
    /// Main form that watches folders in the file system specified in the preferences, imports new or changed
    /// media files into the selected media bin and deletes them from the bin when removed from the folder.
    /// </summary>
    public partial class FormMain : RadForm
    {
        /// <summary>
        /// True from the start of FormMain_Load until TmrInit_Tick sees the worker ready. While it
        /// is set, FormClosing skips writing preferences, showPreferences only records a cancel
        /// instead of reconnecting, and the launch-start menu item does not update the global
        /// setting. A failed startup closes the form with this still true, so nothing half-loaded
        /// is saved.
        /// </summary>
        private bool m_bIniting;
        /// <summary>
        /// Written on the worker thread after it has reported Started; TmrInit_Tick polls it, so
        /// start buttons and automatic start wait until commands can be processed.
        /// </summary>
        private bool m_bFileSysWorkerReady;             // True if the file system background worker is ready to go

        /// <summary>
        /// Set false when DoWork begins and true after its loop ends; FormMain_FormClosing polls it
        /// on the UI thread for at most ten 100 ms sleeps, about one second, then lets the form
        /// close whether or not the worker has finished.
        /// </summary>
        private bool m_bFileSysWorkerStopped;           // True if the file system background worker is stopped

        /// <summary>
        /// Set only when the preferences dialog is cancelled during startup; FormMain_Load then
        /// closes the form, and FormClosing skips saving, so the cancelled session leaves the
        /// stored settings as they were.
        /// </summary>
        private bool m_bPrefsCancelled;
        /// <summary>
        /// Font given to every bin tree node by TvwBins_NodeFormatting: 10 point Segoe UI when that
        /// family is installed, otherwise 10 point Arial.
        /// </summary>
        private Font m_fntFolder;

        /// <summary>
        /// Designer container; createInstance adds each extra instance's timers to it, so Dispose
        /// releases them together with the designer components.
        /// </summary>
        private IContainer components;
        private RadOpenFolderDialog FolderDlg;
        private RadTextBox TbxLogs1;
        private RadTextBox TbxWatchFolder1;
        private RadLabel LblWatchFolder1;
        private RadButton BtnBrowseFolder1;
        private RadButton BtnStart1;
        /// <summary>
        /// Watcher for instance 1, created by the designer and wired in the constructor; watchers
        /// for later instances come from createInstance and share the same handlers.
        /// </summary>
        private FileSystemWatcher FileSysWatcher1;
        /// <summary>
        /// Runs BgwrkrFileSys_DoWork, the loop that takes queued commands from
        /// Globals.FileSysCmdEng and executes them one at a time off the UI thread.
        /// </summary>
        private BackgroundWorker BgwrkrFileSys;
        /// <summary>
        /// Polling timer for files in m_lstNonSysWatchFiles, whose changes are found by comparing
        /// last write times rather than through a watcher.
        /// </summary>
        private Timer TmrFileWatch;
        /// <summary>
        /// Dispatch timer: each tick sends pending changes that have been quiet for 300 ms to the
        /// command engine, and restarts itself while entries remain.
        /// </summary>
        private Timer TmrFileChanged;
        private RadMenuItem MenuFile;
        private RadMenuItem MenuItemFilePrefs;
        private RadMenuSeparatorItem radMenuSeparatorItem1;
        private RadMenuItem MenuItemFileExit;
        private RadMenuItem MenuHelp;
        private RadMenuItem MenuItemHelpShowLogs;
        private RadMenuItem MenuItemHelpClearLogs;
        private RadMenuSeparatorItem radMenuSeparatorItem2;
        private RadMenuItem MenuItemHelpOnline;
        private RadMenuItem MenuItemHelpNotes;
        private RadMenuItem MenuItemHelpSupport;
        private RadMenuSeparatorItem radMenuSeparatorItem3;
        private RadMenuItem MenuItemHelpCheckForUpdates;
        private RadMenuSeparatorItem radMenuSeparatorItem4;
        private RadMenuItem MenuItemHelpContact;
        private RadMenuItem MenuItemHelpAbout;
        private RadDropDownList CboHub1;
        private RadLabel LblContentGroup1;
        private RadLabel LblMediaBin1;
        private RadPopupEditor CboBins1;
        private RadPageView TabMain;
        private RadPageViewPage TbpgInstance1;
        private RadMenuItem MenuInstances;
        private RadMenuItem MnuInstNew;
        private RadButton BtnSetAllowedFiles1;
        private RadTextBox TbxAllowedFiles1;
        private RadLabel LblAllowedFiles1;
        private RadPopupContainer PopupTreeBins1;
        private RadTreeView TvwBins1;
        /// <summary>
        /// Instance 1's bin-restore timer; later instances copy its Interval for their own.
        /// </summary>
        private Timer TmrFillBins1;
        private RadMenuSeparatorItem radMenuSeparatorItem5;
        private RadMenuItem MnuInstStartAll;
        private RadMenuItem MnuInstStopAll;
        private RadMenu MenuMain;
        private RadMenuItem MenuItemFileActionPrefs;
        /// <summary>
        /// Instance 1's watch-folder debounce timer; later instances copy its Interval.
        /// </summary>
        private Timer TmrWatchFolderChanged1;
        private RadMenuSeparatorItem radMenuSeparatorItem6;
        private RadMenuItem MnuInstStartWatchOnLaunch;
        /// <summary>
        /// Started at the end of FormMain_Load; it ticks until the background worker is ready, then
        /// finishes startup and stops.
        /// </summary>
        private Timer TmrInit;
        private RadButton BtnClearMsgs1;

        /// <summary>
        /// Guards m_lstFileChanges and m_lstNonSysWatchFiles, since watcher events arrive on
        /// thread-pool threads while the polling and dispatch timers tick on the UI thread.
        /// </summary>
        private object m_objLockWatchDataFiles = new object();
        /// <summary>
        /// Pending changes waiting for their quiet period, shared by every instance; each entry
        /// carries its command type, path, instance number and the bin selected when it was queued.
        /// Entries leave only when TmrFileChanged_Tick dispatches them or a handler drops them.
        /// </summary>
        private List<FileChangedNotifier> m_lstFileChanges = new List<FileChangedNotifier>();
        /// <summary>
        /// Files checked by timestamp polling in TmrFileWatch_Tick; a newer last write time puts an
        /// entry for the file into m_lstFileChanges.
        /// </summary>
        private List<FileChangedNotifier> m_lstNonSysWatchFiles = new List<FileChangedNotifier>();
        /// <summary>
        /// First of the per-instance control lists: index i belongs to instance i+1. setupInstances
        /// puts instance 1's designer controls at index 0, createInstance fills the rest, and
        /// deleteInstance removes the same index from every list so they stay aligned with the tab
        /// pages.
        /// </summary>
        private List<RadTextBox> m_lstTbxAllowedExts = new List<RadTextBox>();
        private List<RadTextBox> m_lstTbxWatchFolders = new List<RadTextBox>();
        private List<RadTextBox> m_lstTbxLogs = new List<RadTextBox>();
        private List<RadDropDownList> m_lstCboHubs = new List<RadDropDownList>();
        private List<RadPopupEditor> m_lstCboPopUpEditorBins = new List<RadPopupEditor>();
        private List<RadTreeViewElement> m_lstTvwBinElements = new List<RadTreeViewElement>();
        private List<RadTreeView> m_lstTvwBins = new List<RadTreeView>();
        private List<RadButton> m_lstBtnStarts = new List<RadButton>();
        private List<RadButton> m_lstBtnClearMsgs = new List<RadButton>();
        private List<RadButton> m_lstBtnSetAllowedFiles = new List<RadButton>();
        private List<RadButton> m_lstBtnBrowseFolders = new List<RadButton>();
        private List<Timer> m_lstTmrFillBins = new List<Timer>();
        private List<Timer> m_lstTmrWatchFoldersChanged = new List<Timer>();
        private List<FileSystemWatcher> m_lstFileSysWatchers = new List<FileSystemWatcher>();
        /// <summary>
        /// Per-instance readiness flags, one for a valid, unique, existing watch folder and one for
        /// a non-empty extensions box; isWatchStartable combines them with the hub and bin
        /// selections.
        /// </summary>
        private List<bool> m_lstEnableBtnStartForWatchFolders = new List<bool>();
        private List<bool> m_lstEnableBtnStartForAllowedExts = new List<bool>();

        /// <summary>
        /// Wires instance 1's watcher to the shared event handlers, sets up data binding for its
        /// bin tree, picks the node font and makes tab labels editable in place. Instance 1's
        /// controls come from the designer; everything for other instances is built later by
        /// createInstance.
        /// </summary>
        public FormMain()
        {
            this.InitializeComponent();

            // Every watcher uses these same handlers; each one finds its instance by searching
            // m_lstFileSysWatchers for the sender.
            this.FileSysWatcher1.Created += this.FileSysWatcher_Created;
            this.FileSysWatcher1.Changed += this.FileSysWatcher_Changed;
            this.FileSysWatcher1.Renamed += this.FileSysWatcher_Renamed;
            this.FileSysWatcher1.Deleted += this.FileSysWatcher_Deleted;
            this.FileSysWatcher1.Error += this.FileSysWatcher_OnError;

            this.FolderDlg.OpenFolderDialogForm.Text = "Select Watch Folder";
            this.FolderDlg.OpenFolderDialogForm.ThemeName = "ControlDefault";

            // The bins tree binds to a flat list of BinInfo objects: ParentMember and ChildMember
            // build the hierarchy from ParentID and ID, and node values hold bin IDs, which
            // TvwBins_SelectedNodeChanged and TmrFillBins_Tick look up.
            this.TvwBins1.ValueMember = "ID";
            this.TvwBins1.DisplayMember = "Name";
            this.TvwBins1.ParentMember = "ParentID";
            this.TvwBins1.ChildMember = "ID";
            this.TvwBins1.ThemeName = "ControlDefault";
            this.PopupTreeBins1.ThemeName = "ControlDefault";

            RadMessageBox.ThemeName = "ControlDefault";

            // Checks the installed font families by exact name before creating the font.
            if (FontFamily.Families.Where(family => family.Name.Equals("Segoe UI")).Any())
            {
                this.m_fntFolder = new Font("Segoe UI", 10);
            }
            else
            {
                this.m_fntFolder = new Font("Arial", 10);
            }

            // Allows a tab label to be edited in place; EditorInitialized attaches the validation
            // handlers that reject an empty label and save an accepted one.
            this.TabMain.ViewElement.AllowEdit = true;
            this.TabMain.ViewElement.EditorInitialized += this.ViewElement_EditorInitialized;
        }

        #region Main

        /// <summary>
        /// Attaches the three validation handlers to whichever editor the page view has just opened
        /// for a tab label.
        /// </summary>
        private void ViewElement_EditorInitialized(object sender, RadPageViewEditorEventArgs e)
        {
            ((IValueEditor)this.TabMain.ViewElement.ActiveEditor).Validating += this.ActiveEditor_Validating;
            ((IValueEditor)this.TabMain.ViewElement.ActiveEditor).Validated += this.ActiveEditor_Validated;
            ((IValueEditor)this.TabMain.ViewElement.ActiveEditor).ValidationError += this.ActiveEditor_ValidationError;
        }

        private void ActiveEditor_ValidationError(object sender, ValidationErrorEventArgs e)
        {
            // Shown after ActiveEditor_Validating cancels, that is, when the edited label is
            // empty.
            RadMessageBox.Show("Page label can't be empty!", "Error", MessageBoxButtons.OK, RadMessageIcon.Error);
        }

        /// <summary>
        /// Rejects an empty tab label from the page item text editor by cancelling validation,
        /// which keeps the editor open and raises ValidationError; any other editor or non-empty
        /// text passes.
        /// </summary>
        private void ActiveEditor_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if ((sender is RadPageViewElement.PageViewItemTextEditor) && ((string)((IValueEditor)this.TabMain.ViewElement.ActiveEditor).Value == string.Empty))
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Runs after a label edit is accepted: maps the selected page to its 1-based instance
        /// number, stores the text in Globals.LstTabNames at that index and writes preferences, so
        /// the name survives a restart. A page that is not found gives 0, and nothing is stored.
        /// </summary>
        private void ActiveEditor_Validated(object sender, EventArgs e)
        {
            int nInstNum = this.findTabPageInstanceNum(this.TabMain.SelectedPage);
            if (nInstNum > 0)
            {
                Globals.LstTabNames[nInstNum - 1] = (string)((IValueEditor)this.TabMain.ViewElement.ActiveEditor).Value;
                Globals.WritePreferences();
            }
        }

        /// <summary>
        /// Startup runs in this order: logging setup, default entries for instance 1, saved
        /// settings, the preferences dialog, the server address check, media extensions from server
        /// preferences, the credential check, instance tabs, the background worker and the hub
        /// lists. Each failing check logs, shows a message and closes the form before the instances
        /// exist, with m_bIniting still true so closing saves nothing. The last steps finish in
        /// TmrInit_Tick.
        /// </summary>
        private void FormMain_Load(object sender, EventArgs e)
        {
            this.m_bIniting = true;

            ErrorLog.LogFileUsePID = false;
            ErrorLog.LogTimeShowMilliseconds = true;
            ErrorLog.EnableLogType(ErrorLogType.Debug);
            // Publishes this form through Globals so code elsewhere can reach it.
            Globals.formMain = this;

            //// pre-setup the first instance in case the settings file doesn't exist
            this.presetupFirstInstance();

            // The window title is the product name plus version, and the same text starts the log.
            this.Text = Application.ProductName + " " + Application.ProductVersion;
            ErrorLog.Log(this.Text + " started");

            //// enable the about menu item
            this.MenuItemHelpAbout.Text = this.MenuItemHelpAbout.Text + Application.ProductName + "...";

            // Without a settings file, the defaults added for instance 1 stay in place.
            if (Globals.SettingsFileExists())
            {
                Globals.ReadPreferences();
            }

            // During startup a cancel here only sets m_bPrefsCancelled; the check below turns it
            // into a shutdown.
            this.showPreferences();
            if (this.m_bPrefsCancelled)
            {
                ErrorLog.LogWarning("Preferences cancelled. Shutting down.");
                this.Close();
                return;
            }

            // Saves what the dialog produced before any connection attempt, so the entries are
            // kept even if a later check closes the form.
            Globals.WritePreferences();

            //// get and test the Flow URL
            FlowConnect objFlowConnect = new FlowConnect(Globals.FlowURL);
            if (objFlowConnect == null)
            {
                string strMsg = "Cannot connect to Flow as URL specified is invalid. Shutting down.";

                ErrorLog.LogError(strMsg);
                _ = RadMessageBox.Show(strMsg, this.Text, MessageBoxButtons.OK, RadMessageIcon.Error);

                this.Close();
                return;
            }

            //// get all preferences from flow
            ICollection<FlowPreferenceItem> lstFlowPrefs = objFlowConnect.GetPreferences();
            // Replaces the default allowed video and image extension lists with the server's
            // values when it provides them, normalised to lowercase with leading periods.
            this.fillAllowedMediaExtsList(lstFlowPrefs);

            //// store corrected flow url
            if (!Globals.FlowURL.Equals(objFlowConnect.FlowServer))
            {
                // FlowServer is the address FlowConnect settled on; storing it means later
                // sessions start from that address.
                Globals.FlowURL = objFlowConnect.FlowServer;
            }

            //// setup media service url
            Globals.MediaServiceURL = Globals.GetFlowUrl() + Globals.BaseMediaServiceURL;

            //// get user credentials and setup flow db connection
            Globals.DbInstMgr = new DbInstMgr(5);
            // Only an initialized pool is used; otherwise the form shuts down with a database
            // error.
            if (Globals.DbInstMgr.Inited)
            {
                string strMsg2 = string.Empty;
                FlowUserInfo objUserInfo = null;

                // Borrowed from the pool and returned right after the try block, so it goes back
                // even when the credential check throws.
                DbPoolInst objDbInst = Globals.DbInstMgr.GetDbInst(true);
                try
                {
                    objUserInfo = objDbInst.Db.GetUserInfo(Globals.FlowUser, Globals.FlowPassword, Globals.FlowApiKey);
                    // The message chosen here explains a failure: a null result gives a generic
                    // text, an invalid result gives its own DisplayStatus, and an exception gives
                    // its message. Only a valid user leads to reading the maximum video and image
                    // sizes.
                    if (objUserInfo == null) 
                    {
                        strMsg2 = "Unable to verify Flow Credentials.";
                    }
                    else if (!objUserInfo.Valid) 
                    {
                        strMsg2 = objUserInfo.DisplayStatus;
                    }
                    else
                    {
                        Globals.MaxVideoSizeAllowed = objDbInst.Db.GetVideoMaxSize();
                        Globals.MaxImageSizeAllowed = objDbInst.Db.GetImageMaxSize();
                    }
                }
                catch (Exception exc)
                {
                    strMsg2 = exc.Message;
                }

                Globals.DbInstMgr.FreeDbInst(objDbInst);

                // Replaced by a fresh FlowUserInfo so Globals.UserInfo is never null; the Valid
                // check below decides whether startup continues.
                if (objUserInfo == null)
                {
                    objUserInfo = new FlowUserInfo();
                }

                Globals.UserInfo = objUserInfo;
                if (!Globals.UserInfo.Valid)
                {
                    ErrorLog.LogError(strMsg2);

                    strMsg2 += "\nShutting down.";
                    _ = RadMessageBox.Show(strMsg2, this.Text, MessageBoxButtons.OK, RadMessageIcon.Error);

                    this.Close();
                    return;
                }
            }
            else
            {
                string strMsg2 = "Cannot connect to Db.";

                ErrorLog.LogError(strMsg2);
                _ = RadMessageBox.Show(strMsg2 + "\nShutting down.", this.Text, MessageBoxButtons.OK, RadMessageIcon.Error);

                this.Close();
                return;
            }

            //// setup watching instances
            this.setupInstances();

            //// start file event watcher
            this.BgwrkrFileSys.RunWorkerAsync();

            // By now every tab exists and BgwrkrFileSys is running. Filling the hub combos sets
            // each combo's index, and its SelectedIndexChanged handler loads that instance's bins.
            this.fillHubCombos();

            this.MnuInstStartWatchOnLaunch.IsChecked = Globals.StartWatchOnAppLaunch;

            // Saved tab names go on the pages only after setupInstances has created them.
            for (int i = 0; i < Globals.NumInstances; i++)
            {
                this.TabMain.Pages[i].Text = Globals.LstTabNames[i];
            }

            // Startup ends in TmrInit_Tick, which waits for the background worker before enabling
            // start buttons.
            this.TmrInit.Start();
        }

        /// <summary>
        /// Stops startup polling, asks the worker to cancel and sets Globals.IsClosing so its idle
        /// loop stops sleeping and reaches the cancellation check sooner. After a completed startup
        /// the text boxes are copied into the globals and preferences are written, then the UI
        /// thread waits for the worker.
        /// </summary>
        private void FormMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            this.TmrInit.Stop();

            this.BgwrkrFileSys.CancelAsync();
            Globals.IsClosing = true;

            if (!this.m_bPrefsCancelled && !this.m_bIniting)
            {
                //// need to store before stopping timers because text changed event occurs
                for (int i = 0; i < Globals.NumInstances; i++)
                {
                    // Stopping the per-instance timers keeps a pending debounce or bin-restore
                    // tick from running while the form closes.
                    this.m_lstTmrWatchFoldersChanged[i].Stop();
                    this.m_lstTmrFillBins[i].Stop();
                }

                for (int i = 0; i < Globals.NumInstances; i++)
                {
                    // The text boxes are the source here: the extensions box is parsed back into a
                    // list and the folder text is taken as it is, whatever the globals held.
                    Globals.LstAllowedFileExts[i] = Globals.GetListFromString(this.m_lstTbxAllowedExts[i].Text);
                    Globals.LstWatchFolders[i] = this.m_lstTbxWatchFolders[i].Text;
                }

                Globals.WritePreferences();
            }

            // Blocks the UI thread for at most 10 × 100 ms = 1 s; if the worker has not set
            // m_bFileSysWorkerStopped by then, closing continues anyway.
            int nWaitCtr = 0;

            while (!this.m_bFileSysWorkerStopped && nWaitCtr < 10)
            {
                Thread.Sleep(100);
                nWaitCtr++;
            }
        }

        private void FormMain_FormClosed(object sender, FormClosedEventArgs e)
        {
            ErrorLog.Log(Application.ProductName + " " + Application.ProductVersion + " closed");
        }

        /// <summary>
        /// Polls on each tick until DoWork has set m_bFileSysWorkerReady, then stops itself and
        /// ends the initialising state. The handlers are called directly for each instance so start
        /// buttons reflect the loaded extensions and folder, with the folder validated at once
        /// instead of after a debounce. Last, if automatic start is set, the Start All menu item is
        /// clicked in code, which starts every instance whose button ended up enabled.
        /// </summary>
        private void TmrInit_Tick(object sender, EventArgs e)
        {
            if (this.m_bFileSysWorkerReady)
            {
                this.TmrInit.Stop();

                this.m_bIniting = false;

                //// last thing to do after preferences setup is to check if autostart watch is set

                for (int i = 0; i < Globals.NumInstances; i++)
                {
                    this.TbxAllowedExts_TextChanged(this.m_lstTbxAllowedExts[i], null);
                    this.TmrWatchFolderChanged_Tick(this.m_lstTmrWatchFoldersChanged[i], null);
                }

                if (Globals.StartWatchOnAppLaunch)
                {
                    this.MnuInstStartAll.PerformClick();
                }
            }
        }

        /// <summary>
        /// Asks for confirmation before a tab closes; answering No cancels the removal. Otherwise a
        /// running watch is stopped through BtnStart_Click, every list entry at that index is
        /// removed and the count reduced, then preferences are saved. Because the lists are
        /// index-aligned with pages, later tabs shift down: removing tab 2 of 3 turns the old
        /// instance 3 into instance 2.
        /// </summary>
        private void TabMain_PageRemoving(object sender, RadPageViewCancelEventArgs e)
        {
            int nInstNum = this.findTabPageInstanceNum(e.Page);
            if (nInstNum > 0)
            {
                if (RadMessageBox.Show("Are you sure you want to remove Instance '" + e.Page.Text + "'?", "Remove Instance", MessageBoxButtons.YesNo, RadMessageIcon.Question) == DialogResult.No)
                {
                    e.Cancel = true;
                    return;
                }

                int nIdx = nInstNum - 1;
                // The button caption is the watch state: text beginning with Stop means the
                // watcher is running.
                if (this.m_lstBtnStarts[nIdx].Text.StartsWith("Stop"))
                {
                    this.BtnStart_Click(this.m_lstBtnStarts[nIdx], null);
                }

                this.deleteInstance(nInstNum);

                // Decremented after deleteInstance, which works from each list's own length rather
                // than the count.
                Globals.NumInstances--;

                Globals.WritePreferences();
            }
        }

        #endregion

        #region Input Controls

        /// <summary>
        /// Opens the folder dialog for the clicked instance, starting from the folder currently
        /// typed when there is one. Choosing a folder writes the text box, where a changed text
        /// restarts the debounce timer that validates the folder, and stores the path in
        /// Globals.LstWatchFolders.
        /// </summary>
        private void BtnBrowseFolder_Click(object sender, EventArgs e)
        {
            RadButton button = sender as RadButton;
            int nInstNum = this.findBtnBrowseFolderInstanceNum(button);

            if (nInstNum > 0)
            {
                RadTextBox objWatchFolder = this.m_lstTbxWatchFolders[nInstNum - 1];
                // An empty box leaves the dialog's previous directory as the starting point.
                if (objWatchFolder.Text.Length > 0)
                {
                    this.FolderDlg.InitialDirectory = objWatchFolder.Text;
                    this.FolderDlg.FileName = null;
                }

                this.FolderDlg.RestoreDirectory = true;

                if (this.FolderDlg.ShowDialog() == DialogResult.OK)
                {
                    objWatchFolder.Text = this.FolderDlg.FileName;
                    Globals.LstWatchFolders[nInstNum - 1] = objWatchFolder.Text;
                }
            }
        }

        /// <summary>
        /// Passes the instance's extension list from Globals to the filter dialog. On OK the global
        /// list is cleared and refilled in place, so the same list object stays in Globals, and the
        /// text box is rewritten, whose TextChanged handler updates the start button.
        /// </summary>
        private void BtnSetAllowedFiles_Click(object sender, EventArgs e)
        {
            FormFileFilters objFileFilters = new FormFileFilters();
            RadButton button = sender as RadButton;

            int nInstNum = this.findBtnSetAllowedFileInstanceNum(button);

            if (nInstNum > 0)
            {
                objFileFilters.LstFileExtensions = Globals.LstAllowedFileExts[nInstNum - 1];

                if (objFileFilters.ShowDialog() == DialogResult.OK)
                {
                    Globals.LstAllowedFileExts[nInstNum - 1].Clear();
                    Globals.LstAllowedFileExts[nInstNum - 1].AddRange(objFileFilters.LstFileExtensions);

                    this.m_lstTbxAllowedExts[nInstNum - 1].Text = Globals.GetStringFromList(objFileFilters.LstFileExtensions);
                }
            }
        }

        /// <summary>
        /// Any non-empty text counts as a usable extension list; the start button is then
        /// recomputed from all four conditions. TmrInit_Tick also calls this directly with a null
        /// event.
        /// </summary>
        private void TbxAllowedExts_TextChanged(object sender, EventArgs e)
        {
            RadTextBox txtAllowedExts = sender as RadTextBox;
            int nInstNum = this.findTbxSetAllowedExtsInstanceNum(txtAllowedExts);

            if (nInstNum > 0)
            {
                this.m_lstEnableBtnStartForAllowedExts[nInstNum - 1] = txtAllowedExts.Text.Length > 0;
                this.m_lstBtnStarts[nInstNum - 1].Enabled = this.isWatchStartable(nInstNum);
            }
        }

        /// <summary>
        /// Text set from code, as setupInstances and the browse dialog do, goes through the same
        /// delay as typing.
        /// </summary>
        private void TbxWatchFolder_TextChanged(object sender, EventArgs e)
        {
            RadTextBox tbxWatchFolder = sender as RadTextBox;
            int nInstNum = this.findTbxWatchFolderInstanceNum(tbxWatchFolder);

            if (nInstNum > 0)
            {
                // Restart the timer so the watch folder is validated once typing has stopped
                this.m_lstTmrWatchFoldersChanged[nInstNum - 1].Stop();
                this.m_lstTmrWatchFoldersChanged[nInstNum - 1].Start();
            }
        }

        /// <summary>
        /// Clears only the instance's message box; the error log is untouched.
        /// </summary>
        private void BtnClearMsgs_Click(object sender, EventArgs e)
        {
            RadButton button = sender as RadButton;
            int nInstNum = this.findBtnClearMsgsInstanceNum(button);

            if (nInstNum > 0)
            {
                this.m_lstTbxLogs[nInstNum - 1].Clear();
            }
        }

        /// <summary>
        /// Toggles one instance between watching and stopped, using the caption as its state.
        /// Starting copies the folder text into the globals, points the watcher at it, and locks
        /// and tints the instance's hub, bin, folder and extension inputs; stopping turns events
        /// off and unlocks them. Returns early when the sender is not a known start button.
        /// </summary>
        private void BtnStart_Click(object sender, EventArgs e)
        {
            RadButton button = sender as RadButton;
            int nInstNum = this.findBtnStartInstanceNum(button);

            if (nInstNum < 1)
            {
                return;
            }

            // The watcher list is indexed by instance number minus one, like the control lists.
            FileSystemWatcher objFileSysWatch = this.m_lstFileSysWatchers[nInstNum - 1];

            if (button.Text.StartsWith("Start"))
            {
                Color colDisabled = Color.PaleGoldenrod;

                button.Text = "Stop Watching";

                string strWatchFolder = this.m_lstTbxWatchFolders[nInstNum - 1].Text;
                
                // Taken from the text box at start time; FileSysWatcher_Renamed compares renamed
                // folders against this stored value.
                Globals.LstWatchFolders[nInstNum - 1] = strWatchFolder;

                // Events are turned off while Path and filters change and turned back on last.
                // Subfolders are watched and every file name passes the filter; the handlers do
                // the extension filtering per instance.
                objFileSysWatch.EnableRaisingEvents = false;
                objFileSysWatch.Path = strWatchFolder;
                objFileSysWatch.IncludeSubdirectories = true;
                objFileSysWatch.Filter = "*.*";
                objFileSysWatch.NotifyFilter = NotifyFilters.FileName |
                                              NotifyFilters.DirectoryName |
                                              NotifyFilters.Attributes |
                                              NotifyFilters.LastWrite |
                                              NotifyFilters.CreationTime;
                // A 64 KB buffer holds more pending notifications before the watcher overflows and
                // raises its Error event, which FileSysWatcher_OnError handles by restarting it.
                objFileSysWatch.InternalBufferSize = 65536;
                objFileSysWatch.EnableRaisingEvents = true;

                //// disable all ui inputs
                this.m_lstCboHubs[nInstNum - 1].Enabled = false;
                // Inputs stay locked while watching, so the hub, bin and folder of a running
                // instance can't change; each queued change already carries the bin selected when
                // it was queued.
                this.m_lstCboHubs[nInstNum - 1].DropDownListElement.TextBox.Fill.BackColor = colDisabled;
                this.m_lstCboHubs[nInstNum - 1].DropDownListElement.TextBox.BackColor = colDisabled;
                this.m_lstCboHubs[nInstNum - 1].DropDownListElement.EditableElement.BackColor = colDisabled;

                this.m_lstCboPopUpEditorBins[nInstNum - 1].Enabled = false;
                this.m_lstCboPopUpEditorBins[nInstNum - 1].EditableAreaElement.BackColor = colDisabled;

                this.m_lstBtnSetAllowedFiles[nInstNum - 1].Enabled = false;

                this.m_lstBtnBrowseFolders[nInstNum - 1].Enabled = false;
                this.m_lstTbxWatchFolders[nInstNum - 1].ReadOnly = true;
                this.m_lstTbxWatchFolders[nInstNum - 1].TextBoxElement.TextBoxItem.BackColor = colDisabled;
                this.m_lstTbxWatchFolders[nInstNum - 1].TextBoxElement.Border.BackColor = colDisabled;
                this.m_lstTbxWatchFolders[nInstNum - 1].TextBoxElement.Fill.BackColor = colDisabled;

                this.addLogMsg("Watch Started", nInstNum);
            }
            else
            {
                // Stopping only turns off new events; changes already in m_lstFileChanges for this
                // instance are still dispatched and processed.
                Color colEnabled = Color.Cornsilk;

                button.Text = "Start Watching";

                objFileSysWatch.EnableRaisingEvents = false;

                //// enable all ui inputs
                this.m_lstCboHubs[nInstNum - 1].Enabled = true;
                this.m_lstCboHubs[nInstNum - 1].DropDownListElement.TextBox.Fill.BackColor = colEnabled;
                this.m_lstCboHubs[nInstNum - 1].DropDownListElement.TextBox.BackColor = colEnabled;
                this.m_lstCboHubs[nInstNum - 1].DropDownListElement.EditableElement.BackColor = colEnabled;

                this.m_lstCboPopUpEditorBins[nInstNum - 1].Enabled = true;
                this.m_lstCboPopUpEditorBins[nInstNum - 1].EditableAreaElement.BackColor = colEnabled;

                this.m_lstBtnSetAllowedFiles[nInstNum - 1].Enabled = true;

                this.m_lstBtnBrowseFolders[nInstNum - 1].Enabled = true;
                this.m_lstTbxWatchFolders[nInstNum - 1].ReadOnly = false;
                this.m_lstTbxWatchFolders[nInstNum - 1].TextBoxElement.TextBoxItem.BackColor = colEnabled;
                this.m_lstTbxWatchFolders[nInstNum - 1].TextBoxElement.Border.BackColor = colEnabled;
                this.m_lstTbxWatchFolders[nInstNum - 1].TextBoxElement.Fill.BackColor = colEnabled;

                this.addLogMsg("Watch Ended", nInstNum);
            }
        }

        /// <summary>
        /// Combo positions match Globals.LstHubs because fillInstHubCombo adds one item per hub in
        /// list order, so the selected index reads the hub directly. Index -1 clears the selection.
        /// The instance's bins are then reloaded, its tree rebuilt and its start button recomputed.
        /// </summary>
        private void CboHub_SelectedIndexChanged(object sender, PositionChangedEventArgs e)
        {
            RadDropDownList cboHubs = sender as RadDropDownList;
            int nInstNum = this.findCboHubInstanceNum(cboHubs);
            List<BinInfo> lstBins;

            if (nInstNum > 0)
            {
                if (cboHubs.SelectedIndex >= 0)
                {
                    HubInfo objHub = Globals.LstHubs[cboHubs.SelectedIndex];
                    Globals.LstHubSelected[nInstNum - 1] = objHub;
                    Globals.LstHubSelectedName[nInstNum - 1] = objHub.Name;
                }
                else
                {
                    Globals.LstHubSelected[nInstNum - 1] = null;
                    Globals.LstHubSelectedName[nInstNum - 1] = string.Empty;
                }

                lstBins = this.getBinsFromDb("CboHub_SelectedIndexChanged", nInstNum);
                this.fillBinsTree(lstBins, nInstNum);

                this.m_lstBtnStarts[nInstNum - 1].Enabled = this.isWatchStartable(nInstNum);
            }
        }

        private void TvwBins_NodeFormatting(object sender, TreeNodeFormattingEventArgs e)
        {
            // Applied each time a node is formatted, so every node in every instance's tree uses
            // the chosen font.
            e.NodeElement.ContentElement.Font = this.m_fntFolder;
        }

        /// <summary>
        /// The sender is the tree's element, matched through m_lstTvwBinElements; a node click
        /// closes the popup, so the tree acts like a drop-down list.
        /// </summary>
        private void TvwBins_NodeMouseClick(object sender, RadTreeViewEventArgs e)
        {
            RadTreeViewElement tvwBins = sender as RadTreeViewElement;
            int nInstNum = this.findTvwBinInstanceNum(tvwBins);

            if (nInstNum > 0)
            {
                this.m_lstCboPopUpEditorBins[nInstNum - 1].PopupEditorElement.ClosePopup();
            }
        }

        /// <summary>
        /// Records the bin chosen in the popup tree. LstBinsSelected is first padded with nulls up
        /// to this instance. The node's value is the bin ID: a positive ID is looked up in the
        /// BinInfo list kept in the tree's Tag by fillBinsTree, and zero or a missing ID leaves the
        /// bin null, which keeps the start button disabled. The ID is stored even when no bin
        /// matched.
        /// </summary>
        private void TvwBins_SelectedNodeChanged(object sender, RadTreeViewEventArgs e)
        {
            if (e.Node != null)
            {
                RadTreeViewElement tvwBins = sender as RadTreeViewElement;
                int nInstNum = this.findTvwBinInstanceNum(tvwBins);

                if (nInstNum > 0)
                {
                    // Converts the boxed node value; a node bound to bin 42 gives 42.
                    int nBinID = Convert.ToInt32(e.Node.Value);
                    for (int i = Globals.LstBinsSelected.Count; i < nInstNum; i++)
                    {
                        Globals.LstBinsSelected.Add(null);
                    }

                    this.m_lstCboPopUpEditorBins[nInstNum - 1].Text = e.Node.Text;
                    //// find bin for id
                    BinInfo objBin = null;
                    if (nBinID > 0)
                    {
                        objBin = (this.m_lstTvwBins[nInstNum - 1].Tag as List<BinInfo>).Where(b => b.ID == nBinID).FirstOrDefault();
                    }

                    Globals.LstBinsSelected[nInstNum - 1] = objBin;
                    Globals.LstBinIDsSelected[nInstNum - 1] = nBinID;

                    this.m_lstBtnStarts[nInstNum - 1].Enabled = this.isWatchStartable(nInstNum);
                }
            }
        }

        /// <summary>
        /// One-shot timer started by fillBinsTree to restore the saved bin once the data-bound tree
        /// has nodes. If a bin ID is saved but the tree is still empty, it waits another interval.
        /// A found node is selected, expanded and shown in the editor; otherwise the editor shows
        /// the placeholder and the selected bin is cleared while the saved ID is kept.
        /// </summary>
        private void TmrFillBins_Tick(object sender, EventArgs e)
        {
            Timer tmrFillBins = sender as Timer;
            tmrFillBins.Stop();

            int nInstNum = this.findTmrFillBinsInstanceNum(tmrFillBins);
            if (nInstNum > 0)
            {
                //// save tree selected to restore later
                int nBinID = Globals.LstBinIDsSelected[nInstNum - 1];
                RadTreeView tvwBins = this.m_lstTvwBins[nInstNum - 1];
                RadPopupEditor cboBins = this.m_lstCboPopUpEditorBins[nInstNum - 1];

                tvwBins.Refresh();

                if (nBinID > 0 && tvwBins.Nodes.Count < 1)
                {
                    tmrFillBins.Start();
                    return;
                }

                // Depth-first search on node values; a saved ID 42 under parent bin 7 is found on
                // the second level.
                RadTreeNode founditem = this.findNodeByValueRecursive(tvwBins.Nodes, nBinID);
                if (founditem != null)
                {
                    founditem.Selected = true;
                    founditem.Expanded = true;
                    cboBins.Text = founditem.Text;
                }
                else
                {
                    //// not found so reset the things
                    cboBins.Text = "-- Select a Media Bin --";
                    Globals.LstBinsSelected[nInstNum - 1] = null;
                }
            }
        }

        /// <summary>
        /// Debounce target for the watch folder box, also called directly from TmrInit_Tick. The
        /// folder counts as valid when it is non-empty, exists, and no other instance's box holds
        /// the same text ignoring case; a clash shows a warning. Example: instance 2 set to
        /// C:\Media while instance 1 holds c:\media is rejected. The result goes into the
        /// watch-folder flag and the start button is recomputed.
        /// </summary>
        private void TmrWatchFolderChanged_Tick(object sender, EventArgs e)
        {
            Timer tmrWatchFolderChanged = sender as Timer;
            tmrWatchFolderChanged.Stop();

            int nInstNum = this.findTmrWatchFolderChangedInstanceNum(tmrWatchFolderChanged);
            if (nInstNum > 0)
            {
                RadTextBox objWatchFolder = this.m_lstTbxWatchFolders[nInstNum - 1];
                bool valid = objWatchFolder.Text.Length > 0 && Directory.Exists(objWatchFolder.Text);

                if (valid)
                {
                    //// validate watch folders aren't the same in two or more instances
                    int nCurInst = nInstNum - 1;
                    for (int i = 0; i < Globals.NumInstances; i++)
                    {
                        if (i != nCurInst && string.Equals(objWatchFolder.Text, this.m_lstTbxWatchFolders[i].Text, StringComparison.OrdinalIgnoreCase))
                        {
                            string strMsg = string.Format("Instance #{0}: Watch Folder is the same as that in Instance #{1}. Please ensure that the folders are different!", nInstNum, i + 1);
                            ErrorLog.LogWarning(strMsg);

                            _ = RadMessageBox.Show(strMsg, this.Text, MessageBoxButtons.OK, RadMessageIcon.Error);

                            valid = false;
                            break;
                        }
                    }
                }

                this.m_lstEnableBtnStartForWatchFolders[nInstNum - 1] = valid;
                this.m_lstBtnStarts[nInstNum - 1].Enabled = this.isWatchStartable(nInstNum);
            }
        }

        #endregion

        #region Menus

        /// <summary>
        /// Shows the preferences dialog and reacts to it. The address, user and password are saved
        /// first so a change can be detected. During startup only a cancel matters, and it is
        /// recorded in m_bPrefsCancelled. After startup, an OK with a changed address or user
        /// (compared ignoring case) or password (compared exactly) rechecks the address, rebuilds
        /// the media service URL, reinitialises a borrowed database instance and reloads the hub
        /// lists, or clears the hubs and reports a connection error. A cancel after startup changes
        /// nothing.
        /// </summary>
        private void showPreferences()
        {
            this.m_bPrefsCancelled = false;

            string strFlowURL = Globals.FlowURL;
            string strFlowUser = Globals.FlowUser;
            string strFlowPassword = Globals.FlowPassword;

            FormPrefs objPrefs = new FormPrefs();
            if (objPrefs.ShowDialog() == DialogResult.OK)
            {
                if (!this.m_bIniting)
                {
                    //// hub init may have failed on launch requiring the user to setup preferences
                    //// so the database needs to be reset but only if initialized
                    if (Globals.DbInstMgr == null)
                    {
                        return;
                    }

                    // Borrowed instance; both exits below return it to the pool.
                    DbPoolInst objDbInst = Globals.DbInstMgr.GetDbInst(true, "ShowPreferences");
                    if (objDbInst == null || !objDbInst.Db.Inited)
                    {
                        Globals.DbInstMgr.FreeDbInst(objDbInst);
                        return;
                    }

                    //// did the flow url, username or password change
                    if (!string.Equals(strFlowURL, Globals.FlowURL, StringComparison.OrdinalIgnoreCase) ||
                        !string.Equals(strFlowUser, Globals.FlowUser, StringComparison.OrdinalIgnoreCase) ||
                        !string.Equals(strFlowPassword, Globals.FlowPassword, StringComparison.Ordinal))
                    {
                        //// get and test the Flow URL, then store the corrected url and the media service url
                        FlowConnect objFlowConnect = new FlowConnect(Globals.FlowURL);
                        // Stores the address FlowConnect settled on, as startup does.
                        Globals.FlowURL = objFlowConnect.FlowServer;
                        Globals.MediaServiceURL = Globals.GetFlowUrl() + Globals.BaseMediaServiceURL;

                        string strMsg = string.Empty;

                        if (objDbInst.Db.Init())
                        {
                            this.fillHubCombos();
                        }
                        else
                        {
                            // With the hub list emptied, later fills of the hub combos find
                            // nothing to show.
                            Globals.LstHubs.Clear();

                            string strErrMsg = "Unable to connect to database.";
                            if (!strMsg.IsNullOrEmpty()) 
                            {
                                strErrMsg += "\nReason: " + strMsg;
                            }

                            _ = RadMessageBox.Show(strErrMsg, "Database Connection", MessageBoxButtons.OK, RadMessageIcon.Error);
                        }
                    }

                    Globals.DbInstMgr.FreeDbInst(objDbInst);
                }
            }
            else
            {
                if (this.m_bIniting)
                {
                    this.m_bPrefsCancelled = true;
                    return;
                }
            }
        }

        private void MenuItemFilePrefs_Click(object sender, EventArgs e)
        {
            this.showPreferences();
        }

        private void MenuItemFileActionPrefs_Click(object sender, EventArgs e)
        {
            FormFilePrefs objPrefs = new FormFilePrefs();
            _ = objPrefs.ShowDialog();
        }

        private void MenuItemFileExit_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Raises the count first because createInstance and the find methods work up to
        /// Globals.NumInstances. The new combo is filled from the hub list already loaded, without
        /// a database call for hubs, and its selection change then loads its bins. Preferences are
        /// saved so the instance exists at the next launch.
        /// </summary>
        private void MnuInstNew_Click(object sender, EventArgs e)
        {
            Globals.NumInstances++;
            this.createInstance(Globals.NumInstances);

            int nInstNum = Globals.NumInstances;
            this.fillInstHubCombo(nInstNum);
            
            Globals.WritePreferences();
        }

        /// <summary>
        /// While initialising, changes to the menu's check mark are not copied to
        /// Globals.StartWatchOnAppLaunch; otherwise the setting is kept for the next preferences
        /// write.
        /// </summary>
        private void MnuInstStartWatchOnLaunch_Click(object sender, EventArgs e)
        {
            if (!this.m_bIniting)
            {
                Globals.StartWatchOnAppLaunch = this.MnuInstStartWatchOnLaunch.IsChecked;
            }
        }

        /// <summary>
        /// Stops each running instance through its own button; disabled buttons are skipped.
        /// </summary>
        private void MnuInstStopAll_Click(object sender, EventArgs e)
        {
            foreach (RadButton button in this.m_lstBtnStarts)
            {
                if (button.Enabled && button.Text.StartsWith("Stop"))
                {
                    this.BtnStart_Click(button, null);
                }
            }
        }

        /// <summary>
        /// Starts every instance whose button is enabled and stopped; instances that are not
        /// startable keep a disabled button and are passed over. TmrInit_Tick also runs this for
        /// automatic start.
        /// </summary>
        private void MnuInstStartAll_Click(object sender, EventArgs e)
        {
            foreach (RadButton button in this.m_lstBtnStarts)
            {
                if (button.Enabled && button.Text.StartsWith("Start"))
                {
                    this.BtnStart_Click(button, null);
                }
            }
        }

        private void MenuItemHelpContact_Click(object sender, EventArgs e)
        {
            Utilities.StartProcessContactUs();
        }

        private void MenuItemHelpSupport_Click(object sender, EventArgs e)
        {
            Utilities.StartProcessSupport();
        }

        private void MenuItemHelpOnline_Click(object sender, EventArgs e)
        {
            // Opens the online help page through Utilities.StartProcess.
            Utilities.StartProcess("https://wiki.example/help", false);
        }

        /// <summary>
        /// Asks CheckForUpdates for this product's release notes address; an empty result gives an
        /// information box, otherwise the address is opened. Any exception is shown and logged
        /// instead of propagating.
        /// </summary>
        private void MenuItemHelpNotes_Click(object sender, EventArgs e)
        {
            try
            {
                string strUrl = CheckForUpdates.GetReleaseNotesURL(Application.ProductName);
                if (string.IsNullOrEmpty(strUrl))
                {
                    _ = RadMessageBox.Show("There are no release notes available. Please contact SelveTra to report an issue.", "Release Notes", MessageBoxButtons.OK, RadMessageIcon.Info);
                }
                else
                {
                    Utilities.StartProcess(strUrl, false); // show release notes
                }
            }
            catch (Exception exc)
            {
                string strMsg = exc.Message;
                _ = RadMessageBox.Show("Show Release Notes failed.\nReason: " + strMsg, "Release Notes", MessageBoxButtons.OK, RadMessageIcon.Error);
                ErrorLog.Log("Show Release Notes failed. Reason: " + strMsg);
            }
        }

        /// <summary>
        /// Compares the installed version with the one CheckForUpdates reports. A product missing
        /// from its data gives an empty version string. Both strings are parsed with Version.Parse,
        /// and a download is offered only when the available version is strictly greater; an equal
        /// or older available version is reported as up to date. A malformed version makes Parse
        /// throw, which the catch shows and logs.
        /// </summary>
        private void MenuItemHelpCheckForUpdates_Click(object sender, EventArgs e)
        {
            try
            {
                bool bIsUpToDate = CheckForUpdates.IsUpToDate(Application.ProductName, Application.ProductVersion);
                if (!bIsUpToDate)
                {
                    string strVersion = CheckForUpdates.GetCurrentVersion(Application.ProductName);
                    if (string.IsNullOrEmpty(strVersion))
                    {
                        _ = RadMessageBox.Show(Application.ProductName + " is not in the Check for Updates database.", "Check for Updates", MessageBoxButtons.OK, RadMessageIcon.Info);
                    }
                    else
                    {
                        Version objAvailVersion = Version.Parse(strVersion);
                        Version objCurVersion = Version.Parse(Application.ProductVersion);

                        //// if debug version then will always appear to be tagged as something's available but this isn't really the situation. doesn't hurt
                        //// to tell users about later version but can become a nuisance when developing new version
                        if (objAvailVersion > objCurVersion)
                        {
                            if (RadMessageBox.Show("Version " + strVersion + " is available for " + Application.ProductName + ".\n\nDownload it now?", "Check for Updates", MessageBoxButtons.YesNo, RadMessageIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                            {
                                Utilities.StartProcess(CheckForUpdates.GetInstallerURL(Application.ProductName), false); // download installer
                            }
                        }
                        else
                        {
                            bIsUpToDate = true;
                        }
                    }
                }
                if (bIsUpToDate)
                {
                    _ = RadMessageBox.Show(Application.ProductName + " is up-to-date", "Check for Updates", MessageBoxButtons.OK, RadMessageIcon.Info);
                }
            }
            catch (Exception exc)
            {
                string strMsg = exc.Message;
                _ = RadMessageBox.Show("Check for Updates failed.\nReason: " + strMsg, "Check for Updates", MessageBoxButtons.OK, RadMessageIcon.Error);
                ErrorLog.Log("Check for Updates failed. Reason: " + strMsg);
            }
        }

        private void MenuItemHelpAbout_Click(object sender, EventArgs e)
        {
            FormAbout objAbout = new FormAbout();
            _ = objAbout.ShowDialog();
        }

        private void MenuItemHelpShowLogs_Click(object sender, EventArgs e)
        {
            ErrorLog.ShowCurrentLog();
        }

        private void MenuItemHelpClearLogs_Click(object sender, EventArgs e)
        {
            ErrorLog.ClearCurrentLog();
        }

        #endregion

        #region Instances
        /// <summary>
        /// Gives every per-instance list in Globals one default entry for instance 1, plus both
        /// readiness flags, so index 0 exists even when no settings file is read.
        /// </summary>
        private void presetupFirstInstance()
        {
            Globals.LstTabNames.Add("Instance #1");
            Globals.LstHubSelected.Add(null);
            Globals.LstBinsSelected.Add(null);
            Globals.LstBinIDsSelected.Add(0);
            Globals.LstHubSelectedName.Add(string.Empty);
            Globals.LstWatchFolders.Add(string.Empty);
            Globals.LstAllowedFileExts.Add(new List<string>());

            this.m_lstEnableBtnStartForAllowedExts.Add(false);
            this.m_lstEnableBtnStartForWatchFolders.Add(false);
        }

        /// <summary>
        /// Rebuilds the control lists from scratch: clears them, pads the hub and bin selections to
        /// Globals.NumInstances, registers instance 1's designer controls at index 0 and creates
        /// instances 2 to N. Saved extensions and folders are then written into the text boxes,
        /// guarded by the list lengths; those writes fire the TextChanged handlers, which is why
        /// the padding and flags must already exist.
        /// </summary>
        private void setupInstances()
        {
            this.m_lstTbxAllowedExts.Clear();
            this.m_lstTbxWatchFolders.Clear();
            this.m_lstTbxLogs.Clear();
            this.m_lstCboHubs.Clear();
            this.m_lstCboPopUpEditorBins.Clear();
            this.m_lstTvwBinElements.Clear();
            this.m_lstTvwBins.Clear();
            this.m_lstBtnStarts.Clear();
            this.m_lstBtnClearMsgs.Clear();
            this.m_lstBtnBrowseFolders.Clear();
            this.m_lstBtnSetAllowedFiles.Clear();
            this.m_lstTmrFillBins.Clear();
            this.m_lstTmrWatchFoldersChanged.Clear();
            this.m_lstFileSysWatchers.Clear();
            this.m_lstEnableBtnStartForAllowedExts.Clear();
            this.m_lstEnableBtnStartForWatchFolders.Clear();

            //// check to ensure the settings file read has located the required amount of instance preferences
            //// read file will setup up to cover nNumInstances
            if (Globals.LstHubSelected.Count < Globals.NumInstances)
            {
                // Pads with nulls until the list reaches the instance count: one saved hub and
                // three instances adds two nulls.
                for (int i = 1; i <= Globals.NumInstances; i++)
                {
                    if (Globals.LstHubSelected.Count < i)
                    {
                        Globals.LstHubSelected.Add(null);
                    }
                }
            }
            if (Globals.LstBinsSelected.Count < Globals.NumInstances)
            {
                for (int i = 1; i <= Globals.NumInstances; i++)
                {
                    if (Globals.LstBinsSelected.Count < i)
                    {
                        Globals.LstBinsSelected.Add(null);
                    }
                }
            }

            this.m_lstTbxAllowedExts.Add(this.TbxAllowedFiles1);
            this.m_lstTbxWatchFolders.Add(this.TbxWatchFolder1);
            this.m_lstTbxLogs.Add(this.TbxLogs1);
            this.m_lstCboHubs.Add(this.CboHub1);
            this.m_lstCboPopUpEditorBins.Add(this.CboBins1);
            this.m_lstTvwBins.Add(this.TvwBins1);
            this.m_lstTvwBinElements.Add(this.TvwBins1.TreeViewElement);
            this.m_lstBtnStarts.Add(this.BtnStart1);
            this.m_lstBtnClearMsgs.Add(this.BtnClearMsgs1);
            this.m_lstBtnSetAllowedFiles.Add(this.BtnSetAllowedFiles1);
            this.m_lstBtnBrowseFolders.Add(this.BtnBrowseFolder1);
            this.m_lstTmrFillBins.Add(this.TmrFillBins1);
            this.m_lstTmrWatchFoldersChanged.Add(this.TmrWatchFolderChanged1);
            this.m_lstFileSysWatchers.Add(this.FileSysWatcher1);
            // Flags start false; TmrInit_Tick recomputes them once startup completes.
            this.m_lstEnableBtnStartForAllowedExts.Add(false);
            this.m_lstEnableBtnStartForWatchFolders.Add(false);

            // Instance 1 already exists from the designer, so creation starts at 2.
            if (Globals.NumInstances > 1)
            {
                for (int i = 2; i <= Globals.NumInstances; i++)
                {
                    this.createInstance(i);
                }
            }

            for (int i = 0; i < Globals.NumInstances; i++)
            {
                if (Globals.LstAllowedFileExts.Count > i)
                {
                    this.m_lstTbxAllowedExts[i].Text = Globals.GetStringFromList(Globals.LstAllowedFileExts[i]);
                }
                if (Globals.LstWatchFolders.Count > i)
                {
                    this.m_lstTbxWatchFolders[i].Text = Globals.LstWatchFolders[i];
                }
            }
        }

        /// <summary>
        /// Builds instance nInstNum on a new tab. Every per-instance list in Globals and both flag
        /// lists are first padded to nInstNum, so index nInstNum-1 is valid. Each control copies
        /// position, size, anchor and theme from instance 1's designer control, gets the shared
        /// handlers and is stored at index nInstNum-1, after its list is padded with nulls. The new
        /// watcher stays disabled until its Start button is pressed.
        /// </summary>
        private void createInstance(int nInstNum)
        {
            for (int i = Globals.LstHubSelected.Count; i < nInstNum; i++)
            {
                Globals.LstHubSelected.Add(null);
            }

            for (int i = Globals.LstBinsSelected.Count; i < nInstNum; i++)
            {
                Globals.LstBinsSelected.Add(null);
            }

            for (int i = Globals.LstBinIDsSelected.Count; i < nInstNum; i++)
            {
                Globals.LstBinIDsSelected.Add(0);
            }

            for (int i = Globals.LstHubSelectedName.Count; i < nInstNum; i++)
            {
                Globals.LstHubSelectedName.Add(string.Empty);
            }

            for (int i = Globals.LstWatchFolders.Count; i < nInstNum; i++)
            {
                Globals.LstWatchFolders.Add(string.Empty);
            }

            for (int i = Globals.LstAllowedFileExts.Count; i < nInstNum; i++)
            {
                Globals.LstAllowedFileExts.Add(new List<string>());
            }

            for (int i = this.m_lstEnableBtnStartForAllowedExts.Count; i < nInstNum; i++)
            {
                this.m_lstEnableBtnStartForAllowedExts.Add(false);
            }

            for (int i = this.m_lstEnableBtnStartForWatchFolders.Count; i < nInstNum; i++)
            {
                this.m_lstEnableBtnStartForWatchFolders.Add(false);
            }

            RadPageViewPage objTbpgInst = new RadPageViewPage();
            objTbpgInst.Name = string.Format("TbpgInstance{0}", nInstNum);
            objTbpgInst.Text = string.Format("Instance #{0}", nInstNum);
            // Pages are appended, so page position matches instance number as long as instances
            // are created in increasing order.
            this.TabMain.Pages.Add(objTbpgInst);

            // A missing tab name gets the default label; an existing saved name is kept and
            // applied in FormMain_Load.
            for (int i = Globals.LstTabNames.Count; i < nInstNum; i++)
            {
                Globals.LstTabNames.Add(string.Format("Instance #{0}", i+1));
            }

            RadLabel objLblContentGroup = new RadLabel()
            {
                AutoSize = true,
                Name = string.Format("LblContentGroup{0}", nInstNum),
                Text = this.LblContentGroup1.Text,
                Left = this.LblContentGroup1.Left,
                Top = this.LblContentGroup1.Top
            };
            objTbpgInst.Controls.Add(objLblContentGroup);

            RadLabel objLblMediaBin = new RadLabel()
            {
                AutoSize = true,
                Name = string.Format("LblMediaBin{0}", nInstNum),
                Text = this.LblMediaBin1.Text,
                Left = this.LblMediaBin1.Left,
                Top = this.LblMediaBin1.Top
            };
            objTbpgInst.Controls.Add(objLblMediaBin);

            RadLabel objLblWatchFolder = new RadLabel()
            {
                AutoSize = true,
                Name = string.Format("LblWatchFolder{0}", nInstNum),
                Text = this.LblWatchFolder1.Text,
                Left = this.LblWatchFolder1.Left,
                Top = this.LblWatchFolder1.Top
            };
            objTbpgInst.Controls.Add(objLblWatchFolder);

            RadLabel objLblAllowedFiles = new RadLabel()
            {
                AutoSize = true,
                Text = this.LblAllowedFiles1.Text,
                Left = this.LblAllowedFiles1.Left,
                Top = this.LblAllowedFiles1.Top
            };
            objTbpgInst.Controls.Add(objLblAllowedFiles);

            #region DropDown Lists

            // Hub items are added later by fillInstHubCombo; the handler is attached before that,
            // so a change of index then loads the instance's bins.
            RadDropDownList objCboHub = new RadDropDownList()
            {
                AutoSize = true,
                Name = string.Format("CboHub{0}", nInstNum),
                Left = this.CboHub1.Left,
                Top = this.CboHub1.Top,
                Width = this.CboHub1.Width,
                Height = this.CboHub1.Height,
                Anchor = this.CboHub1.Anchor,
                ThemeName = this.CboHub1.ThemeName,
                BackColor = Color.Cornsilk
            };

            objCboHub.DropDownListElement.EditableElement.BackColor = Color.Cornsilk;
            objCboHub.DropDownListElement.EditableElement.DrawFill = true;

            objCboHub.SelectedIndexChanged += this.CboHub_SelectedIndexChanged;
            objTbpgInst.Controls.Add(objCboHub);

            for (int i = this.m_lstCboHubs.Count; i < nInstNum; i++)
            {
                this.m_lstCboHubs.Add(null);
            }

            this.m_lstCboHubs[nInstNum - 1] = objCboHub;

            #endregion

            #region Popup Bins Tree

            // Container shown as the drop-down of the bins editor through AssociatedControl; the
            // tree is placed inside it.
            RadPopupContainer objPopupTreeBins = new RadPopupContainer()
            {
                AutoSize = true,
                Name = string.Format("PopupTreeBins{0}", nInstNum),
                Left = this.PopupTreeBins1.Left,
                Top = this.PopupTreeBins1.Top,
                Width = this.PopupTreeBins1.Width,
                Height = this.PopupTreeBins1.Height,
                Anchor = this.PopupTreeBins1.Anchor,
                ThemeName = this.PopupTreeBins1.ThemeName,
                BackColor = Color.Cornsilk
            };
            objTbpgInst.Controls.Add(objPopupTreeBins);

            RadPopupEditor objCboBins = new RadPopupEditor()
            {
                AutoSize = true,
                Name = string.Format("CboBins{0}", nInstNum),
                Left = this.CboBins1.Left,
                Top = this.CboBins1.Top,
                Width = this.CboBins1.Width,
                Height = this.CboBins1.Height,
                Anchor = this.CboBins1.Anchor,
                ThemeName = this.CboBins1.ThemeName,
                AssociatedControl = objPopupTreeBins
            };

            objCboBins.EditableAreaElement.BackColor = Color.Cornsilk;
            objCboBins.PopupEditorElement.ContainerElement.BackColor = Color.Cornsilk;
            objTbpgInst.Controls.Add(objCboBins);

            for (int i = this.m_lstCboPopUpEditorBins.Count; i < nInstNum; i++)
            {
                this.m_lstCboPopUpEditorBins.Add(null);
            }

            this.m_lstCboPopUpEditorBins[nInstNum - 1] = objCboBins;

            // The tree copies instance 1's look and binding members, so data binding builds the
            // same ID/ParentID hierarchy.
            RadTreeView objTvwBins = new RadTreeView()
            {
                Name = string.Format("TvwBins{0}", nInstNum),
                Left = this.TvwBins1.Left,
                Top = this.TvwBins1.Top,
                Width = this.TvwBins1.Width,
                Height = this.TvwBins1.Height,
                Anchor = this.TvwBins1.Anchor,
                AllowShowFocusCues = this.TvwBins1.AllowShowFocusCues,
                AutoCheckChildNodes = this.TvwBins1.AutoCheckChildNodes,
                ShowLines = this.TvwBins1.ShowLines,
                ShowNodeToolTips = this.TvwBins1.ShowNodeToolTips,
                ThemeName = this.TvwBins1.ThemeName,
                Font = this.TvwBins1.Font,
                BackColor = Color.Cornsilk
            };

            objTvwBins.TreeViewElement.BackColor = Color.Cornsilk;
            // The tree lives inside the popup container, not directly on the page.
            objPopupTreeBins.Controls.Add(objTvwBins);

            objTvwBins.ValueMember = "ID";
            objTvwBins.DisplayMember = "Name";
            objTvwBins.ParentMember = "ParentID";
            objTvwBins.ChildMember = "ID";
            objTvwBins.SelectedNodeChanged += this.TvwBins_SelectedNodeChanged;
            objTvwBins.NodeMouseClick += this.TvwBins_NodeMouseClick;
            objTvwBins.NodeFormatting += this.TvwBins_NodeFormatting;

            for (int i = this.m_lstTvwBins.Count; i < nInstNum; i++)
            {
                this.m_lstTvwBins.Add(null);
            }

            this.m_lstTvwBins[nInstNum - 1] = objTvwBins;

            // Tree events report the RadTreeViewElement as sender, so findTvwBinInstanceNum
            // searches this list rather than m_lstTvwBins.
            for (int i = this.m_lstTvwBinElements.Count; i < nInstNum; i++)
            {
                this.m_lstTvwBinElements.Add(null);
            }

            //// hold pointer to the bin tree's treeview element
            this.m_lstTvwBinElements[nInstNum - 1] = objTvwBins.TreeViewElement;

            #endregion

            // Copies ReadOnly from instance 1's box; its contents are set through the filter
            // dialog, and it is tinted like a locked input.
            RadTextBox objTbxAllowedFiles = new RadTextBox()
            {
                AutoSize = true,
                Name = string.Format("TbxAllowedFiles{0}", nInstNum),
                Left = this.TbxAllowedFiles1.Left,
                Top = this.TbxAllowedFiles1.Top,
                Width = this.TbxAllowedFiles1.Width,
                Height = this.TbxAllowedFiles1.Height,
                Anchor = this.TbxAllowedFiles1.Anchor,
                ThemeName = this.TbxAllowedFiles1.ThemeName,
                ReadOnly = this.TbxAllowedFiles1.ReadOnly
            };

            objTbxAllowedFiles.TextBoxElement.TextBoxItem.BackColor = Color.PaleGoldenrod;
            objTbxAllowedFiles.TextBoxElement.Border.BackColor = Color.PaleGoldenrod;
            objTbxAllowedFiles.TextBoxElement.Fill.BackColor = Color.PaleGoldenrod;

            objTbpgInst.Controls.Add(objTbxAllowedFiles);

            for (int i = this.m_lstTbxAllowedExts.Count; i < nInstNum; i++)
            {
                this.m_lstTbxAllowedExts.Add(null);
            }

            this.m_lstTbxAllowedExts[nInstNum - 1] = objTbxAllowedFiles;

            // Attached after the box is stored in the list, so the handler can find its instance.
            objTbxAllowedFiles.TextChanged += this.TbxAllowedExts_TextChanged;

            #region Buttons

            RadButton btnSetAllowedFiles = new RadButton()
            {
                AutoSize = false,
                Name = string.Format("BtnSetAllowedFiles{0}", nInstNum),
                Font = this.BtnSetAllowedFiles1.Font,
                Text = this.BtnSetAllowedFiles1.Text,
                Left = this.BtnSetAllowedFiles1.Left,
                Top = this.BtnSetAllowedFiles1.Top,
                Width = this.BtnSetAllowedFiles1.Width,
                Height = this.BtnSetAllowedFiles1.Height,
                Anchor = this.BtnSetAllowedFiles1.Anchor,
                ThemeName = this.BtnSetAllowedFiles1.ThemeName
            };

            btnSetAllowedFiles.Click += this.BtnSetAllowedFiles_Click;

            objTbpgInst.Controls.Add(btnSetAllowedFiles);

            for (int i = this.m_lstBtnSetAllowedFiles.Count; i < nInstNum; i++)
            {
                this.m_lstBtnSetAllowedFiles.Add(null);
            }

            this.m_lstBtnSetAllowedFiles[nInstNum - 1] = btnSetAllowedFiles;

            RadTextBox objTbxWatchFolder = new RadTextBox()
            {
                AutoSize = true,
                Name = string.Format("TbxWatchFolder{0}", nInstNum),
                Left = this.TbxWatchFolder1.Left,
                Top = this.TbxWatchFolder1.Top,
                Width = this.TbxWatchFolder1.Width,
                Height = this.TbxWatchFolder1.Height,
                Anchor = this.TbxWatchFolder1.Anchor,
                ThemeName = this.TbxWatchFolder1.ThemeName
            };

            objTbxWatchFolder.TextBoxElement.TextBoxItem.BackColor = Color.Cornsilk;
            objTbxWatchFolder.TextBoxElement.Border.BackColor = Color.Cornsilk;
            objTbxWatchFolder.TextBoxElement.Fill.BackColor = Color.Cornsilk;

            objTbpgInst.Controls.Add(objTbxWatchFolder);

            for (int i = this.m_lstTbxWatchFolders.Count; i < nInstNum; i++)
            {
                this.m_lstTbxWatchFolders.Add(null);
            }

            this.m_lstTbxWatchFolders[nInstNum - 1] = objTbxWatchFolder;

            objTbxWatchFolder.TextChanged += this.TbxWatchFolder_TextChanged;

            RadButton btnBrowseFolder = new RadButton()
            {
                AutoSize = false,
                Name = string.Format("BtnBrowseFolder{0}", nInstNum),
                Font = this.BtnBrowseFolder1.Font,
                Text = this.BtnBrowseFolder1.Text,
                Left = this.BtnBrowseFolder1.Left,
                Top = this.BtnBrowseFolder1.Top,
                Width = this.BtnBrowseFolder1.Width,
                Height = this.BtnBrowseFolder1.Height,
                Anchor = this.BtnBrowseFolder1.Anchor,
                ThemeName = this.BtnBrowseFolder1.ThemeName
            };

            btnBrowseFolder.Click += this.BtnBrowseFolder_Click;

            objTbpgInst.Controls.Add(btnBrowseFolder);

            for (int i = this.m_lstBtnBrowseFolders.Count; i < nInstNum; i++)
            {
                this.m_lstBtnBrowseFolders.Add(null);
            }

            this.m_lstBtnBrowseFolders[nInstNum - 1] = btnBrowseFolder;

            // Enabled and the caption are set here rather than copied, so a new instance starts
            // stopped, with a disabled button until isWatchStartable passes.
            RadButton btnStart = new RadButton()
            {
                AutoSize = false,
                Name = string.Format("BtnStart{0}", nInstNum),
                Enabled = false,
                Font = this.BtnStart1.Font,
                Anchor = this.BtnStart1.Anchor,
                Text = "Start Watching",
                Left = this.BtnStart1.Left,
                Top = this.BtnStart1.Top,
                Width = this.BtnStart1.Width,
                Height = this.BtnStart1.Height,
                ThemeName = this.BtnStart1.ThemeName
            };

            btnStart.Click += this.BtnStart_Click;

            objTbpgInst.Controls.Add(btnStart);

            for (int i = this.m_lstBtnStarts.Count; i < nInstNum; i++)
            {
                this.m_lstBtnStarts.Add(null);
            }

            this.m_lstBtnStarts[nInstNum - 1] = btnStart;

            RadButton btnClearMsgs = new RadButton()
            {
                AutoSize = false,
                Name = string.Format("BtnClearMsg{0}", nInstNum),
                Font = this.BtnClearMsgs1.Font,
                Text = this.BtnClearMsgs1.Text,
                Left = this.BtnClearMsgs1.Left,
                Top = this.BtnClearMsgs1.Top,
                Width = this.BtnClearMsgs1.Width,
                Height = this.BtnClearMsgs1.Height,
                Anchor = this.BtnClearMsgs1.Anchor,
                ThemeName = this.BtnClearMsgs1.ThemeName
            };

            btnClearMsgs.Click += this.BtnClearMsgs_Click;

            objTbpgInst.Controls.Add(btnClearMsgs);

            for (int i = this.m_lstBtnClearMsgs.Count; i < nInstNum; i++)
            {
                this.m_lstBtnClearMsgs.Add(null);
            }

            this.m_lstBtnClearMsgs[nInstNum - 1] = btnClearMsgs;

            #endregion

            #region Timers

            // Timers start disabled and reuse instance 1's intervals; both handlers stop their
            // timer at the start of each tick, so each start gives one tick.
            Timer objTmrFillBins = new Timer()
            {
                Enabled = false,
                Interval = this.TmrFillBins1.Interval
            };

            objTmrFillBins.Tick += this.TmrFillBins_Tick;

            // Added to components so Dispose releases it with the form.
            this.components.Add(objTmrFillBins);

            for (int i = this.m_lstTmrFillBins.Count; i < nInstNum; i++)
            {
                this.m_lstTmrFillBins.Add(null);
            }

            this.m_lstTmrFillBins[nInstNum - 1] = objTmrFillBins;

            Timer objTmrWatchFolderChanged = new Timer()
            {
                Enabled = false,
                Interval = this.TmrWatchFolderChanged1.Interval
            };

            objTmrWatchFolderChanged.Tick += this.TmrWatchFolderChanged_Tick;

            this.components.Add(objTmrWatchFolderChanged);

            for (int i = this.m_lstTmrWatchFoldersChanged.Count; i < nInstNum; i++)
            {
                this.m_lstTmrWatchFoldersChanged.Add(null);
            }

            this.m_lstTmrWatchFoldersChanged[nInstNum - 1] = objTmrWatchFolderChanged;

            #endregion

            RadTextBox objTbxLogs = new RadTextBox()
            {
                AutoSize = false,
                Name = string.Format("TbxLogs{0}", nInstNum),
                Left = this.TbxLogs1.Left,
                Top = this.TbxLogs1.Top,
                Width = this.TbxLogs1.Width,
                Height = this.TbxLogs1.Height,
                Anchor = this.TbxLogs1.Anchor,
                Multiline = this.TbxLogs1.Multiline,
                ThemeName = this.TbxLogs1.ThemeName
            };

            objTbxLogs.TextBoxElement.TextBoxItem.BackColor = Color.Cornsilk;
            objTbxLogs.TextBoxElement.Border.BackColor = Color.Cornsilk;
            objTbxLogs.TextBoxElement.Fill.BackColor = Color.Cornsilk;

            objTbpgInst.Controls.Add(objTbxLogs);

            for (int i = this.m_lstTbxLogs.Count; i < nInstNum; i++)
            {
                this.m_lstTbxLogs.Add(null);
            }

            this.m_lstTbxLogs[nInstNum - 1] = objTbxLogs;

            FileSystemWatcher objFileSysWatcher = new FileSystemWatcher
            {
                EnableRaisingEvents = false
            };

            // Appended rather than set by index, so it lands at nInstNum-1 as long as the list
            // holds one watcher per earlier instance, as it does when instances are created in
            // order.
            this.m_lstFileSysWatchers.Add(objFileSysWatcher);

            objFileSysWatcher.Created += this.FileSysWatcher_Created;
            objFileSysWatcher.Changed += this.FileSysWatcher_Changed;
            objFileSysWatcher.Renamed += this.FileSysWatcher_Renamed;
            objFileSysWatcher.Deleted += this.FileSysWatcher_Deleted;
            objFileSysWatcher.Error += this.FileSysWatcher_OnError;
        }

        /// <summary>
        /// Removes instance nInstNum's entry from every control list, flag list and per-instance
        /// Globals list, unhooking handlers first so removed controls no longer call into the form.
        /// Each removal checks the list length, so a list that is too short is skipped.
        /// Globals.NumInstances is left to the caller, and the controls themselves go with the tab
        /// page.
        /// </summary>
        private void deleteInstance(int nInstNum)
        {
            int nIdx = nInstNum - 1;
            FileSystemWatcher objFileSysWatcher;

            if (this.m_lstFileSysWatchers.Count > nIdx)
            {
                objFileSysWatcher = this.m_lstFileSysWatchers[nIdx];
                if (objFileSysWatcher != null)
                {
                    objFileSysWatcher.Created -= this.FileSysWatcher_Created;
                    objFileSysWatcher.Changed -= this.FileSysWatcher_Changed;
                    objFileSysWatcher.Renamed -= this.FileSysWatcher_Renamed;
                    objFileSysWatcher.Deleted -= this.FileSysWatcher_Deleted;
                    objFileSysWatcher.Error -= this.FileSysWatcher_OnError;
                }

                this.m_lstFileSysWatchers.RemoveAt(nIdx);
            }

            if (this.m_lstTbxLogs.Count > nIdx)
            {
                this.m_lstTbxLogs.RemoveAt(nIdx);
            }

            if (this.m_lstTmrWatchFoldersChanged.Count > nIdx)
            {
                Timer tmrWatchFoldersChanged = this.m_lstTmrWatchFoldersChanged[nIdx];
                if (tmrWatchFoldersChanged != null)
                {
                    tmrWatchFoldersChanged.Stop();
                    tmrWatchFoldersChanged.Tick -= this.TmrWatchFolderChanged_Tick;
                }

                this.m_lstTmrWatchFoldersChanged.RemoveAt(nIdx);
            }

            if (this.m_lstTmrFillBins.Count > nIdx)
            {
                Timer tmrFillBins = this.m_lstTmrFillBins[nIdx];
                if (tmrFillBins != null)
                {
                    tmrFillBins.Stop();
                    tmrFillBins.Tick -= this.TmrFillBins_Tick;
                }

                this.m_lstTmrFillBins.RemoveAt(nIdx);
            }

            if (this.m_lstBtnClearMsgs.Count > nIdx)
            {
                RadButton btnClearMsgs = this.m_lstBtnClearMsgs[nIdx];
                if (btnClearMsgs != null)
                {
                    btnClearMsgs.Click -= this.BtnClearMsgs_Click;
                }

                this.m_lstBtnClearMsgs.RemoveAt(nIdx);
            }

            if (this.m_lstBtnStarts.Count > nIdx)
            {
                RadButton btnStart = this.m_lstBtnStarts[nIdx];
                if (btnStart != null)
                {
                    btnStart.Click -= this.BtnStart_Click;
                }

                this.m_lstBtnStarts.RemoveAt(nIdx);
            }

            if (this.m_lstBtnBrowseFolders.Count > nIdx)
            {
                RadButton btnBrowseFolders = this.m_lstBtnBrowseFolders[nIdx];
                if (btnBrowseFolders != null)
                {
                    btnBrowseFolders.Click -= this.BtnBrowseFolder_Click;
                }

                this.m_lstBtnBrowseFolders.RemoveAt(nIdx);
            }

            if (this.m_lstTbxWatchFolders.Count > nIdx)
            {
                RadTextBox tbxWatchFolder = this.m_lstTbxWatchFolders[nIdx];
                if (tbxWatchFolder != null)
                {
                    tbxWatchFolder.TextChanged -= this.TbxWatchFolder_TextChanged;
                }

                this.m_lstTbxWatchFolders.RemoveAt(nIdx);
            }

            if (this.m_lstBtnSetAllowedFiles.Count > nIdx)
            {
                RadButton btnSetAllowedFiles = this.m_lstBtnSetAllowedFiles[nIdx];
                if (btnSetAllowedFiles != null)
                {
                    btnSetAllowedFiles.Click -= this.BtnSetAllowedFiles_Click;
                }

                this.m_lstBtnSetAllowedFiles.RemoveAt(nIdx);
            }

            if (this.m_lstTbxAllowedExts.Count > nIdx)
            {
                RadTextBox tbxAllowedExts = this.m_lstTbxAllowedExts[nIdx];
                if (tbxAllowedExts != null)
                {
                    tbxAllowedExts.TextChanged -= this.TbxAllowedExts_TextChanged;
                }

                this.m_lstTbxAllowedExts.RemoveAt(nIdx);
            }

            if (this.m_lstTvwBins.Count > nIdx)
            {
                RadTreeView objTvwBins = this.m_lstTvwBins[nIdx];
                if (objTvwBins != null)
                {
                    objTvwBins.SelectedNodeChanged -= this.TvwBins_SelectedNodeChanged;
                    objTvwBins.NodeMouseClick -= this.TvwBins_NodeMouseClick;
                    objTvwBins.NodeFormatting -= this.TvwBins_NodeFormatting;
                }

                this.m_lstTvwBins.RemoveAt(nIdx);
            }

            if (this.m_lstTvwBinElements.Count > nIdx)
            {
                this.m_lstTvwBinElements.RemoveAt(nIdx);
            }

            if (this.m_lstCboPopUpEditorBins.Count > nIdx)
            {
                this.m_lstCboPopUpEditorBins.RemoveAt(nIdx);
            }

            if (this.m_lstCboHubs.Count > nIdx)
            {
                RadDropDownList cboHubs = this.m_lstCboHubs[nIdx];
                if (cboHubs != null)
                {
                    cboHubs.SelectedIndexChanged -= this.CboHub_SelectedIndexChanged;
                }

                this.m_lstCboHubs.RemoveAt(nIdx);
            }

            if (this.m_lstEnableBtnStartForWatchFolders.Count > nIdx)
            {
                this.m_lstEnableBtnStartForWatchFolders.RemoveAt(nIdx);
            }

            if (this.m_lstEnableBtnStartForAllowedExts.Count > nIdx)
            {
                this.m_lstEnableBtnStartForAllowedExts.RemoveAt(nIdx);
            }

            if (Globals.LstAllowedFileExts.Count > nIdx)
            {
                Globals.LstAllowedFileExts.RemoveAt(nIdx);
            }
            if (Globals.LstWatchFolders.Count > nIdx)
            {
                Globals.LstWatchFolders.RemoveAt(nIdx);
            }
            if (Globals.LstHubSelectedName.Count > nIdx)
            {
                Globals.LstHubSelectedName.RemoveAt(nIdx);
            }
            if (Globals.LstBinIDsSelected.Count > nIdx)
            {
                Globals.LstBinIDsSelected.RemoveAt(nIdx);
            }
            if (Globals.LstBinsSelected.Count > nIdx)
            {
                Globals.LstBinsSelected.RemoveAt(nIdx);
            }
            if (Globals.LstHubSelected.Count > nIdx)
            {
                Globals.LstHubSelected.RemoveAt(nIdx);
            }
            if (Globals.LstTabNames.Count > nIdx)
            {
                Globals.LstTabNames.RemoveAt(nIdx);
            }
        }
        #endregion

        #region Shared Functions
        /// <summary>
        /// Adds a timestamped line to the top of an instance's message box, newest first. Calls
        /// from watcher or worker threads are re-posted to the UI thread. Past 10000 characters,
        /// the text is cut at the first line break at or after index 1000, keeping only the newest
        /// lines. Example: a 10500-character log whose first break after index 1000 is at 1030
        /// keeps its first 1030 characters, and the new line goes above them. nInstNum must be a
        /// valid 1-based number.
        /// </summary>
        private void addLogMsg(string strMsg, int nInstNum)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke((MethodInvoker)delegate { this.addLogMsg(strMsg, nInstNum); });
                return;
            }

            //// log the event
            strMsg = DateTime.Now.ToString("yyy-MM-dd HH:mm:ss.fff") + " | " + strMsg;

            RadTextBox tbxLog = this.m_lstTbxLogs[nInstNum-1];
            if (tbxLog.Text.Length > 0)
            {
                //// trim the oldest entries off the end if string is getting too long
                if (tbxLog.Text.Length > 10000)
                {
                    int nIdx = tbxLog.Text.IndexOf("\r\n", 1000);
                    if (nIdx > 0)
                    {
                        tbxLog.Text = tbxLog.Text.Remove(nIdx);
                    }
                }
                tbxLog.Text = strMsg + "\r\n" + tbxLog.Text;
            }
            else
            {
                tbxLog.Text = strMsg;
            }
        }

        /// <summary>
        /// A watch can start only when the instance has a hub and a bin selected, a non-empty
        /// extensions box and a validated watch folder.
        /// </summary>
        private bool isWatchStartable(int nInstNum)
        {
            return ((Globals.LstHubSelected[nInstNum - 1] != null) &&
                (this.m_lstEnableBtnStartForAllowedExts[nInstNum - 1]) &&
                (this.m_lstEnableBtnStartForWatchFolders[nInstNum - 1]) &&
                (Globals.LstBinsSelected[nInstNum - 1] != null));
        }

        /// <summary>
        /// The file's extension is lower-cased and searched for as text inside the joined allowed
        /// list, so stored entries are expected in lower case with a leading period, e.g. ".mp4".
        /// A name without an extension is never allowed.
        /// </summary>
        private bool isFileExtAllowed(string strFile, List<string> lstAllowedExts)
        {
            bool bAllowed = false;

            string strAllowedExt = Globals.GetStringFromList(lstAllowedExts);
            string strExt = Path.GetExtension(strFile).ToLower();

            bAllowed = strExt.Length > 0 && strAllowedExt.Contains(strExt);

            return bAllowed;
        }

        /// <summary>
        /// Returns the 1-based position of the page in the tab control, or 0 when it is not there;
        /// it searches the pages themselves, not up to Globals.NumInstances.
        /// </summary>
        private int findTabPageInstanceNum(RadPageViewPage tbpgInst)
        {
            for (int i = 0; i < this.TabMain.Pages.Count; i++)
            {
                if (tbpgInst == this.TabMain.Pages[i])
                {
                    return i + 1;
                }
            }
            return 0;
        }

        /// <summary>
        /// Like every find method below, this is a linear search of the first Globals.NumInstances
        /// entries of one per-instance list. It compares references and returns the 1-based
        /// instance number, or 0 when the object is not found, and callers ignore a sender that
        /// yields 0. Each list must hold at least NumInstances entries.
        /// </summary>
        private int findFileSysWatcherInstanceNum(FileSystemWatcher objFileSysWatcher)
        {
            for (int i = 0; i < Globals.NumInstances; i++)
            {
                if (objFileSysWatcher == this.m_lstFileSysWatchers[i])
                {
                    return i + 1;
                }
            }
            return 0;
        }

        private int findTmrFillBinsInstanceNum(Timer tmrFillBins)
        {
            for (int i = 0; i < Globals.NumInstances; i++)
            {
                if (tmrFillBins == this.m_lstTmrFillBins[i])
                {
                    return i + 1;
                }
            }
            return 0;
        }

        private int findTmrWatchFolderChangedInstanceNum(Timer tmrWatchFolderChanged)
        {
            for (int i = 0; i < Globals.NumInstances; i++)
            {
                if (tmrWatchFolderChanged == this.m_lstTmrWatchFoldersChanged[i])
                {
                    return i + 1;
                }
            }
            return 0;
        }

        private int findTbxSetAllowedExtsInstanceNum(RadTextBox tbxSetAllowedExts)
        {
            for (int i = 0; i < Globals.NumInstances; i++)
            {
                if (tbxSetAllowedExts == this.m_lstTbxAllowedExts[i])
                {
                    return i + 1;
                }
            }
            return 0;
        }

        private int findTbxWatchFolderInstanceNum(RadTextBox tbxWatchFolder)
        {
            for (int i = 0; i < Globals.NumInstances; i++)
            {
                if (tbxWatchFolder == this.m_lstTbxWatchFolders[i])
                {
                    return i + 1;
                }
            }
            return 0;
        }

        private int findBtnSetAllowedFileInstanceNum(RadButton btnSetAllowedFiles)
        {
            for (int i = 0; i < Globals.NumInstances; i++)
            {
                if (btnSetAllowedFiles == this.m_lstBtnSetAllowedFiles[i])
                {
                    return i + 1;
                }
            }
            return 0;
        }

        private int findBtnBrowseFolderInstanceNum(RadButton btnBrowseFolder)
        {
            for (int i = 0; i < Globals.NumInstances; i++)
            {
                if (btnBrowseFolder == this.m_lstBtnBrowseFolders[i])
                {
                    return i + 1;
                }
            }
            return 0;
        }

        private int findBtnClearMsgsInstanceNum(RadButton btnClearMsgs)
        {
            for (int i = 0; i < Globals.NumInstances; i++)
            {
                if (btnClearMsgs == this.m_lstBtnClearMsgs[i])
                {
                    return i + 1;
                }
            }
            return 0;
        }

        private int findBtnStartInstanceNum(RadButton btnStart)
        {
            for (int i = 0; i < Globals.NumInstances; i++)
            {
                if (btnStart == this.m_lstBtnStarts[i])
                {
                    return i + 1;
                }
            }
            return 0;
        }

        private int findCboHubInstanceNum(RadDropDownList cboHub)
        {
            for (int i = 0; i < Globals.NumInstances; i++)
            {
                if (cboHub == this.m_lstCboHubs[i])
                {
                    return i + 1;
                }
            }
            return 0;
        }

        private int findCboPopupEditorBinInstanceNum(RadPopupEditor cboPopUpEditorBin)
        {
            for (int i = 0; i < Globals.NumInstances; i++)
            {
                if (cboPopUpEditorBin == this.m_lstCboPopUpEditorBins[i])
                {
                    return i + 1;
                }
            }
            return 0;
        }

        /// <summary>
        /// Matches the tree element, not the tree control, since the element is what the tree's
        /// events pass as sender.
        /// </summary>
        private int findTvwBinInstanceNum(RadTreeViewElement tvwBinElem)
        {
            for (int i = 0; i < Globals.NumInstances; i++)
            {
                if (tvwBinElem == this.m_lstTvwBinElements[i])
                {
                    return i + 1;
                }
            }
            return 0;
        }

        /// <summary>
        /// Builds the allowed extension lists from the server's preferences, and a blank value
        /// keeps the existing default. Each list is split on commas, blank parts are skipped, and
        /// entries are trimmed and given a leading period, then rejoined in lowercase into the
        /// global string. Example: ' mp4, .MOV,, avi' becomes '.mp4,.mov,.avi', while
        /// AllowedExtList receives '.mp4', '.MOV' and '.avi' as trimmed.
        /// </summary>
        private void fillAllowedMediaExtsList(ICollection<FlowPreferenceItem> lstFlowPrefs)
        {
            string strVideoExts = lstFlowPrefs.GetValue("MediaBinVideoFormats");
            string strImageExts = lstFlowPrefs.GetValue("MediaBinImageFormats");

            //// check to ensure Flow actually has a value
            //// must have a value or defaults will be used
            if (!strVideoExts.IsNullOrEmptyOrWhitespace())
            {
                Globals.AllowedVideoExts = strVideoExts;
            }

            //// check to ensure Flow actually has a value
            //// must have a value or defaults are used
            if (!strImageExts.IsNullOrEmptyOrWhitespace())
            {
                Globals.AllowedImageExts = strImageExts;
            }

            //// build allowed media extension list
            List<string> lstVidExt = new List<string>();
            List<string> lstImgExt = new List<string>();

            //// ensure each extension has a leading period and does not end with a comma
            string[] arrExt;
            string strExt;
            // An empty setting skips normalising and adds no video entries to AllowedExtList.
            if (Globals.AllowedVideoExts.Length > 0)
            {
                strVideoExts = string.Empty;
                arrExt = Globals.AllowedVideoExts.Split(new[] { ',' });
                for (int i = 0; i < arrExt.Length; i++)
                {
                    if (!arrExt[i].IsNullOrEmptyOrWhitespace())
                    {
                        strExt = arrExt[i].Trim();
                        if (!strExt.StartsWith("."))
                        {
                            strExt = "." + strExt;
                        }

                        lstVidExt.Add(strExt);

                        if (strVideoExts.Length > 0)
                        {
                            strVideoExts += ",";
                        }

                        strVideoExts += strExt;
                    }
                }
                Globals.AllowedVideoExts = strVideoExts.ToLower();
            }
            if (Globals.AllowedImageExts.Length > 0)
            {
                strImageExts = string.Empty;
                arrExt = Globals.AllowedImageExts.Split(new[] { ',' });
                for (int i = 0; i < arrExt.Length; i++)
                {
                    if (!arrExt[i].IsNullOrEmptyOrWhitespace())
                    {
                        strExt = arrExt[i].Trim();
                        if (!strExt.StartsWith("."))
                        {
                            strExt = "." + strExt;
                        }

                        lstImgExt.Add(strExt);

                        if (strImageExts.Length > 0)
                        {
                            strImageExts += ",";
                        }

                        strImageExts += strExt;
                    }
                }
                Globals.AllowedImageExts = strImageExts.ToLower();
            }

            // Rebuilt from scratch on each call, with video entries before image entries.
            Globals.AllowedExtList.Clear();
            if (lstVidExt.Count > 0)
            {
                Globals.AllowedExtList.AddRange(lstVidExt);
            }
            if (lstImgExt.Count > 0)
            {
                Globals.AllowedExtList.AddRange(lstImgExt);
            }
        }

        /// <summary>
        /// Adds one combo item per hub in Globals.LstHubs order, so the combo index equals the list
        /// index. The first hub whose name matches the saved name exactly, with case, is selected
        /// and stored in LstHubSelected; with no match the first item is chosen, and with no hubs
        /// the index is -1. Example: hubs A, B and C with saved name B select index 1. Items are
        /// only appended, so fillHubCombos clears the combos first, and a new instance's combo
        /// starts empty.
        /// </summary>
        private void fillInstHubCombo(int nInstNum)
        {
            int nIdx = nInstNum - 1;

            int nComboIdx = -1;
            if (Globals.LstHubs != null)
            {
                foreach (HubInfo objHubInfo in Globals.LstHubs)
                {
                    if (nComboIdx < 0 && !Globals.LstHubSelectedName[nIdx].IsNullOrEmpty())
                    {
                        if (objHubInfo.Name.Equals(Globals.LstHubSelectedName[nIdx]))
                        {
                            nComboIdx = this.m_lstCboHubs[nIdx].Items.Count;
                            Globals.LstHubSelected[nIdx] = objHubInfo;
                        }
                    }
                    this.m_lstCboHubs[nIdx].Items.Add(objHubInfo.Name);
                }
            }
            if (nComboIdx < 0 && this.m_lstCboHubs[nIdx].Items.Count > 0)
            {
                nComboIdx = 0;
            }
            // A change of SelectedIndex raises CboHub_SelectedIndexChanged, which loads the bins
            // for the chosen hub.
            this.m_lstCboHubs[nIdx].SelectedIndex = nComboIdx;
        }

        /// <summary>
        /// Clears every combo, then borrows a database instance to call GetContentGroups and
        /// returns it before filling each instance's combo from Globals.LstHubs. With no instance
        /// available, the combos stay empty and an error is logged.
        /// </summary>
        private void fillHubCombos()
        {
            for (int i = 0; i < Globals.NumInstances; i++)
            {
                this.m_lstCboHubs[i].Items.Clear();
            }
            DbPoolInst objDbInst = Globals.DbInstMgr.GetDbInst(true, "FillHubCombo");
            if (objDbInst == null)
            {
                ErrorLog.LogError("Unable to acquire ContentGroups from the Db. Reason: There are no Db Instances available.");
                return;
            }

            //// get content groups from database
            objDbInst.Db.GetContentGroups();

            Globals.DbInstMgr.FreeDbInst(objDbInst);
            for (int i = 1; i <= Globals.NumInstances; i++)
            {
                this.fillInstHubCombo(i);
            }
        }

        /// <summary>
        /// Borrows a database instance to fetch the bins for the instance's hub object and hub
        /// name, returning it straight after. Returns null and logs when the pool is not
        /// initialized or has no instance free; fillBinsTree accepts null.
        /// </summary>
        private List<BinInfo> getBinsFromDb(string strCaller, int nInstNum)
        {
            List<BinInfo> lstBins = null;

            if (Globals.DbInstMgr.Inited)
            {
                DbPoolInst objDbInst = Globals.DbInstMgr.GetDbInst(true, strCaller);
                if (objDbInst != null)
                {
                    lstBins = objDbInst.Db.GetBins(Globals.LstHubSelected[nInstNum - 1], false, Globals.LstHubSelectedName[nInstNum - 1]);
                    Globals.DbInstMgr.FreeDbInst(objDbInst);
                }
                else
                {
                    ErrorLog.LogError("Unable to acquire Media Bins from Db for the Selected Content Group. Reason: Db Instance not available.");
                }
            }
            else
            {
                ErrorLog.LogError("Unable to acquire Media Bins from Db for the Selected Content Group. Reason: Db Instance Manager not initialized.");
            }

            return lstBins;
        }

        /// <summary>
        /// Rebinds the instance's tree to the bins list; DataSource is set to null first so the new
        /// list is bound fresh, and the list also goes into Tag for ID lookups. The selected bin
        /// object is found again from the saved ID at once, null when the list is null or lacks the
        /// ID. The one-shot restore timer is then restarted to select the matching node once
        /// binding has built the nodes.
        /// </summary>
        private void fillBinsTree(List<BinInfo> lstBins, int nInstNum)
        {
            int nIdx = nInstNum - 1;

            RadTreeView tvwBins = this.m_lstTvwBins[nIdx];

            tvwBins.Nodes.Clear();

            tvwBins.DataSource = null;
            tvwBins.DataSource = lstBins;
            tvwBins.Tag = lstBins;

            int nBinID = Globals.LstBinIDsSelected[nIdx];
            Globals.LstBinsSelected[nIdx] = lstBins?.Where(b => b.ID == nBinID).FirstOrDefault();

            Timer tmrFillBins = this.m_lstTmrFillBins[nIdx];
            tmrFillBins.Stop();
            tmrFillBins.Start();
        }

        /// <summary>
        /// Depth-first search for the first node whose Value equals nValue. Equals on the boxed
        /// value matches only an int of that value, so node values must be ints for a match.
        /// </summary>
        protected RadTreeNode findNodeByValueRecursive(RadTreeNodeCollection lstNodes, int nValue)
        {
            foreach (RadTreeNode node in lstNodes)
            {
                if (node.Value.Equals(nValue)) return node;
                RadTreeNode founditem = this.findNodeByValueRecursive(node.Nodes, nValue);
                if (founditem != null) return founditem;
            }
            return null;
        }

        /// <summary>
        /// The same depth-first search for a string value; Equals matches only a string with
        /// identical text.
        /// </summary>
        protected RadTreeNode findNodeByValueRecursive(RadTreeNodeCollection lstNodes, string strValue)
        {
            foreach (RadTreeNode node in lstNodes)
            {
                if (node.Value.Equals(strValue)) return node;
                RadTreeNode founditem = this.findNodeByValueRecursive(node.Nodes, strValue);
                if (founditem != null) return founditem;
            }
            return null;
        }

        /// <summary>
        /// Searches by full path and descends only into nodes whose FullPath is a prefix of the
        /// target, which prunes unrelated branches. Example: for a target made of A, B and C joined
        /// by the tree's separator, node A is entered and a sibling X is skipped.
        /// </summary>
        protected RadTreeNode findNodeByPathRecursive(RadTreeNodeCollection lstNodes, string strPath)
        {
            foreach (RadTreeNode node in lstNodes)
            {
                string strNodePath = node.FullPath;
                if (strNodePath.Equals(strPath)) return node;
                if (strPath.StartsWith(strNodePath))
                {
                    RadTreeNode objFoundNode = this.findNodeByPathRecursive(node.Nodes, strPath);
                    if (objFoundNode != null) return objFoundNode;
                }
            }
            return null;
        }

        //// all operation in thread 2 and triggered from thread 1
        private void enableFileWatcher(bool bEnable)
        {
            //// Ensure this method is invoked on main thread.
            if (this.InvokeRequired)
            {
                // Sets EnableRaisingEvents on every instance's watcher and re-posts itself to the
                // UI thread when called from elsewhere. The polling timer is stopped first and
                // started again only when enabling with files waiting to be polled. Reached from
                // BgwrkrFileSys_ProgressChanged when the worker reports Enabled.
                this.BeginInvoke((MethodInvoker)delegate { this.enableFileWatcher(bEnable); });
                return;
            }

            //// disable watch timer
            this.TmrFileWatch.Stop();

            if (Globals.VerboseLog)
            {
                ErrorLog.Log((bEnable ? "Enable" : "Disable") + " File System Watchers");
            }

            for (int i = 0; i < Globals.NumInstances; i++)
            {
                if (this.m_lstFileSysWatchers[i] != null)
                {
                    this.m_lstFileSysWatchers[i].EnableRaisingEvents = bEnable;
                }
            }

            //// watch any non-system watched files with polling timer
            if (bEnable)
            {
                // The poll list is read under the same lock the polling tick uses.
                lock (this.m_objLockWatchDataFiles)
                {
                    if (this.m_lstNonSysWatchFiles.Count > 0)
                    {
                        this.TmrFileWatch.Start();
                    }
                }
            }
        }

        //// all operations in thread 2 and triggered from thread 2
        private void startFileChangeTimer(string strLogMsg)
        {
            //// Ensure this method is invoked on main thread.
            if (this.InvokeRequired)
            {
                // A WinForms timer is driven from the UI thread, so calls from watcher threads are
                // re-posted with BeginInvoke; the message is used only for the debug log.
                if (Globals.DebugLog && !strLogMsg.IsNullOrEmpty())
                {
                    ErrorLog.LogDebug("Invoking " + strLogMsg + ": FileChange Timer Start");
                }
                this.BeginInvoke((MethodInvoker)delegate { this.startFileChangeTimer(strLogMsg); });
                return;
            }
            this.TmrFileChanged.Start();
        }

        //// all operations in thread 2 and triggered from thread 2
        private void stopFileChangeTimer(string strLogMsg)
        {
            //// Ensure this method is invoked on main thread.
            if (this.InvokeRequired)
            {
                // Watcher handlers call this on entry and startFileChangeTimer on exit; both calls
                // go through BeginInvoke in order, so a burst of events keeps pushing the next
                // dispatch tick back.
                if (Globals.DebugLog && !strLogMsg.IsNullOrEmpty())
                {
                    ErrorLog.LogDebug("Invoking " + strLogMsg + ": FileChange Timer Stop");
                }
                this.BeginInvoke((MethodInvoker)delegate { this.stopFileChangeTimer(strLogMsg); });
                return;
            }
            this.TmrFileChanged.Stop();
        }

        #endregion

        #region XPressII Command Functions
        /// <summary>
        /// Mirrors a source folder tree into a destination: Args[0] is the source and Args[1] the
        /// destination. Destination paths are made by replacing the source root with the
        /// destination root. Missing folders are created, destination files with no source are
        /// deleted, new or newer source files are copied, and destination folders with no source
        /// are deleted last. Single-item failures are logged and counted without stopping; missing
        /// arguments, missing folders or a failed listing return false.
        /// </summary>
        private bool cmdFileSysSyncAll(ArrayList alsArgs)
        {
            string strSrcFolder = string.Empty;
            string strDstFolder = string.Empty;

            if (alsArgs.Count > 0)
            {
                strSrcFolder = (string)alsArgs[0];
            }
            if (alsArgs.Count > 1)
            {
                strDstFolder = (string)alsArgs[1];
            }

            if (strSrcFolder.IsNullOrEmpty())
            {
                ErrorLog.LogError("FileSys - Sync All failed. Reason: Source Folder is not specified.");
                return false;
            }
            if (strDstFolder.IsNullOrEmpty())
            {
                ErrorLog.LogError("FileSys - Sync All failed. Reason: Destination Folder is not specified.");
                return false;
            }

            try
            {
                DirectoryInfo dirSrc = new DirectoryInfo(strSrcFolder);
                if (!dirSrc.Exists)
                {
                    ErrorLog.LogError("FileSys - Sync All failed. Reason: Source Folder not found.");
                    return false;
                }

                DirectoryInfo dirDst = new DirectoryInfo(strDstFolder);
                if (!dirDst.Exists)
                {
                    ErrorLog.LogError("FileSys - Sync All failed. Reason: Destination Folder not found.");
                    return false;
                }

                //// get list of subfolders for both src and dst
                DirectoryInfo[] arrSrcFolders = dirSrc.GetDirectories("*", SearchOption.AllDirectories);
                List<DirectoryInfo> lstSrcFolders = new List<DirectoryInfo>();
                lstSrcFolders.AddRange(arrSrcFolders);
                DirectoryInfo[] arrDstFolders = dirDst.GetDirectories("*", SearchOption.AllDirectories);
                List<DirectoryInfo> lstDstFolders = new List<DirectoryInfo>();
                lstDstFolders.AddRange(arrDstFolders);

                //// convert src paths into dst paths and find missing folders
                //// remove from dst paths leaving a list of folders to be deleted
                List<string> lstFoldersToCreate = new List<string>();
                // Starts as every destination folder, and each one matched by a source folder is
                // removed, so what remains has no source counterpart. Example: source A and A\B
                // against destination A and C leaves C to delete and adds A\B to create.
                List<DirectoryInfo> lstFoldersToDelete = new List<DirectoryInfo>();
                lstFoldersToDelete.AddRange(lstDstFolders.ToArray());
                string strSrcFolderPath;
                string strDstFolderPath;
                bool bFoundFolder;

                for (int i = 0; i < lstSrcFolders.Count; i++)
                {
                    strSrcFolderPath = lstSrcFolders[i].FullName;
                    strDstFolderPath = Globals.ReplaceFolderInPath(strSrcFolderPath, strSrcFolder, strDstFolder);
                    bFoundFolder = false;
                    for (int j = 0; j < lstFoldersToDelete.Count; j++)
                    {
                        if (lstFoldersToDelete[j].FullName.Equals(strDstFolderPath, StringComparison.OrdinalIgnoreCase))
                        {
                            lstFoldersToDelete.RemoveAt(j);
                            bFoundFolder = true;
                            break;
                        }
                    }
                    if (!bFoundFolder)
                    {
                        lstFoldersToCreate.Add(strDstFolderPath);
                    }
                }

                //// create any folders in dst not in src
                int nFolderCreateFails = 0;
                // Folders are created before copying, so copied files have somewhere to go.
                for (int i = 0; i < lstFoldersToCreate.Count; i++)
                {
                    try
                    {
                        Globals.CreateFolder(lstFoldersToCreate[i], false);
                        if (Globals.VerboseLog)
                        {
                            ErrorLog.Log("FileSys - Sync All Created Folder '" + lstFoldersToCreate[i] + "'");
                        }
                    }
                    catch (Exception exc)
                    {
                        nFolderCreateFails++;

                        ErrorLog.LogError("FileSys - Sync All Create Folder '" + lstFoldersToCreate[i] + "' failed. Reason: " + exc.Message);
                    }
                }

                //// get file list of all src files
                FileInfo[] arrSrcFiles = dirSrc.GetFiles("*", SearchOption.AllDirectories);
                List<FileInfo> lstSrcFiles = new List<FileInfo>();
                lstSrcFiles.AddRange(arrSrcFiles);

                //// get file list of all dst files including converting src paths into dst paths
                List<FileInfo> lstDstFiles = new List<FileInfo>();
                // Destination files are listed from the root, then folder by folder from the
                // subfolder list taken above.
                lstDstFiles.AddRange(dirDst.GetFiles("*", SearchOption.TopDirectoryOnly));
                for (int i = 0; i < lstDstFolders.Count; i++)
                {
                    FileInfo[] arrDstFiles = lstDstFolders[i].GetFiles("*", SearchOption.TopDirectoryOnly);
                    lstDstFiles.AddRange(arrDstFiles);
                }

                //// scan file list of all src files converting paths to dst and 
                //// remove from dst path leaving a list of files to delete
                //// 
                //// create a second list of src files that are newer than dst
                List<FileCopy> lstFilesToCopy = new List<FileCopy>();
                string strDstFile;
                // bFoundFolder is reused here to mean the file needs copying: true when no
                // destination file matches, otherwise true only if the source was written later.
                // Example: a source written at 10:05 against a destination written at 10:00 is
                // copied, and equal times are skipped. Each matched destination file is removed,
                // so lstDstFiles ends as the files to delete.
                for (int i = 0; i < lstSrcFiles.Count; i++)
                {
                    FileInfo objSrcFile = lstSrcFiles[i];
                    strDstFile = Globals.ReplaceFolderInPath(objSrcFile.FullName, strSrcFolder, strDstFolder);
                    bFoundFolder = true;
                    for (int j = 0; j < lstDstFiles.Count; j++)
                    {
                        if (lstDstFiles[j].FullName.Equals(strDstFile, StringComparison.OrdinalIgnoreCase))
                        {
                            bFoundFolder = (lstSrcFiles[i].LastWriteTime > lstDstFiles[j].LastWriteTime);
                            lstDstFiles.RemoveAt(j);
                            break;
                        }
                    }
                    if (bFoundFolder)
                    {
                        lstFilesToCopy.Add(new FileCopy(objSrcFile, strDstFile));
                    }
                }

                //// delete files
                int nFilesDeleteFails = 0;
                // Stale destination files are deleted before the copies run.
                for (int i = 0; i < lstDstFiles.Count; i++)
                {
                    try
                    {
                        lstDstFiles[i].Delete();
                        if (Globals.VerboseLog)
                        {
                            ErrorLog.Log("FileSys - Sync All Deleted file '" + lstDstFiles[i].FullName + "'");
                        }
                    }
                    catch (Exception exc)
                    {
                        nFilesDeleteFails++;

                        ErrorLog.LogError("FileSys - Sync All Delete file '" + lstDstFiles[i].FullName + "' failed. Reason: " + exc.Message);
                    }
                }

                //// copy files
                int nFilesCopyFails = 0;
                for (int i = 0; i < lstFilesToCopy.Count; i++)
                {
                    try
                    {
                        lstFilesToCopy[i].CopyTo();
                        if (Globals.VerboseLog)
                        {
                            ErrorLog.Log("FileSys - Sync All Copied file '" + lstFilesToCopy[i].SrcFile.FullName + "' to '" + lstFilesToCopy[i].DstFile + "'");
                        }
                    }
                    catch (Exception exc)
                    {
                        nFilesCopyFails++;

                        ErrorLog.LogError("FileSys - Sync All Copy file '" + lstFilesToCopy[i].SrcFile.FullName + "' to '" + lstFilesToCopy[i].DstFile + "' failed. Reason: " + exc.Message);
                    }
                }

                //// delete folder
                int nFolderDeleteFails = 0;
                for (int i = 0; i < lstFoldersToDelete.Count; i++)
                {
                    try
                    {
                        Globals.DeleteFolder(lstFoldersToDelete[i].FullName);
                        if (Globals.VerboseLog)
                        {
                            ErrorLog.Log("FileSys - Sync All Deleted folder '" + lstFoldersToDelete[i].FullName + "'");
                        }
                    }
                    catch (Exception exc)
                    {
                        nFolderDeleteFails++;

                        ErrorLog.LogError("FileSys - Sync All Delete folder '" + lstFoldersToDelete[i].FullName + "' failed. Reason: " + exc.Message);
                    }
                }

                //// log summary
                string strSummary = "FileSys - Sync All: Created ";
                // A count reads 'x of y' only when some items failed; 5 folders to create with 1
                // failure gives 'Created 4 of 5 folders'. The summary is logged only with verbose
                // logging on.
                if (nFolderCreateFails > 0)
                {
                    strSummary += (lstFoldersToCreate.Count - nFolderCreateFails).ToString() + " of ";
                }
                strSummary += lstFoldersToCreate.Count.ToString() + " folders; Deleted ";
                if (nFolderDeleteFails > 0)
                {
                    strSummary += (lstFoldersToDelete.Count - nFolderDeleteFails).ToString() + " of ";
                }
                strSummary += lstFoldersToDelete.Count.ToString() + " folders; Copied ";
                if (nFilesCopyFails > 0)
                {
                    strSummary += (lstFilesToCopy.Count - nFilesCopyFails).ToString() + " of ";
                }
                strSummary += lstFilesToCopy.Count.ToString() + " files; Deleted ";
                if (nFilesDeleteFails > 0)
                {
                    strSummary += (lstDstFiles.Count - nFilesDeleteFails).ToString() + " of ";
                }
                strSummary += lstDstFiles.Count.ToString() + " files.";

                if (Globals.VerboseLog)
                {
                    ErrorLog.Log(strSummary);
                }

                return true;
            }
            catch (Exception exc)
            {
                ErrorLog.LogError("FileSys - Sync All '" + strSrcFolder + "' to '" + strDstFolder + "' failed. Reason: " + exc.Message);
            }

            return false;
        }

        /// <summary>
        /// A rename is processed as a create for the new path: the file under its new name is
        /// imported into the bin.
        /// </summary>
        private bool cmdFileSysRename(ArrayList alsArgs)
        {
            return this.cmdFileSysCreate(alsArgs);
        }

        /// <summary>
        /// Imports a new file into the bin queued with it. Args[0] is the path, Args[1] the
        /// instance number and Args[3] the BinInfo; a missing path or bin returns false without
        /// touching the database. The borrowed instance is returned before the instance box is
        /// written. Returns false only for a critical failure or an exception.
        /// </summary>
        private bool cmdFileSysCreate(ArrayList alsArgs)
        {
            int nInstNum = 0;
            string strSrcFile = string.Empty;
            BinInfo objBin = null;

            if (alsArgs.Count > 0)
            {
                strSrcFile = (string)alsArgs[0];
            }
            if (alsArgs.Count > 1)
            {
                nInstNum = (int)alsArgs[1];
            }
            if (alsArgs.Count > 3)
            {
                objBin = (BinInfo)alsArgs[3];
            }

            string strBin = (objBin != null ? objBin.Name : "<None>");

            if (Globals.DebugLog)
            {
                ErrorLog.LogDebug(string.Format("Instance #{0} FileSysCreate: Src='{1}' Bin='{2}'", nInstNum, strSrcFile, strBin));
            }

            if (strSrcFile.IsNullOrEmpty() || objBin == null)
            {
                return false;
            }

            DbPoolInst objDbInst = Globals.DbInstMgr.GetDbInst(true, "ImportMedia");

            if (objDbInst == null)
            {
                ErrorLog.LogError(string.Format("Instance #{0} FileSysCreate: Unable to import media. Reason: Db Instance not available.", nInstNum));
                return false;
            }

            bool bFailed = false;
            ActionResult ar = ActionResult.Failed;

            try
            {
                ar = this.importMedia(objBin, strSrcFile, objDbInst);
                // Only CriticalFail or a thrown exception counts as failure. Every other result
                // takes the non-failure path, but the delete-after-import step below skips a file
                // whose import Failed or was Cancelled.
                if (ar == ActionResult.CriticalFail)
                {
                    bFailed = true;
                }
                else if (ar == ActionResult.Success)
                {
                    this.addLogMsg("Media File '" + strSrcFile + "' imported into Bin '" + strBin + "'.", nInstNum);
                }
            }
            catch (Exception exc)
            {
                bFailed = true;
                ErrorLog.LogError(string.Format("Instance #{0} FileSysCreate: '{1}' failed. Reason: ", nInstNum, strSrcFile) + exc.Message);
            }

            if (objDbInst != null)
            {
                Globals.DbInstMgr.FreeDbInst(objDbInst);
            }

            if (bFailed)
            {
                this.addLogMsg("Failed to import Media '" + strSrcFile + "' into Bin '" + strBin + "'.", nInstNum);
            }
            else
            {
                // With DeleteFileAfterEventProcessed set, FileSysWatcher_Deleted ignores the
                // resulting delete event, so removing the source here does not queue a removal
                // from the bin. An exception from the delete is swallowed, which leaves the file
                // in place without a log line.
                if (Globals.DeleteFileAfterEventProcessed && ar != ActionResult.Failed && ar != ActionResult.Cancelled)
                {
                    try
                    {
                        File.Delete(strSrcFile);
                        this.addLogMsg("Media File '" + strSrcFile + "' deleted after import.", nInstNum);
                    }
                    catch { }
                }
            }

            return !bFailed;
        }

        /// <summary>
        /// Removes from the queued bin the media that matches a deleted file, using the same
        /// argument layout as cmdFileSysCreate. Only a critical failure or an exception counts as
        /// failure; other non-success results are neither logged to the instance box nor reported
        /// as failed. There is no delete-after step.
        /// </summary>
        private bool cmdFileSysDelete(ArrayList alsArgs)
        {
            int nInstNum = 0;
            string strSrcFile = string.Empty;
            BinInfo objBin = null;

            if (alsArgs.Count > 0)
            {
                strSrcFile = (string)alsArgs[0];
            }
            if (alsArgs.Count > 1)
            {
                nInstNum = (int)alsArgs[1];
            }
            if (alsArgs.Count > 3)
            {
                objBin = (BinInfo)alsArgs[3];
            }

            string strBin = (objBin != null ? objBin.Name : "<None>");

            if (Globals.DebugLog)
            {
                ErrorLog.LogDebug(string.Format("Instance #{0} FileSysDelete: Src='{1}' Bin='{2}'", nInstNum, strSrcFile, strBin));
            }

            if (strSrcFile.IsNullOrEmpty() || objBin == null)
            {
                return false;
            }

            DbPoolInst objDbInst = Globals.DbInstMgr.GetDbInst(true, "DeleteMedia");

            if (objDbInst == null)
            {
                ErrorLog.LogError(string.Format("Instance #{0} FileSysDelete: Unable to delete media. Reason: Db Instance not available.", nInstNum));
                return false;
            }

            bool bFailed = false;

            try
            {
                ActionResult ar = this.deleteMedia(objBin, strSrcFile, objDbInst);
                if (ar == ActionResult.CriticalFail)
                {
                    bFailed = true;
                }
                else if (ar == ActionResult.Success)
                {
                    this.addLogMsg("Media File '" + strSrcFile + "' deleted from Bin '" + strBin + "'.", nInstNum);
                }
            }
            catch (Exception exc)
            {
                bFailed = true;
                ErrorLog.LogError(string.Format("Instance #{0} FileSysDelete: '{1}' failed. Reason: ", nInstNum, strSrcFile) + exc.Message);
            }

            if (objDbInst != null)
            {
                Globals.DbInstMgr.FreeDbInst(objDbInst);
            }

            if (bFailed)
            {
                this.addLogMsg("Failed to delete Media '" + strSrcFile + "' from Bin '" + strBin + "'.", nInstNum);
            }

            return !bFailed;
        }

        /// <summary>
        /// Handles a changed file by importing it again into the queued bin through importMedia.
        /// Otherwise it follows cmdFileSysCreate, including the optional source delete after an
        /// import that neither failed nor was cancelled.
        /// </summary>
        private bool cmdFileSysCopy(ArrayList alsArgs)
        {
            int nInstNum = 0;
            string strSrcFile = string.Empty;
            BinInfo objBin = null;

            if (alsArgs.Count > 0)
            {
                strSrcFile = (string)alsArgs[0];
            }
            if (alsArgs.Count > 1)
            {
                nInstNum = (int)alsArgs[1];
            }
            if (alsArgs.Count > 3)
            {
                objBin = (BinInfo)alsArgs[3];
            }

            string strBin = (objBin != null ? objBin.Name : "<None>");

            if (Globals.DebugLog)
            {
                ErrorLog.LogDebug(string.Format("Instance #{0} FileSysCopy: Src='{1}' Bin='{2}'", nInstNum, strSrcFile, strBin));
            }

            if (strSrcFile.IsNullOrEmpty() || objBin == null)
            {
                return false;
            }

            DbPoolInst objDbInst = Globals.DbInstMgr.GetDbInst(true, "UpdateMedia");

            if (objDbInst == null)
            {
                ErrorLog.LogError(string.Format("Instance #{0} FileSysCopy: Unable to update media. Reason: Db Instance not available.", nInstNum));
                return false;
            }

            bool bFailed = false;
            ActionResult ar = ActionResult.Failed;

            try
            {
                ar = this.importMedia(objBin, strSrcFile, objDbInst);
                if (ar == ActionResult.CriticalFail)
                {
                    bFailed = true;
                }
                else if (ar == ActionResult.Success)
                {
                    this.addLogMsg("Media File '" + strSrcFile + "' updated in Bin '" + strBin + "'.", nInstNum);
                }
            }
            catch (Exception exc)
            {
                bFailed = true;
                ErrorLog.LogError(string.Format("Instance #{0} FileSysCopy: '{1}' failed. Reason: ", nInstNum, strSrcFile) + exc.Message);
            }

            if (objDbInst != null)
            {
                Globals.DbInstMgr.FreeDbInst(objDbInst);
            }

            if (bFailed)
            {
                this.addLogMsg("Failed to import Media '" + strSrcFile + "' into Bin '" + strBin + "'.", nInstNum);
            }
            else
            {
                if (Globals.DeleteFileAfterEventProcessed && ar != ActionResult.Failed && ar != ActionResult.Cancelled)
                {
                    try
                    {
                        File.Delete(strSrcFile);
                        this.addLogMsg("Media File '" + strSrcFile + "' deleted after import.", nInstNum);
                    }
                    catch { }
                }
            }

            return !bFailed;
        }

        #endregion

        #region File Watching
        /// <summary>
        /// Background loop on the worker thread. It reports Started, marks itself ready for
        /// TmrInit_Tick, and until cancellation asks the engine for the next command, passing the
        /// sleep state by reference. Commands run one at a time: create, rename and copy import
        /// media, delete removes it, and sync mirrors folders. CmdFinished runs only when the
        /// handler returns; a thrown exception is logged and the command is not marked finished.
        /// With nothing to do, it sleeps 100 ms unless the form is closing.
        /// </summary>
        private void BgwrkrFileSys_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = (BackgroundWorker)sender;

            //// signal workers to watch file system if enabled
            bool bSleepUntil = false;
            long nWakeUpTick = 0;

            this.m_bFileSysWorkerStopped = false;

            worker.ReportProgress((int)ProgressOps.Started);

            this.m_bFileSysWorkerReady = true;

            //// worker is ready to go so start polling for work
            while (!worker.CancellationPending)
            {
                XPrCmd objXPrCmd = Globals.FileSysCmdEng.GetNextCmd(ref bSleepUntil, ref nWakeUpTick, "FileSysCmdEng");
                if (objXPrCmd != null && objXPrCmd.Type != XPrCmdType.None)
                {
                    try
                    {
                        switch (objXPrCmd.Type)
                        {
                            case XPrCmdType.FileSysDelete: this.cmdFileSysDelete(objXPrCmd.Args); break;
                            case XPrCmdType.FileSysCreate: this.cmdFileSysCreate(objXPrCmd.Args); break;
                            case XPrCmdType.FileSysCopy: this.cmdFileSysCopy(objXPrCmd.Args); break;
                            case XPrCmdType.FileSysRename: this.cmdFileSysRename(objXPrCmd.Args); break;
                            case XPrCmdType.FileSysSyncAll: this.cmdFileSysSyncAll(objXPrCmd.Args); break;
                            default: break;
                        }
                        //// command is completed
                        Globals.FileSysCmdEng.CmdFinished(objXPrCmd);
                    }
                    catch (Exception exc)
                    {
                        ErrorLog.LogError(string.Format("Exception occurred while attempting the {0} command. Reason: ", objXPrCmd.Type) + exc.Message);
                    }
                }
                else
                {
                    if (!Globals.IsClosing)
                    {
                        Thread.Sleep(100);
                    }
                }
            }

            // Read by FormMain_FormClosing, which stops waiting once this is set.
            this.m_bFileSysWorkerStopped = true;
        }

        /// <summary>
        /// This event is invoked when a worker thread attempts to post progress back
        /// to this thread.
        /// </summary>
        private void BgwrkrFileSys_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Runs on the UI thread. Started needs no action; Enabled carries a bool in UserState
            // and switches all watchers through enableFileWatcher. Other values are ignored.
            switch ((ProgressOps)e.ProgressPercentage)
            {
                case ProgressOps.Started:
                    break;

                case ProgressOps.Enabled:
                    this.enableFileWatcher((bool)e.UserState);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Polls files that are not covered by a watcher. Each file whose last write time is newer
        /// than its stored stamp gets the new stamp; if its path is already pending, only that
        /// entry's stamp is refreshed, pushing its dispatch back, and otherwise a new entry is
        /// queued. The timer stops at the start of each pass and restarts only at the end of a pass
        /// with files to poll, so passes never overlap; an exception leaves it stopped until
        /// enableFileWatcher starts it again.
        /// </summary>
        private void TmrFileWatch_Tick(object sender, EventArgs e)
        {
            this.TmrFileWatch.Stop();
            try
            {
                lock (this.m_objLockWatchDataFiles)
                {
                    if (this.m_lstNonSysWatchFiles.Count > 0)
                    {
                        for (int i = 0; i < this.m_lstNonSysWatchFiles.Count; i++)
                        {
                            FileChangedNotifier objFileChanged = this.m_lstNonSysWatchFiles[i];

                            DateTime dtTimeStamp = File.GetLastWriteTime(objFileChanged.File);
                            if (dtTimeStamp > objFileChanged.ChangedStamp)
                            {
                                objFileChanged.ChangedStamp = dtTimeStamp;
                                bool bDirty = false;
                                for (int j = 0; j < this.m_lstFileChanges.Count; j++)
                                {
                                    if (this.m_lstFileChanges[j].File.Equals(objFileChanged.File, StringComparison.OrdinalIgnoreCase))
                                    {
                                        bDirty = true;
                                        //// just update the timestamp in the current events queue
                                        this.m_lstFileChanges[j].ChangedStamp = dtTimeStamp;
                                        break;
                                    }
                                }
                                if (!bDirty)
                                {
                                    if (Globals.VerboseLog)
                                    {
                                        ErrorLog.Log("FileWatcher non-system watched file changed: '" + objFileChanged.File + "'");
                                    }
                                    this.m_lstFileChanges.Add(new FileChangedNotifier(objFileChanged));
                                }
                            }
                        }
                        this.TmrFileWatch.Start();
                        if (this.m_lstFileChanges.Count > 0)
                        {
                            this.startFileChangeTimer("TmrFileWatch_Tick - FileChange Count=" + this.m_lstFileChanges.Count.ToString());
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                ErrorLog.LogError("Exception caught in TmrFileWatch. Reason: " + exc.Message);
                if (exc.InnerException != null && !exc.InnerException.Message.IsNullOrEmpty())
                {
                    ErrorLog.LogError("Inner Exception: " + exc.InnerException.Message);
                }
            }
        }

        /// <summary>
        /// Dispatcher for pending changes. Under the lock, each entry whose last stamp is at least
        /// 300 ms old is sent to Globals.FileSysCmdEng with its type, path, instance, hub and bin,
        /// then removed, while younger entries stay. Example: entries stamped 450 ms and 120 ms ago
        /// send the first and keep the second. The timer restarts while anything remains, so a file
        /// still being written waits until its events stop for 300 ms.
        /// </summary>
        private void TmrFileChanged_Tick(object sender, EventArgs e)
        {
            this.TmrFileChanged.Stop();
            if (Globals.DebugLog)
            {
                ErrorLog.LogDebug("TmrFileChanged_Tick: Timer Stopped");
            }
            try
            {
                lock (this.m_objLockWatchDataFiles)
                {
                    TimeSpan tsTimePassed;
                    DateTime dtTimeNow = DateTime.Now;

                    int i = 0;
                    // The index advances only when nothing was removed, since RemoveAt shifts the
                    // next entry into slot i.
                    while (i < this.m_lstFileChanges.Count)
                    {
                        tsTimePassed = new TimeSpan(dtTimeNow.Ticks - this.m_lstFileChanges[i].ChangedStamp.Ticks);
                        if (tsTimePassed.TotalMilliseconds >= 300.0)
                        {
                            FileChangedNotifier objFileChanged = this.m_lstFileChanges[i];
                            Globals.FileSysCmdEng.SendXPrCmd(objFileChanged.CmdType, objFileChanged.File, objFileChanged.InstNum, objFileChanged.Hub, objFileChanged.Bin);
                            this.m_lstFileChanges.RemoveAt(i);
                        }
                        else
                        {
                            i++;
                        }
                    }
                    if (this.m_lstFileChanges.Count > 0)
                    {
                        this.TmrFileChanged.Start();
                        if (Globals.DebugLog)
                        {
                            ErrorLog.LogDebug(string.Format("TmrFileChanged_Tick: Timer Started. FileChange Count={0}", this.m_lstFileChanges.Count));
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                ErrorLog.LogError("Exception caught in TmrFileChanged. Reason: " + exc.Message);
                if (exc.InnerException != null && !exc.InnerException.Message.IsNullOrEmpty())
                {
                    ErrorLog.LogError("Inner Exception: " + exc.InnerException.Message);
                }
            }
        }

        /// <summary>
        /// Handles a rename for one instance. If the watched folder itself was renamed, the watcher
        /// is pointed at the new path. Otherwise the new name must have an allowed extension. A
        /// pending rename entry for the new path gets a fresh stamp, or is dropped when
        /// IgnoreFileEventRename is set, and pending entries of other types for that path are left
        /// alone. With no pending rename, a new entry records the old and new paths unless renames
        /// are ignored.
        /// </summary>
        private void FileSysWatcher_Renamed(object sender, RenamedEventArgs e)
        {
            FileSystemWatcher objFileSysWatcher = sender as FileSystemWatcher;
            int nInstNum = this.findFileSysWatcherInstanceNum(objFileSysWatcher);

            //// file was renamed so check if file name is known in the change list
            //// if so then reset time otherwise add to list to process after a short delay

            if (nInstNum < 1)
            {
                return;
            }

            // Stopping the dispatch timer on entry and restarting it on exit keeps pending entries
            // waiting while this event updates them.
            this.stopFileChangeTimer("Instance #" + nInstNum + ": FileSysWatcher_Renamed");

            try
            {
                //// check to see if a file or folder was renamed
                bool bIsDir = Directory.Exists(e.FullPath);

                // Directory.Exists is checked on the new path; renamed subfolders other than the
                // watch folder fall through to the extension check and are ignored there unless
                // the folder name ends in an allowed extension.
                lock (this.m_objLockWatchDataFiles)
                {
                    //// special check for when the user renames the watched folder
                    if (bIsDir && e.OldFullPath.Equals(Globals.LstWatchFolders[nInstNum - 1], StringComparison.OrdinalIgnoreCase))
                    {
                        ErrorLog.LogWarning(string.Format("Instance #{0}: Watch Folder is renamed to '{1}'!", nInstNum, e.FullPath));

                        // Events are off while Path changes and then back on, so the same watcher
                        // follows the renamed folder.
                        objFileSysWatcher.EnableRaisingEvents = false;
                        objFileSysWatcher.Path = e.FullPath;
                        objFileSysWatcher.EnableRaisingEvents = true;
                    }
                    else if (!this.isFileExtAllowed(e.FullPath, Globals.LstAllowedFileExts[nInstNum-1]))
                    {
                        this.addLogMsg("File Renamed (Ignored - extension not allowed): '" + e.FullPath + "'", nInstNum);
                        ErrorLog.Log(string.Format("Instance #{0}: File Renamed ignored - '{1}'. Reason: Extension not allowed.", nInstNum, e.FullPath));
                    }
                    else
                    {
                        bool bWasDirty = false;
                        FileChangedNotifier objFileChanged = null;
                        for (int i = 0; i < this.m_lstFileChanges.Count; i++)
                        {
                            //// find any matching files in change list
                            if (this.m_lstFileChanges[i].File.Equals(e.FullPath, StringComparison.OrdinalIgnoreCase))
                            {
                                objFileChanged = this.m_lstFileChanges[i];
                                if (objFileChanged.CmdType == XPrCmdType.FileSysRename)
                                {
                                    //// renamed passed file under same name
                                    objFileChanged.ChangedStamp = DateTime.Now;
                                    bWasDirty = true;
                                    if (Globals.IgnoreFileEventRename)
                                    {
                                        this.m_lstFileChanges.RemoveAt(i);    //// remove event as is irrelevant now
                                        this.addLogMsg("File Renamed (Ignored): " + objFileChanged.File, nInstNum);
                                        ErrorLog.Log(string.Format("Instance #{0}: File Renamed ignored - '{1}'. Reason: Ignore File Rename Event set.", nInstNum, objFileChanged.File));
                                    }
                                    else
                                    {
                                        this.addLogMsg("File Renamed: " + objFileChanged.File, nInstNum);
                                        ErrorLog.Log(string.Format("Instance #{0}: File Renamed - '{1}'.", nInstNum, objFileChanged.File));
                                    }
                                    break;
                                }
                            }
                        }
                        if (!bWasDirty)
                        {
                            if (!Globals.IgnoreFileEventRename)
                            {
                                if (Globals.VerboseLog)
                                {
                                    ErrorLog.Log(string.Format("Instance #{0}: FileSysWatcher_Renamed - '{1}' to '{2}' added to changed list", nInstNum, e.OldFullPath, e.FullPath));
                                }
                                // The bin is captured now, so the command imports into the bin
                                // that was selected when the event arrived.
                                objFileChanged = new FileChangedNotifier(e.FullPath, XPrCmdType.FileSysRename) { InstNum = nInstNum, Bin = Globals.LstBinsSelected[nInstNum - 1] };
                                objFileChanged.OldFile = e.OldFullPath;
                                this.m_lstFileChanges.Add(objFileChanged);
                                this.addLogMsg("File Renamed: '" + e.OldFullPath + "' to '" + e.FullPath + "'", nInstNum);
                                ErrorLog.Log(string.Format("Instance #{0}: File Renamed - '{1}'.", nInstNum, objFileChanged.File));
                            }
                            else
                            {
                                this.addLogMsg("File Renamed (Ignored): '" + e.OldFullPath + "' to '" + e.FullPath + "'", nInstNum);
                                ErrorLog.Log(string.Format("Instance #{0}: File Renamed ignored - '{1}' to '{2}'. Reason: Ignore File Rename Event set.", nInstNum, e.OldFullPath, e.FullPath));
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                ErrorLog.LogError(string.Format("Instance #{0}: Exception caught in FileSysWatcher_Renamed. Reason: ", nInstNum) + exc.Message);

                if (exc.InnerException != null && !exc.InnerException.Message.IsNullOrEmpty())
                {
                    ErrorLog.LogError("Inner Exception: " + exc.InnerException.Message);
                }
            }

            // Restarts the dispatch interval that was stopped on entry when changes are still
            // pending.
            if (this.m_lstFileChanges.Count > 0)
            {
                this.startFileChangeTimer("Instance #" + nInstNum + ": FileSysWatcher_Renamed - FileChange Count=" + this.m_lstFileChanges.Count.ToString());
            }
        }

        //// files or folders get created - create happens before rename and change events for same effect
        private void FileSysWatcher_Created(object sender, FileSystemEventArgs e)
        {
            // Queues an import for a new file with an allowed extension. A pending entry of
            // another type for the same path is turned into a create with a fresh stamp, so a
            // change or rename seen before the create collapses into one import; otherwise a new
            // create entry is added with the instance's current bin. Created folders go through
            // the same extension check.
            FileSystemWatcher objFileSysWatcher = sender as FileSystemWatcher;
            int nInstNum = this.findFileSysWatcherInstanceNum(objFileSysWatcher);

            //// file was created so check if file name is known in the change list
            //// if so then reset time otherwise add to list to process after a short delay

            if (nInstNum < 1)
            {
                return;
            }

            this.stopFileChangeTimer("Instance #" + nInstNum + ": FileSysWatcher_Created");

            try
            {
                bool bWasDirty = false;

                lock (this.m_objLockWatchDataFiles)
                {
                    if (!this.isFileExtAllowed(e.FullPath, Globals.LstAllowedFileExts[nInstNum-1]))
                    {
                        this.addLogMsg("File Created (Ignored - extension not allowed): '" + e.FullPath + "'", nInstNum);
                        ErrorLog.Log(string.Format("Instance #{0}: File Created ignored - '{1}'. Reason: Extension not allowed.", nInstNum, e.FullPath));
                    }
                    else
                    {
                        for (int i = 0; i < this.m_lstFileChanges.Count; i++)
                        {
                            //// find any matching files in change list and update the timestamp and type
                            if (this.m_lstFileChanges[i].File.Equals(e.FullPath, StringComparison.OrdinalIgnoreCase) && this.m_lstFileChanges[i].CmdType != XPrCmdType.FileSysCreate)
                            {
                                this.m_lstFileChanges[i].CmdType = XPrCmdType.FileSysCreate;
                                this.m_lstFileChanges[i].ChangedStamp = DateTime.Now;
                                bWasDirty = true;
                                this.addLogMsg("File Created: " + this.m_lstFileChanges[i].File, nInstNum);
                                break;
                            }
                        }
                        if (!bWasDirty)
                        {
                            if (Globals.VerboseLog)
                            {
                                ErrorLog.Log(string.Format("Instance #{0}: FileSysWatcher_Created - '{1}' added to changed list", nInstNum, e.FullPath));
                            }
                            FileChangedNotifier objFileChanged = new FileChangedNotifier(e.FullPath, XPrCmdType.FileSysCreate) { InstNum = nInstNum, Bin = Globals.LstBinsSelected[nInstNum - 1] };
                            this.m_lstFileChanges.Add(objFileChanged);
                            this.addLogMsg("File Created: " + objFileChanged.File, nInstNum);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                ErrorLog.LogError(string.Format("Instance #{0}: Exception caught in FileSysWatcher_Created. Reason: ", nInstNum) + exc.Message);

                if (exc.InnerException != null && !exc.InnerException.Message.IsNullOrEmpty())
                {
                    ErrorLog.LogError("Inner Exception: " + exc.InnerException.Message);
                }
            }

            if (this.m_lstFileChanges.Count > 0)
            {
                this.startFileChangeTimer("Instance #" + nInstNum + ": FileSysWatcher_Created - FileChange Count=" + this.m_lstFileChanges.Count.ToString());
            }
        }

        /// <summary>
        /// Handles a deleted file with an allowed extension. When DeleteFileAfterEventProcessed or
        /// IgnoreFileEventDelete is set, a pending entry for the path is dropped and no delete is
        /// queued, so the deletions made by cmdFileSysCreate and cmdFileSysCopy after an import do
        /// not remove the media just imported. Otherwise a pending entry becomes a delete with a
        /// fresh stamp, or a new delete entry is added.
        /// </summary>
        private void FileSysWatcher_Deleted(object sender, FileSystemEventArgs e)
        {
            FileSystemWatcher objFileSysWatcher = sender as FileSystemWatcher;
            int nInstNum = this.findFileSysWatcherInstanceNum(objFileSysWatcher);

            //// file was deleted so check if file name is known in the change list
            //// if so then reset time otherwise add to list to process after a short delay

            if (nInstNum < 1)
            {
                return;
            }

            this.stopFileChangeTimer("Instance #" + nInstNum + ": FileSysWatcher_Deleted");

            try
            {
                bool bWasDirty = false;

                lock (this.m_objLockWatchDataFiles)
                {
                    FileChangedNotifier objFileChanged = null;
                    if (!this.isFileExtAllowed(e.FullPath, Globals.LstAllowedFileExts[nInstNum - 1]))
                    {
                        this.addLogMsg("File Deleted (Ignored - extension not allowed): '" + e.FullPath + "'", nInstNum);
                        ErrorLog.Log(string.Format("Instance #{0}: File Deleted ignored - '{1}'. Reason: Extension not allowed.", nInstNum, e.FullPath));
                    }
                    else
                    {
                        for (int i = 0; i < this.m_lstFileChanges.Count; i++)
                        {
                            //// find any matching files in change list and update the timestamp and type
                            if (this.m_lstFileChanges[i].File.Equals(e.FullPath, StringComparison.OrdinalIgnoreCase))
                            {
                                objFileChanged = this.m_lstFileChanges[i];
                                bWasDirty = true;
                                //// remove the event if we are not going to import it and not 
                                //// already planning to delete it if we were importing it
                                if (Globals.DeleteFileAfterEventProcessed || Globals.IgnoreFileEventDelete)
                                {
                                    // Example: with either setting on, a file created and deleted
                                    // within 300 ms loses its pending create here, so it is never
                                    // imported.
                                    this.m_lstFileChanges.RemoveAt(i);    //// remove event as is irrelevant now
                                    this.addLogMsg("File Delete (Ignored): " + objFileChanged.File, nInstNum);
                                    ErrorLog.Log(string.Format("Instance #{0}: File Deleted ignored - '{1}'. Reason: Ignore File Event Delete set.", nInstNum, objFileChanged.File));
                                }
                                else
                                {
                                    // An entry that is already a delete keeps its original stamp.
                                    if (objFileChanged.CmdType != XPrCmdType.FileSysDelete)
                                    {
                                        objFileChanged.CmdType = XPrCmdType.FileSysDelete;
                                        objFileChanged.ChangedStamp = DateTime.Now;
                                        this.addLogMsg("File Deleted: " + objFileChanged.File, nInstNum);
                                    }
                                }
                                break;
                            }
                        }
                        if (!bWasDirty)
                        {
                            if (!Globals.DeleteFileAfterEventProcessed && !Globals.IgnoreFileEventDelete)
                            {
                                if (Globals.VerboseLog)
                                {
                                    ErrorLog.Log(string.Format("Instance #{0}: FileSysWatcher_Deleted - '{1}' added to changed list", nInstNum, e.FullPath));
                                }
                                objFileChanged = new FileChangedNotifier(e.FullPath, XPrCmdType.FileSysDelete) { InstNum = nInstNum, Bin = Globals.LstBinsSelected[nInstNum - 1] };
                                this.m_lstFileChanges.Add(objFileChanged);
                                this.addLogMsg("File Deleted: " + objFileChanged.File, nInstNum);
                            }
                            else
                            {
                                this.addLogMsg("File Delete (Ignored): " + e.FullPath, nInstNum);
                                ErrorLog.Log(string.Format("Instance #{0}: File Deleted ignored - '{1}'. Reason: Ignore File Event Delete set.", nInstNum, e.FullPath));
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                ErrorLog.LogError(string.Format("Instance #{0}: Exception caught in FileSysWatcher_Deleted. Reason: ", nInstNum) + exc.Message);

                if (exc.InnerException != null && !exc.InnerException.Message.IsNullOrEmpty())
                {
                    ErrorLog.LogError("Inner Exception: " + exc.InnerException.Message);
                }
            }

            if (this.m_lstFileChanges.Count > 0)
            {
                this.startFileChangeTimer("Instance #" + nInstNum + ": FileSysWatcher_Deleted - FileChange Count=" + this.m_lstFileChanges.Count.ToString());
            }
        }

        //// files or folders get changed
        //// only one event is triggered for a change so there is no way of knowing where the file came from
        private void FileSysWatcher_Changed(object sender, FileSystemEventArgs e)
        {
            // Queues an update for a changed file, while folder changes only restart the dispatch
            // timer. The event's ChangeType picks the command: Deleted gives delete, Created gives
            // create and Changed gives copy. A pending create stays a create unless the event is a
            // delete, a pending rename takes the event's command, and any other pending entry
            // keeps its type; all of them get a fresh stamp. With no pending entry, a copy entry
            // is added. Example: a file created and then written several times stays one create,
            // imported once its events stop.
            FileSystemWatcher objFileSysWatcher = sender as FileSystemWatcher;
            int nInstNum = this.findFileSysWatcherInstanceNum(objFileSysWatcher);

            //// file was changed so check if file name is known in the change list
            //// if so then reset time otherwise add to list to process after a short delay
            //// 
            //// folder changes are ignored

            if (nInstNum < 1)
            {
                return;
            }

            this.stopFileChangeTimer("Instance #" + nInstNum + ": FileSysWatcher_Changed");

            try
            {
                bool bWasDirty = false;

                // Folder changes return here, after restarting the dispatch interval that was
                // stopped on entry if changes are pending.
                if (Directory.Exists(e.FullPath))
                {
                    if (this.m_lstFileChanges.Count > 0)
                    {
                        this.startFileChangeTimer("Instance #" + nInstNum + ": FileSysWatcher_Changed - FileChange Count=" + this.m_lstFileChanges.Count.ToString());
                    }
                    return;
                }

                XPrCmdType xpCmd = XPrCmdType.None;

                if (e.ChangeType == WatcherChangeTypes.Deleted)
                {
                    xpCmd = XPrCmdType.FileSysDelete;
                }
                else if (e.ChangeType == WatcherChangeTypes.Created)
                {
                    xpCmd = XPrCmdType.FileSysCreate;
                }
                else if (e.ChangeType == WatcherChangeTypes.Changed)
                {
                    xpCmd = XPrCmdType.FileSysCopy;     //// import copied file to overwrite any existing media or create and import new media
                }

                lock (this.m_objLockWatchDataFiles)
                {
                    FileChangedNotifier objFileChanged = null;
                    if (!this.isFileExtAllowed(e.FullPath, Globals.LstAllowedFileExts[nInstNum - 1]))
                    {
                        this.addLogMsg("File Changed (Ignored - extension not allowed): '" + e.FullPath + "'", nInstNum);
                        ErrorLog.Log(string.Format("Instance #{0}: File Changed ignored - '{1}'. Reason: Extension not allowed.", nInstNum, e.FullPath));
                    }
                    else
                    {
                        for (int i = 0; i < this.m_lstFileChanges.Count; i++)
                        {
                            //// find any matching files in change list
                            if (this.m_lstFileChanges[i].File.Equals(e.FullPath, StringComparison.OrdinalIgnoreCase))
                            {
                                bWasDirty = true;
                                objFileChanged = this.m_lstFileChanges[i];
                                if (this.m_lstFileChanges[i].CmdType == XPrCmdType.FileSysCreate)
                                {
                                    if (xpCmd == XPrCmdType.FileSysDelete)
                                    {
                                        this.m_lstFileChanges[i].CmdType = xpCmd;
                                    }
                                }
                                else if (this.m_lstFileChanges[i].CmdType == XPrCmdType.FileSysRename)
                                {
                                    // Clearing the flag sends a pending rename to the branch that
                                    // replaces its command with the one chosen above.
                                    bWasDirty = false;
                                }
                                if (bWasDirty)
                                {
                                    this.m_lstFileChanges[i].ChangedStamp = DateTime.Now;
                                    break;
                                }
                                else
                                {
                                    this.m_lstFileChanges[i].ChangedStamp = DateTime.Now;
                                    this.m_lstFileChanges[i].CmdType = xpCmd;
                                    bWasDirty = true;
                                    break;
                                }
                            }
                        }
                        if (!bWasDirty)
                        {
                            if (Globals.VerboseLog)
                            {
                                ErrorLog.Log(string.Format("Instance #{0}: FileSysWatcher_Changed - '{1}' add to changed list", nInstNum, e.FullPath));
                            }
                            // New entries are always copies, whatever the ChangeType.
                            objFileChanged = new FileChangedNotifier(e.FullPath, XPrCmdType.FileSysCopy) { InstNum = nInstNum, Bin = Globals.LstBinsSelected[nInstNum - 1] };
                            this.m_lstFileChanges.Add(objFileChanged);
                            this.addLogMsg("File Changed: " + objFileChanged.File, nInstNum);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                ErrorLog.LogError(string.Format("Instance #{0}: Exception caught in FileSysWatcher_Changed. Reason: ", nInstNum) + exc.Message);

                if (exc.InnerException != null && !exc.InnerException.Message.IsNullOrEmpty())
                {
                    ErrorLog.LogError("Inner Exception: " + exc.InnerException.Message);
                }
            }

            if (this.m_lstFileChanges.Count > 0)
            {
                this.startFileChangeTimer("Instance #" + nInstNum + ": FileSysWatcher_Changed - FileChange Count=" + this.m_lstFileChanges.Count.ToString());
            }
        }

        /// <summary>
        /// Logs a watcher error to the error log and to the instance's box, then turns events off
        /// and on to restart that watcher; a failure to restart is logged too. The dispatch timer
        /// stopped on entry is restarted if changes are pending.
        /// </summary>
        private void FileSysWatcher_OnError(object sender, ErrorEventArgs e)
        {
            FileSystemWatcher objFileSysWatcher = sender as FileSystemWatcher;
            int nInstNum = this.findFileSysWatcherInstanceNum(objFileSysWatcher);

            if (nInstNum < 1)
            {
                return;
            }

            this.stopFileChangeTimer("Instance #" + nInstNum + ": FileSysWatcher_OnError");

            Exception exc = e.GetException();

            ErrorLog.LogError(string.Format("Instance #{0}: Exception caught in FileSysWatcher_OnError. Reason: ", nInstNum) + exc.Message);

            if (exc.InnerException != null && !exc.InnerException.Message.IsNullOrEmpty())
            {
                ErrorLog.LogError("Inner Exception: " + exc.InnerException.Message);
            }

            this.addLogMsg("FileSysWatcher Error: " + exc.Message, nInstNum);

            //// Restarts the watcher after an error occurred 
            //// while watching for changes. 
            try
            {
                objFileSysWatcher.EnableRaisingEvents = false;
                objFileSysWatcher.EnableRaisingEvents = true;
            }
            catch (Exception exc2)
            {
                ErrorLog.LogError(string.Format("Instance #{0}: Unable to reset FileSystemWatcher after OnError event. Reason: ", nInstNum) + exc2.Message);

                if (exc2.InnerException != null && !exc2.InnerException.Message.IsNullOrEmpty())
                {
                    ErrorLog.LogError("Inner Exception: " + exc2.InnerException.Message);
                }
            }

            //// watcher restarted so re-enable change timer if events still exist
            if (this.m_lstFileChanges.Count > 0)
            {
                this.startFileChangeTimer("Instance #" + nInstNum + ": FileSysWatcher_OnError - FileChange Count=" + this.m_lstFileChanges.Count.ToString());
            }
        }

        /// <summary>
        /// Imports media into the specified Flow Media Bin.
        /// </summary>
        /// <param name="objImpBin">Flow Media bin object where files are to be imported.</param>
        /// <param name="strFilePath">File to import.</param>
        /// <param name="objDbInst">Db instance to use; one is acquired if not specified.</param>
        /// <returns></returns>
        private ActionResult importMedia(BinInfo objImpBin, string strFilePath, DbPoolInst objDbInst = null)
        {
            // With no instance passed and none free in the pool, it returns CriticalFail, the one
            // result callers treat as failure; a borrowed instance is returned after the import.
            // ExistsAction.Overwrite is passed for media that already exists in the bin. Success
            // and Cancelled are logged here as succeeded and skipped, and other results are
            // returned for the caller to handle.
            ActionResult ar = ActionResult.Failed;

            bool bAlloc = false;

            string strMediaName = Path.GetFileName(strFilePath);

            if (objDbInst == null)
            {
                objDbInst = Globals.DbInstMgr.GetDbInst(true, "ImportMedia");
                if (objDbInst == null)
                {
                    ErrorLog.LogError("Unable to import media file '" + strMediaName + "'. Reason: Db Instance not available.");
                    return ActionResult.CriticalFail;
                }
                bAlloc = true;
            }

            ar = objDbInst.Db.ImportMedia(objImpBin, strFilePath, ExistsAction.Overwrite);

            if (bAlloc)
            {
                Globals.DbInstMgr.FreeDbInst(objDbInst);
            }

            if (ar == ActionResult.Success || ar == ActionResult.Cancelled)
            {
                string strMsgPrefix = "Import media from file '" + strMediaName + "' ";
                if (ar == ActionResult.Success)
                {
                    ErrorLog.Log(strMsgPrefix + "succeeded.");
                }
                else
                {
                    ErrorLog.Log(strMsgPrefix + "skipped.");
                }
            }
            return ar;
        }

        /// <summary>
        /// Deletes media from the specified Flow Media Bin.
        /// </summary>
        /// <param name="objImpBin">Flow Media bin object where files are to be deleted.</param>
        /// <param name="strFilePath">File to delete.</param>
        /// <param name="objDbInst">Db instance to use; one is acquired if not specified.</param>
        /// <returns></returns>
        private ActionResult deleteMedia(BinInfo objImpBin, string strFilePath, DbPoolInst objDbInst = null)
        {
            // Mirrors importMedia: a borrowed instance is returned after use, no free instance
            // gives CriticalFail, and Success or Cancelled is logged as succeeded or skipped.
            ActionResult ar = ActionResult.Failed;

            bool bAlloc = false;

            string strMediaName = Path.GetFileName(strFilePath);

            if (objDbInst == null)
            {
                objDbInst = Globals.DbInstMgr.GetDbInst(true, "DeleteMedia");
                if (objDbInst == null)
                {
                    ErrorLog.LogError("Unable to delete media file '" + strMediaName + "'. Reason: Db Instance not available.");
                    return ActionResult.CriticalFail;
                }
                bAlloc = true;
            }

            ar = objDbInst.Db.DeleteMedia(objImpBin, strFilePath);

            if (bAlloc)
            {
                Globals.DbInstMgr.FreeDbInst(objDbInst);
            }

            if (ar == ActionResult.Success || ar == ActionResult.Cancelled)
            {
                string strMsgPrefix = "Delete media from file '" + strMediaName + "' ";
                if (ar == ActionResult.Success)
                {
                    ErrorLog.Log(strMsgPrefix + "succeeded.");
                }
                else
                {
                    ErrorLog.Log(strMsgPrefix + "skipped.");
                }
            }
            return ar;
        }

        #endregion

        #region IDisposable Support
        /// <summary>
        /// The components container also holds the per-instance timers added by createInstance, so
        /// disposing it releases them.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
    }
}
