/*
 * Data holder describing a media item, with its name and extension combined into a file name for
 * display or use as a path.
 */
using System;

namespace MediaFolderWatcher
{
    public class MediaInfo
    {
        public int       ID { get; set; }
        public string    Name { get; set; } = "";
        public string    Extension { get; set; } = "";
        public string    ExtensionWithDot
        {
            get {
                // An empty or null Extension is returned as it stands; otherwise "mp4" becomes
                // ".mp4".
                if (string.IsNullOrEmpty(Extension))
                  return Extension;
                return $".{Extension}";
            } // Get
        }

        public string    Filename
        {
            get {
                // Name "clip" with Extension "mp4" gives "clip.mp4". An empty Name gives ".mp4",
                // and an empty Extension gives "clip".
                string strVal = "";
                if (!string.IsNullOrEmpty(Name))
                  strVal = Name;
                if (!string.IsNullOrEmpty(Extension))
                  strVal += ExtensionWithDot;
                return strVal;
            } // Get
        }

        public TimeSpan? Duration { get; set; }
        public int       Width { get; set; }
        public int       Height { get; set; }
        public bool      IsVideoFile { get; set; }
        public string    URL { get; set; } = "";
        public DateTime  LastModified { get; set; } = DateTime.MinValue;

        public int       BinID { get; set; }
    } // Class MediaInfo
}
