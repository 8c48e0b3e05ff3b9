using System;
using System.IO;
using Sony.VFTV.AppDB;

namespace Sony.VFTV.AppLib
{
    /// <summary>
    /// Hands out the application's services.
    /// </summary>
    public static class AppManager
    {
        private static IAppPowerManager _AppPowerManager = new AppPowerManager();
        private static IDBWrapper _DBWrapper = new ContentDatabase();
        private static ITimerRecDBAccess _TimerRecDBAccess = new TimerRecDBAccess();

        /// <summary>
        /// The power manager.
        /// </summary>
        public static IAppPowerManager GetAppPowerManager()
        {
            return _AppPowerManager;
        }

        /// <summary>
        /// The content database.
        /// </summary>
        public static IDBWrapper GetAppDBWrapper()
        {
            return _DBWrapper;
        }

        /// <summary>
        /// The reservation store.
        /// </summary>
        public static ITimerRecDBAccess GetTimerRecDBAccess()
        {
            return _TimerRecDBAccess;
        }

        /// <summary>
        /// Whether the system may suspend: no recording is under way.
        /// </summary>
        public static bool CanSuspend()
        {
            TimerRecItem[] items;
            _TimerRecDBAccess.GetTimerRecList(null, null, out items);
            DateTime now = DateTime.Now;
            foreach (TimerRecItem item in items)
            {
                if (item.entry.startDateTime <= now && now < item.entry.endDateTime)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The path of a file in the Data folder beside the running program.
        /// </summary>
        public static string GetDataFilePath(string fileName)
        {
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, fileName);
        }
    }
}
