/*
 * Drives the module with single events and checks how it reacts, through the trace lines it prints
 * and the files it writes. The two timing tests send their events with OnMessageLoop and stamp a
 * time on that same thread, then accept a delayed reaction only 59 to 70 seconds later. The other
 * tests call Send directly and check counts after Release.
 */
using System;
using System.IO;
using Sony.VFTV.AppLib;
using Sony.VFTV.Common;
using Xunit;

namespace VFTVUIPermanent.Tests
{
    public class FrameworkEventTests
    {
        [Fact]
        public void UserTuneStopsTheAutoUpdateAndTellsEvaluationAfterAMinute()
        {
            Framework framework = Framework.Start();
            DateTime changed = DateTime.MinValue;
            // Invoke is synchronous, so changed is already set when OnMessageLoop returns and the
            // timing checks below use it.
            Framework.OnMessageLoop(delegate()
            {
                framework.Send(EVENT_ID.EVENT_APP_DATABASE_EPG_UPDATE, EVENT_SUBID.NULL);
                framework.Send(EVENT_ID.EVENT_APP_TUNE_SERVICE_IND, EVENT_SUBID.EVENT_SUBID_TUNE_SERVICE_IND_START);
                framework.Send(EVENT_ID.EVENT_APP_TUNE_SERVICE_CHNAGED, EVENT_SUBID.EVENT_SUBID_TUNE_SERVICE_CHANGED_END);
                changed = DateTime.Now;
            });
            // The three events together must reach the cable EPG update exactly twice.
            Assert.Equal(2, Framework.CountTrace("RecommendedIFWrapper.UpdateEPGData SOURCE_CABLE"));
            // Polls for up to 75 seconds. The range check on the next line then narrows this to a
            // delay of 59 to 70 seconds after the tune-changed event.
            Assert.True(Framework.WaitFor(delegate() { return Framework.Trace.Contains("VpmIFWrapper.NotifyVPMEPGUpdate False"); }, 75));
            Assert.InRange((DateTime.Now - changed).TotalSeconds, 59, 70);
            framework.Release();

            // Checked after Release, so even shutting down must not produce a positive VPM EPG
            // notification.
            Assert.DoesNotContain("VpmIFWrapper.NotifyVPMEPGUpdate True", Framework.Trace);
        }

        [Fact]
        public void RecommendationWaitsForTheEngineThenRefreshesOnce()
        {
            Framework framework = Framework.Start();
            DateTime started = DateTime.MinValue;
            Framework.OnMessageLoop(delegate()
            {
                framework.Send(EVENT_ID.EVENT_FRAMEWORK_INITIALIZE, EVENT_SUBID.EVENT_SUBID_FRAMEWORK_INITIALIZEUID_POSTINIT);
                started = DateTime.Now;
            });
            // The empty Recommended.txt is created only after POSTINIT has returned on the
            // message-loop thread.
            File.WriteAllText(Framework.DataPath("Recommended.txt"), string.Empty);
            // The 75-second poll just bounds the wait. The elapsed-time check after Release
            // requires the evaluation status to come about a minute after POSTINIT.
            Assert.True(Framework.WaitFor(delegate() { return Framework.Trace.Contains("VpmIFWrapper.UpdateEvaluationStatus"); }, 75));
            Framework.OnMessageLoop(delegate()
            {
                framework.Send(EVENT_ID.EVENT_FRAMEWORK_INITIALIZE, EVENT_SUBID.EVENT_SUBID_FRAMEWORK_INITIALIZE_POSTFINI);
            });
            framework.Release();

            // started is measured up to after POSTFINI and Release, so the whole sequence has to
            // fit inside 70 seconds.
            Assert.InRange((DateTime.Now - started).TotalSeconds, 59, 70);
            // Exactly one refresh and one evaluation status must appear, even though the module
            // keeps running until POSTFINI and Release.
            Assert.Equal(1, Framework.CountTrace("RecommendedIFWrapper.UpdateRecommendedContents True"));
            Assert.Equal(1, Framework.CountTrace("VpmIFWrapper.UpdateEvaluationStatus"));
        }

        [Fact]
        public void ReservationUpdateRefreshesRecommendationOnce()
        {
            Framework framework = Framework.Start();

            // One add and one delete of reservation 5. Each event is expected to cause its own
            // full reload and refresh, giving the counts of 2 below.
            framework.Send(EVENT_ID.EVENT_APP_MODULE_REC_UPDATE, EVENT_SUBID.NULL, DTVAPP_DATABASE_CHANGE_TYPE.ADD, (ulong)5);
            framework.Send(EVENT_ID.EVENT_APP_MODULE_REC_UPDATE, EVENT_SUBID.NULL, DTVAPP_DATABASE_CHANGE_TYPE.DELETE, (ulong)5);
            framework.Release();

            Assert.Equal(2, Framework.CountTrace("ReservationIFWrapper.UpdateAllData"));
            Assert.Equal(2, Framework.CountTrace("RecommendedIFWrapper.UpdateRecommendedContents False"));
        }

        [Fact]
        public void RecordingsAreCountedByQualityAndResult()
        {
            Framework framework = Framework.Start();

            // inVar index 7 carries the recording result and index 8 the quality mode. The start
            // notifications leave the result null.
            framework.Send(EVENT_ID.EVENT_WINDOW_MESSAGE_INTERUPT, EVENT_SUBID.EVENT_SUBID_REC_START_NOTIFY, null, null, null, null, null, null, QualityMode.QUALITY_HIGH);
            framework.Send(EVENT_ID.EVENT_WINDOW_MESSAGE_INTERUPT, EVENT_SUBID.EVENT_SUBID_REC_START_NOTIFY, null, null, null, null, null, null, QualityMode.QUALITY_HIGH);
            // A result of 0 is counted as REC_RESULT_SUCCEEDED.
            framework.Send(EVENT_ID.EVENT_WINDOW_MESSAGE_INTERUPT, EVENT_SUBID.EVENT_SUBID_REC_END_NOTIFY, null, null, null, null, null, (uint)0, QualityMode.QUALITY_HIGH);
            // Any other result is counted under its number read as a signed 32-bit int: 0x8102012E
            // is 2164392238, minus 2^32 gives -2130575058.
            framework.Send(EVENT_ID.EVENT_WINDOW_MESSAGE_INTERUPT, EVENT_SUBID.EVENT_SUBID_REC_END_NOTIFY, null, null, null, null, null, 0x8102012Eu, QualityMode.QUALITY_HIGH);
            framework.Release();

            string counts = Framework.ReadData("FeatureCount.txt");
            // Only the two start notifications add to the quality count, because the end
            // notifications with the same quality still leave it at 2.
            Assert.Contains("REC_QUALITY_HIGH=2", counts);
            Assert.Contains("REC_RESULT_SUCCEEDED=1", counts);
            Assert.Contains("-2130575058=1", counts);
        }

        [Fact]
        public void StandbyIsAnsweredAndOtherEventsAreNotSupported()
        {
            Framework framework = Framework.Start();

            // The standby reply is the code passed in inVar index 3, so passing E_FAILED must
            // return E_FAILED.
            Assert.Equal(ERRORCODE.E_FAILED, framework.Send(EVENT_ID.EVENT_APP_TUNE_SERVICE_ENTERSTANDBY, EVENT_SUBID.NULL, null, null, null, (uint)ERRORCODE.E_FAILED));
            // Events the module does not handle are answered with
            // ERR_SYSTEM_CURRENT_STATE_NOT_SUPPORT_OP and not ERR_OK.
            Assert.Equal(ERRORCODE.ERR_SYSTEM_CURRENT_STATE_NOT_SUPPORT_OP, framework.Send(EVENT_ID.EVENT_APP_VIEW_CHANGE, EVENT_SUBID.NULL));
            Assert.Equal(ERRORCODE.ERR_SYSTEM_CURRENT_STATE_NOT_SUPPORT_OP, framework.Send(EVENT_ID.EVENT_FRAMEWORK_ISLOADED, EVENT_SUBID.NULL));
            framework.Release();
        }
    }
}
