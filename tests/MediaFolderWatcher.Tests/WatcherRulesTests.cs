/*
 * Checks how FormMain turns file system watcher events into pending changes and commands, and what
 * the background worker then does with them. The first three tests start the program through
 * AppSession, cancel the worker and wait for the form's stopped flag. They then drive FormMain's
 * private watcher handlers and timer by reflection on the UI thread and read the form's private
 * change list or the command engine directly. The last two let the worker run against TestFlow's
 * server and check the watched folders, the logs and the bin's media items.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Xunit;

namespace MediaFolderWatcher.Tests
{
    /// <summary>
    /// The rules by which FormMain merges the file system's events per path before they become
    /// commands for the worker.
    /// </summary>
    public class WatcherRulesTests
    {
        /// <summary>
        /// Starts the program with the worker stopped, raises the given watcher events on the UI
        /// thread and returns the pending changes as "name:type", with the tab's log.
        /// </summary>
        private static List<string> raiseEvents(AppSession app, string strDir, Action<Action<string, WatcherChangeTypes, string>> actEvents)
        {
            FileSystemWatcher objWatcher = app.Control<FileSystemWatcher>("FileSysWatcher1");
            // The list is read inside Ui.Get below, on the UI thread where the handlers add to it.
            var lstChanges = (List<FileChangedNotifier>)TestFlow.Field(app.Form, "m_lstFileChanges");
            return Ui.Get(() =>
            {
                actEvents((strHandler, eType, strName) =>
                {
                    // A name "old>new" stands for a rename, e.g. "d0.mp4>d.mp4" gives old name
                    // d0.mp4 and new name d.mp4; a name without '>' is used as both.
                    string strOld = strName.Contains('>') ? strName.Split('>')[0] : strName;
                    strName = strName.Split('>').Last();
                    EventArgs args = (eType == WatcherChangeTypes.Renamed) ? new RenamedEventArgs(eType, strDir, strName, strOld) : new FileSystemEventArgs(eType, strDir, strName);
                    // The handler is found by name, e.g. "Created" calls FileSysWatcher_Created,
                    // with the watcher as sender.
                    TestFlow.Call(app.Form, "FileSysWatcher_" + strHandler, objWatcher, args);
                });
                return lstChanges.Select(c => Path.GetFileName(c.File) + ":" + c.CmdType).ToList();
            });
        }

        private static AppSession startWithWorkerStopped(out string strDir)
        {
            strDir = AppSession.WriteWatchSettings();
            AppSession app = new AppSession();
            // The test starts only once the form reports through m_bFileSysWorkerStopped that the
            // worker has stopped.
            Ui.Run(() => app.Control<BackgroundWorker>("BgwrkrFileSys").CancelAsync());
            Assert.True(Ui.WaitFor(() => (bool)TestFlow.Field(app.Form, "m_bFileSysWorkerStopped")));
            return app;
        }

        [Fact]
        public void WatcherEvents_MergeByPath()
        {
            using (AppSession app = startWithWorkerStopped(out string strDir))
            {
                // "sub" is a real directory, so its Changed event below adds no pending entry.
                Directory.CreateDirectory(Path.Combine(strDir, "sub"));
                List<string> lstPending = raiseEvents(app, strDir, raise =>
                {
                    raise("Created", WatcherChangeTypes.Created, "a.mp4");
                    raise("Changed", WatcherChangeTypes.Changed, "a.mp4");
                    raise("Changed", WatcherChangeTypes.Changed, "b.jpg");
                    raise("Created", WatcherChangeTypes.Created, "b.jpg");
                    raise("Created", WatcherChangeTypes.Created, "c.mp4");
                    raise("Deleted", WatcherChangeTypes.Deleted, "c.mp4");
                    raise("Renamed", WatcherChangeTypes.Renamed, "d0.mp4>d.mp4");
                    raise("Renamed", WatcherChangeTypes.Renamed, "e0.mp4>e.mp4");
                    raise("Changed", WatcherChangeTypes.Changed, "e.mp4");
                    raise("Changed", WatcherChangeTypes.Changed, "sub");
                    raise("Created", WatcherChangeTypes.Created, "f.txt");
                });
                // Per path, Created then Changed stays a create, Changed then Created becomes a
                // create, Created then Deleted becomes a delete, a rename stays a rename and a
                // rename then a change becomes a copy; f.txt is only logged because txt is not an
                // allowed format.
                Assert.Equal(new[] { "a.mp4:FileSysCreate", "b.jpg:FileSysCreate", "c.mp4:FileSysDelete", "d.mp4:FileSysRename", "e.mp4:FileSysCopy" }, lstPending);
                Assert.Contains("File Created (Ignored - extension not allowed): '" + Path.Combine(strDir, "f.txt"), app.Log());
            }
        }

        [Fact]
        public void WatcherEvents_IgnoreOptionsDropDeletesAndRenames()
        {
            using (AppSession app = startWithWorkerStopped(out string strDir))
            {
                // Globals are static and shared by all tests, which is why TestFlow's assembly
                // attribute turns off parallel runs.
                Globals.IgnoreFileEventDelete = true;
                Globals.IgnoreFileEventRename = true;
                List<string> lstPending = raiseEvents(app, strDir, raise =>
                {
                    raise("Created", WatcherChangeTypes.Created, "a.mp4");
                    raise("Deleted", WatcherChangeTypes.Deleted, "a.mp4");
                    raise("Deleted", WatcherChangeTypes.Deleted, "b.mp4");
                    raise("Renamed", WatcherChangeTypes.Renamed, "c0.mp4>c.mp4");
                });
                // Even a.mp4's Created is absent once its ignored Delete arrives.
                Assert.Empty(lstPending);
                Assert.Contains("File Delete (Ignored): " + Path.Combine(strDir, "b.mp4"), app.Log());
                Assert.Contains("File Renamed (Ignored)", app.Log());

                Globals.IgnoreFileEventDelete = false;
                Globals.IgnoreFileEventRename = false;
                Globals.DeleteFileAfterEventProcessed = true;
                // With DeleteFileAfterEventProcessed set, a Delete event adds no pending change
                // either.
                Assert.Empty(raiseEvents(app, strDir, raise => raise("Deleted", WatcherChangeTypes.Deleted, "d.mp4")));
            }
        }

        [Fact]
        public void PendingChanges_AreSentOnceSettledFor300ms()
        {
            using (AppSession app = startWithWorkerStopped(out string strDir))
            {
                var lstChanges = (List<FileChangedNotifier>)TestFlow.Field(app.Form, "m_lstFileChanges");
                Ui.Run(() =>
                {
                    // young.mp4 is 100 ms old, under the 300 ms limit, so the tick keeps it;
                    // settled.mp4 is 400 ms old and is sent.
                    lstChanges.Add(new FileChangedNotifier("young.mp4", XPrCmdType.FileSysCreate) { InstNum = 1, ChangedStamp = DateTime.Now.AddMilliseconds(-100) });
                    lstChanges.Add(new FileChangedNotifier("settled.mp4", XPrCmdType.FileSysCopy) { InstNum = 1, Bin = Globals.LstBinsSelected[0], ChangedStamp = DateTime.Now.AddMilliseconds(-400) });
                    TestFlow.Call(app.Form, "TmrFileChanged_Tick", null, EventArgs.Empty);
                });
                bool bSleep = false;
                long nWake = 0;
                // The tick queues exactly one command: the second GetNextCmd below returns null.
                XPrCmd objCmd = Globals.FileSysCmdEng.GetNextCmd(ref bSleep, ref nWake);
                Assert.Equal(XPrCmdType.FileSysCopy, objCmd.Type);
                Assert.Equal("settled.mp4", objCmd.Args[0]);
                Assert.Equal(1, objCmd.Args[1]);
                // The bin is the first selected one; in TestFlow's data, id 13 is A3.
                Assert.Equal(13, ((BinInfo)objCmd.Args[3]).ID);
                Assert.Null(Globals.FileSysCmdEng.GetNextCmd(ref bSleep, ref nWake));
                Assert.Equal("young.mp4", Ui.Get(() => lstChanges.Single().File));
            }
        }

        [Fact]
        public void Worker_DeletesTheSourceAfterImportWhenAsked()
        {
            string strDir = AppSession.WriteWatchSettings("File Actions|Delete File After Event Processed|True");
            using (AppSession app = new AppSession())
            {
                // The start button is waited for until enabled, so that the click is not lost.
                Assert.True(Ui.WaitFor(() => app.Control<Telerik.WinControls.UI.RadButton>("BtnStart1").Enabled));
                Ui.Run(() => Ui.Click(app.Control<Telerik.WinControls.UI.RadButton>("BtnStart1")));
                string strFile = Path.Combine(strDir, "once.mp4");
                // 300 bytes are far under the 500000-byte video limit, so the import succeeds.
                File.WriteAllBytes(strFile, new byte[300]);
                Assert.True(Ui.WaitFor(() => app.Log().Contains("once.mp4' deleted after import."), 15000));
                Assert.False(File.Exists(strFile));
                // A one-second pause before the server's bin contents are read.
                System.Threading.Thread.Sleep(1000);
                Assert.Contains(new DBSupport().GetMediaItemsForBin(new BinInfo() { ID = 13 }), m => m.Filename == "once.mp4");

                // A file that the bin refuses is kept, both when created and when changed.
                string strBig = Path.Combine(strDir, "big.mp4");
                Func<int, bool> funcRefused = nTimes =>
                {
                    using (StreamReader sr = new StreamReader(new FileStream(MineRia.ErrorLog.CurrentLogFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                    {
                        // Splitting the error log on the refusal message gives one more piece than
                        // the number of refusals, so one refusal gives 2 pieces and funcRefused(1)
                        // holds.
                        return sr.ReadToEnd().Split(new[] { strBig + "' failed. Reason: Video file is too big." }, StringSplitOptions.None).Length > nTimes;
                    }
                };
                // 500001 bytes, one byte over the video limit, so the bin refuses the file.
                File.WriteAllBytes(strBig, new byte[TestFlow.VideoLimit + 1]);
                Assert.True(Ui.WaitFor(() => funcRefused(1), 15000));
                // WaitFor returning false means the file still exists after a second.
                Assert.False(Ui.WaitFor(() => !File.Exists(strBig), 1000));
                // Appending raises a change, which must be refused a second time.
                File.AppendAllText(strBig, "more");
                Assert.True(Ui.WaitFor(() => funcRefused(2), 15000));
                Assert.False(Ui.WaitFor(() => !File.Exists(strBig), 1000));
            }
        }

        [Fact]
        public void Worker_SyncAllDeletesWhatTheSourceLacksAndKeepsNewerFiles()
        {
            string strSrc = TestFlow.TempDir("src");
            string strDst = TestFlow.TempDir("dst");
            File.WriteAllText(Path.Combine(strSrc, "a.mp4"), "a");
            File.WriteAllText(Path.Combine(strDst, "a.mp4"), "newer");
            // The destination's a.mp4 is dated an hour ahead, so the sync counts it as newer and
            // keeps it.
            File.SetLastWriteTime(Path.Combine(strDst, "a.mp4"), DateTime.Now.AddHours(1));
            File.WriteAllText(Path.Combine(strDst, "old.mp4"), "old");
            Directory.CreateDirectory(Path.Combine(strDst, "gone"));
            // No watch settings are written here; the sync command is sent directly.
            AppSession.WriteSettings();
            using (AppSession app = new AppSession())
            {
                Globals.FileSysCmdEng.SendXPrCmd(XPrCmdType.FileSysSyncAll, strSrc, strDst);
                // The removal of the directory "gone" is taken as the sign that the sync has run;
                // the file checks follow after the session is disposed.
                Assert.True(Ui.WaitFor(() => !Directory.Exists(Path.Combine(strDst, "gone"))));
            }
            Assert.Equal("newer", File.ReadAllText(Path.Combine(strDst, "a.mp4")));
            Assert.False(File.Exists(Path.Combine(strDst, "old.mp4")));
        }
    }
}
