using System.ComponentModel;

namespace MediaFolderWatcher
{
    public enum XPrCmdType
    {
        Invalid,
        None,
        SleepUntil,
        FileSysDelete,
        FileSysCreate,
        FileSysCopy,
        FileSysRename,
        FileSysSyncAll
    }

    public enum ActionResult
    {
        Success,
        Failed,
        CriticalFail,
        Skipped,
        Cancelled
    }

    /// <summary>
    /// The description is what ImportMedia sends to the media service as actionIfExists.
    /// </summary>
    public enum ExistsAction
    {
        [Description("Overwrite")]
        Overwrite
    }

    public enum ProgressOps
    {
        Started,
        Enabled
    }
}
