using System.Collections.Generic;
using System.IO;
using Sony.VFTV.AppDB;
using Sony.VFTV.AppLib;
using Sony.VFTV.Common;

namespace Sony.VFTV.UI.BrowserManager
{
    /// <summary>
    /// The browser's folder tree: the series folders that hold the contents.
    /// </summary>
    public class FolderTreeManagerTwoFt
    {
        private List<string> _SeriesFolders = new List<string>();

        /// <summary>
        /// The series folders found by the last load.
        /// </summary>
        public List<string> SeriesFolders
        {
            get { return _SeriesFolders; }
        }

        /// <summary>
        /// Loads the series folders from the content database.
        /// </summary>
        public void LoadSeriesFolderInfo()
        {
            List<VideoItem> items = null;
            int count = 0;
            List<string> folders = new List<string>();
            if (ERRORCODE.ERR_OK == AppManager.GetAppDBWrapper().SearchQVGAForThumbnail(ref items, ref count))
            {
                foreach (VideoItem item in items)
                {
                    string folder = Path.GetDirectoryName(item.FilePath);
                    if (!folders.Contains(folder))
                    {
                        folders.Add(folder);
                    }
                }
            }
            _SeriesFolders = folders;
            ReleaseTrace.Output("FolderTreeManagerTwoFt.LoadSeriesFolderInfo: " + string.Join(", ", folders.ToArray()));
        }
    }
}
