/*
 * Keeps a pool of DBSupport connections that are handed out and taken back across threads. The
 * constructor opens a clamped number of instances up front into an idle list. GetDbInst moves an
 * idle instance to a busy list, or creates a new one when none are idle, and may poll for up to
 * four seconds. FreeDbInst moves an instance back to the idle list. Both lists are changed only
 * under m_objLock, and every instance carries a process-wide InstNum that FreeDbInst uses to find
 * it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using MineRia;

namespace MediaFolderWatcher
{
    public class DbPoolInst
    {
        /// <summary>
        /// Static, so numbering is shared by every DbInstMgr in the process; Interlocked makes
        /// concurrent constructions get distinct numbers, the first being 1.
        /// </summary>
        private static int s_nInstNum = 0;

        public DBSupport  Db;
        public int        InstNum;

        public DbPoolInst(DBSupport objDb)
        {
            Db      = objDb;
            InstNum = Interlocked.Increment(ref s_nInstNum);
        }
    } // Class DbPoolInst

    /// <summary>
    /// Class that manages the pool of database connections
    /// </summary>
    public class DbInstMgr
    {
        #region *** Data Members ***
        /// <summary>
        /// Measured in DateTime ticks of 100 ns, so 40,000,000 ticks is 4 seconds of polling in
        /// GetDbInst.
        /// </summary>
        private const long MAX_WAIT = 40000000;    // 4 Seconds
        /// <summary>
        /// Caps the requested pool size in the constructor, and in GetDbInst stops new instances
        /// once the busy list holds this many.
        /// </summary>
        private const int  MAX_POOL_SIZE = 10;
        private const int  MIN_POOL_SIZE = 5;

        private bool       m_bInited;
        private bool       m_bClosing;
        private int        m_nPoolSize = MIN_POOL_SIZE;

        /// <summary>
        /// Idle instances are kept here and busy ones in the next list; GetDbInst takes from the
        /// front of this list and FreeDbInst appends to its end, so idle instances are reused in
        /// rotation.
        /// </summary>
        private List<DbPoolInst> m_lstDbs = new List<DbPoolInst>();
        private List<DbPoolInst> m_lstBusyDbs = new List<DbPoolInst>();

        private object     m_objLock = new object();
        #endregion // Data Members

        #region *** Construction/Destruction ***
        /// <summary>
        /// DbInstMgr manager constructor
        /// </summary>
        /// <param name="nPoolSize">DB pool size</param>
        public DbInstMgr(int nPoolSize = MIN_POOL_SIZE)
        {
            // Clamps the requested size, e.g. 15 becomes 10, 7 stays 7, and 0 or -3 fall back to
            // 5.
            if (nPoolSize > 0)
                m_nPoolSize = (nPoolSize <= MAX_POOL_SIZE) ? nPoolSize : MAX_POOL_SIZE;
            else
              m_nPoolSize = MIN_POOL_SIZE;

            string strErr = "";
            for (int ctr=0;  ctr<m_nPoolSize;  ctr++)
            {
              DBSupport objDb = new DBSupport();
              // An instance whose Init fails is logged and dropped, so the pool can start smaller
              // than requested.
              if (objDb.Init())
              {
                 DbPoolInst objInst = new DbPoolInst(objDb);
                 m_lstDbs.Add(objInst);
              }
              else
                ErrorLog.LogError("DbInstMgr: Failed to init Db instance #" + (ctr+1).ToString() + " - " + strErr);
            } // For ctr

            // The manager counts as usable if at least one instance opened; GetDbInst returns null
            // for every call otherwise.
            m_bInited = (m_lstDbs.Count > 0);
            if (LogVerbose)
            {
              ErrorLog.LogDebug($"DbInstMgr: Starting with {m_lstDbs.Count} Db instances");
            }
        } // DbInstMgr
        #endregion // Construction/Destruction


        #region *** Properties ***

        /// <summary>
        /// Indicates if the DbInstMgr class has inited all the DB
        /// instances in the pool.
        /// </summary>
        public bool    Inited     { get { return m_bInited; } }

        /// <summary>
        /// Indicates if the DbInstMgr class is to log messages.
        /// </summary>
        public bool    LogVerbose { get; set; }

        /// <summary>
        /// Indicates if the DbInstMgr class is closingDB.
        /// </summary>
        public bool    Closing
        {
          get { return m_bClosing; }
          set { m_bClosing = value; }
        }
        #endregion // Properties

        #region *** Methods ***
        /// <summary>
        /// Gets a Db instance from the pool, creating a new one if the pool
        /// is empty and optionally waiting for one to be freed.
        /// </summary>
        /// <param name="bWait">Wait mode indicator</param>
        /// <returns></returns>
        public DbPoolInst GetDbInst(bool bWait = true, string strCaller = "")
        {
            if (!Inited)
                return null;

            if ((LogVerbose) && (!string.IsNullOrEmpty(strCaller)))
            {
              ErrorLog.LogDebug($"GetDbInst: Getting Db instance for '{strCaller}'.");
            }
            DbPoolInst   objDb = null;
            bool         bDone = false;
            long         nStartTime = 0;
            string       strErr = "";

            bool         bCreateFailed = false;
            bool         bCreateNew = false;
            int          nNewInstNum = 0;

            // Each pass takes the lock once, tries to get an instance, then decides outside the
            // lock whether to stop, wait or try again.
            while (!bDone)
            {
                lock (m_objLock)
                {
                    if (m_lstDbs.Count > 0)
                    {
                        objDb = m_lstDbs[0];
                        m_lstDbs.RemoveAt(0);
                        m_lstBusyDbs.Add(objDb);
                    }
                    else
                    {
                        // A new instance is made only if no creation has failed earlier in this
                        // call, fewer than MAX_POOL_SIZE are busy and the manager is not closing.
                        // Init runs while the lock is held, so other callers block until it
                        // finishes.
                        if ((!bCreateFailed) && (m_lstBusyDbs.Count < MAX_POOL_SIZE) && (!Closing))
                        {
                            bCreateNew = true;
                            // This number only labels the log message; the instance's real InstNum
                            // comes from the static counter in DbPoolInst.
                            nNewInstNum = (m_lstBusyDbs.Count + 1);
                            DBSupport objNewDb = getNewDb();
                            if (objNewDb != null)
                            {
                                objDb = new DbPoolInst(objNewDb);
                                m_lstBusyDbs.Add(objDb);
                            }
                            else
                              bCreateFailed = true;
                        }
                    }
                } // lock(m_objLock)

                // Logging is done here, after the lock is released, so no file writes happen while
                // the lock is held.
                if (bCreateNew)
                {
                    bCreateNew = false;
                    if (bCreateFailed)
                    {
                        ErrorLog.LogError($"GetDbInst: Failed to create Db instance #{nNewInstNum}. Reason: " + strErr);
                    }
                    else if (LogVerbose)
                    {
                        ErrorLog.LogDebug($"GetDbInst: Added new Db Instance #{nNewInstNum}");
                    }
                }
                if ((objDb != null) || (!bWait))
                {
                    bDone = true;
                }
                else
                {
                    // The first pass without an instance records the start time. Later passes give
                    // up once more than 4 seconds have passed, and GetDbInst then returns null.
                    if (nStartTime == 0)
                        nStartTime = DateTime.Now.Ticks;
                    else if ((DateTime.Now.Ticks - nStartTime) > MAX_WAIT)
                        bDone = true;
                    // Pauses 100 ms between attempts, but not while Closing is set.
                    if ((!bDone) && (!Closing))
                        Thread.Sleep(100);
                }
            } // while (!bDone)

            if (LogVerbose)
            {
              if (objDb != null)
                ErrorLog.LogDebug($"GetDbInst: Assigning Db Instance #{objDb.InstNum}.");
              else if (!string.IsNullOrEmpty(strCaller))
                ErrorLog.LogDebug($"GetDbInst: Unable to assign a Db Instance for '{strCaller}'.");
              else
                ErrorLog.LogDebug("GetDbInst: Unable to assign a Db Instance.");
            }

            return objDb;
        } // GetDbInst
        /// <summary>
        /// Free up a Db instance
        /// </summary>
        /// <param name="objDbInst">DB Pool instance to be freed</param>
        public void FreeDbInst(DbPoolInst objDbInst)
        {
            // Null is ignored, so callers can pass the result of a GetDbInst call that failed.
            if (objDbInst == null)
              return;

            bool         bFoundIt = false;
            bool         bAlreadyIn = false;

            lock (m_objLock)
            {
              if (m_lstBusyDbs.Count > 0)
              {
                // The instance is matched by InstNum, not by reference.
                int nIndx = m_lstBusyDbs.FindIndex(i => i.InstNum == objDbInst.InstNum);
                if (nIndx >= 0)
                {
                  m_lstBusyDbs.RemoveAt(nIndx);
                  m_lstDbs.Add(objDbInst);
                  bFoundIt = true;
                }
                else
                {
                  // The idle list is searched only to choose which log message to write.
                  nIndx = (m_lstDbs.Count > 0) ? m_lstDbs.FindIndex(i => i.InstNum == objDbInst.InstNum) : -1;
                  bAlreadyIn = (nIndx >= 0);
                }
              }
            } // lock(m_objLock)

            if (LogVerbose)
            {
              if (bFoundIt)
                ErrorLog.LogDebug($"FreeDbInst: Freed Db Instance #{objDbInst.InstNum}.");
              else if (bAlreadyIn)
                ErrorLog.LogDebug($"FreeDbInst: Db Instance #{objDbInst.InstNum} was already freed.");
              else
                ErrorLog.LogDebug($"FreeDbInst: Db Instance #{objDbInst.InstNum} is not found!");
            }
        } // FreeDbInst

        /// <summary>
        /// Internal method to create and init a new DB instance.
        /// Returns null if the init fails.
        /// </summary>
        /// <returns></returns>
        private DBSupport getNewDb()
        {
            // Returns null when Init fails; GetDbInst then sets its failure flag so it does not
            // try again within the same call.
            DBSupport objDb = new DBSupport();

            if (!objDb.Init())
                 objDb = null;

            return objDb;
        } // getNewDb
        #endregion // Methods
    } // Class DbInstMgr
} // Namespace MediaFolderWatcher
