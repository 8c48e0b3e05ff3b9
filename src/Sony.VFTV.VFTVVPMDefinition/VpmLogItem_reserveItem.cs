using System;
using System.IO;
using System.Text;
using Sony.VFTV.AppLib;

namespace Sony.VFTV.VFTVVPMDefinition
{
    /// <summary>
    /// The application that made a reservation.
    /// </summary>
    public enum enumVpmAppId
    {
        VPM_APP_TIMER,
        TVFUNC
    }

    /// <summary>
    /// The VPM log of a reservation: a line in Data/VpmLog.txt.
    /// </summary>
    public class VpmLogItem_reserveItem
    {
        private static object _Lock = new object();

        /// <summary>
        /// Logs the reservation.
        /// </summary>
        public void SetParameter(enumVpmAppId appId, TimerRecItem item)
        {
            string line = string.Join("\t", new string[] { DateTime.Now.ToString("s"), appId.ToString(), item.timerRecID.ToString(),
                item.entry.recType.ToString(), item.entry.broadcast.ToString(), item.entry.serviceID.ToString(), item.entry.eventID.ToString(),
                item.entry.startDateTime.ToString("s"), item.entry.endDateTime.ToString("s"), item.entry.title });
            lock (_Lock)
            {
                File.AppendAllText(AppManager.GetDataFilePath("VpmLog.txt"), line + Environment.NewLine, Encoding.UTF8);
            }
        }
    }
}
