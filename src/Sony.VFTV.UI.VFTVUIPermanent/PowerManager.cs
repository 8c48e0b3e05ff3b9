/*
 * Declares kernel32 imports for the thread execution state, automatic-resume detection and
 * waitable timer creation, along with two handle fields that start as IntPtr.Zero and a task queue
 * created with each instance. Dispose follows the standard pattern, forwarding to the virtual
 * Dispose(bool) and then suppressing finalization.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Sony.VFTV.UI.VFTVUIPermanent
{
    /// <summary>
    /// 電源管理
    /// </summary>
    public class PowerManager : IDisposable
    {

        #region const
        private const int ONEMINUTE  = 60;
        private const int TWOMINUTES  = 120;
        private const int THREEMINUTES  = 180;
        private const int THOUSAND = 1000;
        #endregion

        private Sony.VFTV.UI.BrowserDefinition.ThreadedTaskQueueBase _PowerManagerThread = new Sony.VFTV.UI.BrowserDefinition.ThreadedTaskQueueBase();

        /// <summary>
        /// SetThreadExecutionState returns the previous state flags, or zero if the call fails.
        /// </summary>
        [DllImport("kernel32.dll")]

        private static extern EXECUTION_STATE SetThreadExecutionState(EXECUTION_STATE esFlags);

        [DllImport("kernel32.dll")]
        private static extern EXECUTION_STATE GetThreadExecutionState();

        /// <summary>
        /// Returns true when the system resumed from sleep automatically rather than through user
        /// input.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern bool IsSystemResumeAutomatic();




        /// <summary>
        /// Returns IntPtr.Zero on failure; passing false for bManualReset creates a timer that
        /// resets itself once a waiting thread is released.
        /// </summary>
        [DllImport("Kernel32.dll")]
        internal static extern IntPtr CreateWaitableTimer(IntPtr lpTimerAttributes, bool bManualReset, string lpTimerName);

        private class MessageForm : Form
        {
            private MessageForm(){}
        };

        /// <summary>
        /// IntPtr.Zero means no timer handle is held.
        /// </summary>
        private IntPtr _TimerHandler  = IntPtr.Zero;
        private IntPtr _AutoReservationTimerHandler = IntPtr.Zero;


        /// <summary>
        /// dispose
        /// </summary>
        public void Dispose()
        {
            // Dispose(true) runs the overridable cleanup first; SuppressFinalize then tells the GC
            // that no finalizer needs to run for this object.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// dispose
        /// </summary>
        /// <param name="flag"></param>
        protected virtual void Dispose(bool flag)
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PowerManager()
        {
        }

        private void TimerDelegate_EventHandler(object wakeup)
        {
        }

        internal void PowerManagerThreadDispose()
        {
        }

        private void SetWaitableInfo()
        {
        }

        /// <summary>
        /// away mode設定
        /// </summary>
        internal void SetSystemAwayMode()
        {
        }

        private void SetAwayMode(object parameter)
        {
        }

        /// <summary>
        /// away mode off設定
        /// </summary>
        private void SetSystemNoAwayMode()
        {
        }

        private void SetNotAwayMode(object parameter)
        {
        }

        /// <summary>
        /// suspend
        /// </summary>
        internal void SuspendSystem()
        {
        }
    }
}
