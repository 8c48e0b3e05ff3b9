// Stand-in for the EPG database: the events are read from Data/EPG.txt, one a line:
// broadcast (TunerSource name) TAB service id TAB event id TAB start TAB end TAB title.
using System.IO;
using System.Text;
using Sony.VFTV.AppLib;

namespace Sony.VFTV.UI.VFTVUIInterfaceManager
{
    /// <summary>
    /// How the detail is asked for.
    /// </summary>
    public enum UIMode
    {
        DIRECT__TUNE
    }

    /// <summary>
    /// An EPG event.
    /// </summary>
    public class DetailProgramItem
    {
        public ushort ServiceId;
        public ushort EventId;
        public string Title;
    }

    /// <summary>
    /// Stand-in for the EPG database.
    /// </summary>
    public class DetailIFWrapper
    {
        public const int START = 3;
        public const int END = 4;
        public const int TITLE = 5;

        /// <summary>
        /// The event, or null when the EPG does not know it.
        /// </summary>
        public DetailProgramItem GetDetailEPGData(TunerSource source, ushort serviceID, ushort eventID, UIMode mode)
        {
            string[] fields = FindEvent(source, serviceID, eventID);
            if (null == fields)
            {
                return null;
            }
            DetailProgramItem item = new DetailProgramItem();
            item.ServiceId = serviceID;
            item.EventId = eventID;
            item.Title = fields[TITLE];
            return item;
        }

        /// <summary>
        /// The event's fields, or null.
        /// </summary>
        public static string[] FindEvent(TunerSource source, ushort serviceID, ushort eventID)
        {
            string path = AppManager.GetDataFilePath("EPG.txt");
            if (File.Exists(path))
            {
                foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
                {
                    string[] fields = line.Split('\t');
                    if (fields.Length > TITLE && fields[0] == source.ToString() && fields[1] == serviceID.ToString() && fields[2] == eventID.ToString())
                    {
                        return fields;
                    }
                }
            }
            return null;
        }
    }
}
