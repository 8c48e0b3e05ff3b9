// Stand-in for the recorder's reservation store: the reservations are kept in Data/TimerRec.txt,
// one a line: id TAB recType TAB broadcast TAB serviceID TAB eventID TAB start TAB end TAB title
// TAB qualityMode TAB retention days TAB onlyQVGA (times yyyy-MM-ddTHH:mm:ss, enums by name).
// An event reservation without times takes them from the EPG, as the recorder does.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Text;
using Sony.VFTV.Common;
using Sony.VFTV.UI.VFTVUIInterfaceManager;

namespace Sony.VFTV.AppLib
{
    /// <summary>
    /// Stand-in for the recorder's reservation store.
    /// </summary>
    public class TimerRecDBAccess : ITimerRecDBAccess
    {
        private static object _Lock = new object();

        /// <summary>
        /// The reservations that meet every condition; E_FAILED when the store can't be read.
        /// </summary>
        public ERRORCODE GetTimerRecList(Collection<SEARCHItem> conditions, object sort, out TimerRecItem[] items)
        {
            List<TimerRecItem> list = new List<TimerRecItem>();
            List<TimerRecItem> stored;
            try
            {
                stored = Read();
            }
            catch (Exception)
            {
                items = null;
                return ERRORCODE.E_FAILED;
            }
            foreach (TimerRecItem item in stored)
            {
                bool match = true;
                if (null != conditions)
                {
                    foreach (SEARCHItem condition in conditions)
                    {
                        // Value LessThanOrEqualTo EndDate
                        match = match && (DateTime)condition.Value <= item.entry.endDateTime;
                    }
                }
                if (match)
                {
                    list.Add(item);
                }
            }
            items = list.ToArray();
            return ERRORCODE.ERR_OK;
        }

        /// <summary>
        /// One reservation.
        /// </summary>
        public ERRORCODE GetTimerRecInfo(ulong timerRecID, out TimerRecItem item)
        {
            item = new TimerRecItem();
            foreach (TimerRecItem stored in Read())
            {
                if (stored.timerRecID == timerRecID)
                {
                    item = stored;
                    return ERRORCODE.ERR_OK;
                }
            }
            return ERRORCODE.E_FAILED;
        }

        /// <summary>
        /// Cancels a reservation.
        /// </summary>
        public ERRORCODE CancelTimerRec(ulong timerRecID)
        {
            lock (_Lock)
            {
                List<TimerRecItem> items = Read();
                int removed = items.RemoveAll(delegate(TimerRecItem item) { return item.timerRecID == timerRecID; });
                Write(items);
                return (removed == 0) ? ERRORCODE.E_FAILED : ERRORCODE.ERR_OK;
            }
        }

        /// <summary>
        /// Registers a reservation under the next id.
        /// </summary>
        public ERRORCODE RegistTimerRec(TimerRecEntry entry, out ulong timerRecID)
        {
            if (RecType.E_EVENT == entry.recType && entry.startDateTime == DateTime.MinValue)
            {
                string[] epgEvent = DetailIFWrapper.FindEvent(entry.broadcast, entry.serviceID, entry.eventID);
                if (null != epgEvent)
                {
                    entry.startDateTime = DateTime.Parse(epgEvent[DetailIFWrapper.START], CultureInfo.InvariantCulture);
                    entry.endDateTime = DateTime.Parse(epgEvent[DetailIFWrapper.END], CultureInfo.InvariantCulture);
                }
            }
            lock (_Lock)
            {
                List<TimerRecItem> items = Read();
                timerRecID = 1;
                foreach (TimerRecItem stored in items)
                {
                    timerRecID = Math.Max(timerRecID, stored.timerRecID + 1);
                }
                TimerRecItem item = new TimerRecItem();
                item.timerRecID = timerRecID;
                item.entry = entry;
                items.Add(item);
                Write(items);
            }
            ReleaseTrace.Output("TimerRecDBAccess.RegistTimerRec " + timerRecID + " " + entry.title);
            return ERRORCODE.ERR_OK;
        }

        private static List<TimerRecItem> Read()
        {
            List<TimerRecItem> items = new List<TimerRecItem>();
            string path = AppManager.GetDataFilePath("TimerRec.txt");
            if (!File.Exists(path))
            {
                return items;
            }
            foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
            {
                string[] f = line.Split('\t');
                if (f.Length < 11)
                {
                    continue;
                }
                TimerRecItem item = new TimerRecItem();
                item.timerRecID = ulong.Parse(f[0]);
                item.entry.recType = (RecType)Enum.Parse(typeof(RecType), f[1]);
                item.entry.broadcast = (TunerSource)Enum.Parse(typeof(TunerSource), f[2]);
                item.entry.serviceID = ushort.Parse(f[3]);
                item.entry.eventID = ushort.Parse(f[4]);
                item.entry.startDateTime = DateTime.Parse(f[5], CultureInfo.InvariantCulture);
                item.entry.endDateTime = DateTime.Parse(f[6], CultureInfo.InvariantCulture);
                item.entry.title = f[7];
                item.entry.qualityMode = (QualityMode)Enum.Parse(typeof(QualityMode), f[8]);
                item.entry.retentionPeriod = TimeSpan.FromDays(double.Parse(f[9], CultureInfo.InvariantCulture));
                item.entry.onlyQVGA = bool.Parse(f[10]);
                items.Add(item);
            }
            return items;
        }

        private static void Write(List<TimerRecItem> items)
        {
            List<string> lines = new List<string>();
            foreach (TimerRecItem item in items)
            {
                TimerRecEntry e = item.entry;
                lines.Add(string.Join("\t", new string[] { item.timerRecID.ToString(), e.recType.ToString(), e.broadcast.ToString(),
                    e.serviceID.ToString(), e.eventID.ToString(), e.startDateTime.ToString("s"), e.endDateTime.ToString("s"), e.title,
                    e.qualityMode.ToString(), e.retentionPeriod.TotalDays.ToString(CultureInfo.InvariantCulture), e.onlyQVGA.ToString() }));
            }
            File.WriteAllLines(AppManager.GetDataFilePath("TimerRec.txt"), lines.ToArray(), Encoding.UTF8);
        }
    }
}
