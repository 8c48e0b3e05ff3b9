/*
 * Each get or set rereads the whole INI file under one static lock and finds the key with FindKey.
 * A set writes every line back, so reads and writes from this process never interleave.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using Sony.VFTV.Common;

namespace Sony.VFTV.AppLib.Utility
{
    /// <summary>
    /// The system settings, kept in Data/SystemSetting.ini ([section] then key=value lines).
    /// </summary>
    public class SettingManager
    {
        private static SettingManager _SystemSettingInstance = new SettingManager();
        private static object _Lock = new object();

        /// <summary>
        /// The system settings.
        /// </summary>
        public static SettingManager SystemSettingInstance
        {
            get { return _SystemSettingInstance; }
        }

        /// <summary>
        /// Reads a setting; E_FAILED when it is not set.
        /// </summary>
        public ERRORCODE GetSystemSetting(string section, string key, out string value)
        {
            lock (_Lock)
            {
                List<string> lines = ReadLines();
                int index = FindKey(lines, section, key);
                // The value is everything after "key=". For example, with key "Volume" the line
                // "Volume=12" gives "12".
                value = (index < 0) ? null : lines[index].Substring(key.Length + 1);
                return (index < 0) ? ERRORCODE.E_FAILED : ERRORCODE.ERR_OK;
            }
        }

        /// <summary>
        /// Writes a setting.
        /// </summary>
        public ERRORCODE SetSystemSetting(string section, string key, string value)
        {
            lock (_Lock)
            {
                List<string> lines = ReadLines();
                int index = FindKey(lines, section, key);
                if (index >= 0)
                {
                    lines[index] = key + "=" + value;
                }
                else
                {
                    // This is the first exact header match. A missing section is appended as a new
                    // header at the end of the file.
                    int sectionIndex = lines.IndexOf("[" + section + "]");
                    if (sectionIndex < 0)
                    {
                        lines.Add("[" + section + "]");
                        sectionIndex = lines.Count - 1;
                    }
                    // A new key goes directly under its header, so the most recently added keys
                    // come first in the section.
                    lines.Insert(sectionIndex + 1, key + "=" + value);
                }
                File.WriteAllLines(AppManager.GetDataFilePath("SystemSetting.ini"), lines.ToArray(), Encoding.UTF8);
                return ERRORCODE.ERR_OK;
            }
        }

        private static List<string> ReadLines()
        {
            string path = AppManager.GetDataFilePath("SystemSetting.ini");
            // A missing file gives an empty list: a get then returns E_FAILED, and a set creates
            // the file.
            return File.Exists(path) ? new List<string>(File.ReadAllLines(path, Encoding.UTF8)) : new List<string>();
        }

        private static int FindKey(List<string> lines, string section, string key)
        {
            bool inSection = false;
            for (int i = 0; i < lines.Count; i++)
            {
                if (lines[i].StartsWith("["))
                {
                    // Any line starting with "[" ends the current section, and only an exact
                    // header match turns matching back on. A repeated section is therefore
                    // searched again.
                    inSection = (lines[i] == "[" + section + "]");
                }
                else if (inSection && lines[i].StartsWith(key + "="))
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
