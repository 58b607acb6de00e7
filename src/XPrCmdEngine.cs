/*
 * Queues XPrCmd objects for a consumer that repeatedly calls GetNextCmd and calls CmdFinished
 * after running a command. Producers append with SendXPrCmd, push to the front with InsertXPrCmd,
 * or add only when no equal command is queued. Timed commands carry an absolute ExecuteAtTime, and
 * DelayXPrCmdIfExists can push a queued timed command later. Every read or change of the queue,
 * the current command and the lockout end happens under the lock on the queue's SyncRoot.
 */
using System;
using System.Collections;
using System.Threading;
using System.Linq;
using MineRia;

namespace MediaFolderWatcher
{
    public class XPrCmdEngine
    {
        private ArrayList m_alsCmds = new ArrayList();
        /// <summary>
        /// The lockout end is a DateTime tick; 0 means no lockout.
        /// </summary>
        private long m_nCmdLockOutTimeEnd;
        /// <summary>
        /// The command last returned by GetNextCmd (null when nothing was picked). CmdFinished
        /// clears it.
        /// </summary>
        private XPrCmd m_curCmd;

        /// <summary>
        /// Commands match when type and argument count match and each argument pair has the same
        /// runtime type. Value types and strings are compared with Equals, and other objects by
        /// reference. A null argument on either side makes them differ, even when both are null.
        /// Boxed ints 5 and 5 match, but two separate ArrayLists with equal contents do not.
        /// </summary>
        private bool areCmdsSame(XPrCmd cmd1, XPrCmd cmd2)
        {
            if (cmd1 == null || cmd2 == null)
            {
                return false;
            }
            if (cmd1.Type == cmd2.Type && cmd1.Args.Count == cmd2.Args.Count)
            {
                for (int ii = 0; ii < cmd1.Args.Count; ii++)
                {
                    if (cmd1.Args[ii] == null || cmd2.Args[ii] == null)
                    {
                        return false;
                    }
                    Type cmd1ArgType = cmd1.Args[ii].GetType();
                    Type cmd2ArgType = cmd2.Args[ii].GetType();
                    if (cmd1ArgType != cmd2ArgType)
                    {
                        return false;
                    }
                    if (cmd1ArgType.IsValueType || cmd1ArgType == typeof(string))
                    {
                        if (!cmd1.Args[ii].Equals(cmd2.Args[ii]))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        if (cmd1.Args[ii] != cmd2.Args[ii])
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
            return false;
        }

        public bool SendXPrCmdIfNotExists(XPrCmdType cmdType, params object[] args)
        {
            XPrCmd newCmd = new XPrCmd(cmdType);
            for (int ii = 0; ii < args.Length; ii++)
            {
                newCmd.Args.Add(args[ii]);
            }

            return SendXPrCmdIfNotExists(newCmd);
        }

        public bool SendXPrCmdIfNotExists(XPrCmd xprCmd)
        {
            // The search and the add run under one lock, so two threads cannot both add the same
            // command. The running command in m_curCmd is not checked. The method returns false
            // when a match is already queued.
            lock (m_alsCmds.SyncRoot)
            {
                foreach (XPrCmd cmd in m_alsCmds)
                {
                    if (areCmdsSame(cmd, xprCmd))
                    {
                        return false;
                    }
                }
                m_alsCmds.Add(xprCmd);
            }

            return true;
        }

        public void SendXPrCmd(XPrCmd xprCmd)
        {
            if (xprCmd == null)
            {
                return;
            }
            lock (m_alsCmds.SyncRoot)
            {
                m_alsCmds.Add(xprCmd);
            }
        }

        public void SendXPrCmd(XPrCmdType cmdType)
        {
            XPrCmd newCmd = new XPrCmd(cmdType);
            SendXPrCmd(newCmd);
        }

        public void SendXPrCmd(XPrCmdType cmdType, params object[] args)
        {
            XPrCmd newCmd = new XPrCmd(cmdType);
            for (int ii = 0; ii < args.Length; ii++)
            {
                newCmd.Args.Add(args[ii]);
            }
            SendXPrCmd(newCmd);
        }

        public XPrCmd GetXprCmdWithExecuteTime(long nExecTicks, XPrCmdType cmdType, params object[] args)
        {
            XPrCmd newCmd = new XPrCmd(cmdType);
            // nExecTicks is relative to now: 10,000,000 means one second from the call. The
            // command is only built here, not queued.
            newCmd.ExecuteAtTime = DateTime.Now.Ticks + nExecTicks;
            for (int ii = 0; ii < args.Length; ii++)
            {
                newCmd.Args.Add(args[ii]);
            }
            return newCmd;
        }

        public void SendXPrCmdWithExecuteTime(long nExecTicks, XPrCmdType cmdType, params object[] args)
        {
            XPrCmd newCmd = GetXprCmdWithExecuteTime(nExecTicks, cmdType, args);
            SendXPrCmd(newCmd);
        }

        public void InsertXPrCmd(XPrCmd xprCmd)
        {
            if (xprCmd == null)
            {
                return;
            }
            lock (m_alsCmds.SyncRoot)
            {
                // Inserting at index 0 puts the command ahead of everything already queued, so it
                // is scanned first in GetNextCmd.
                m_alsCmds.Insert(0, xprCmd);
            }
        }

        public void InsertXPrCmd(XPrCmdType cmdType, params object[] args)
        {
            XPrCmd newCmd = new XPrCmd(cmdType);
            for (int ii = 0; ii < args.Length; ii++)
            {
                newCmd.Args.Add(args[ii]);
            }
            InsertXPrCmd(newCmd);
        }

        public void InsertXPrCmdWithExecuteTime(long nExecTicks, XPrCmdType cmdType, params object[] args)
        {
            XPrCmd newCmd = new XPrCmd(cmdType);
            newCmd.ExecuteAtTime = DateTime.Now.Ticks + nExecTicks;
            for (int ii = 0; ii < args.Length; ii++)
            {
                newCmd.Args.Add(args[ii]);
            }
            InsertXPrCmd(newCmd);
        }

        public void CmdFinished(XPrCmd cmd)
        {
            lock (m_alsCmds.SyncRoot)
            {
                // Only the types are compared, not the arguments, so finishing any command of the
                // same type clears the current one.
                if (m_curCmd != null && cmd != null && cmd.Type == m_curCmd.Type)
                {
                    m_curCmd = null;
                }
            }
        }

        /// <summary>
        /// Called by the consumer loop. bSleepUntil and nWakeUpTick belong to the caller, and this
        /// method only clears them once the wake tick has passed. Nothing changes when the queue is
        /// empty except that m_curCmd becomes null. Returns null when nothing is ready.
        /// </summary>
        public XPrCmd GetNextCmd(ref bool bSleepUntil, ref long nWakeUpTick, string strEngName = "")
        {
            XPrCmd objCmd = null;
            long nCurTick;
            long nTimeToExecute;
            lock (m_alsCmds.SyncRoot)
            {
                if (m_alsCmds.Count > 0)
                {
                    nCurTick = DateTime.Now.Ticks;
                    if (m_nCmdLockOutTimeEnd > 0)
                    {
                        if (nCurTick < m_nCmdLockOutTimeEnd)
                        {
                            // The loop stops at index 1, so the front command survives a lockout.
                            // allowedTimeLockedCmds returns false, so every other queued command
                            // is removed and, with verbose logging on, logged.
                            for (int ii = m_alsCmds.Count - 1; ii > 0; ii--)
                            {
                                var cmd = (XPrCmd)m_alsCmds[ii];
                                if (!allowedTimeLockedCmds(cmd))
                                {
                                    if (Globals.VerboseLog)
                                    {
                                        ErrorLog.Log("CmdLock: Discarded " + cmd.Type.ToString());
                                    }
                                    m_alsCmds.RemoveAt(ii);
                                }
                            }
                        }
                        else
                        {
                            if (Globals.VerboseLog)
                            {
                                ErrorLog.Log("CmdLock ended");
                            }
                            // Once the lockout time has passed, the end tick is reset so later
                            // calls skip this block.
                            m_nCmdLockOutTimeEnd = 0;
                        }
                    }

                    if (bSleepUntil && nCurTick >= nWakeUpTick)
                    {
                        bSleepUntil = false;
                        nWakeUpTick = 0;
                    }

                    int nFoundIndex = -1;
                    long nFoundCmdTimeWait = long.MaxValue;
                    // Finds the timed command with the smallest remaining wait; on a tie, the
                    // earlier one in the queue wins. A negative wait means it is overdue.
                    for (int jj = 0; jj < m_alsCmds.Count; jj++)
                    {
                        var cmd = (XPrCmd)m_alsCmds[jj];
                        if (cmd.ExecuteAtTime > 0)
                        {
                            nTimeToExecute = cmd.ExecuteAtTime - nCurTick;
                            if (nTimeToExecute < nFoundCmdTimeWait)
                            {
                                nFoundCmdTimeWait = nTimeToExecute;
                                nFoundIndex = jj;
                            }
                        }
                    }

                    if (objCmd == null)
                    {
                        // If even the soonest timed command is not yet due, no timed command may
                        // be picked.
                        if (nFoundIndex >= 0 && nFoundCmdTimeWait > 0)
                        {
                            nFoundIndex = -1;
                        }
                        int nCmdIndex = -1;
                        // Takes the first command in queue order that is either untimed or the due
                        // timed command found above. With [A at +2s, B untimed, C at -1s], C is
                        // due but B comes first, so B is returned.
                        for (int ii = 0; ii < m_alsCmds.Count; ii++)
                        {
                            var cmd = (XPrCmd)m_alsCmds[ii];
                            if (cmd.ExecuteAtTime > 0)
                            {
                                if (nFoundIndex == ii)
                                {
                                    nCmdIndex = ii;
                                    break;
                                }
                            }
                            else
                            {
                                nCmdIndex = ii;
                                break;
                            }
                        }
                        if (nCmdIndex >= 0)
                        {
                            objCmd = (XPrCmd)m_alsCmds[nCmdIndex];
                            bool bCmdWaitType = isCmdWaitType(objCmd);
                            // A SleepUntil command is left queued while the caller is already
                            // sleeping, and null is returned instead.
                            if (bSleepUntil && bCmdWaitType)
                            {
                                objCmd = null;
                            }
                            else
                            {
                                m_alsCmds.RemoveAt(nCmdIndex);
                            }
                        }
                    }
                }
                // The result is recorded as the current command even when it is null, which clears
                // any earlier one.
                m_curCmd = objCmd;
            }
            if (Globals.DebugLog && objCmd != null && objCmd.Type != XPrCmdType.Invalid)
            {
                dbgLogCmd(strEngName, objCmd);
            }
            return objCmd;
        }

        public bool CheckXPrCmdIfExists(XPrCmd cmdCheck, bool bCheckCurrentCmd = false)
        {
            bool bFound = false;
            lock (m_alsCmds.SyncRoot)
            {
                // With bCheckCurrentCmd, the command being run counts as a match as well as the
                // queued ones.
                if (bCheckCurrentCmd)
                {
                    if (areCmdsSame(m_curCmd, cmdCheck))
                    {
                        bFound = true;
                    }
                }
                if (!bFound)
                {
                    foreach (XPrCmd cmd in m_alsCmds)
                    {
                        if (areCmdsSame(cmd, cmdCheck))
                        {
                            bFound = true;
                            break;
                        }
                    }
                }
            }
            if (Globals.DebugLog && bFound)
            {
                ErrorLog.LogDebug("CheckXPrCmdIfExists: CmdType " + cmdCheck.Type.ToString() + " ignored as the same cmd was found");
            }
            return bFound;
        }

        /// <summary>
        /// Returns true when an equal command is running (if checked) or queued. cmdCheck itself is
        /// never added. A queued match is moved to cmdCheck's later time, and no earlier time ever
        /// moves it.
        /// </summary>
        public bool DelayXPrCmdIfExists(XPrCmd cmdCheck, bool bCheckCurrentCmd = false)
        {
            bool bFound = false;
            bool bCurCmdInvoked = false;
            long nSchedTick = 0;
            long nNewSchedTick = 0;
            lock (m_alsCmds.SyncRoot)
            {
                if (bCheckCurrentCmd)
                {
                    if (areCmdsSame(m_curCmd, cmdCheck))
                    {
                        bCurCmdInvoked = true;
                        bFound = true;
                    }
                }
                if (!bFound)
                {
                    foreach (XPrCmd cmd in m_alsCmds)
                    {
                        if (areCmdsSame(cmd, cmdCheck))
                        {
                            bFound = true;
                            nSchedTick = cmd.ExecuteAtTime;
                            // A match that is already due at or after cmdCheck's time is left
                            // unchanged.
                            if (cmdCheck.ExecuteAtTime <= cmd.ExecuteAtTime)
                            {
                                break;
                            }
                            bool bModifyCmd = true;
                            if (cmd.IsDelayed)
                            {
                                // Don't delay indefinitely, as the command will then never invoke
                                if (cmd.ExecuteAtTime - cmd.OrgExecuteAtTime >= XPrCmd.MAX_DELAY_TICKS)
                                {
                                    bModifyCmd = false;
                                }
                            }
                            else
                            {
                                cmd.IsDelayed = true;
                                cmd.OrgExecuteAtTime = cmd.ExecuteAtTime;
                            }
                            if (bModifyCmd)
                            {
                                cmd.ExecuteAtTime = cmdCheck.ExecuteAtTime;
                            }
                            nNewSchedTick = cmd.ExecuteAtTime;
                            break;
                        }
                    }
                }
            }
            if (Globals.DebugLog && bFound)
            {
                if (bCurCmdInvoked)
                {
                    ErrorLog.LogDebug("DelayCmdIfExists: CmdType " + cmdCheck.Type.ToString() + " ignored as a similar cmd is currently running");
                }
                else
                {
                    DateTime dtSchedTick = new DateTime(nSchedTick);
                    string strFormat = "HH:mm:ss.fff";
                    // The log line says "delayed" only when the time actually moved. Otherwise,
                    // whether the match was already late enough or had hit the limit, it says
                    // "ignored".
                    if (nNewSchedTick > nSchedTick)
                    {
                        DateTime dtNewSchedTick = new DateTime(nNewSchedTick);
                        ErrorLog.LogDebug("DelayCmdIfExists: CmdType " + cmdCheck.Type.ToString() + " delayed from: " + dtSchedTick.ToString(strFormat) + " to: " + dtNewSchedTick.ToString(strFormat));
                    }
                    else
                    {
                        ErrorLog.LogDebug("DelayCmdIfExists: CmdType " + cmdCheck.Type.ToString() + " ignored as cmd with exec time " + dtSchedTick.ToString(strFormat) + " was found");
                    }
                }
            }
            return bFound;
        }

        public void DbgLogCmd(string strEngName, XPrCmd cmd, string strMsg = null)
        {
            dbgLogCmd(strEngName, cmd, strMsg);
        }

        private void sleepDuration(int nDuration)
        {
            if (nDuration > 0)
            {
                // Each unit is 33.333 ms, and adding 0.4 before truncating rounds values like
                // 99.999 up: 3 gives 100 ms and 1 gives 33 ms. Zero or negative sleeps nothing.
                Thread.Sleep((int)((nDuration * 33.333) + 0.4));
            }
        }

        private void sleepDuration(int nDuration, int nMinDurMillisecs)
        {
            // The computed time is raised to nMinDurMillisecs when it is shorter; 0 units with a
            // minimum of 50 sleeps 50 ms.
            int nDurMilliSecs = (int)((nDuration * 33.333) + 0.4);
            if (nDurMilliSecs < nMinDurMillisecs)
            {
                nDurMilliSecs = nMinDurMillisecs;
            }
            if (nDurMilliSecs > 0)
            {
                Thread.Sleep(nDurMilliSecs);
            }
        }

        private long getSleepDurationInTicks(int nDuration)
        {
            if (nDuration > 0)
            {
                // 1 ms is 10,000 ticks: 3 gives (long)(999,990 + 0.4) = 999,990 ticks.
                return (long)((nDuration * 33.333 * 10000) + 0.4);
            }
            return 0;
        }

        private bool allowedTimeLockedCmds(XPrCmd objCmd)
        {
            // Returning false means no queued command is exempt from the lockout pruning in
            // GetNextCmd.
            return false;
        }

        private bool isCmdWaitType(XPrCmd objCmd)
        {
            return objCmd.Type == XPrCmdType.SleepUntil;
        }

        private long getCmdSleepToTick(ArrayList alsArgs)
        {
            long nTargetTick = 0;

            if (alsArgs != null && alsArgs.Count > 0)
            {
                // The first argument must be a boxed long, as unboxing needs the exact type, and
                // it is taken as ticks after now. An empty or null list gives 0.
                nTargetTick = (DateTime.Now.Ticks + (long)alsArgs[0]);
            }
            return nTargetTick;
        }

        private void dbgLogCmd(string strEngName, XPrCmd cmd, string strMsg = null)
        {
            if (!Globals.DebugLog)
            {
                return;
            }
            string strCmdStr = !String.IsNullOrEmpty(strEngName) ? strEngName + ":" : "";
            strCmdStr = strCmdStr + cmd.Type.ToString();
            if (cmd.Args != null && cmd.Args.Count > 0)
            {
                try
                {
                    for (int ii = 0; ii < cmd.Args.Count; ii++)
                    {
                        // For SleepUntil, a long argument is shown as the wall-clock time now plus
                        // that many ticks, e.g. " sleep@12:00:01.500".
                        if (cmd.Type == XPrCmdType.SleepUntil)
                        {
                            if (cmd.Args[ii].GetType() == typeof(long))
                            {
                                DateTime dt = new DateTime(DateTime.Now.Ticks + ((long)cmd.Args[ii]));
                                strCmdStr += " sleep@" + dt.ToString("HH:mm:ss.fff");
                            }
                            else
                            {
                                strCmdStr += " " + cmd.Args[ii].ToString();
                            }
                        }
                        else
                        {
                            if (cmd.Args[ii] == null)
                            {
                                strCmdStr += " <null>";
                            }
                            else
                            {
                                Type cmdArgType = cmd.Args[ii].GetType();
                                string strArgType = "";
                                if (cmdArgType == typeof(ArrayList))
                                {
                                    ArrayList alsArg = (cmd.Args[ii] as ArrayList);
                                    // An ArrayList argument is shown only by its count, e.g.
                                    // "List(3)", not by its contents.
                                    strArgType = String.Format("List({0})", alsArg.Count);
                                }
                                else
                                {
                                    strArgType = cmd.Args[ii].ToString();
                                }
                                strCmdStr += " " + strArgType;
                            }
                        }
                    }
                }
                catch
                {
                }
            }
            // Any exception while formatting, such as a null argument on a SleepUntil command, is
            // swallowed above, so the line is still logged with the arguments built so far.
            strCmdStr = "WorkerCmd - " + strCmdStr;
            if (!String.IsNullOrEmpty(strMsg))
            {
                strCmdStr = strCmdStr + " " + strMsg;
            }
            ErrorLog.LogDebug(strCmdStr);
        }
    }
}
