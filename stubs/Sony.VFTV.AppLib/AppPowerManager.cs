// Stand-in for the Windows power management: a resume timer calls its callback at its time
// (this machine is not woken from sleep); suspend and execution state are only traced.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using Sony.VFTV.Common;

namespace Sony.VFTV.AppLib
{
    /// <summary>
    /// Stand-in for the Windows power management.
    /// </summary>
    public class AppPowerManager : IAppPowerManager
    {
        private Dictionary<PowerMngID, System.Threading.Timer> _ResumeTimers = new Dictionary<PowerMngID, System.Threading.Timer>();

        /// <summary>
        /// Never raised here: this machine does not tell its power changes.
        /// </summary>
        public event PowerBroadcastEventDelegate PowerBroadcastEventHandler;

        /// <summary>
        /// Traces the suspend.
        /// </summary>
        public void SetSuspend(PowerState state)
        {
            ReleaseTrace.Output("AppPowerManager.SetSuspend " + state);
        }

        /// <summary>
        /// Calls the callback at the time, in place of the id's earlier timer.
        /// </summary>
        public void SetResumeTimer(PowerMngID id, TimerCallback callback, DateTime time)
        {
            ReleaseTrace.Output("AppPowerManager.SetResumeTimer " + id + " at " + time);
            lock (_ResumeTimers)
            {
                System.Threading.Timer timer;
                if (_ResumeTimers.TryGetValue(id, out timer))
                {
                    timer.Dispose();
                }
                TimeSpan due = time - DateTime.Now;
                _ResumeTimers[id] = new System.Threading.Timer(callback, null, due < TimeSpan.Zero ? TimeSpan.Zero : due, Timeout.InfiniteTimeSpan);
            }
        }

        /// <summary>
        /// Traces the execution state.
        /// </summary>
        public void SetExecuetionState(PowerMngID id, EXECUTION_STATE state)
        {
            ReleaseTrace.Output("AppPowerManager.SetExecuetionState " + id + " " + state);
        }
    }
}
