// Stand-in for the recorder's content database: the contents are read from Data/Contents.txt,
// one a line: file TAB thumbnail image (relative to Data/) TAB parental-rated (1/0) TAB odekake (1/0).
using System.Collections.Generic;
using System.IO;
using Sony.VFTV.AppLib;
using Sony.VFTV.Common;

namespace Sony.VFTV.AppDB
{
    /// <summary>
    /// Stand-in for the recorder's content database.
    /// </summary>
    public class ContentDatabase : IDBWrapper
    {
        public const int FILE = 0;
        public const int THUMBNAIL = 1;
        public const int PARENTAL = 2;
        public const int ODEKAKE = 3;

        /// <summary>
        /// The contents that have a thumbnail.
        /// </summary>
        public ERRORCODE SearchQVGAForThumbnail(ref List<VideoItem> items, ref int count)
        {
            items = new List<VideoItem>();
            foreach (string[] content in ReadContents())
            {
                if (!string.IsNullOrEmpty(content[THUMBNAIL]))
                {
                    VideoItem item = new VideoItem();
                    item.FilePath = content[FILE];
                    items.Add(item);
                }
            }
            count = items.Count;
            return ERRORCODE.ERR_OK;
        }

        /// <summary>
        /// A content's fields, its thumbnail as a full path; null when the database has no such content.
        /// </summary>
        public static string[] FindContent(string filePath)
        {
            foreach (string[] content in ReadContents())
            {
                if (content[FILE] == filePath)
                {
                    if (!string.IsNullOrEmpty(content[THUMBNAIL]))
                    {
                        content[THUMBNAIL] = AppManager.GetDataFilePath(content[THUMBNAIL]);
                    }
                    return content;
                }
            }
            return null;
        }

        private static List<string[]> ReadContents()
        {
            List<string[]> contents = new List<string[]>();
            string path = AppManager.GetDataFilePath("Contents.txt");
            if (File.Exists(path))
            {
                foreach (string line in File.ReadAllLines(path))
                {
                    string[] fields = line.Split('\t');
                    if (fields.Length > ODEKAKE)
                    {
                        contents.Add(fields);
                    }
                }
            }
            return contents;
        }
    }
}
