namespace Sony.VFTV.UI.iCommand
{
    /// <summary>
    /// The server's result codes.
    /// </summary>
    public enum ResultCode
    {
        E_OK = 200,
        E_NOT_MODIFIED = 304,
        E_BAD_REQUEST = 400,
        E_UNAUTHORIZED = 401,
        E_FORBIDDEN = 403,
        E_INTERNAL_SERVER_ERROR = 500,
        E_SERVICE_UNAVAILABLE = 503
    }

    /// <summary>
    /// The result of a sync step.
    /// </summary>
    public enum EnumIRCResult
    {
        IRC_SUCCEED,
        IRC_ERROR_INTERNET,
        IRC_ERROR_VZIF,
        IRC_FATAL_ERROR
    }

    /// <summary>
    /// The status of a reservation pushed to the server.
    /// </summary>
    public enum PushEntryStatus
    {
        Add_Complete,
        Add_Error,
        Del_Complete,
        Del_Error,
        Complete,
        Error
    }

    /// <summary>
    /// The status of a reservation request pulled from the server.
    /// </summary>
    public enum PullEntryStatus
    {
        RegistRecordReservation,
        CancelRecordReservation
    }

    /// <summary>
    /// How a reservation was made.
    /// </summary>
    public enum EnumReservationOriginType
    {
        ReservationOriginType_MANUAL,
        ReservationOriginType_TIME,
        ReservationOriginType_WEEK,
        ReservationOriginType_PAT
    }

    /// <summary>
    /// Why a reservation failed.
    /// </summary>
    public enum EnumReservationErrorType
    {
        ErrorType_UNKNOW,
        ErrorType_TIMECONFLICT,
        ErrorType_CAPACITY,
        ErrorType_RESERVATIONCONFLICT,
        ErrorType_CONFLICT
    }

    /// <summary>
    /// The server's platforms.
    /// </summary>
    public enum EnumPlatFormID
    {
        E_TDDigital = 1,
        E_BSDigital = 2,
        E_CSDigital = 3,
        E_OneSeg
    }

    /// <summary>
    /// The server's recording qualities.
    /// </summary>
    public enum MyQualityMode
    {
        DR_MODE,
        HD_HIGH_QUALITY_MODE,
        HD_NORMAL_MODE,
        HD_LONGTIME_MODE,
        SD_LONGTIME_MODE
    }

    /// <summary>
    /// Which id of an entry is looked up.
    /// </summary>
    public enum ResStatus
    {
        E_Remote,
        E_Local
    }
}
