/*
 * Drives the auto-reservation module end to end through Framework. Each test writes the settings
 * XML, the recommended lists, the reservation store and the keyword history. It then sends an
 * EVENT_APP_AutoReserve event that carries a ReserveThreadEnum state, waits for the run's end
 * trace and reads the files back. Programme builds lines in the field order the VideoList stub
 * parses. Stored builds store lines whose title the tests read back from field 7. The last test
 * calls IsSameChannelCollision directly with hand-built entries.
 */
using System;
using System.Collections.Generic;
using Sony.VFTV.AppLib;
using Sony.VFTV.Common;
using Sony.VFTV.UI.VFTVUIPermanent;
using Xunit;

namespace VFTVUIPermanent.Tests
{
    public class AutoReservationTests
    {
        /// <summary>
        /// Midnight two days from today; each start below is an offset from it, so no test time
        /// falls in the past.
        /// </summary>
        private static readonly DateTime Day = DateTime.Today.AddDays(2);

        /// <summary>
        /// A line of the recommended lists: a programme on BS service 100 + n, event n, at 20:00 + n hours.
        /// </summary>
        private static string Programme(string list, int n)
        {
            // For list Group and n = 11 the line is Group, BS, 111, 11, the day at 11:00, 30,
            // Group11, 14, HDN_MODE, False, 3, giving the 11 fields the list reader needs.
            return list + "\tBS\t" + (100 + n) + "\t" + n + "\t" + Day.AddHours(n).ToString("s") + "\t30\t" + list + n + "\t14\tHDN_MODE\tFalse\t3\n";
        }

        /// <summary>
        /// A line of the reservation store.
        /// </summary>
        private static string Stored(int id, string recType, int service, int eventId, DateTime start, string title)
        {
            // The end is always 30 minutes after the start. The trailing HDN_MODE, 14 and False
            // match Programme's values, so test one can check fields 8 and 9 on stored and new
            // lines alike.
            return id + "\t" + recType + "\tBS\t" + service + "\t" + eventId + "\t" + start.ToString("s") + "\t" + start.AddMinutes(30).ToString("s") + "\t" + title + "\tHDN_MODE\t14\tFalse\n";
        }

        private static Framework Start(string slider, string lists, string store, string history)
        {
            // The settings file carries only the slider level and OtherEnjoyCheckEnable set to
            // true; the three data files follow as name and content pairs.
            return Framework.Start("AutoReservation.xml", "<AutoReservation><SliderMode>" + slider + "</SliderMode><OtherEnjoyCheckEnable>true</OtherEnjoyCheckEnable></AutoReservation>",
                "Recommended.txt", lists, "TimerRec.txt", store, "KeywordHistory.txt", history);
        }

        private static ERRORCODE Send(Framework framework, AutoReservation.ReserveThreadEnum state)
        {
            // The ReserveThreadEnum state goes as the last argument, after two nulls.
            return framework.Send(EVENT_ID.EVENT_APP_AutoReserve, EVENT_SUBID.NULL, null, null, state);
        }

        private static void WaitForRun(int runs)
        {
            // Either trace ends one run, and the counts include earlier runs of the same
            // framework, so a second run waits for 2; a false result after the timeout of 90 fails
            // the test.
            Assert.True(Framework.WaitFor(delegate() { return Framework.CountTrace("AutoReservation--->IsRunning || IsDispose Thread End normal") + Framework.CountTrace("DeleteAndRecInThread thread end") >= runs; }, 90));
        }

        [Fact]
        public void CreatReservesWhatTheRulesAllow()
        {
            string lists = Programme("Condition", 1);
            for (int n = 11; n <= 18; n++)
            {
                lists += Programme("Group", n);
            }
            lists += Programme("Other", 21);
            // Each rule drops one programme. "already" holds Group12's own service 112 and event
            // 12. "collides" runs 13:15 to 13:45 on service 113, overlapping Group13 (13:00 to
            // 13:30) under another event id. The history line BS:114:14 names Group14's service
            // and event.
            Framework framework = Start("SD_VIDEO_DEGREE_THREE", lists,
                Stored(1, "SD_TIMER_REC_TYPE_MANUAL", 112, 12, Day.AddHours(12), "already") + Stored(2, "SD_TIMER_REC_TYPE_MANUAL", 113, 99, Day.AddHours(13).AddMinutes(15), "collides"),
                "BS:114:14\n");

            Send(framework, AutoReservation.ReserveThreadEnum.Reserve_Creat);
            WaitForRun(1);
            framework.Release();

            List<string> titles = new List<string>();
            foreach (string line in Framework.ReadData("TimerRec.txt").Trim().Split('\n'))
            {
                string[] f = line.Split('\t');
                titles.Add(f[7]);
                // Condition1 must be RECOM, any Group or Other title RECOM_GROUP, and the two
                // stored titles stay MANUAL.
                Assert.Equal(f[7] == "Condition1" ? "SD_TIMER_REC_TYPE_RECOM" : f[7].StartsWith("Group") || f[7].StartsWith("Other") ? "SD_TIMER_REC_TYPE_RECOM_GROUP" : "SD_TIMER_REC_TYPE_MANUAL", f[1]);
                Assert.Equal("HDN_MODE", f[8]);
                Assert.Equal("14", f[9]);
            }
            // The order matters: stored lines come first, then new ones in list order. Of Group11
            // to Group18, 12, 13 and 14 fall to the rules above and 18 is left out, so four
            // enjoy-list entries and Other21 are added.
            Assert.Equal(new List<string> { "already", "collides", "Condition1", "Group11", "Group15", "Group16", "Group17", "Other21" }, titles);
            // The history gains a line for a new reservation with its auto-delete days, quality
            // and QVGA flag, here Group15 on service 115, event 15.
            Assert.Contains("BS:115:15:14:HDN_MODE:False", Framework.ReadData("KeywordHistory.txt"));
            // Six lines, as many as the reservations added: Condition1, Group11, 15, 16, 17 and
            // Other21.
            Assert.Equal(6, Framework.ReadData("VpmLog.txt").Trim().Split('\n').Length);
            // The settings file gets the next run time back as LastReserveDate, in the same
            // sortable format.
            Assert.Contains("<LastReserveDate>" + AutoReservation.GetNextAutoReserveTime().ToString("s"), Framework.ReadData("AutoReservation.xml"));
        }

        [Fact]
        public void RecommendedReservationsAlreadyMadeLowerTheCount()
        {
            string lists = string.Empty;
            for (int n = 11; n <= 15; n++)
            {
                lists += Programme("Group", n);
            }
            // The one stored RECOM_GROUP item is at midnight on service 150, matching none of the
            // listed programmes.
            Framework framework = Start("SD_VIDEO_DEGREE_TWO", lists, Stored(1, "SD_TIMER_REC_TYPE_RECOM_GROUP", 150, 50, Day, "made before"), string.Empty);

            Send(framework, AutoReservation.ReserveThreadEnum.Reserve_Creat);
            WaitForRun(1);
            framework.Release();

            // level two: 3 + 1 other, less the one made before: 2 of the enjoy list
            string store = Framework.ReadData("TimerRec.txt");
            // Three lines: the earlier reservation and two new ones, of which Group12 must be one
            // and Group13 none.
            Assert.Equal(3, store.Trim().Split('\n').Length);
            Assert.Contains("\tGroup12\t", store);
            Assert.DoesNotContain("\tGroup13\t", store);
        }

        [Fact]
        public void RestartClearsTheKeywordHistoryAndReservesAgain()
        {
            // The history already names Condition1's service 101 and event 1, so the first run
            // must add nothing.
            Framework framework = Start("SD_VIDEO_DEGREE_ONE", Programme("Condition", 1), string.Empty, "BS:101:1\n");

            Send(framework, AutoReservation.ReserveThreadEnum.Reserve_Creat);
            WaitForRun(1);
            Assert.Equal(string.Empty, Framework.ReadData("TimerRec.txt").Trim());

            // Restart is expected to reserve Condition1 despite that history line; WaitForRun(2)
            // also counts the first run's end trace.
            Send(framework, AutoReservation.ReserveThreadEnum.Reserve_Restart);
            WaitForRun(2);
            framework.Release();

            Assert.Contains("\tCondition1\t", Framework.ReadData("TimerRec.txt"));
        }

        [Fact]
        public void EpgUpdateCancelsWhatTheListsNoLongerHold()
        {
            // The store holds Group11, which the list still has, and Group12 (service 112, event
            // 12), which it does not.
            Framework framework = Start("SD_VIDEO_DEGREE_ONE", Programme("Group", 11),
                Stored(1, "SD_TIMER_REC_TYPE_RECOM_GROUP", 111, 11, Day.AddHours(11), "Group11") + Stored(2, "SD_TIMER_REC_TYPE_RECOM_GROUP", 112, 12, Day.AddHours(12), "Group12"),
                string.Empty);

            Send(framework, AutoReservation.ReserveThreadEnum.Reserve_EPGUpdate_Start);
            WaitForRun(1);
            framework.Release();

            string store = Framework.ReadData("TimerRec.txt");
            Assert.Contains("\tGroup11\t", store);
            Assert.DoesNotContain("\tGroup12\t", store);
        }

        [Fact]
        public void DestroyStopsARunUnderWay()
        {
            string lists = string.Empty;
            for (int n = 1; n <= 5; n++)
            {
                lists += Programme("Condition", n);
            }
            // Five condition programmes; the test waits until the first one is stored, then sends
            // Destroy.
            Framework framework = Start("SD_VIDEO_DEGREE_ONE", lists, string.Empty, string.Empty);

            Send(framework, AutoReservation.ReserveThreadEnum.Reserve_Creat);
            Assert.True(Framework.WaitFor(delegate() { return Framework.ReadData("TimerRec.txt").Contains("Condition1"); }, 30));
            Send(framework, AutoReservation.ReserveThreadEnum.Reserve_Destroy);
            // This is read right after Send returns, so Destroy must clear the flag before the
            // event call comes back.
            Assert.False(AutoReservation.IsAutoRecEnable);
            // Five seconds for the run under way to stop. After that the store may hold Condition1
            // and at most one more.
            System.Threading.Thread.Sleep(5000);
            framework.Release();

            Assert.InRange(Framework.ReadData("TimerRec.txt").Trim().Split('\n').Length, 1, 2);
        }

        [Fact]
        public void CollisionIsTheSameEventOrAnOverlapOnTheSameChannel()
        {
            List<TimerRecItem> items = new List<TimerRecItem>();
            TimerRecItem stored = new TimerRecItem();
            stored.entry.broadcast = TunerSource.BS;
            stored.entry.serviceID = 101;
            stored.entry.eventID = 7;
            stored.entry.startDateTime = Day;
            stored.entry.endDateTime = Day.AddHours(1);
            items.Add(stored);

            // entry starts with the stored item's values, service 101 and event 7, so the first
            // check is a same-event collision.
            TimerRecEntry entry = stored.entry;
            Assert.True(AutoReservation.IsSameChannelCollision(entry, items));
            entry.eventID = 8;
            // Event 8 from 00:59 to 02:00 overlaps the stored 00:00 to 01:00 by one minute.
            entry.startDateTime = Day.AddMinutes(59);
            entry.endDateTime = Day.AddHours(2);
            Assert.True(AutoReservation.IsSameChannelCollision(entry, items));
            // Starting exactly at the stored end is no collision, so ends that only touch do not
            // count.
            entry.startDateTime = Day.AddHours(1);
            Assert.False(AutoReservation.IsSameChannelCollision(entry, items));
            entry.startDateTime = Day;
            // Same times as the stored item but on service 102: no collision, as only the same
            // channel counts.
            entry.serviceID = 102;
            Assert.False(AutoReservation.IsSameChannelCollision(entry, items));
        }
    }
}
