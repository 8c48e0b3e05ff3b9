using System;

namespace Sony.VFTV.UI.iCommand
{
    /// <summary>
    /// Who asks the server: the user and the client.
    /// </summary>
    public struct CommonInfoStruct
    {
        public UserNodeStruct UserInfo;
        public ClientNodeStruct ClientInfo;
    }

    /// <summary>
    /// The user's account.
    /// </summary>
    public struct UserNodeStruct
    {
        public string Name;
        public string Password;
    }

    /// <summary>
    /// The client machine.
    /// </summary>
    public struct ClientNodeStruct
    {
        public long ID;
        public string Name;
        public string Type;
    }

    /// <summary>
    /// The remote reservation settings.
    /// </summary>
    public struct SettingInfoStruct
    {
        public AccessNodeStruct Access;
        public RecordingNodeStruct Recording;
        public StationNodeStruct[] Stations;
        public QualityNodeStruct[] Qualities;
    }

    /// <summary>
    /// When the client connects: Type 0 every Interval seconds, 1 at the Times of day.
    /// </summary>
    public struct AccessNodeStruct
    {
        public int Type;
        public long Interval;
        public string[] Times;
    }

    /// <summary>
    /// The recording quality chosen.
    /// </summary>
    public struct RecordingNodeStruct
    {
        public long QualityId;
    }

    /// <summary>
    /// A channel.
    /// </summary>
    public struct StationNodeStruct
    {
        public string PlatformId;
        public string ServiceID;
        public string Name;
    }

    /// <summary>
    /// A recording quality.
    /// </summary>
    public struct QualityNodeStruct
    {
        public long ID;
        public string Name;
    }

    /// <summary>
    /// A reservation as the server knows it.
    /// </summary>
    public struct ReservationInfoStruct
    {
        public long ID;
        public int Status;
        public int Origin;
        public int ErrorCode;
        public string ErrorMessage;
        public ScheduleNodeStruct? Schedule;
    }

    /// <summary>
    /// The programme of a reservation.
    /// </summary>
    public struct ScheduleNodeStruct
    {
        public string EventID;
        public DateTime StartTime;
        public DateTime EndTime;
        public StationNodeStruct Station;
        public ProgramNodeStruct Program;
    }

    /// <summary>
    /// The programme's text.
    /// </summary>
    public struct ProgramNodeStruct
    {
        public string Title;
        public string Summary;
    }

    /// <summary>
    /// The server's answer.
    /// </summary>
    public struct ReservationsResponseStruct
    {
        public ResultNodeStruct Result;
        public ReservationInfoStruct[] Reservations;
    }

    /// <summary>
    /// The server's result; 0 when nothing came back.
    /// </summary>
    public struct ResultNodeStruct
    {
        public ResultCode Code;
    }
}
