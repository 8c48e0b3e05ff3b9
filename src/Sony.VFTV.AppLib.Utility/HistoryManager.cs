using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Sony.VFTV.Common;

namespace Sony.VFTV.AppLib.Utility
{
    /// <summary>
    /// One line of a history: comma separated, its first field the time.
    /// </summary>
    public class HistoryItem
    {
        public string strValue;
    }

    /// <summary>
    /// The histories the recorder writes (Data/History_KIND.csv) and the sync log (Data/SyncLog.txt).
    /// </summary>
    public class HistoryManager
    {
        /// <summary>
        /// The recorder's history.
        /// </summary>
        public const string HistoryKindName_Recorder = "Recorder";

        private static HistoryManager _HistoryInstance = new HistoryManager();
        private static object _Lock = new object();

        /// <summary>
        /// The histories.
        /// </summary>
        public static HistoryManager HistoryInstance
        {
            get { return _HistoryInstance; }
        }

        /// <summary>
        /// Writes a line to the sync log.
        /// </summary>
        public static void WriteLog(string text)
        {
            lock (_Lock)
            {
                File.AppendAllText(AppManager.GetDataFilePath("SyncLog.txt"),
                    DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + " " + text + Environment.NewLine, Encoding.UTF8);
            }
        }

        /// <summary>
        /// Reads at most max lines of a history written at or after a time.
        /// </summary>
        public ERRORCODE ReadHistory(string kind, DateTime from, uint max, out HistoryItem[] items)
        {
            List<HistoryItem> list = new List<HistoryItem>();
            string path = AppManager.GetDataFilePath("History_" + kind + ".csv");
            if (File.Exists(path))
            {
                foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
                {
                    DateTime time;
                    if (list.Count < max && DateTime.TryParse(line.Split(',')[0], CultureInfo.InvariantCulture, DateTimeStyles.None, out time) && time >= from)
                    {
                        HistoryItem item = new HistoryItem();
                        item.strValue = line;
                        list.Add(item);
                    }
                }
            }
            items = list.ToArray();
            return ERRORCODE.ERR_OK;
        }
    }
}
