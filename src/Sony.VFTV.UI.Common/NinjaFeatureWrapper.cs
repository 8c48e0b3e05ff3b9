using System.Collections.Generic;
using System.IO;
using Sony.VFTV.AppLib;

namespace Sony.VFTV.UI.Common
{
    /// <summary>
    /// The features whose use is counted.
    /// </summary>
    public enum APPLICATIONKEYEnum
    {
        REC_QUALITY_HIGHEST,
        REC_QUALITY_HIGH,
        REC_QUALITY_STANDARD,
        REC_QUALITY_LOW,
        REC_QUALITY_LONG,
        REC_QUALITY_LONGEST,
        REC_RESULT_SUCCEEDED
    }

    /// <summary>
    /// The kind of a count.
    /// </summary>
    public enum CommonCustomEnum
    {
        Custom
    }

    /// <summary>
    /// The feature-use counters, kept in Data/FeatureCount.txt (KEY=count lines).
    /// </summary>
    public static class NinjaFeatureWrapper
    {
        private static object _Lock = new object();

        /// <summary>
        /// Adds count to the feature's counter.
        /// </summary>
        public static void IncreaseApplicationCount(APPLICATIONKEYEnum appKey, CommonCustomEnum custom, int count)
        {
            lock (_Lock)
            {
                string path = AppManager.GetDataFilePath("FeatureCount.txt");
                List<string> lines = File.Exists(path) ? new List<string>(File.ReadAllLines(path)) : new List<string>();
                string key = appKey.ToString() + "=";
                int index = lines.FindIndex(delegate(string line) { return line.StartsWith(key); });
                if (index < 0)
                {
                    lines.Add(key + count);
                }
                else
                {
                    lines[index] = key + (int.Parse(lines[index].Substring(key.Length)) + count);
                }
                File.WriteAllLines(path, lines.ToArray());
            }
        }
    }
}
