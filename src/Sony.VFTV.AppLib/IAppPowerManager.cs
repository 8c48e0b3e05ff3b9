using System;
using System.Threading;
using System.Windows.Forms;

namespace Sony.VFTV.AppLib
{
    /// <summary>
    /// A change of the system's power.
    /// </summary>
    public delegate void PowerBroadcastEventDelegate(PowerMode powerMode);

    /// <summary>
    /// The system's power changes.
    /// </summary>
    public enum PowerMode
    {
        PowerResume,
        Suspend
    }

    /// <summary>
    /// Who asks the power manager.
    /// </summary>
    public enum PowerMngID
    {
        PMID_ICOMMAND,
        PwrAutoRec_ID
    }

    /// <summary>
    /// The system's power: suspend, resume timers and execution state.
    /// </summary>
    public interface IAppPowerManager
    {
        /// <summary>
        /// Raised on a change of the system's power.
        /// </summary>
        event PowerBroadcastEventDelegate PowerBroadcastEventHandler;

        /// <summary>
        /// Suspends the system.
        /// </summary>
        void SetSuspend(PowerState state);

        /// <summary>
        /// Wakes the system at the time and calls the callback.
        /// </summary>
        void SetResumeTimer(PowerMngID id, TimerCallback callback, DateTime time);

        /// <summary>
        /// Sets the thread execution state.
        /// </summary>
        void SetExecuetionState(PowerMngID id, EXECUTION_STATE state);
    }
}
