using Sony.VFTV.Common;

namespace Sony.VFTV.Framework
{
    /// <summary>
    /// The handler of an event between the framework and a module.
    /// </summary>
    public delegate ERRORCODE SendMsgEventHandler(EVENT_ID eventID, EVENT_SUBID eventSubID, MODULE_ID senderModuleID, object[] inVar, ref object[] outVar);

    /// <summary>
    /// What the framework calls on a module.
    /// </summary>
    public interface IUIFrameworkService
    {
        /// <summary>
        /// The framework sends the module an event.
        /// </summary>
        ERRORCODE SendMsg(EVENT_ID eventID, EVENT_SUBID eventSubID, MODULE_ID senderModuleID, object[] inVar, ref object[] outVar);

        /// <summary>
        /// The module sends the framework an event.
        /// </summary>
        event SendMsgEventHandler SendMsgEvent;
    }

    /// <summary>
    /// The static route from a module to the framework; the framework hands in its handler.
    /// </summary>
    public static class SendMessageEvent
    {
        /// <summary>
        /// The framework's handler.
        /// </summary>
        public static SendMsgEventHandler FrameworkHandler;

        /// <summary>
        /// Sends the framework an event.
        /// </summary>
        public static ERRORCODE SendEvent(EVENT_ID eventID, EVENT_SUBID eventSubID, MODULE_ID senderModuleID, object[] inVar, ref object[] outVar)
        {
            SendMsgEventHandler handler = FrameworkHandler;
            if (null == handler)
            {
                return ERRORCODE.ERR_CALLBACK_RESULT_ERROR;
            }
            return handler(eventID, eventSubID, senderModuleID, inVar, ref outVar);
        }
    }
}
