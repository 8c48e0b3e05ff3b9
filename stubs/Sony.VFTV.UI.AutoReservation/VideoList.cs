// Stand-in for the recommendation engine's lists: the programmes are read from Data/Recommended.txt,
// one a line: list (Condition, Group or Other) TAB broadcast (TunerSource name) TAB service id
// TAB event id TAB start (yyyy-MM-ddTHH:mm:ss) TAB minutes TAB title TAB auto-delete days
// TAB quality (QualityMode name) TAB only QVGA (True/False) TAB enjoy level.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Sony.VFTV.AppLib;

namespace Sony.VFTV.UI.AutoReservation
{
    /// <summary>
    /// A recommended programme.
    /// </summary>
    public class VideoInfo
    {
        public ushort? Channel;
        public int EventID;
        public TunerSource BroadCast;
        public DateTime StartTime;
        public TimeSpan Duration;
        public string VideoName;
        public int AutoDeleteDay;
        public QualityMode RecordMode;
        public bool OnlyQVGA;
        public int EnjoyLevel;
    }

    /// <summary>
    /// Stand-in for the recommendation engine's lists.
    /// </summary>
    public class VideoList
    {
        private List<string[]> _Lines = new List<string[]>();

        /// <summary>
        /// Reads the lists.
        /// </summary>
        public void GetConditionAll()
        {
            _Lines.Clear();
            string path = AppManager.GetDataFilePath("Recommended.txt");
            if (File.Exists(path))
            {
                foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
                {
                    string[] fields = line.Split('\t');
                    if (fields.Length >= 11)
                    {
                        _Lines.Add(fields);
                    }
                }
            }
        }

        /// <summary>
        /// The condition list and the enjoy-level list.
        /// </summary>
        public void GetReserveVideoList(out List<VideoInfo> videoList, out List<VideoInfo> videoGroupList)
        {
            videoList = GetList("Condition");
            videoGroupList = GetList("Group");
        }

        /// <summary>
        /// The other enjoy-level list.
        /// </summary>
        public void GetReserveOtherVideoList(out List<VideoInfo> videoNewList)
        {
            videoNewList = GetList("Other");
        }

        private List<VideoInfo> GetList(string name)
        {
            List<VideoInfo> list = new List<VideoInfo>();
            foreach (string[] f in _Lines)
            {
                if (f[0] == name)
                {
                    VideoInfo info = new VideoInfo();
                    info.BroadCast = (TunerSource)Enum.Parse(typeof(TunerSource), f[1]);
                    info.Channel = ushort.Parse(f[2]);
                    info.EventID = int.Parse(f[3]);
                    info.StartTime = DateTime.Parse(f[4], CultureInfo.InvariantCulture);
                    info.Duration = TimeSpan.FromMinutes(int.Parse(f[5]));
                    info.VideoName = f[6];
                    info.AutoDeleteDay = int.Parse(f[7]);
                    info.RecordMode = (QualityMode)Enum.Parse(typeof(QualityMode), f[8]);
                    info.OnlyQVGA = bool.Parse(f[9]);
                    info.EnjoyLevel = int.Parse(f[10]);
                    list.Add(info);
                }
            }
            return list;
        }
    }
}
