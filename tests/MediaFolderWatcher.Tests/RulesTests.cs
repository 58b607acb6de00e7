/*
 * Unit tests for the timed command queue, the database instance pool, the saved preferences and
 * path helpers, enum description lookups, display properties and the media service client. Engine
 * tests put commands in and read back what the engine hands out, through drain. Tests that change
 * Globals take a snapshot with saveGlobals first and restore it in finally, so later tests see the
 * original settings. Tests that call DBSupport run TestFlow.Use first. They force request failures
 * by pointing MediaServiceURL at deadServiceUrl.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using MineRia;
using Xunit;
using static MediaFolderWatcher.ActionResult;
using static MediaFolderWatcher.ExistsAction;
using static MediaFolderWatcher.XPrCmdType;

namespace MediaFolderWatcher.Tests
{
    public class RulesTests
    {
        /// <summary>
        /// One second in DateTime ticks, which are 100 ns each, so 3600 * SEC is one hour.
        /// </summary>
        private const long SEC = 10000000;

        /// <summary>
        /// Only First has a Description, so lookups by description and by name can be told apart.
        /// No member has the value 0, so default(Sample) marks "no match".
        /// </summary>
        private enum Sample
        {
            [Description("first one")]
            First = 1,
            Second = 2
        }

        /// <summary>
        /// Hands out nCount commands and records each Type, or null when GetNextCmd gives nothing.
        /// A null in the result means nothing was ready at that call. bSleep and nWake start as not
        /// sleeping and zero, and the same locals are passed to every call.
        /// </summary>
        private static XPrCmdType?[] drain(XPrCmdEngine objEng, int nCount)
        {
            bool bSleep = false;
            long nWake = 0;
            XPrCmdType?[] arrTypes = new XPrCmdType?[nCount];
            for (int ii = 0; ii < nCount; ii++)
            {
                arrTypes[ii] = objEng.GetNextCmd(ref bSleep, ref nWake)?.Type;
            }
            return arrTypes;
        }

        // Saves all settable Globals fields; the action puts them back.
        private static Action saveGlobals()
        {
            // Const fields cannot be set and readonly ones are left out, so only fields that
            // SetValue can write are captured. Values are captured when this runs. List fields are
            // restored by reference, so a test that swaps in a new list is undone, but edits made
            // in place to the saved list are not.
            FieldInfo[] arrFields = typeof(Globals).GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => !f.IsLiteral && !f.IsInitOnly).ToArray();
            object[] arrValues = arrFields.Select(f => f.GetValue(null)).ToArray();
            return () =>
            {
                for (int ii = 0; ii < arrFields.Length; ii++)
                {
                    arrFields[ii].SetValue(null, arrValues[ii]);
                }
            };
        }

        private static string deadServiceUrl()
        {
            // Builds a URL on a free local port. The DBSupport tests expect requests to this URL
            // to fail as CriticalFail, or to give empty or -1 results.
            return "http://127.0.0.1:" + TestFlow.FreePort() + "/Chameleon/" + Globals.BaseMediaServiceURL;
        }

        [Fact]
        public void XPrCmdEngine_QueueOrder_FifoWithInsertAhead()
        {
            XPrCmdEngine objEng = new XPrCmdEngine();
            objEng.SendXPrCmd(FileSysCreate, "a");
            objEng.SendXPrCmd(FileSysCopy, "b");
            // InsertXPrCmd puts its command at the head, ahead of the two already queued. The
            // fourth call finds the queue empty and gives null.
            objEng.InsertXPrCmd(FileSysDelete, "c");
            Assert.Equal(new XPrCmdType?[] { FileSysDelete, FileSysCreate, FileSysCopy, null }, drain(objEng, 4));
        }

        [Fact]
        public void XPrCmdEngine_TimedCommands_FutureWaitsMostOverdueFirst()
        {
            XPrCmdEngine objEng = new XPrCmdEngine();
            // The one-hour command is not due, so only the plain command comes out and the next
            // call gives null.
            objEng.SendXPrCmdWithExecuteTime(3600 * SEC, FileSysSyncAll);
            objEng.SendXPrCmd(FileSysCreate, "a");
            Assert.Equal(new XPrCmdType?[] { FileSysCreate, null }, drain(objEng, 2));
            // Negative times are already overdue. The command at -20 s comes before the one at -10
            // s, and both come before the untimed Delete that was queued later.
            objEng.SendXPrCmdWithExecuteTime(-10 * SEC, FileSysCopy);
            objEng.SendXPrCmdWithExecuteTime(-20 * SEC, FileSysRename);
            objEng.SendXPrCmd(FileSysDelete, "d");
            Assert.Equal(new XPrCmdType?[] { FileSysRename, FileSysCopy, FileSysDelete, null }, drain(objEng, 4));
        }

        [Fact]
        public void XPrCmdEngine_SleepUntil_HoldsQueueUntilWakeTick()
        {
            XPrCmdEngine objEng = new XPrCmdEngine();
            objEng.SendXPrCmd(FileSysCreate, "a");
            // A SleepUntil with a 5 s argument sits between two ordinary commands.
            objEng.SendXPrCmd(SleepUntil, 5 * SEC);
            objEng.SendXPrCmd(FileSysDelete, "d");
            bool bSleep = true;
            // Sets up an engine that is already asleep, with its wake tick an hour away.
            long nWake = DateTime.Now.Ticks + 3600 * SEC;
            long nWakeSet = nWake;
            // Commands ahead of the SleepUntil still run; it and those behind it wait.
            Assert.Equal(FileSysCreate, objEng.GetNextCmd(ref bSleep, ref nWake).Type);
            // While the wake tick lies ahead, nothing is handed out, and the sleep flag and wake
            // tick stay as they were.
            Assert.Null(objEng.GetNextCmd(ref bSleep, ref nWake));
            Assert.True(bSleep && nWake == nWakeSet);

            // A wake tick in the past ends the sleep. The SleepUntil itself is handed out, the
            // flag is cleared and the wake tick is reset to 0.
            nWake = DateTime.Now.Ticks - 1;
            Assert.Equal(SleepUntil, objEng.GetNextCmd(ref bSleep, ref nWake).Type);
            Assert.False(bSleep);
            Assert.Equal(0, nWake);
            Assert.Equal(FileSysDelete, objEng.GetNextCmd(ref bSleep, ref nWake).Type);
        }

        [Fact]
        public void XPrCmdEngine_SendIfNotExists_RefusesEqualQueuedCommand()
        {
            XPrCmdEngine objEng = new XPrCmdEngine();
            List<int> lstArg = new List<int>();
            // The check compares command type and each argument. Strings and ints match by value,
            // and the same lstArg instance matches itself.
            Assert.True(objEng.SendXPrCmdIfNotExists(FileSysCreate, "a", 1, lstArg));
            Assert.False(objEng.SendXPrCmdIfNotExists(FileSysCreate, "a", 1, lstArg));
            Assert.True(objEng.SendXPrCmdIfNotExists(FileSysCreate, "b", 1, lstArg));
            Assert.True(objEng.SendXPrCmdIfNotExists(FileSysCopy, "a", 1, lstArg));
            // Only three arguments against the queued four, so this is not a match.
            Assert.True(objEng.SendXPrCmdIfNotExists(FileSysCreate, "a", 1));
            // Other objects are compared by reference.
            Assert.True(objEng.SendXPrCmdIfNotExists(FileSysCreate, "a", 1, new List<int>()));
            // A null argument never matches, even null against null.
            Assert.True(objEng.SendXPrCmdIfNotExists(FileSysDelete, (object)null));
            Assert.True(objEng.SendXPrCmdIfNotExists(FileSysDelete, (object)null));

            // The running command is not checked.
            objEng.InsertXPrCmd(FileSysRename, "r");
            // After one drain the Rename is the current command, no longer queued. Sending an
            // equal one is therefore accepted.
            drain(objEng, 1);
            Assert.True(objEng.SendXPrCmdIfNotExists(FileSysRename, "r"));
        }

        [Fact]
        public void XPrCmdEngine_CheckIfExists_SeesCurrentCommandUntilFinished()
        {
            XPrCmdEngine objEng = new XPrCmdEngine();
            // The probe is a separate object. The check matches it by content, not by reference.
            XPrCmd objProbe = new XPrCmd(FileSysCreate, "a");
            objEng.SendXPrCmd(FileSysCreate, "a");
            Assert.True(objEng.CheckXPrCmdIfExists(objProbe));
            drain(objEng, 1);
            // Once handed out, the command is no longer queued. Only the check with the second
            // argument true also looks at the current command.
            Assert.False(objEng.CheckXPrCmdIfExists(objProbe));
            Assert.True(objEng.CheckXPrCmdIfExists(objProbe, true));
            // CmdFinished with a different type leaves the current command in place.
            objEng.CmdFinished(new XPrCmd(FileSysCopy));
            Assert.True(objEng.CheckXPrCmdIfExists(objProbe, true));
            // A finish of the same type clears it, although the finishing command carries no
            // arguments.
            objEng.CmdFinished(new XPrCmd(FileSysCreate));
            Assert.False(objEng.CheckXPrCmdIfExists(objProbe, true));

            // A GetNextCmd that hands out nothing also clears the current command.
            objEng.SendXPrCmd(FileSysCreate, "a");
            // The second call hands out nothing, and that clears the current command too.
            Assert.Equal(new XPrCmdType?[] { FileSysCreate, null }, drain(objEng, 2));
            Assert.False(objEng.CheckXPrCmdIfExists(objProbe, true));
        }

        [Fact]
        public void XPrCmdEngine_DelayIfExists_LaterOnlyAndCapped()
        {
            XPrCmdEngine objEng = new XPrCmdEngine();
            // The queued command is due an hour ahead. nOrg is its first time and the base for the
            // delay cap.
            long nOrg = DateTime.Now.Ticks + 3600 * SEC;
            XPrCmd objQueued = new XPrCmd(FileSysSyncAll, "x") { ExecuteAtTime = nOrg };
            objEng.SendXPrCmd(objQueued);
            // Each call asks the engine to push the queued SyncAll "x" to a new time. The result
            // says whether an equal command was found.
            Func<long, bool> delayTo = nAt => objEng.DelayXPrCmdIfExists(new XPrCmd(FileSysSyncAll, "x") { ExecuteAtTime = nAt });

            // An earlier time is found but does not move the command.
            Assert.True(delayTo(nOrg - SEC));
            Assert.Equal(nOrg, objQueued.ExecuteAtTime);
            // Moved by 9.5 s. ExecuteAtTime changes while OrgExecuteAtTime keeps nOrg.
            Assert.True(delayTo(nOrg + 95 * SEC / 10));
            Assert.Equal(nOrg + 95 * SEC / 10, objQueued.ExecuteAtTime);
            Assert.Equal(nOrg, objQueued.OrgExecuteAtTime);
            // 9.5 s is below the cap, so it still moves, here to exactly MAX_DELAY_TICKS.
            Assert.True(delayTo(nOrg + XPrCmd.MAX_DELAY_TICKS));
            Assert.Equal(nOrg + XPrCmd.MAX_DELAY_TICKS, objQueued.ExecuteAtTime);
            // Moved by MAX_DELAY_TICKS: no further delay, but the command is still reported found.
            Assert.True(delayTo(nOrg + 12 * SEC));
            Assert.Equal(nOrg + XPrCmd.MAX_DELAY_TICKS, objQueued.ExecuteAtTime);
            // Argument "y" differs from the queued "x", so nothing is found.
            Assert.False(objEng.DelayXPrCmdIfExists(new XPrCmd(FileSysSyncAll, "y") { ExecuteAtTime = nOrg + 5 * SEC }));
        }

        [Fact]
        public void XPrCmdEngine_LockOut_DiscardsBehindHeadUntilEnd()
        {
            XPrCmdEngine objEng = new XPrCmdEngine();
            // The lock-out end is a private field, set here through reflection to start and end a
            // lock-out.
            FieldInfo fldLockEnd = typeof(XPrCmdEngine).GetField("m_nCmdLockOutTimeEnd", BindingFlags.Instance | BindingFlags.NonPublic);
            objEng.SendXPrCmd(FileSysCreate, "a");
            objEng.SendXPrCmd(FileSysCopy, "b");
            objEng.SendXPrCmd(FileSysDelete, "c");
            // With the end an hour ahead, the head command still comes out, but the two behind it
            // do not.
            fldLockEnd.SetValue(objEng, DateTime.Now.Ticks + 3600 * SEC);
            Assert.Equal(new XPrCmdType?[] { FileSysCreate, null }, drain(objEng, 2));

            fldLockEnd.SetValue(objEng, DateTime.Now.Ticks - 1);
            // Copy and Delete are sent again after the lock-out. With the end in the past they
            // come out in order.
            objEng.SendXPrCmd(FileSysCopy, "b");
            objEng.SendXPrCmd(FileSysDelete, "c");
            Assert.Equal(new XPrCmdType?[] { FileSysCopy, FileSysDelete }, drain(objEng, 2));
            // An expired lock-out resets its end tick to 0.
            Assert.Equal(0L, (long)fldLockEnd.GetValue(objEng));
        }

        [Fact]
        public void DbInstMgr_Constructor_ClampsPoolSize()
        {
            // Counts the idle instances a new manager creates. Sizes up to 0 become 5, sizes above
            // 10 become 10, and 7 is kept.
            Func<int, int> idleCount = nSize => ((List<DbPoolInst>)TestFlow.Field(new DbInstMgr(nSize), "m_lstDbs")).Count;
            Assert.Equal(5, idleCount(0));
            Assert.Equal(5, idleCount(-3));
            Assert.Equal(7, idleCount(7));
            Assert.Equal(10, idleCount(10));
            Assert.Equal(10, idleCount(25));
        }

        [Fact]
        public void DbInstMgr_GetDbInst_GrowsToMaxAndFreesOnce()
        {
            DbInstMgr objMgr = new DbInstMgr(2);
            // Even with a starting size of 2, the pool lends up to 10 instances before it returns
            // null.
            List<DbPoolInst> lstGot = Enumerable.Range(0, 10).Select(i => objMgr.GetDbInst(false)).ToList();
            Assert.DoesNotContain(null, lstGot);
            Assert.Null(objMgr.GetDbInst(false));

            // Freed twice, still lent once; the oldest idle instance goes out first.
            objMgr.FreeDbInst(lstGot[3]);
            // A second free of the same instance does not add it twice. Idle instances come back
            // out in the order they were freed.
            objMgr.FreeDbInst(lstGot[3]);
            objMgr.FreeDbInst(lstGot[1]);
            Assert.Same(lstGot[3], objMgr.GetDbInst(false));
            Assert.Same(lstGot[1], objMgr.GetDbInst(false));
            Assert.Null(objMgr.GetDbInst(false));
        }

        [Fact]
        public void DbInstMgr_GetDbInstWait_TakesFreedInstanceOrGivesUpAfterFourSeconds()
        {
            DbInstMgr objMgr = new DbInstMgr(10);
            List<DbPoolInst> lstGot = Enumerable.Range(0, 10).Select(i => objMgr.GetDbInst(false)).ToList();
            // Frees one instance after 500 ms from another thread, while the main thread blocks in
            // GetDbInst(true).
            Thread objFreer = new Thread(() => { Thread.Sleep(500); objMgr.FreeDbInst(lstGot[4]); });
            objFreer.Start();
            Assert.Same(lstGot[4], objMgr.GetDbInst(true));
            objFreer.Join();

            Stopwatch objWatch = Stopwatch.StartNew();
            // With all ten lent and none freed, the waiting call gives up with null. The 3.5 to 8
            // s range allows for scheduler delay around the wait of about four seconds.
            Assert.Null(objMgr.GetDbInst(true));
            Assert.InRange(objWatch.Elapsed.TotalSeconds, 3.5, 8.0);
        }

        [Fact]
        public void Globals_Preferences_WriteThenReadRoundTrips()
        {
            // The settings file path is a private static field. Any existing file is backed up as
            // bytes and written back in finally.
            string strIni = (string)typeof(Globals).GetField("SettingsINI", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            byte[] bytesOld = File.Exists(strIni) ? File.ReadAllBytes(strIni) : null;
            Action restore = saveGlobals();
            try
            {
                File.Delete(strIni);
                Globals.VerboseLog = Globals.DebugLog = Globals.StartWatchOnAppLaunch = false;
                Globals.DeleteFileAfterEventProcessed = Globals.IgnoreFileEventDelete = Globals.IgnoreFileEventRename = true;
                Globals.FlowURL = "flow.test/Ch";
                Globals.FlowUser = "u1";
                Globals.FlowPassword = "p1";
                Globals.FlowApiKey = "k1";
                Globals.NumInstances = 2;
                Globals.LstTabNames = new List<string> { "T1", "T2" };
                Globals.LstWatchFolders = new List<string> { "/w1", "/w2" };
                Globals.LstHubSelectedName = new List<string> { "Alpha", "Beta" };
                Globals.LstBinIDsSelected = new List<int> { 11, 22 };
                Globals.LstAllowedFileExts = new List<List<string>> { new List<string> { ".mp4", ".mov" }, new List<string> { ".png" } };
                Globals.WritePreferences();
                // The password and API key are not stored in the file as plain text.
                Assert.NotEqual("p1", new IniFile(strIni).ReadValue("Flow", "Password", ""));
                Assert.NotEqual("k1", new IniFile(strIni).ReadValue("Flow", "API Key", ""));

                // Every value is changed before reading. The asserts below then prove that
                // ReadPreferences loaded the file and did not just keep the values in memory.
                Globals.VerboseLog = Globals.DebugLog = Globals.StartWatchOnAppLaunch = true;
                Globals.DeleteFileAfterEventProcessed = Globals.IgnoreFileEventDelete = Globals.IgnoreFileEventRename = false;
                Globals.FlowURL = Globals.FlowUser = Globals.FlowPassword = Globals.FlowApiKey = "x";
                Globals.NumInstances = 1;
                // GetFields() returns the public fields. Each one named Lst… gets a fresh empty
                // list of its own type.
                foreach (FieldInfo fldList in typeof(Globals).GetFields().Where(f => f.Name.StartsWith("Lst")))
                {
                    fldList.SetValue(null, Activator.CreateInstance(fldList.FieldType));
                }
                Globals.ReadPreferences();

                Assert.Equal(new[] { false, false, true, true, true, false }, new[] { Globals.VerboseLog, Globals.DebugLog, Globals.DeleteFileAfterEventProcessed,
                    Globals.IgnoreFileEventDelete, Globals.IgnoreFileEventRename, Globals.StartWatchOnAppLaunch });
                Assert.Equal(new[] { "flow.test/Ch", "u1", "p1", "k1" }, new[] { Globals.FlowURL, Globals.FlowUser, Globals.FlowPassword, Globals.FlowApiKey });
                Assert.Equal(2, Globals.NumInstances);
                Assert.Equal(new[] { "T1", "T2" }, Globals.LstTabNames);
                Assert.Equal(new[] { "/w1", "/w2" }, Globals.LstWatchFolders);
                Assert.Equal(new[] { "Alpha", "Beta" }, Globals.LstHubSelectedName);
                Assert.Equal(new[] { 11, 22 }, Globals.LstBinIDsSelected);
                // Each inner extension list is compared as the ';'-joined string GetStringFromList
                // makes.
                Assert.Equal(new[] { ".mp4;.mov", ".png" }, Globals.LstAllowedFileExts.Select(Globals.GetStringFromList));
                // Lists not stored in the file are padded to NumInstances.
                Assert.Equal(new HubInfo[] { null, null }, Globals.LstHubSelected);
                Assert.Equal(new BinInfo[] { null, null }, Globals.LstBinsSelected);
            }
            finally
            {
                restore();
                File.Delete(strIni);
                if (bytesOld != null)
                {
                    File.WriteAllBytes(strIni, bytesOld);
                }
            }
        }

        [Fact]
        public void Globals_StringAndPathHelpers()
        {
            Action restore = saveGlobals();
            try
            {
                // Entries are split on ';' and trimmed, and blank ones are dropped. Null gives an
                // empty list.
                Assert.Equal(new[] { ".mp4", ".mov" }, Globals.GetListFromString(" .mp4; ;.mov"));
                Assert.Empty(Globals.GetListFromString(null));
                Assert.Equal(".mp4;.mov", Globals.GetStringFromList(new List<string> { ".mp4", ".mov" }));

                // A separator is added only when neither '\' nor '/' already ends the path.
                Assert.Equal(@"C:\In\", Globals.AppendPathSepChar(@"C:\In"));
                Assert.Equal(@"C:\In\", Globals.AppendPathSepChar(@"C:\In\"));
                Assert.Equal("C:/In/", Globals.AppendPathSepChar("C:/In/"));
                Assert.Null(Globals.AppendPathSepChar(null));
                // Trailing separators of both kinds are removed.
                Assert.Equal(@"C:\In", Globals.TrimPathSepChar(@"C:\In\/"));

                // The folder is replaced only when the path starts with it, with exact case.
                // Otherwise the path comes back unchanged.
                Assert.Equal(@"D:\Out\a.mp4", Globals.ReplaceFolderInPath(@"C:\In\a.mp4", @"C:\In", @"D:\Out"));
                Assert.Equal(@"c:\in\a.mp4", Globals.ReplaceFolderInPath(@"c:\in\a.mp4", @"C:\In", @"D:\Out"));
                Assert.Equal(@"X:\C:\In\a.mp4", Globals.ReplaceFolderInPath(@"X:\C:\In\a.mp4", @"C:\In", @"D:\Out"));

                Globals.FlowURL = "host/Ch";
                // Without an argument the stored FlowURL is used. A trailing '/' is added only
                // when missing.
                Assert.Equal("host/Ch/", Globals.GetFlowUrl());
                Assert.Equal("other/X/", Globals.GetFlowUrl("other/X"));
                Assert.Equal("other/X/", Globals.GetFlowUrl("other/X/"));

                // An empty entry in the list must not admit a file without extension.
                Globals.AllowedVideoExts = ".mp4,.mov,";
                Assert.True(Globals.IsVideoFile("/in/clip.MOV"));
                Assert.False(Globals.IsVideoFile("/in/clip.png"));
                Assert.False(Globals.IsVideoFile("/in/clip"));
            }
            finally
            {
                restore();
            }
        }

        [Fact]
        public void EnumExtensions_DescriptionLookups()
        {
            Assert.Equal("Overwrite", ExistsAction.Overwrite.GetAttributeDescription());
            // A member without a Description gives an empty string, not its name.
            Assert.Equal("first one", Sample.First.GetAttributeDescription());
            Assert.Equal("", Sample.Second.GetAttributeDescription());
            // A member with a Description is found only by that text, not by its name. A member
            // without one is found by its name. No match gives default(Sample).
            Assert.Equal(Sample.First, EnumExtensions.GetValueFromDescription<Sample>("first one"));
            Assert.Equal(default(Sample), EnumExtensions.GetValueFromDescription<Sample>("First"));
            Assert.Equal(Sample.Second, EnumExtensions.GetValueFromDescription<Sample>("Second"));
            Assert.Equal(default(Sample), EnumExtensions.GetValueFromDescription<Sample>("none"));
            // A type that is not an enum throws InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => EnumExtensions.GetValueFromDescription<int>("Second"));
        }

        [Fact]
        public void Classes_DisplayStatusAndDisplayName()
        {
            string[] arrStatus = { "3 - Active", "- x", "Active", "" };
            // A leading "number - " prefix is removed from the status. "- x" has nothing before
            // the dash and stays as it is.
            Assert.Equal(new[] { "Active", "- x", "Active", "" }, arrStatus.Select(s => new FlowUserInfo { Status = s }.DisplayStatus));
            int[] arrIds = { 7, 0, -1 };
            // The count is shown in parentheses only for positive IDs. IDs 0 and -1 show the bare
            // name.
            Assert.Equal(new[] { "News (4)", "News", "News" }, arrIds.Select(n => new BinInfo { ID = n, Name = "News", Count = 4 }.DisplayName));
        }

        [Fact]
        public void DBSupport_ImportAndDelete_ReplyHandling()
        {
            TestFlow.Use();
            Action restore = saveGlobals();
            string strDir = TestFlow.TempDir("rules-import");
            BinInfo objBin = new BinInfo { ID = 22, Name = "B2" };
            DBSupport objDb = new DBSupport();
            try
            {
                string strImage = Path.Combine(strDir, "rules-over.png");
                // A file of exactly ImageLimit bytes is within the image limit.
                File.WriteAllBytes(strImage, new byte[TestFlow.ImageLimit]);
                Assert.Equal(Success, objDb.ImportMedia(objBin, strImage, Overwrite));
                // A second import with Overwrite succeeds and still leaves one item of that name
                // in the bin.
                Assert.Equal(Success, objDb.ImportMedia(objBin, strImage, Overwrite));
                Assert.Single(objDb.GetMediaItemsForBin(objBin), m => m.Filename == "rules-over.png");
                // An import into bin 999 fails.
                Assert.Equal(Failed, objDb.ImportMedia(new BinInfo { ID = 999, Name = "X" }, strImage, Overwrite));
                Assert.Equal(Success, objDb.DeleteMedia(objBin, strImage));
                // Deleting an item that is already gone gives Failed, not CriticalFail.
                Assert.Equal(Failed, objDb.DeleteMedia(objBin, strImage));

                // Server down: requests give CriticalFail, while an image over its limit fails
                // before any request. The same size is fine for a video.
                Globals.MediaServiceURL = deadServiceUrl();
                string strBigImage = Path.Combine(strDir, "rules-big.png");
                string strBigVideo = Path.Combine(strDir, "rules-big.mp4");
                File.WriteAllBytes(strBigImage, new byte[TestFlow.ImageLimit + 1]);
                File.WriteAllBytes(strBigVideo, new byte[TestFlow.ImageLimit + 1]);
                // The image at ImageLimit + 1 bytes is refused as Failed before any request is
                // made. The video of the same size reaches the dead server and gives CriticalFail.
                Assert.Equal(Failed, objDb.ImportMedia(objBin, strBigImage, Overwrite));
                Assert.Equal(CriticalFail, objDb.ImportMedia(objBin, strBigVideo, Overwrite));
                Assert.Equal(CriticalFail, objDb.ImportMedia(objBin, strImage, Overwrite));
                Assert.Equal(CriticalFail, objDb.DeleteMedia(objBin, strImage));
            }
            finally
            {
                restore();
                Directory.Delete(strDir, true);
            }
        }

        [Fact]
        public void DBSupport_ImportMedia_MultiPartStoresWholeFile()
        {
            TestFlow.Use();
            Action restore = saveGlobals();
            string strDir = TestFlow.TempDir("rules-parts");
            string strFile = Path.Combine(strDir, "rules-parts.png");
            BinInfo objBin = new BinInfo { ID = 22, Name = "B2" };
            DBSupport objDb = new DBSupport();
            try
            {
                // Random pixels from a fixed seed keep the PNG from compressing below the 700-byte
                // floor checked next. The same file is produced on every run.
                Random objRnd = new Random(7);
                using (Bitmap objBmp = new Bitmap(19, 13))
                {
                    for (int ii = 0; ii < 19 * 13; ii++)
                    {
                        objBmp.SetPixel(ii % 19, ii / 19, Color.FromArgb(objRnd.Next(256), objRnd.Next(256), objRnd.Next(256)));
                    }
                    objBmp.Save(strFile, ImageFormat.Png);
                }
                // At 700 or more bytes with 300-byte parts, the upload needs at least three parts.
                Assert.InRange(new FileInfo(strFile).Length, 700, TestFlow.ImageLimit);
                Globals.ActionUseParts = true;
                Globals.ActionPartSize = 300;
                Assert.Equal(Success, objDb.ImportMedia(objBin, strFile, Overwrite));
                MediaInfo objMedia = Assert.Single(objDb.GetMediaItemsForBin(objBin), m => m.Filename == "rules-parts.png");
                // The server reads back the 19 × 13 size, so the parts were joined into the whole
                // image.
                Assert.Equal(19, objMedia.Width);
                Assert.Equal(13, objMedia.Height);
            }
            finally
            {
                restore();
                // Removes the uploaded item from the test bin whether or not the asserts passed.
                objDb.DeleteMedia(objBin, strFile);
                Directory.Delete(strDir, true);
            }
        }

        [Fact]
        public void DBSupport_UserBinsAndLimits_ReplyHandling()
        {
            TestFlow.Use();
            Action restore = saveGlobals();
            DBSupport objDb = new DBSupport();
            try
            {
                // A wrong password gives an invalid user, with the reason in DisplayStatus.
                FlowUserInfo objBad = objDb.GetUserInfo(TestFlow.User, "wrong", "");
                Assert.False(objBad.Valid);
                Assert.Equal("Invalid password", objBad.DisplayStatus);
                FlowUserInfo objGood = objDb.GetUserInfo(TestFlow.User, TestFlow.Password, "");
                Assert.True(objGood.Valid);

                HubInfo objBeta = new HubInfo { ID = 2, Name = "Beta" };
                List<BinInfo> lstPlain = objDb.GetBins(objBeta);
                // With the extra entry requested, a pseudo bin with ID 0, ParentID -1 and the
                // given name comes first, followed by the same bins as the plain call.
                List<BinInfo> lstWithNone = objDb.GetBins(objBeta, true, "<None>");
                Assert.Contains(lstPlain, b => b.ID == 22 && b.Name == "B2");
                Assert.DoesNotContain(lstPlain, b => b.ID == 0);
                Assert.Equal(0, lstWithNone[0].ID);
                Assert.Equal(-1, lstWithNone[0].ParentID);
                Assert.Equal("<None>", lstWithNone[0].Name);
                Assert.Equal(lstPlain.Select(b => b.ID), lstWithNone.Skip(1).Select(b => b.ID));
                // An unknown hub gives an empty list, with no pseudo bin added even when one is
                // requested.
                Assert.Empty(objDb.GetBins(new HubInfo { ID = 99 }, true));

                Assert.Equal(TestFlow.VideoLimit, objDb.GetVideoMaxSize());
                Assert.Equal(TestFlow.ImageLimit, objDb.GetImageMaxSize());

                // When the service cannot be reached, GetBins gives an empty list and both size
                // queries give -1.
                Globals.MediaServiceURL = deadServiceUrl();
                Assert.Empty(objDb.GetBins(objBeta, true));
                Assert.Equal(-1, objDb.GetVideoMaxSize());
                Assert.Equal(-1, objDb.GetImageMaxSize());
            }
            finally
            {
                restore();
            }
        }
    }
}
