/*
 * Creates the permanent module, routes every event it raises back to FrameworkHandler, and sends
 * it four start-up steps in order. It then runs a WinForms message loop driven by two timers, one
 * for the reserve tick and one for the stop check. After the loop ends, it sends the post-finish
 * and release steps.
 */
using System;
using System.Windows.Forms;
using Sony.VFTV.Common;
using Sony.VFTV.Framework;
using Sony.VFTV.UI.VFTVUIPermanent;

namespace Sony.VFTV.Example
{
    /// <summary>
    /// Does the framework's part: loads the permanent module, sends it the start-up steps, a reserve
    /// tick each minute on a WinForms message loop, and the shut-down steps on Ctrl+C (or after the
    /// minutes given as the first argument).
    /// </summary>
    public static class Program
    {
        private static GroupManager _Module;
        private static volatile bool _Stop;

        [STAThread]
        public static void Main(string[] args)
        {
            _Module = new GroupManager();
            // The module can reach the host through its own event or through the static
            // SendMessageEvent route, so both are pointed at the same handler.
            _Module.SendMsgEvent += new SendMsgEventHandler(FrameworkHandler);
            SendMessageEvent.FrameworkHandler = new SendMsgEventHandler(FrameworkHandler);

            Send(EVENT_ID.EVENT_FRAMEWORK_INITIALIZE, EVENT_SUBID.EVENT_SUBID_FRAMEWORK_INITIALIZE_REG_NOTIFYEVENT);
            Send(EVENT_ID.EVENT_FRAMEWORK_INITIALIZE, EVENT_SUBID.EVENT_SUBID_FRAMEWORK_INITIALIZE_GETMODULE_ID);
            Send(EVENT_ID.EVENT_FRAMEWORK_INITIALIZE, EVENT_SUBID.EVENT_SUBID_FRAMEWORK_INITIALIZE_GETUI_ID);
            Send(EVENT_ID.EVENT_FRAMEWORK_INITIALIZE, EVENT_SUBID.EVENT_SUBID_FRAMEWORK_INITIALIZEUID_POSTINIT);

            // With no argument the end is DateTime.MaxValue, so only Ctrl+C stops the host. For
            // example, "2" ends the loop about two minutes after start-up.
            DateTime end = (args.Length > 0) ? DateTime.Now.AddMinutes(double.Parse(args[0])) : DateTime.MaxValue;
            Console.CancelKeyPress += delegate(object sender, ConsoleCancelEventArgs e)
            {
                // Cancelling the key press keeps the process alive, so the shut-down steps after
                // Application.Run still run; the flag is volatile because this handler runs off
                // the loop thread.
                e.Cancel = true;
                _Stop = true;
            };
            // WinForms timers tick on the thread running the message loop, so every Send happens
            // on Main's thread and only while Application.Run is pumping.
            Timer reserveTimer = new Timer();
            reserveTimer.Interval = 60 * 1000;
            reserveTimer.Tick += delegate(object sender, EventArgs e)
            {
                Send(EVENT_ID.EVENT_FRAMEWORK_RESERVE, EVENT_SUBID.NULL);
            };
            reserveTimer.Start();
            Timer stopTimer = new Timer();
            // The stop check polls every half second, so Ctrl+C or the end time takes effect
            // within about 500 ms.
            stopTimer.Interval = 500;
            stopTimer.Tick += delegate(object sender, EventArgs e)
            {
                if (_Stop || DateTime.Now >= end)
                {
                    Application.ExitThread();
                }
            };
            stopTimer.Start();
            // With no form, the loop runs until ExitThread is called from the stop timer.
            Application.Run();

            reserveTimer.Stop();
            Send(EVENT_ID.EVENT_FRAMEWORK_INITIALIZE, EVENT_SUBID.EVENT_SUBID_FRAMEWORK_INITIALIZE_POSTFINI);
            Send(EVENT_ID.EVENT_FRAMEWORK_INITIALIZE, EVENT_SUBID.EVENT_SUBID_FRAMEWORK_INITIALIZE_RELEASE);
        }

        private static void Send(EVENT_ID eventID, EVENT_SUBID eventSubID)
        {
            // The single slot lets the module hand back one result, which Describe prints. Nothing
            // is passed in.
            object[] outVar = new object[1];
            ERRORCODE result = _Module.SendMsg(eventID, eventSubID, MODULE_ID.MODULE_ID_VFTV_PERMANENT, new object[0], ref outVar);
            Console.WriteLine("[host] " + eventID + "/" + eventSubID + " -> " + result + Describe(outVar[0]));
        }

        private static ERRORCODE FrameworkHandler(EVENT_ID eventID, EVENT_SUBID eventSubID, MODULE_ID senderModuleID, object[] inVar, ref object[] outVar)
        {
            // This handler expects inVar to hold at least one element.
            Console.WriteLine("[host] from " + senderModuleID + ": " + eventID + "/" + eventSubID + Describe(inVar[0]));
            if (EVENT_ID.EVENT_FRAMEWORK_ISLOADED == eventID)
            {
                // The host answers the is-loaded query with false in the first out slot.
                outVar[0] = false;
            }
            return ERRORCODE.ERR_OK;
        }

        private static string Describe(object value)
        {
            // Arrays print as " { 1, 2 }", other values as " value", and null as nothing.
            Array array = value as Array;
            if (null != array)
            {
                string[] items = new string[array.Length];
                for (int i = 0; i < array.Length; i++)
                {
                    items[i] = array.GetValue(i).ToString();
                }
                return " { " + string.Join(", ", items) + " }";
            }
            return (null == value) ? string.Empty : " " + value;
        }
    }
}
