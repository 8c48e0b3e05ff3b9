namespace Sony.VFTV.UI.BrowserDefinition
{
    /// <summary>
    /// The priority of a queued command.
    /// </summary>
    public enum COMMAND_PRIORITY
    {
        COMMAND_PRIORITY_UIAPI
    }

    /// <summary>
    /// What a queued command is.
    /// </summary>
    public enum THREAD_COMMAND_ID
    {
        NONE,
        TIMER_CHECK_COMMAND
    }

    /// <summary>
    /// The kind of a content.
    /// </summary>
    public enum EnumContentType
    {
        Video
    }

    /// <summary>
    /// The kind of a content event.
    /// </summary>
    public enum EnumEventType
    {
        Viewing_Impression,
        New_Updated_ContentInfo,
        DBChanged_Event_Notify
    }

    /// <summary>
    /// A command that a ThreadedTaskQueueBase runs: Executed, then Complete, with the Parameter.
    /// </summary>
    public class ThreadCommand
    {
        /// <summary>
        /// The work of the command.
        /// </summary>
        public delegate void ExecutedThreadEventHandle(object parameter);

        /// <summary>
        /// What follows the work.
        /// </summary>
        public delegate void CompleteThreadEventHandle(object parameter);

        public COMMAND_PRIORITY Priority;
        public THREAD_COMMAND_ID CommandID;
        public object Parameter;
        public ExecutedThreadEventHandle Executed;
        public CompleteThreadEventHandle Complete;
        public bool IsUseDispatcher;
    }
}
