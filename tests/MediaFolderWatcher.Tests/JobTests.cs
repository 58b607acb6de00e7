/*
 * Tests the watcher end to end. Each fact writes a settings file through AppSession, opens
 * FormMain against the TestFlow server and works its controls by field name. It then checks the
 * controls, Globals, the settings file, the tab's log text and the media that DBSupport lists for
 * a bin. Dialogs are answered by handlers queued with Ui.OnDialog before the click that opens
 * them. Message boxes are answered with Ui.MessageAnswer and read back from Ui.Messages. File
 * events are awaited by polling with Ui.WaitFor, and most facts write their settings first because
 * all of them share Globals and one settings file.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using MineRia;
using Telerik.WinControls.UI;
using Xunit;

namespace MediaFolderWatcher.Tests
{
    /// <summary>
    /// One test a job of the program, driven through FormMain as a user drives it.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// Used as AppSession's Preferences handler, so the sign-in uses these three values instead
        /// of the ones in the settings file.
        /// </summary>
        private static void answerPrefs(FormPrefs frm, string strUrl, string strUser, string strPassword)
        {
            AppSession.Control<RadTextBox>(frm, "TbxFlowURL").Text = strUrl;
            AppSession.Control<RadTextBox>(frm, "TbxFlowUser").Text = strUser;
            AppSession.Control<RadTextBox>(frm, "TbxFlowPassword").Text = strPassword;
            Ui.Click(AppSession.Control<RadButton>(frm, "BtnOK"));
        }

        /// <summary>
        /// A new DBSupport is queried on every call, so each poll of waitForMedia sees the bin's
        /// current contents; only the bin's ID is needed for the lookup.
        /// </summary>
        private static List<MediaInfo> mediaInBin(int nBinID)
        {
            return new DBSupport().GetMediaItemsForBin(new BinInfo() { ID = nBinID });
        }

        /// <summary>
        /// Settings must already have been written (usually by WriteWatchSettings), because
        /// AppSession writes defaults only when no settings file exists. Start becomes enabled only
        /// after the tab's inputs are judged valid, hence the wait before the click.
        /// </summary>
        private static AppSession startWatching()
        {
            AppSession app = new AppSession();
            RadButton btnStart = app.Control<RadButton>("BtnStart1");
            Assert.True(Ui.WaitFor(() => btnStart.Enabled));
            Ui.Run(() => Ui.Click(btnStart));
            Assert.Contains("Watch Started", app.Log());
            return app;
        }

        /// <summary>
        /// Polls until any item in the bin has that Filename (or, with bPresent false, until none
        /// has), allowing 15000 for slower file events.
        /// </summary>
        private static bool waitForMedia(int nBinID, string strName, bool bPresent = true)
        {
            return Ui.WaitFor(() => mediaInBin(nBinID).Any(m => m.Filename == strName) == bPresent, 15000);
        }

        [Fact]
        public void StartShowsPreferencesAndCancelEndsTheProgram()
        {
            AppSession.WriteSettings();
            string strShownUrl = null;
            // The URL is read before Cancel is pressed, so the check shows that Preferences opened
            // filled from the settings file.
            using (AppSession app = new AppSession(frm =>
            {
                strShownUrl = AppSession.Control<RadTextBox>(frm, "TbxFlowURL").Text;
                Ui.Click(AppSession.Control<RadButton>(frm, "BtnCancel"));
            }))
            {
                Assert.Equal(TestFlow.Url, strShownUrl);
                // The form may close itself after start-up returns, so this waits for it to be
                // disposed or hidden.
                Assert.True(Ui.WaitFor(() => app.Form.IsDisposed || !app.Form.Visible));
            }
        }

        [Fact]
        public void SignInReadsFlowSettingsAndAWrongPasswordEndsTheProgram()
        {
            AppSession.WriteSettings();
            using (AppSession app = new AppSession(frm => answerPrefs(frm, TestFlow.Url, TestFlow.User, TestFlow.Password)))
            {
                Assert.False(app.Form.IsDisposed);
                Assert.Equal("http://" + TestFlow.Url, Globals.FlowURL);
                Assert.Equal(TestFlow.VideoLimit, Globals.MaxVideoSizeAllowed);
                Assert.Equal(TestFlow.ImageLimit, Globals.MaxImageSizeAllowed);
                Assert.Equal(new[] { ".mp4", ".MOV", ".jpg", ".png" }, Globals.AllowedExtList);
                Assert.Equal(".mp4,.mov", Globals.AllowedVideoExts);
                Assert.True(Globals.UserInfo.Valid);
            }
            // A wrong password gives exactly one message, starting with "Invalid password", and
            // the form ends.
            using (AppSession app = new AppSession(frm => answerPrefs(frm, TestFlow.Url, TestFlow.User, "wrong")))
            {
                Assert.True(app.Form.IsDisposed || !app.Form.Visible);
                Assert.StartsWith("Invalid password", Ui.Messages.Single());
            }
        }

        [Fact]
        public void HubsFillTheComboAndAChosenBinIsKept()
        {
            // The saved hub name Beta is matched against the combo's items, giving index 1 of
            // Alpha, Beta.
            AppSession.WriteSettings("Hubs|Hub Name #1|Beta");
            using (AppSession app = new AppSession())
            {
                RadDropDownList cboHub = app.Control<RadDropDownList>("CboHub1");
                Assert.Equal(new object[] { "Alpha", "Beta" }, Ui.Get(() => ((ComboBox)cboHub).Items.Cast<object>().ToArray()));
                Assert.Equal(1, Ui.Get(() => cboHub.SelectedIndex));

                // Choosing Alpha reloads the bin tree; its first root's first child is A2 and
                // there are two roots.
                Ui.Run(() => cboHub.SelectedIndex = 0);
                RadTreeView tvwBins = app.Control<RadTreeView>("TvwBins1");
                RadPopupEditor cboBins = app.Control<RadPopupEditor>("CboBins1");
                RadTreeNode objNode = Ui.Get(() => tvwBins.Nodes.First().Nodes.First());
                Assert.Equal("A2", objNode.Text);
                Assert.Equal(2, Ui.Get(() => tvwBins.Nodes.Count));

                Ui.Run(() =>
                {
                    Ui.Click(cboBins);
                    // The popup is opened first, then the click is delivered by invoking
                    // TreeView's protected OnNodeMouseClick. Invoke dispatches to RadTreeView's
                    // override, which selects the node and raises NodeMouseClick, as a real click
                    // would.
                    typeof(TreeView).GetMethod("OnNodeMouseClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(tvwBins, new object[] { new TreeNodeMouseClickEventArgs(objNode, MouseButtons.Left, 1, 0, 0) });
                });
                Assert.Equal("A2", Ui.Get(() => cboBins.Text));
                Assert.False(Ui.Get(() => cboBins.AssociatedControl.Visible));
                // The click puts A2 in the box, closes the popup and stores bin ID 12 as the first
                // tab's choice.
                Assert.Equal(12, Globals.LstBinsSelected[0].ID);
            }
            using (AppSession app = new AppSession())
            {
                // A new session must restore both the hub (index 0) and the bin (A2, ID 12) from
                // what the first session saved.
                Assert.True(Ui.WaitFor(() => app.Control<RadPopupEditor>("CboBins1").Text == "A2"));
                Assert.Equal(0, Ui.Get(() => app.Control<RadDropDownList>("CboHub1").SelectedIndex));
                Assert.Equal(12, Globals.LstBinsSelected[0].ID);

                // With every pooled Db instance busy, choosing a hub leaves the bin tree empty.
                List<DbPoolInst> lstHeld = new List<DbPoolInst>();
                // Takes pooled Db instances until GetDbInst(false) returns null, so that no
                // instance is free when the hub is changed.
                for (DbPoolInst objHeld; (objHeld = Globals.DbInstMgr.GetDbInst(false)) != null;)
                {
                    lstHeld.Add(objHeld);
                }
                Ui.Run(() => app.Control<RadDropDownList>("CboHub1").SelectedIndex = 1);
                Assert.Equal(0, Ui.Get(() => app.Control<RadTreeView>("TvwBins1").Nodes.Count));
                Assert.Null(Globals.LstBinsSelected[0]);
                // The held instances are handed back so that the rest of the session can get them
                // again.
                lstHeld.ForEach(Globals.DbInstMgr.FreeDbInst);
            }
        }

        [Fact]
        public void FileFiltersSetTheAllowedFilesOnOkOnly()
        {
            AppSession.WriteSettings();
            using (AppSession app = new AppSession())
            {
                RadTextBox tbxAllowed = app.Control<RadTextBox>("TbxAllowedFiles1");
                List<string> lstOffered = null;
                // Records what the dialog offers, selects the first item and the second-to-last
                // one, moves them with BtnSetSelectedExts, then closes the dialog with the given
                // button.
                Action<FormFileFilters, string> actChoose = (frm, strButton) =>
                {
                    RadListView lvwAvail = AppSession.Control<RadListView>(frm, "LvwAvailExts");
                    lstOffered = lvwAvail.Items.Cast<ListViewItem>().Select(i => i.Text).ToList();
                    lvwAvail.Items[0].Selected = true;
                    lvwAvail.Items[lvwAvail.Items.Count - 2].Selected = true;
                    Ui.Click(AppSession.Control<RadButton>(frm, "BtnSetSelectedExts"));
                    Ui.Click(AppSession.Control<RadButton>(frm, strButton));
                };
                Ui.OnDialog<FormFileFilters>(frm => actChoose(frm, "BtnOK"));
                Ui.Run(() => Ui.Click(app.Control<RadButton>("BtnSetAllowedFiles1")));
                // Worked case: four extensions are offered, so items 0 and 2 are picked, giving
                // ".mp4;.jpg" after OK.
                Assert.Equal(new[] { ".mp4", ".MOV", ".jpg", ".png" }, lstOffered);
                Assert.Equal(".mp4;.jpg", Ui.Get(() => tbxAllowed.Text));

                Ui.OnDialog<FormFileFilters>(frm => actChoose(frm, "BtnCancel"));
                Ui.Run(() => Ui.Click(app.Control<RadButton>("BtnSetAllowedFiles1")));
                // Chosen extensions are no longer offered, leaving .MOV and .png. With two items,
                // index 0 and Count-2 both pick .MOV. Cancel then leaves the box and
                // LstAllowedFileExts[0] at .mp4 and .jpg.
                Assert.Equal(new[] { ".MOV", ".png" }, lstOffered);
                Assert.Equal(new[] { ".mp4", ".jpg" }, Globals.LstAllowedFileExts[0]);
                Assert.Equal(".mp4;.jpg", Ui.Get(() => tbxAllowed.Text));
            }
        }

        [Fact]
        public void WatchFolderMustExistAndDifferBetweenTabs()
        {
            AppSession.WriteSettings();
            string strDir = TestFlow.TempDir("watch");
            using (AppSession app = new AppSession())
            {
                // One flag per tab that says whether its watch folder allows Start.
                var lstValid = (List<bool>)TestFlow.Field(app.Form, "m_lstEnableBtnStartForWatchFolders");
                RadTextBox tbxFolder = app.Control<RadTextBox>("TbxWatchFolder1");
                Ui.Run(() => tbxFolder.Text = Path.Combine(strDir, "missing"));
                // A flag that should stay false cannot be waited for, so a fixed pause gives
                // validation time to run before the check.
                Thread.Sleep(1500);
                Assert.False(Ui.Get(() => lstValid[0]));
                Ui.Run(() => tbxFolder.Text = strDir);
                Assert.True(Ui.WaitFor(() => lstValid[0]));

                Ui.Run(() => app.Control<RadMenuItem>("MnuInstNew").PerformClick());
                var lstFolders = (List<RadTextBox>)TestFlow.Field(app.Form, "m_lstTbxWatchFolders");
                // Tab 2 gets the same folder as tab 1; a message names both instances and tab 2's
                // flag stays false.
                Ui.Run(() => lstFolders[1].Text = strDir);
                Assert.True(Ui.WaitFor(() => Ui.Messages.Any(m => m.Contains("Instance #2: Watch Folder is the same as that in Instance #1"))));
                Assert.False(Ui.Get(() => lstValid[1]));
            }
        }

        [Fact]
        public void StartWatchingNeedsAllInputsAndLocksThem()
        {
            string strDir = AppSession.WriteWatchSettings();
            using (AppSession app = new AppSession())
            {
                RadButton btnStart = app.Control<RadButton>("BtnStart1");
                RadTextBox tbxFolder = app.Control<RadTextBox>("TbxWatchFolder1");
                Assert.True(Ui.WaitFor(() => btnStart.Enabled));
                // An empty filter disables Start, and a non-empty one enables it again; both are
                // read at once without waiting.
                Ui.Run(() => app.Control<RadTextBox>("TbxAllowedFiles1").Text = "");
                Assert.False(Ui.Get(() => btnStart.Enabled));
                Ui.Run(() => app.Control<RadTextBox>("TbxAllowedFiles1").Text = ".mp4");
                Assert.True(Ui.Get(() => btnStart.Enabled));

                // One click both starts watching and locks the inputs (read-only folder, disabled
                // hub combo); the second click ends the watch and unlocks them.
                Ui.Run(() => Ui.Click(btnStart));
                Assert.Equal("Stop Watching", Ui.Get(() => btnStart.Text));
                Assert.True(Ui.Get(() => tbxFolder.ReadOnly));
                Assert.False(Ui.Get(() => app.Control<RadDropDownList>("CboHub1").Enabled));
                Assert.Contains("Watch Started", app.Log());

                Ui.Run(() => Ui.Click(btnStart));
                Assert.Equal("Start Watching", Ui.Get(() => btnStart.Text));
                Assert.False(Ui.Get(() => tbxFolder.ReadOnly));
                Assert.Contains("Watch Ended", app.Log());
            }
        }

        [Fact]
        public void NewFilesOfAllowedTypesAreImported()
        {
            string strDir = AppSession.WriteWatchSettings();
            Directory.CreateDirectory(Path.Combine(strDir, "sub"));
            using (AppSession app = startWatching())
            {
                // One byte over the image limit, a disallowed extension, a file with no extension,
                // and an allowed file in a subfolder. Only the last one must reach bin 13 (A3).
                File.WriteAllBytes(Path.Combine(strDir, "big.jpg"), new byte[TestFlow.ImageLimit + 1]);
                File.WriteAllText(Path.Combine(strDir, "notes.txt"), "text");
                File.WriteAllText(Path.Combine(strDir, "noext7"), "text");
                File.WriteAllBytes(Path.Combine(strDir, "sub", "new7.mp4"), new byte[1000]);
                Assert.True(waitForMedia(13, "new7.mp4"));
                Assert.True(Ui.WaitFor(() => app.Log().Contains("new7.mp4' imported into Bin 'A3'")));
                Assert.Contains("File Created (Ignored - extension not allowed)", app.Log());
                // A file without an extension is logged under the same ignored-extension text,
                // with its full path.
                Assert.Contains("File Created (Ignored - extension not allowed): '" + Path.Combine(strDir, "noext7") + "'", app.Log());
                Assert.DoesNotContain(mediaInBin(13), m => m.Name == "big");
            }
        }

        [Fact]
        public void ChangedFilesAreImportedAgain()
        {
            string strDir = AppSession.WriteWatchSettings();
            using (AppSession app = startWatching())
            {
                string strFile = Path.Combine(strDir, "upd8.mp4");
                File.WriteAllBytes(strFile, new byte[500]);
                Assert.True(waitForMedia(13, "upd8.mp4"));
                int nFirstID = mediaInBin(13).Single(m => m.Filename == "upd8.mp4").ID;
                // Appending changes the file so that it is imported again. The new media ID
                // differing from the first shows that the item was replaced rather than kept.
                File.AppendAllText(strFile, "more");
                Assert.True(Ui.WaitFor(() => app.Log().Contains("upd8.mp4' updated in Bin 'A3'"), 15000));
                Assert.NotEqual(nFirstID, mediaInBin(13).Single(m => m.Filename == "upd8.mp4").ID);
            }
        }

        [Fact]
        public void RenamedFilesAreImportedUnderTheNewName()
        {
            string strDir = AppSession.WriteWatchSettings();
            using (AppSession app = startWatching())
            {
                File.WriteAllBytes(Path.Combine(strDir, "old9.mp4"), new byte[500]);
                Assert.True(waitForMedia(13, "old9.mp4"));
                // Mono's File.Move links and unlinks; a user's rename is one rename call, as mv makes it.
                System.Diagnostics.Process.Start("mv", "\"" + Path.Combine(strDir, "old9.mp4") + "\" \"" + Path.Combine(strDir, "new9.mp4") + "\"").WaitForExit();
                Assert.True(waitForMedia(13, "new9.mp4"));
                // The log line starts with the old full path, so the rename was seen as a rename
                // and not as a new file.
                Assert.Contains("File Renamed: '" + Path.Combine(strDir, "old9.mp4"), app.Log());
            }
        }

        [Fact]
        public void DeletedFilesAreRemovedFromTheBin()
        {
            string strDir = AppSession.WriteWatchSettings();
            using (AppSession app = startWatching())
            {
                string strFile = Path.Combine(strDir, "gone10.mp4");
                File.WriteAllBytes(strFile, new byte[500]);
                Assert.True(waitForMedia(13, "gone10.mp4"));
                File.Delete(strFile);
                // Deleting the file must take its media item out of bin 13 and log the deletion
                // against A3.
                Assert.True(waitForMedia(13, "gone10.mp4", false));
                Assert.True(Ui.WaitFor(() => app.Log().Contains("gone10.mp4' deleted from Bin 'A3'")));
            }
        }

        [Fact]
        public void FileActionPreferencesAreKept()
        {
            AppSession.WriteSettings();
            using (AppSession app = new AppSession())
            {
                Ui.OnDialog<FormFilePrefs>(frm =>
                {
                    // The rename box starts unchecked, matching the defaults set by ResetGlobals
                    // and the settings file.
                    Assert.False(AppSession.Control<RadCheckBox>(frm, "ChkIgnoreFileEventRename").Checked);
                    AppSession.Control<RadCheckBox>(frm, "ChkIgnoreFileEventRename").Checked = true;
                    AppSession.Control<RadCheckBox>(frm, "ChkDeleteFileAfterEventProcessed").Checked = true;
                    Ui.Click(AppSession.Control<RadButton>(frm, "BtnOK"));
                });
                Ui.Run(() => app.Control<RadMenuItem>("MenuItemFileActionPrefs").PerformClick());
                Assert.True(Globals.IgnoreFileEventRename);
                Assert.True(Globals.DeleteFileAfterEventProcessed);
                Assert.False(Globals.IgnoreFileEventDelete);
                IniFile iniFile = new IniFile(AppSession.SettingsFile);
                // The choices are stored as the strings "True" under File Actions, and only the
                // two boxes that were ticked change.
                Assert.Equal("True", iniFile.ReadValue("File Actions", "Ignore File Event Rename", ""));
                Assert.Equal("True", iniFile.ReadValue("File Actions", "Delete File After Event Processed", ""));
            }
        }

        [Fact]
        public void InstancesAreAddedRenamedAndClosed()
        {
            AppSession.WriteSettings();
            using (AppSession app = new AppSession())
            {
                RadPageView tabMain = app.Control<RadPageView>("TabMain");
                Ui.Run(() => app.Control<RadMenuItem>("MnuInstNew").PerformClick());
                Assert.Equal(2, Ui.Get(() => tabMain.Pages.Count));
                IniFile iniFile = new IniFile(AppSession.SettingsFile);
                // Adding an instance writes the new count to the settings file at once.
                Assert.Equal("2", iniFile.ReadValue("Setup", "Number of Instances", ""));

                Func<string, string> funcRename = strName => Ui.Get(() =>
                {
                    tabMain.SelectedPage = tabMain.Pages[1];
                    Rectangle rctTab = tabMain.GetTabRect(1);
                    // The double-click is sent five pixels inside tab 2, so RadPageView's handler
                    // finds that tab as the selected one and opens the editor (only if the form
                    // allows editing).
                    typeof(Control).GetMethod("OnMouseDoubleClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(tabMain, new object[] { new MouseEventArgs(MouseButtons.Left, 2, rctTab.X + 5, rctTab.Y + 5, 0) });
                    tabMain.ViewElement.ActiveEditor.Value = strName;
                    tabMain.ViewElement.EndEdit();
                    // If validation refused the value, EndEdit leaves the editor open, and
                    // CancelEdit closes it; after a successful edit it does nothing.
                    tabMain.ViewElement.CancelEdit();
                    return tabMain.Pages[1].Text;
                });
                // An empty label is refused with a message and the tab keeps "Instance #2";
                // "Second" is accepted and saved as Tab Name #2.
                Assert.Equal("Instance #2", funcRename(""));
                Assert.Contains("Page label can't be empty!", Ui.Messages);
                Assert.Equal("Second", funcRename("Second"));
                Assert.Equal("Second", iniFile.ReadValue("Tabs", "Tab Name #2", ""));

                Ui.MessageAnswer = DialogResult.No;
                // Pages.Remove raises PageRemoving first, so the answer to the confirmation
                // decides: No keeps two pages, Yes leaves one and sets NumInstances to 1.
                Ui.Run(() => tabMain.Pages.Remove(tabMain.Pages[1]));
                Assert.Equal(2, Ui.Get(() => tabMain.Pages.Count));
                Ui.MessageAnswer = DialogResult.Yes;
                Ui.Run(() => tabMain.Pages.Remove(tabMain.Pages[1]));
                Assert.Equal(1, Ui.Get(() => tabMain.Pages.Count));
                Assert.Equal(1, Globals.NumInstances);
                Assert.Contains("Are you sure you want to remove Instance 'Second'?", Ui.Messages);
            }
        }

        [Fact]
        public void StartAllStopAllAndStartWatchingOnLaunch()
        {
            AppSession.WriteWatchSettings("Setup|Start Watching All Instances on App Launch|True");
            using (AppSession app = new AppSession())
            {
                RadButton btnStart = app.Control<RadButton>("BtnStart1");
                RadMenuItem mnuOnLaunch = app.Control<RadMenuItem>("MnuInstStartWatchOnLaunch");
                // With the launch flag set in the settings, tab 1 starts watching without a click
                // and the menu item shows as checked.
                Assert.True(Ui.WaitFor(() => btnStart.Text == "Stop Watching"));
                Assert.True(Ui.Get(() => mnuOnLaunch.IsChecked));
                Ui.Run(() => app.Control<RadMenuItem>("MnuInstStopAll").PerformClick());
                Assert.Equal("Start Watching", Ui.Get(() => btnStart.Text));
                Ui.Run(() => app.Control<RadMenuItem>("MnuInstStartAll").PerformClick());
                Assert.Equal("Stop Watching", Ui.Get(() => btnStart.Text));
                // Unchecking the menu item also clears Globals.StartWatchOnAppLaunch.
                Ui.Run(() => mnuOnLaunch.PerformClick());
                Assert.False(Ui.Get(() => mnuOnLaunch.IsChecked));
                Assert.False(Globals.StartWatchOnAppLaunch);
            }
        }

        [Fact]
        public void ChangedPreferencesReloadTheHubsFromTheNewServer()
        {
            // A second server whose hubs Alpha and Beta are renamed Gamma and Delta, so a reload
            // from it is visible in the combo.
            string strOtherUrl = TestFlow.StartServer(TestFlow.DATA.Replace("name='Alpha'", "name='Gamma'").Replace("name='Beta'", "name='Delta'"));
            AppSession.WriteSettings();
            using (AppSession app = new AppSession())
            {
                RadDropDownList cboHub = app.Control<RadDropDownList>("CboHub1");
                Assert.Equal("Alpha", Ui.Get(() => ((ComboBox)cboHub).Items[0]));
                Ui.OnDialog<FormPrefs>(frm => answerPrefs(frm, strOtherUrl, TestFlow.User, TestFlow.Password));
                Ui.Run(() => app.Control<RadMenuItem>("MenuItemFilePrefs").PerformClick());
                Assert.Equal(new object[] { "Gamma", "Delta" }, Ui.Get(() => ((ComboBox)cboHub).Items.Cast<object>().ToArray()));
                Assert.Equal("http://" + strOtherUrl, Globals.FlowURL);

                Ui.OnDialog<FormPrefs>(frm => answerPrefs(frm, strOtherUrl, "other", "pw2"));
                Ui.Run(() => app.Control<RadMenuItem>("MenuItemFilePrefs").PerformClick());
                // After the sign-in with other credentials, the combo holds only one item.
                Assert.Equal(1, Ui.Get(() => cboHub.Items.Count));
            }
        }

        [Fact]
        public void HelpMenuAnswersFromTheLogAndUpdateFiles()
        {
            AppSession.WriteSettings();
            // The update data is read from updates.ini beside the settings; the finally block
            // deletes it so that later facts start without one.
            string strUpdates = Path.Combine(Utilities.BaseCommonAppPath(), "updates.ini");
            using (AppSession app = new AppSession())
            {
                string strProduct = app.Form.ProductName;
                try
                {
                    Func<string, string> funcMenu = strItem =>
                    {
                        Ui.Messages.Clear();
                        Ui.Run(() => app.Control<RadMenuItem>(strItem).PerformClick());
                        return Ui.Messages.SingleOrDefault();
                    };
                    File.Delete(strUpdates);
                    Assert.Contains("is not in the Check for Updates database", funcMenu("MenuItemHelpCheckForUpdates"));
                    Assert.Contains("no release notes available", funcMenu("MenuItemHelpNotes"));
                    IniFile iniFile = new IniFile(strUpdates);
                    iniFile.WriteValue(strProduct, "Version", "999.0");
                    iniFile.WriteValue(strProduct, "InstallerURL", "");
                    // Version 999.0 is newer than the program, so an update is offered; answering
                    // No declines it.
                    Ui.MessageAnswer = DialogResult.No;
                    Assert.StartsWith("Version 999.0 is available", funcMenu("MenuItemHelpCheckForUpdates"));
                    iniFile.WriteValue(strProduct, "Version", "0.1");
                    Assert.EndsWith("is up-to-date", funcMenu("MenuItemHelpCheckForUpdates"));

                    // An entry is logged first so that the file has content to clear.
                    ErrorLog.Log("something to clear");
                    Assert.NotEqual(0, new FileInfo(ErrorLog.CurrentLogFile).Length);
                    Ui.Run(() => app.Control<RadMenuItem>("MenuItemHelpClearLogs").PerformClick());
                    Assert.Equal(0, new FileInfo(ErrorLog.CurrentLogFile).Length);

                    string strAbout = null;
                    Ui.OnDialog<FormAbout>(frm =>
                    {
                        strAbout = AppSession.Control<RadLabel>(frm, "LblProductName").Text;
                        Ui.Click(AppSession.Control<RadButton>(frm, "BtnOK"));
                    });
                    Ui.Run(() => app.Control<RadMenuItem>("MenuItemHelpAbout").PerformClick());
                    Assert.Equal(strProduct, strAbout);
                    Assert.Equal("About " + strProduct + "...", Ui.Get(() => app.Control<RadMenuItem>("MenuItemHelpAbout").Text));
                }
                finally
                {
                    File.Delete(strUpdates);
                }
            }
        }

        [Fact]
        public void ClearMessagesAndExitSavesTheTabs()
        {
            string strDir = AppSession.WriteWatchSettings();
            string strOther = TestFlow.TempDir("other");
            using (AppSession app = startWatching())
            {
                Ui.Run(() => Ui.Click(app.Control<RadButton>("BtnClearMsgs1")));
                Assert.Equal("", app.Log());
                // startWatching left tab 1 watching, so this click stops it, which lets the folder
                // and the filter be edited.
                Ui.Run(() => Ui.Click(app.Control<RadButton>("BtnStart1")));
                Ui.Run(() => app.Control<RadTextBox>("TbxWatchFolder1").Text = strOther);
                Ui.Run(() => app.Control<RadTextBox>("TbxAllowedFiles1").Text = ".jpg");
                Ui.Run(() => app.Control<RadMenuItem>("MenuItemFileExit").PerformClick());
                Assert.True(app.Form.IsDisposed);
                Assert.True((bool)TestFlow.Field(app.Form, "m_bFileSysWorkerStopped"));
            }
            // The values typed after the stop must be what Exit saved for tab 1.
            IniFile iniFile = new IniFile(AppSession.SettingsFile);
            Assert.Equal(strOther, iniFile.ReadValue("Folders", "Watch Folder #1", ""));
            Assert.Equal(".jpg", iniFile.ReadValue("Files", "Filter List #1", ""));
        }

        [Fact]
        public void ASecondStartWhileOneRunsEndsAtOnce()
        {
            AppSession.WriteSettings();
            // No AppSession is used here, so Globals are reset by hand before Program.Main runs.
            AppSession.ResetGlobals();
            MethodInfo objMain = typeof(FormMain).Assembly.GetType("MediaFolderWatcher.Program").GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
            Func<Thread> funcStart = () =>
            {
                Thread objThread = new Thread(() => objMain.Invoke(null, null));
                // Each start runs Program.Main on its own STA thread, as Windows Forms requires.
                objThread.SetApartmentState(ApartmentState.STA);
                objThread.Start();
                return objThread;
            };
            Thread objFirst = funcStart();
            Func<FormPrefs> funcPrefs = () => Application.OpenForms.OfType<FormPrefs>().FirstOrDefault();
            Assert.True(SpinWait.SpinUntil(() => funcPrefs() != null, 10000));

            Thread objSecond = funcStart();
            // The second start must end within 5 s while the first keeps running with a single
            // Preferences form.
            Assert.True(objSecond.Join(5000));
            Assert.True(objFirst.IsAlive);
            Assert.Single(Application.OpenForms.OfType<FormPrefs>());

            FormPrefs frmPrefs = funcPrefs();
            // Cancel is clicked on the form's own thread through Invoke; after it, the first start
            // must end.
            frmPrefs.Invoke((MethodInvoker)(() => Ui.Click(AppSession.Control<RadButton>(frmPrefs, "BtnCancel"))));
            Assert.True(objFirst.Join(10000));
        }

        [Fact]
        public void CreateBinAndListItsMedia()
        {
            // Talks to the server through DBSupport only, with no form and no settings file.
            TestFlow.Use();
            DBSupport objDb = new DBSupport();
            HubInfo objHub = new HubInfo() { ID = 2, Name = "Beta" };
            string strErr = "";
            // Names containing "&" must come back unchanged, and so must the parent ID 21 and the
            // broadcast name.
            Assert.True(objDb.CreateBin(objHub, new BinInfo() { Name = "News & Views", BroadcastName = "N&V", ParentID = 21 }, ref strErr));
            BinInfo objBin = objDb.GetBins(objHub).Single(b => b.Name == "News & Views");
            Assert.Equal(21, objBin.ParentID);
            Assert.Equal("N&V", objBin.BroadcastName);

            string strFile = Path.Combine(TestFlow.TempDir("media"), "pic.png");
            // A real 10x8 PNG is written so that the import can read its size: the bin's only item
            // must report width 10, height 8 and not video.
            using (Bitmap bmp = new Bitmap(10, 8))
            {
                bmp.Save(strFile, System.Drawing.Imaging.ImageFormat.Png);
            }
            Assert.Equal(ActionResult.Success, objDb.ImportMedia(objBin, strFile, ExistsAction.Overwrite));
            MediaInfo objMedia = objDb.GetMediaItemsForBin(objBin).Single();
            Assert.Equal("pic.png", objMedia.Filename);
            Assert.Equal(10, objMedia.Width);
            Assert.Equal(8, objMedia.Height);
            Assert.False(objMedia.IsVideoFile);
        }
    }
}
