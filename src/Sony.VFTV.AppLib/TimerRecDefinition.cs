using System;
using System.Collections.ObjectModel;
using Sony.VFTV.Common;

namespace Sony.VFTV.AppLib
{
    /// <summary>
    /// A timer reservation.
    /// </summary>
    public struct TimerRecEntry
    {
        public bool isExtendEnable;
        public bool isEventRelayEnable;
        public TimeSpan retentionPeriod;
        public QualityMode qualityMode;
        public bool onlyQVGA;
        public RecType recType;
        public ushort serviceID;
        public ushort eventID;
        public DateTime startDateTime;
        public DateTime endDateTime;
        public string title;
        public TunerSource broadcast;
        public int repetitionType;
        public ContentAutoDelType autoDelType;
    }

    /// <summary>
    /// A timer reservation with its id in the store.
    /// </summary>
    public struct TimerRecItem
    {
        public ulong timerRecID;
        public TimerRecEntry entry;
    }

    /// <summary>
    /// The broadcast a tuner receives.
    /// </summary>
    public enum TunerSource
    {
        TUNER_TYPE_ANALOG,
        SOURCE_CABLE,
        TERA,
        BS,
        CS,
        ONESEG
    }

    /// <summary>
    /// The kind of a reservation.
    /// </summary>
    public enum RecType
    {
        SD_TIMER_REC_TYPE_MANUAL,
        SD_TIMER_REC_TYPE_RECOM,
        SD_TIMER_REC_TYPE_RECOM_GROUP,
        E_MANUAL,
        E_WEEK,
        E_VT_SD,
        E_PAT,
        E_D_PAT,
        E_EVENT
    }

    /// <summary>
    /// The recording quality.
    /// </summary>
    public enum QualityMode
    {
        QUALITY_HIGHEST,
        QUALITY_HIGH,
        QUALITY_STANDARD,
        QUALITY_LOW,
        QUALITY_LONG,
        QUALITY_LONGEST,
        SD_AUTOPAT_MODE,
        HDR_MODE,
        HDN_MODE,
        HDL_MODE,
        HDE_MODE
    }

    /// <summary>
    /// How a recorded content is deleted.
    /// </summary>
    public enum ContentAutoDelType
    {
        E_HDDAUTO
    }

    /// <summary>
    /// The media of an export device.
    /// </summary>
    public enum MEDIA_TYPE
    {
        MEDIA_TYPE_EXPORTER_USB_WITH_PVR_MEDIA,
        MEDIA_TYPE_EXPORTER_CARDREADER_WITH_PVR_MEDIA
    }

    /// <summary>
    /// How the reservation database changed.
    /// </summary>
    public enum DTVAPP_DATABASE_CHANGE_TYPE
    {
        ADD,
        UPDATE,
        DELETE
    }

    /// <summary>
    /// The index of a setting in a setting change's values.
    /// </summary>
    public enum SettingItem
    {
        SETTING_ITEM_PARENTAL_SETTING
    }

    /// <summary>
    /// The parental rate setting.
    /// </summary>
    public enum ParentalRateSettingValue : ulong
    {
        PARENTALRATE_VALUE_PREMIUM_FILTERING_ENABLED = 1
    }

    /// <summary>
    /// The reservation store.
    /// </summary>
    public interface ITimerRecDBAccess
    {
        /// <summary>
        /// The reservations that meet every condition (all of them without conditions).
        /// </summary>
        ERRORCODE GetTimerRecList(Collection<SEARCHItem> conditions, object sort, out TimerRecItem[] items);

        /// <summary>
        /// One reservation.
        /// </summary>
        ERRORCODE GetTimerRecInfo(ulong timerRecID, out TimerRecItem item);

        /// <summary>
        /// Cancels a reservation.
        /// </summary>
        ERRORCODE CancelTimerRec(ulong timerRecID);

        /// <summary>
        /// Registers a reservation and numbers it.
        /// </summary>
        ERRORCODE RegistTimerRec(TimerRecEntry entry, out ulong timerRecID);
    }

    /// <summary>
    /// A condition of a reservation search: Value SearchLogic the reservation's SearchKey.
    /// </summary>
    public struct SEARCHItem
    {
        public SearchKey SearchKey;
        public SearchLogic SearchLogic;
        public object Value;
        public ConditionType ConditionType;
    }

    /// <summary>
    /// What a search condition looks at.
    /// </summary>
    public enum SearchKey
    {
        EndDate
    }

    /// <summary>
    /// How a search condition compares.
    /// </summary>
    public enum SearchLogic
    {
        LessThanOrEqualTo
    }

    /// <summary>
    /// What a search condition searches.
    /// </summary>
    public enum ConditionType
    {
        I_RECTIMER
    }

    /// <summary>
    /// The channels a tuner has found.
    /// </summary>
    public interface IChannelList
    {
        /// <summary>
        /// The channels of a broadcast.
        /// </summary>
        ERRORCODE GetChannelList(TunerSource source, out ChannelItemList list);
    }

    /// <summary>
    /// A list of channels.
    /// </summary>
    public struct ChannelItemList
    {
        public ChannelItem[] items;
    }

    /// <summary>
    /// A channel.
    /// </summary>
    public struct ChannelItem
    {
        public ushort serviceID;
        public string serviceName;
    }

    /// <summary>
    /// The SI/PSI tables.
    /// </summary>
    public interface ISiPsi
    {
    }

    /// <summary>
    /// The SI/PSI tables.
    /// </summary>
    public class SiPsi : ISiPsi
    {
    }
}
