using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Sony.VFTV.AppLib;
using Sony.VFTV.Common;

namespace Sony.VFTV.UI.VFTVUIInterfaceManager
{
    /// <summary>
    /// Raised when the reservations have been read again.
    /// </summary>
    public delegate void UpdateAllDateHandle(object parameter);

    /// <summary>
    /// What changed in the reservation database.
    /// </summary>
    public class RecUpdateParameterClass
    {
        public ulong TimerRecID;
        public DTVAPP_DATABASE_CHANGE_TYPE ChangeType;

        /// <summary>
        /// The reservation and how it changed.
        /// </summary>
        public RecUpdateParameterClass(ulong timerRecID, DTVAPP_DATABASE_CHANGE_TYPE changeType)
        {
            TimerRecID = timerRecID;
            ChangeType = changeType;
        }
    }

    /// <summary>
    /// The reservations, over the reservation store, and the keyword history of the automatic
    /// reservation (Data/KeywordHistory.txt, a key a line).
    /// </summary>
    public class ReservationIFWrapper
    {
        private static object _Lock = new object();

        /// <summary>
        /// Raised when the reservations have been read again.
        /// </summary>
        public event UpdateAllDateHandle UpdateDataHandle;

        #region Reservations

        /// <summary>
        /// Reads the reservations again, then raises UpdateDataHandle.
        /// </summary>
        public void UpdateAllData(RecUpdateParameterClass parameter)
        {
            List<TimerRecItem> items;
            GetAllReservationItem(out items);
            ReleaseTrace.Output("ReservationIFWrapper.UpdateAllData " + parameter.ChangeType + " " + parameter.TimerRecID + ": " + items.Count + " reservations");
            UpdateAllDateHandle handler = UpdateDataHandle;
            if (null != handler)
            {
                handler(parameter);
            }
        }

        /// <summary>
        /// Whether the two reservations' times overlap.
        /// </summary>
        public static bool IsReservationCollision(TimerRecEntry entry1, TimerRecEntry entry2)
        {
            return entry1.startDateTime < entry2.endDateTime && entry2.startDateTime < entry1.endDateTime;
        }

        /// <summary>
        /// All the reservations.
        /// </summary>
        public ERRORCODE GetAllReservationItem(out List<TimerRecItem> items)
        {
            TimerRecItem[] array;
            ERRORCODE result = AppManager.GetTimerRecDBAccess().GetTimerRecList(null, null, out array);
            items = new List<TimerRecItem>(array);
            return result;
        }

        /// <summary>
        /// Cancels a reservation.
        /// </summary>
        public ERRORCODE CancelTimerRec(ulong timerRecID)
        {
            return AppManager.GetTimerRecDBAccess().CancelTimerRec(timerRecID);
        }

        /// <summary>
        /// Registers a reservation.
        /// </summary>
        /// <param name="isNotify">not used by this store</param>
        public ERRORCODE RegistTimerRec(bool isNotify, TimerRecEntry entry, out ulong timerRecID)
        {
            return AppManager.GetTimerRecDBAccess().RegistTimerRec(entry, out timerRecID);
        }

        /// <summary>
        /// How many reservations there are.
        /// </summary>
        public ERRORCODE GetCount(out uint count)
        {
            List<TimerRecItem> items;
            ERRORCODE result = GetAllReservationItem(out items);
            count = (uint)items.Count;
            return result;
        }

        /// <summary>
        /// Whether the event is reserved.
        /// </summary>
        public bool HasBeenRegisted(TunerSource broadcast, ushort serviceID, int eventID)
        {
            List<TimerRecItem> items;
            GetAllReservationItem(out items);
            return items.Exists(delegate(TimerRecItem item)
            {
                return item.entry.broadcast == broadcast && item.entry.serviceID == serviceID && item.entry.eventID == eventID;
            });
        }

        /// <summary>
        /// How many recommended reservations are still to come.
        /// </summary>
        public ERRORCODE GetOsusumeRecCount(out int count)
        {
            List<TimerRecItem> items;
            ERRORCODE result = GetAllReservationItem(out items);
            count = items.FindAll(delegate(TimerRecItem item)
            {
                return item.entry.recType == RecType.SD_TIMER_REC_TYPE_RECOM_GROUP && item.entry.endDateTime >= DateTime.Now;
            }).Count;
            return result;
        }

        #endregion

        #region Keyword history

        /// <summary>
        /// Whether the event (broadcast:service:event) was reserved automatically before.
        /// </summary>
        public ERRORCODE JudgeDataExist(string key, out bool exist)
        {
            exist = ReadHistory().Contains(key);
            return ERRORCODE.ERR_OK;
        }

        /// <summary>
        /// Whether the event with its retention, quality and QVGA was reserved automatically before.
        /// </summary>
        public ERRORCODE JudgeRecDataExist(string key, out bool exist)
        {
            exist = ReadHistory().Contains(key);
            return ERRORCODE.ERR_OK;
        }

        /// <summary>
        /// Keeps the automatically reserved event under both keys.
        /// </summary>
        public void WriteHistory(TimerRecEntry entry)
        {
            string key = entry.broadcast + ":" + entry.serviceID + ":" + entry.eventID;
            string recKey = key + ":" + entry.retentionPeriod.TotalDays.ToString() + ":" + entry.qualityMode + ":" + entry.onlyQVGA;
            lock (_Lock)
            {
                File.AppendAllText(HistoryPath(), key + Environment.NewLine + recKey + Environment.NewLine, Encoding.UTF8);
            }
        }

        /// <summary>
        /// Clears the keyword history.
        /// </summary>
        public void DeleteKeywordHistory()
        {
            lock (_Lock)
            {
                File.Delete(HistoryPath());
            }
        }

        private static List<string> ReadHistory()
        {
            lock (_Lock)
            {
                string path = HistoryPath();
                return File.Exists(path) ? new List<string>(File.ReadAllLines(path, Encoding.UTF8)) : new List<string>();
            }
        }

        private static string HistoryPath()
        {
            return AppManager.GetDataFilePath("KeywordHistory.txt");
        }

        #endregion
    }
}
