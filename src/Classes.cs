/*
 * Plain data holders for users, hubs and bins. Besides stored properties, FlowUserInfo and BinInfo
 * compute text meant for display from their own fields.
 */
using System;

namespace MediaFolderWatcher
{
    public class FlowUserInfo
    {
        public int      ID { get; set; }
        public string   Name { get; set; } = "";
        public string   UserGroup { get; set; } = "";
        public string   Status { get; set; } = "";
        public bool     Valid { get; set; }

        public string DisplayStatus
        {
            get {
              if (string.IsNullOrEmpty(Status))
                return "";
              // A status such as "3 - Active" gives an index of 2, so the text after the dash,
              // "Active", is returned. If "- " is absent or starts the string (index -1 or 0), the
              // whole Status is returned unchanged.
              int nIdx = Status.IndexOf("- ");
              if (nIdx > 0)
                return Status.Substring(nIdx + 2).Trim();
              return Status;
            } // Get
        }
    } // Class FlowUserInfo

    public class HubInfo
    {
        public int    ID { get; set; } = -1;
        public string Name { get; set; } = "";

    } // Class HubInfo

    public class BinInfo
    {
        public int    ID { get; set; }
        public string Name { get; set; } = "";
        public string BroadcastName { get; set; } = "";

        public int    ParentID { get; set; }
        public int    Count { get; set; } = 0;

        public string DisplayName
        {
            get {
                // IDs of zero or below show only the name; otherwise the count is appended, e.g.
                // Name "News" with Count 4 gives "News (4)".
                if (ID <= 0)
                  return Name ?? "";
                return $"{Name} ({Count})";
            } // Get
        }
    } // Class BinInfo
}
