using System.Collections.Generic;

namespace Sony.VFTV.UI.AutoReservation
{
    /// <summary>
    /// The automatic reservation's tables.
    /// </summary>
    public static class Dictionaries
    {
        private static Dictionary<EnjoyLevel, int> _DicEnjoyLevel = new Dictionary<EnjoyLevel, int>();
        private static Dictionary<string, ushort> _DicChannelTSID = new Dictionary<string, ushort>();

        static Dictionaries()
        {
            _DicEnjoyLevel.Add(EnjoyLevel.SD_VIDEO_DEGREE_ONE, 2);
            _DicEnjoyLevel.Add(EnjoyLevel.SD_VIDEO_DEGREE_TWO, 3);
            _DicEnjoyLevel.Add(EnjoyLevel.SD_VIDEO_DEGREE_THREE, 4);
            _DicEnjoyLevel.Add(EnjoyLevel.SD_VIDEO_DEGREE_ELSE_ONE, 1);
            _DicEnjoyLevel.Add(EnjoyLevel.SD_VIDEO_DEGREE_ELSE_TWO, 1);
            _DicEnjoyLevel.Add(EnjoyLevel.SD_VIDEO_DEGREE_ELSE_THREE, 2);
        }

        /// <summary>
        /// How many programmes to record at each enjoy level.
        /// </summary>
        public static Dictionary<EnjoyLevel, int> DicEnjoyLevel
        {
            get { return _DicEnjoyLevel; }
        }

        /// <summary>
        /// The transport stream of each channel, by "(int)broadcast:serviceID".
        /// </summary>
        public static Dictionary<string, ushort> DicChannelTSID
        {
            get { return _DicChannelTSID; }
        }
    }
}
