/*
 * Checks the module's answers to the framework's startup and shutdown steps in order. It also
 * checks that no thumbnail work starts or stops in the six seconds after release, even with one
 * content row in Contents.txt.
 */
using System;
using Sony.VFTV.Common;
using Xunit;

namespace VFTVUIPermanent.Tests
{
    public class StartupTests
    {
        [Fact]
        public void FrameworkStepsAreAnswered()
        {
            // One content row whose thumbnail file is a.png.
            Framework framework = Framework.Start("Contents.txt", "/rec/a.mp4\ta.png\t0\t0\n");

            // Framework.Start has already sent REG_NOTIFYEVENT, and the module answered it by
            // sending CURRENT_RECIEVENOTIFY back. Received rows are event ID, sub-ID and inVar.
            object[] notify = framework.Received.Find(delegate(object[] e) { return EVENT_SUBID.EVENT_SUBID_FRAMEWORK_INITIALIZE_CURRENT_RECIEVENOTIFY.Equals(e[1]); });
            Assert.NotNull(notify);
            // inVar index 0 is the array of events the module registers for, which must be 13
            // long.
            EVENT_ID[] events = (EVENT_ID[])((object[])notify[2])[0];
            Assert.Equal(13, events.Length);
            Assert.Contains(EVENT_ID.EVENT_FRAMEWORK_RESERVE, events);
            Assert.Contains(EVENT_ID.EVENT_APP_TUNE_SERVICE_ENTERSTANDBY, events);

            // SendForAnswer also asserts ERR_OK, so these two checks cover both the return code
            // and outVar index 0.
            Assert.Equal(MODULE_ID.MODULE_ID_VFTV_PERMANENT, framework.SendForAnswer(EVENT_ID.EVENT_FRAMEWORK_INITIALIZE, EVENT_SUBID.EVENT_SUBID_FRAMEWORK_INITIALIZE_GETMODULE_ID));
            Assert.Equal(new UI_ID[] { UI_ID.UI_ID_VFTV_INITIALIZE }, framework.SendForAnswer(EVENT_ID.EVENT_FRAMEWORK_INITIALIZE, EVENT_SUBID.EVENT_SUBID_FRAMEWORK_INITIALIZE_GETUI_ID));
            Assert.Equal(ERRORCODE.ERR_OK, framework.Send(EVENT_ID.EVENT_FRAMEWORK_INITIALIZE, EVENT_SUBID.EVENT_SUBID_FRAMEWORK_INITIALIZE_CURRENT_RECIEVENOTIFY));
            Assert.Equal(ERRORCODE.ERR_SYSTEM_CURRENT_STATE_NOT_SUPPORT_OP, framework.Send(EVENT_ID.EVENT_FRAMEWORK_INITIALIZE, EVENT_SUBID.NULL));
            Assert.Equal(ERRORCODE.ERR_OK, framework.Send(EVENT_ID.EVENT_FRAMEWORK_INITIALIZE, EVENT_SUBID.EVENT_SUBID_FRAMEWORK_INITIALIZEUID_POSTINIT));
            Assert.Equal(ERRORCODE.ERR_OK, framework.Send(EVENT_ID.EVENT_FRAMEWORK_RESERVE, EVENT_SUBID.NULL));
            Assert.Equal(ERRORCODE.ERR_OK, framework.Send(EVENT_ID.EVENT_FRAMEWORK_INITIALIZE, EVENT_SUBID.EVENT_SUBID_FRAMEWORK_INITIALIZE_POSTFINI));
            Assert.Equal(ERRORCODE.ERR_OK, framework.Send(EVENT_ID.EVENT_FRAMEWORK_INITIALIZE, EVENT_SUBID.EVENT_SUBID_FRAMEWORK_INITIALIZE_RELEASE));
            // Six seconds give any delayed thumbnail work time to show up in the trace before the
            // checks below.
            System.Threading.Thread.Sleep(6000);
            Assert.DoesNotContain("stop GetThumbNail Exception", Framework.Trace);
            Assert.DoesNotContain("GetThumbNail start", Framework.Trace);
        }
    }
}
