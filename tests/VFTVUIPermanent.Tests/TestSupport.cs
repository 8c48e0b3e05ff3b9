/*
 * Plays the framework for the tests. It clears and fills the module's Data folder, sends Console
 * output into one synchronized StringWriter so that trace lines can be searched, and builds a
 * GroupManager whose outgoing messages are recorded. The trace writer and the message-loop control
 * are static and shared by every test, so the tests run one at a time. The order is Start, then
 * Send or OnMessageLoop, then WaitFor, Trace or ReadData, then Release.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Sony.VFTV.Common;
using Sony.VFTV.Framework;
using Sony.VFTV.UI.VFTVUIPermanent;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VFTVUIPermanent.Tests
{
    /// <summary>
    /// The framework's part, as a test plays it: starts the module and records what it sends.
    /// </summary>
    internal class Framework
    {
        /// <summary>
        /// The module under test. It is created by Start, or set by hand when a test builds a
        /// second Framework.
        /// </summary>
        public GroupManager Module;
        /// <summary>
        /// Every message the module sent to Handler, in arrival order, as event ID, sub-ID and
        /// inVar.
        /// </summary>
        public List<object[]> Received = new List<object[]>();
        /// <summary>
        /// The answer Handler gives to EVENT_FRAMEWORK_ISLOADED. It defaults to false.
        /// </summary>
        public bool ExplorerLoaded;

        /// <summary>
        /// Replaced on each Start, so trace counts always begin at zero for the current test.
        /// </summary>
        private static StringWriter _Trace;
        private static TextWriter _SyncTrace;
        /// <summary>
        /// The window whose thread runs the message loop. It is created once and kept for the whole
        /// test run.
        /// </summary>
        private static Control _MessageLoop;

        /// <summary>
        /// Clears Data/, starts the trace capture and the module (REG_NOTIFYEVENT), after the files are written.
        /// </summary>
        public static Framework Start(params string[] files)
        {
            ResetData();
            // Arguments are read as name/content pairs. A trailing name without content is skipped
            // because the loop needs i + 1 to be in range.
            for (int i = 0; i + 1 < files.Length; i += 2)
            {
                File.WriteAllText(DataPath(files[i]), files[i + 1], Encoding.UTF8);
            }
            _Trace = new StringWriter();
            _SyncTrace = TextWriter.Synchronized(_Trace);
            // Sets Console output for the whole process, so trace from every module thread goes
            // into this one writer.
            Console.SetOut(_SyncTrace);
            Framework framework = new Framework();
            framework.Module = new GroupManager();
            framework.Module.SendMsgEvent += new SendMsgEventHandler(framework.Handler);
            // The module's own event and the static FrameworkHandler both lead to the same
            // Handler, so messages sent either way end up in Received.
            SendMessageEvent.FrameworkHandler = new SendMsgEventHandler(framework.Handler);
            framework.Send(EVENT_ID.EVENT_FRAMEWORK_INITIALIZE, EVENT_SUBID.EVENT_SUBID_FRAMEWORK_INITIALIZE_REG_NOTIFYEVENT);
            return framework;
        }

        public static void ResetData()
        {
            // The folder is derived from the path the module gives for any file name. Only files
            // are deleted, not subfolders.
            string folder = Path.GetDirectoryName(DataPath("x"));
            foreach (string file in Directory.GetFiles(folder))
            {
                File.Delete(file);
            }
        }

        public static string DataPath(string name)
        {
            return Sony.VFTV.AppLib.AppManager.GetDataFilePath(name);
        }

        public static string ReadData(string name)
        {
            string path = DataPath(name);
            // A missing file reads as an empty string, so Contains checks fail and DoesNotContain
            // checks pass.
            return File.Exists(path) ? File.ReadAllText(path, Encoding.UTF8) : string.Empty;
        }

        public static string Trace
        {
            // the synchronized writer's methods lock the writer itself: read under the same lock
            get { lock (_SyncTrace) { return _Trace.ToString(); } }
        }

        public static int CountTrace(string text)
        {
            string trace = Trace;
            int count = 0;
            // Each search restarts one character after the last match, so overlapping matches
            // count: "aa" in "aaa" gives 2.
            for (int i = trace.IndexOf(text); i >= 0; i = trace.IndexOf(text, i + 1))
            {
                count++;
            }
            return count;
        }

        public ERRORCODE Send(EVENT_ID eventID, EVENT_SUBID eventSubID, params object[] inVar)
        {
            // outVar is thrown away here. The sender is always given as MODULE_ID_VFTV_PERMANENT.
            object[] outVar = new object[1];
            return Module.SendMsg(eventID, eventSubID, MODULE_ID.MODULE_ID_VFTV_PERMANENT, inVar, ref outVar);
        }

        public object SendForAnswer(EVENT_ID eventID, EVENT_SUBID eventSubID)
        {
            object[] outVar = new object[1];
            // Fails the test unless the step returns ERR_OK, then returns the value the module put
            // in outVar index 0.
            Assert.Equal(ERRORCODE.ERR_OK, Module.SendMsg(eventID, eventSubID, MODULE_ID.MODULE_ID_VFTV_PERMANENT, new object[0], ref outVar));
            return outVar[0];
        }

        public void Release()
        {
            Send(EVENT_ID.EVENT_FRAMEWORK_INITIALIZE, EVENT_SUBID.EVENT_SUBID_FRAMEWORK_INITIALIZE_RELEASE);
        }

        private ERRORCODE Handler(EVENT_ID eventID, EVENT_SUBID eventSubID, MODULE_ID senderModuleID, object[] inVar, ref object[] outVar)
        {
            // The module may call Handler from its own threads while a test searches the list.
            lock (Received)
            {
                Received.Add(new object[] { eventID, eventSubID, inVar });
            }
            // ISLOADED is the only message that gets a value back. All messages return ERR_OK.
            if (EVENT_ID.EVENT_FRAMEWORK_ISLOADED == eventID)
            {
                outVar[0] = ExplorerLoaded;
            }
            return ERRORCODE.ERR_OK;
        }

        /// <summary>
        /// Runs the action on the one thread that runs a WinForms message loop (Mono's WinForms
        /// runs a message loop on one thread only), and returns.
        /// </summary>
        public static void OnMessageLoop(MethodInvoker action)
        {
            lock (typeof(Framework))
            {
                // The lock makes sure the loop thread is created only once, even when callers
                // race.
                if (null == _MessageLoop)
                {
                    ManualResetEvent ready = new ManualResetEvent(false);
                    Thread thread = new Thread(delegate()
                    {
                        _MessageLoop = new Control();
                        // Reading Handle creates the window on this thread, which Invoke needs.
                        // ready is set only after that, so Invoke below never runs on a control
                        // without a handle.
                        IntPtr handle = _MessageLoop.Handle;
                        ready.Set();
                        Application.Run();
                    });
                    // A background thread does not keep the test process alive after the run,
                    // since Application.Run never returns.
                    thread.IsBackground = true;
                    thread.SetApartmentState(ApartmentState.STA);
                    thread.Start();
                    ready.WaitOne();
                }
            }
            // Invoke blocks until the action has finished on the loop thread, and it passes on any
            // exception the action throws.
            _MessageLoop.Invoke(action);
        }

        /// <summary>
        /// Waits until the condition holds, for at most the seconds.
        /// </summary>
        public static bool WaitFor(Func<bool> condition, int timeoutSeconds)
        {
            DateTime end = DateTime.Now.AddSeconds(timeoutSeconds);
            // Checks every 100 ms, so a condition that becomes true is seen after at most about a
            // tenth of a second.
            while (!condition() && DateTime.Now < end)
            {
                Thread.Sleep(100);
            }
            // The condition is checked once more after the deadline, so a condition that turns
            // true right at the limit still counts as met.
            return condition();
        }
    }
}
