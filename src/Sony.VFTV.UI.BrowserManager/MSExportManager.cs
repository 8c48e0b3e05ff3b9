using System;
using System.Collections.Generic;
using System.IO;
using Sony.VFTV.AppLib;
using Sony.VFTV.Common;

namespace Sony.VFTV.UI.BrowserManager
{
    /// <summary>
    /// The removable card drives to export to, as Data/CardDrives.txt lists them (drive TAB MS|SD|USB).
    /// </summary>
    public class MSExportManager
    {
        private List<string> _DriverItems = new List<string>();

        /// <summary>
        /// The card drives found by the last refresh.
        /// </summary>
        public List<string> DriverItems
        {
            get { return _DriverItems; }
        }

        /// <summary>
        /// Whether the path is on a Memory Stick or SD drive.
        /// </summary>
        public bool IsMSDriverOrSDDriver(string path)
        {
            foreach (string[] drive in ReadDrives())
            {
                if (path.StartsWith(drive[0], StringComparison.OrdinalIgnoreCase) && (drive[1] == "MS" || drive[1] == "SD"))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Finds the card drives again.
        /// </summary>
        public void RefreshAllDriverItem()
        {
            List<string> items = new List<string>();
            foreach (string[] drive in ReadDrives())
            {
                items.Add(drive[0]);
            }
            _DriverItems = items;
            ReleaseTrace.Output("MSExportManager.RefreshAllDriverItem: " + string.Join(", ", items.ToArray()));
        }

        private static List<string[]> ReadDrives()
        {
            List<string[]> drives = new List<string[]>();
            string path = AppManager.GetDataFilePath("CardDrives.txt");
            if (File.Exists(path))
            {
                foreach (string line in File.ReadAllLines(path))
                {
                    string[] fields = line.Split('\t');
                    if (fields.Length >= 2)
                    {
                        drives.Add(fields);
                    }
                }
            }
            return drives;
        }
    }
}
