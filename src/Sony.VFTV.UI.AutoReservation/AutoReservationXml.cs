using System;
using System.Globalization;
using System.IO;
using System.Xml;
using Sony.VFTV.AppLib;
using Sony.VFTV.Common;

namespace Sony.VFTV.UI.AutoReservation
{
    /// <summary>
    /// The slider level of the automatic reservation.
    /// </summary>
    public enum EnumVideoDegree
    {
        SD_VIDEO_DEGREE_ONE,
        SD_VIDEO_DEGREE_TWO,
        SD_VIDEO_DEGREE_THREE
    }

    /// <summary>
    /// The enjoy levels whose programmes are counted.
    /// </summary>
    public enum EnjoyLevel
    {
        SD_VIDEO_DEGREE_ONE,
        SD_VIDEO_DEGREE_TWO,
        SD_VIDEO_DEGREE_THREE,
        SD_VIDEO_DEGREE_ELSE_ONE,
        SD_VIDEO_DEGREE_ELSE_TWO,
        SD_VIDEO_DEGREE_ELSE_THREE
    }

    /// <summary>
    /// The enjoy settings.
    /// </summary>
    public class IsEnjoyInfo
    {
        public EnumVideoDegree TempIsSliderMode;
        public bool TempOtherEnjoyCheckEnable;
    }

    /// <summary>
    /// The automatic reservation settings, kept in Data/AutoReservation.xml:
    /// &lt;AutoReservation&gt; with IsAllEnable, SliderMode, OtherEnjoyCheckEnable, LastReserveDate, CompareDeleteHistory.
    /// </summary>
    public class AutoReservationXml
    {
        private static object _Lock = new object();
        private IsEnjoyInfo _IsEnjoyInfo = new IsEnjoyInfo();

        /// <summary>
        /// The enjoy settings that getXmlData loaded.
        /// </summary>
        public IsEnjoyInfo IsEnjoyInfo
        {
            get { return _IsEnjoyInfo; }
        }

        /// <summary>
        /// Loads the enjoy settings; false when the file has none.
        /// </summary>
        public bool getXmlData()
        {
            string slider = Read("SliderMode");
            string other = Read("OtherEnjoyCheckEnable");
            if (null == slider || null == other)
            {
                return false;
            }
            _IsEnjoyInfo.TempIsSliderMode = (EnumVideoDegree)Enum.Parse(typeof(EnumVideoDegree), slider);
            _IsEnjoyInfo.TempOtherEnjoyCheckEnable = bool.Parse(other);
            return true;
        }

        /// <summary>
        /// Whether the automatic reservation is on.
        /// </summary>
        public bool getIsAllEnable()
        {
            return "true" == Read("IsAllEnable");
        }

        /// <summary>
        /// The time of the next run; false when none is kept.
        /// </summary>
        public bool getXmlLastReserveDate(out DateTime date)
        {
            return DateTime.TryParse(Read("LastReserveDate"), CultureInfo.InvariantCulture, DateTimeStyles.None, out date);
        }

        /// <summary>
        /// Keeps the time of the next run.
        /// </summary>
        public void setXmlLastReserveDate(DateTime date)
        {
            Write("LastReserveDate", date.ToString("s"));
        }

        /// <summary>
        /// Whether the next run first cancels the recommended reservations the lists no longer hold.
        /// </summary>
        public bool getCompareDeleteHistory()
        {
            return "true" == Read("CompareDeleteHistory");
        }

        /// <summary>
        /// Sets whether the next run first cancels the dropped reservations.
        /// </summary>
        public void setCompareDeleteHistory(bool compare)
        {
            Write("CompareDeleteHistory", compare ? "true" : "false");
        }

        private static string Read(string name)
        {
            lock (_Lock)
            {
                XmlNode node = Load().DocumentElement.SelectSingleNode(name);
                return (null == node) ? null : node.InnerText;
            }
        }

        private static void Write(string name, string value)
        {
            lock (_Lock)
            {
                XmlDocument document = Load();
                XmlNode node = document.DocumentElement.SelectSingleNode(name);
                if (null == node)
                {
                    node = document.DocumentElement.AppendChild(document.CreateElement(name));
                }
                node.InnerText = value;
                document.Save(AppManager.GetDataFilePath("AutoReservation.xml"));
            }
        }

        private static XmlDocument Load()
        {
            XmlDocument document = new XmlDocument();
            string path = AppManager.GetDataFilePath("AutoReservation.xml");
            if (File.Exists(path))
            {
                document.Load(path);
            }
            else
            {
                document.AppendChild(document.CreateElement("AutoReservation"));
            }
            return document;
        }
    }
}
