/*
 * Describes one queued command: its type, an untyped argument list, and an optional execution tick
 * (0 means no time). XPrCmdEngine sets IsDelayed and OrgExecuteAtTime when it postpones a command.
 */
using System;
using System.Collections;

namespace MediaFolderWatcher
{
    public class XPrCmd
    {
        public XPrCmdType Type;
        public ArrayList Args;
        /// <summary>
        /// A DateTime tick value (10,000 ticks per millisecond).
        /// </summary>
        public long ExecuteAtTime;
        public bool IsDelayed;
        public long OrgExecuteAtTime;

        public static long MAX_DELAY_TICKS = 100000000; // 10 seconds

        public XPrCmd(XPrCmdType type)
        {
            Type = type;
            Args = new ArrayList();
        }

        public XPrCmd(XPrCmdType type, params object[] args)
        {
            Type = type;
            Args = new ArrayList();
            for (int i = 0; i < args.Length; i++)
            {
                Args.Add(args[i]);
            }
        }
    }
}
