namespace Sony.VFTV.Common
{
    /// <summary>
    /// The result codes of the framework and its services; a failure has the high bit set.
    /// </summary>
    public enum ERRORCODE : uint
    {
        ERR_OK = 0,
        E_SUCCESS = 0,
        ERR_CALLBACK_RESULT_SUCCEED = 0,
        E_FAILED = 0x80004005,
        ERR_CALLBACK_RESULT_ERROR = 0x80010001,
        ERR_SYSTEM_CURRENT_STATE_NOT_SUPPORT_OP = 0x80010002,
        E_APP_FULL_RESERVE_CAPACITY = 0x8102012A,
        E_APP_TIMER_FULL_COUNT = 0x81020130,
        E_APP_TIMER_INVALID_ERROR = 0x81020131
    }

    /// <summary>
    /// Tests on ERRORCODE.
    /// </summary>
    public static class ErrorcodeHelper
    {
        /// <summary>
        /// Whether the code is a success (high bit clear).
        /// </summary>
        public static bool SUCCEEDED(ERRORCODE code)
        {
            return ((uint)code & 0x80000000) == 0;
        }
    }
}
