/*
 * Runs the remote-reservation sync against a local stub server on a free loopback port. StartSync
 * writes one fixed set of settings, local timers, history, channels, EPG and server-side requests.
 * Each test then triggers syncs with Tick and checks the timer store, the EntryList in
 * SystemSetting.ini, what the server received and the sync log. _Port is kept so that Restart can
 * bring the server back on the same address after it has been stopped.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Sony.VFTV.Common;
using Sony.VFTV.Stubs.TVOukokuServer;
using Xunit;

namespace VFTVUIPermanent.Tests
{
    public class RemoteReservationTests
    {
        /// <summary>
        /// Every fixture time derives from this value, 21:00 tomorrow, so reservations always lie
        /// in the future. Each end time is one hour later.
        /// </summary>
        private static readonly DateTime Start = DateTime.Today.AddDays(1).AddHours(21);
        /// <summary>
        /// Set by StartSync and read by Restart. It is static because a new server must listen
        /// where the module's ServerUrl points.
        /// </summary>
        private static int _Port;

        /// <summary>
        /// Builds one server-side request. status 0 marks a pending request, and the schedule's
        /// platform, service and event IDs decide which local channel and EPG event it maps to.
        /// </summary>
        private static string Reservation(string id, int status, string platform, string service, string eventId)
        {
            return "<reservation id=\"" + id + "\" status=\"" + status + "\"><schedule eventId=\"" + eventId + "\" start=\"" + Start.ToString("s")
                + "\" end=\"" + Start.AddHours(1).ToString("s") + "\"><station platformId=\"" + platform + "\" serviceId=\"" + service
                + "\" name=\"\"/><program title=\"remote\"/></schedule></reservation>";
        }

        /// <summary>
        /// Builds one EntryList item linking a remote ID to a local timer ID. StartTime uses the
        /// default DateTime format, not the "s" format that TimerRec.txt uses.
        /// </summary>
        private static string EntryItem(int remote, int local, string service)
        {
            return "<item RemoteID=\"" + remote + "\" LocalID=\"" + local + "\" StartTime=\"" + Start + "\" EndTime=\"" + Start.AddHours(1)
                + "\" ServiceName=\"NHK\" ServiceID=\"" + service + "\" Syncflg=\"True\" platformId=\"1\" />";
        }

        /// <summary>
        /// The server with four requests, the settings, a local reservation to come (3), one made by a remote
        /// request (1, remote 555, cancelled now) and a finished one (2, remote 556) in the recorder's history.
        /// </summary>
        private static Framework StartSync(string password, out TVOukokuServer server)
        {
            // Binding to port 0 lets the OS choose a free port. The probe is stopped right away so
            // that the stub server can bind the port itself.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _Port = port;
            // UPwd is the only field that varies, and the server below always expects secret.
            // InterVal=3600 keeps a second sync from starting on its own within a test, and
            // LastConnectSuccessTime lies one hour back.
            string settings = "[iCommand]\nServerUrl=http://127.0.0.1:" + port + "/iCommand\nRemoteCommandTaskRun=1\nUid=taro\nUPwd=" + password
                + "\nEnv=0\nInterVal=3600\nChannelSet=1/1024/NHK|2/101/BS1\nQuality=1\nAutoDeleteMode=7\nLastConnectSuccessTime=" + DateTime.Now.AddHours(-1)
                + "\nEntryList=<root>" + EntryItem(555, 1, "1024") + EntryItem(556, 2, "1024") + "</root>\n";
            // The shared middle of each TimerRec and EPG row: start and end in "s" format, each
            // surrounded by tabs.
            string line = "\t" + Start.ToString("s") + "\t" + Start.AddHours(1).ToString("s") + "\t";
            // Files come in name/content pairs. Timer 1 is the one linked to remote 555, and timer
            // 3 is purely local. The history row's last field, 2, ties a finished recording to
            // local ID 2, which is remote 556 in EntryList. 9003 uses service 55, which appears in
            // no channel row.
            Framework framework = Framework.Start("SystemSetting.ini", settings,
                "TimerRec.txt", "1\tE_EVENT\tTERA\t1024\t50" + line + "remote one\tHDR_MODE\t7\tFalse\n3\tE_MANUAL\tBS\t101\t0" + line + "local one\tHDR_MODE\t0\tFalse\n",
                "History_Recorder.csv", DateTime.Now.AddMinutes(-10).ToString("s") + ",録画終了,成功,,,,,2\n",
                "Channels.txt", "TERA\t1024\tNHK\nBS\t101\tBS1\n",
                "EPG.txt", "TERA\t1024\t100" + line + "ニュース7\n",
                "Reservations.xml", "<reservations>" + Reservation("9001", 0, "1", "1024", "100") + Reservation("9002", 0, "2", "101", "200")
                    + Reservation("9003", 0, "3", "55", "300") + "<reservation id=\"555\" status=\"1\"/></reservations>");
            server = new TVOukokuServer(port, "taro", "secret", Framework.DataPath("Reservations.xml"));
            server.Start();
            return framework;
        }

        private static void Tick(Framework framework, int syncs)
        {
            framework.Send(EVENT_ID.EVENT_FRAMEWORK_RESERVE, EVENT_SUBID.NULL);
            // syncs is a running total of finished syncs in the trace since Framework.Start, not a
            // count for this call. The poll gives up after 60 seconds.
            Assert.True(Framework.WaitFor(delegate() { return Framework.CountTrace("ConnectionFinished Start!") >= syncs; }, 60));
        }

        /// <summary>
        /// The server again on the same port, after a stop, with the pending requests of Data/Reservations.xml.
        /// </summary>
        private static TVOukokuServer Restart()
        {
            // The server reads Data/Reservations.xml again, so any rewrite of that file before the
            // restart sets the new pending requests.
            TVOukokuServer server = new TVOukokuServer(_Port, "taro", "secret", Framework.DataPath("Reservations.xml"));
            server.Start();
            return server;
        }

        /// <summary>
        /// Sends the two iCommand session-info events in the order change ("0") and then result.
        /// NextSyncWaitsForTheIntervalOrASessionResult shows that this pair lets the next RESERVE
        /// sync before InterVal has passed.
        /// </summary>
        private static void SessionResult(Framework framework)
        {
            framework.Send(EVENT_ID.EVENT_APP_AVCEVENT, EVENT_SUBID.NULL, null, null,
                new object[] { EVENT_PARAM_UI_ICOMMAND_CHANGE.EVENT_PARAM_UI_ICOMMAND_GET_SESSION_INFO_CHANGE, "0" });
            framework.Send(EVENT_ID.EVENT_APP_AVCEVENT, EVENT_SUBID.NULL, null, null,
                new object[] { EVENT_PARAM_UI_ICOMMAND_CHANGE.EVENT_PARAM_UI_ICOMMAND_GET_SESSION_INFO_RESULT, null });
        }

        [Fact]
        public void ReserveTickSyncsWithTheServer()
        {
            TVOukokuServer server;
            Framework framework = StartSync("secret", out server);
            Tick(framework, 1);
            framework.Release();
            server.Stop();

            string store = Framework.ReadData("TimerRec.txt");
            // Timer 1 is removed because its remote request 555 is cancelled on the server.
            Assert.DoesNotContain("remote one", store);
            // 9001 becomes an event timer for EPG event 100. It takes the EPG title and the 7 from
            // AutoDeleteMode.
            Assert.Contains("\tE_EVENT\tTERA\t1024\t100\t" + Start.ToString("s") + "\t" + Start.AddHours(1).ToString("s") + "\tニュース7\tHDR_MODE\t7\tFalse", store);
            // 9002 has no matching EPG row (event 200 is missing), so it becomes an E_WEEK timer
            // named after the channel plus the start time, for example BS1_20250101_2100.
            Assert.Contains("\tE_WEEK\tBS\t101\t0\t" + Start.ToString("s") + "\t" + Start.AddHours(1).ToString("s") + "\tBS1_" + Start.ToString("yyyyMMdd_HHmm") + "\tHDR_MODE\t7\tFalse", store);
            // The two new timers plus local timer 3 make three rows. 9003, whose service matches
            // no channel, adds none.
            Assert.Equal(3, store.Trim().Split('\n').Length);

            // Each result line begins with the remote ID and a result number. The two registered
            // requests get 0, while the unmatched 9003 gets 1.
            Assert.Contains("9001\t0\t0\t", server.PushedReservations);
            Assert.Contains("9002\t0\t0\t", server.PushedReservations);
            Assert.Contains("9003\t1\t0\t", server.PushedReservations);
            // The cancelled 555 and the finished recording 556 are reported with 2 and 4.
            Assert.Contains("555\t2\t0\t", server.PushedReservations);
            Assert.Contains("556\t4\t0\t", server.PushedReservations);
            Assert.Contains(server.PushedReservations, delegate(string pushed) { return pushed.EndsWith("\t0\t0\tlocal one"); });
            Assert.NotNull(server.PushedSetting);
            // Six pushes: 9001, 9002, 9003, 555, 556 and local timer 3.
            Assert.Equal(6, server.PushedReservations.Count);

            string settings = Framework.ReadData("SystemSetting.ini");
            // After the sync, EntryList links the new timers and drops 555 and 556, leaving three
            // items in all.
            Assert.Contains("RemoteID=\"9001\"", settings);
            Assert.Contains("RemoteID=\"9002\"", settings);
            Assert.DoesNotContain("RemoteID=\"555\"", settings);
            Assert.DoesNotContain("RemoteID=\"556\"", settings);
            Assert.Equal(3, settings.Split(new string[] { "<item " }, StringSplitOptions.None).Length - 1);

            // The log must hold a [200] success line for each of the four steps: fetching remote
            // reservations, reporting remote results, reporting recording results and reporting
            // local changes.
            string log = Framework.ReadData("SyncLog.txt");
            Assert.Contains("[200]サーバーとの通信に成功しました。[予約同期：リモート予約の取得]", log);
            Assert.Contains("[200]サーバーとの通信に成功しました。[予約同期：リモート予約の結果通知]", log);
            Assert.Contains("[200]サーバーとの通信に成功しました。[予約同期：予約録画の結果通知]", log);
            Assert.Contains("[200]サーバーとの通信に成功しました。[予約同期：ローカル予約の更新通知]", log);
        }

        [Fact]
        public void WrongPasswordRegistersNothing()
        {
            TVOukokuServer server;
            Framework framework = StartSync("wrong", out server);
            // The store is read before the sync so that it can be compared byte for byte
            // afterwards.
            string store = Framework.ReadData("TimerRec.txt");
            Tick(framework, 1);
            framework.Release();
            server.Stop();

            Assert.Equal(store, Framework.ReadData("TimerRec.txt"));
            Assert.Empty(server.PushedReservations);
            // The 401 is logged for the first step, fetching remote reservations.
            Assert.Contains("[401]ユーザIDまたはパスワードに誤りがあったため、通信に失敗しました。[予約同期：リモート予約の取得]", Framework.ReadData("SyncLog.txt"));
        }

        [Fact]
        public void EntryListIsKeptAcrossARestart()
        {
            TVOukokuServer server;
            Framework framework = StartSync("secret", out server);
            Tick(framework, 1);
            framework.Release();
            int pushed = server.PushedReservations.Count;

            // This second module is built without Framework.Start, so Data/ and the trace stay as
            // the first run left them. It loads the EntryList that the first sync saved, and Tick
            // must reach a total of 2 finished syncs.
            Framework restarted = new Framework();
            restarted.Module = new Sony.VFTV.UI.VFTVUIPermanent.GroupManager();
            restarted.Send(EVENT_ID.EVENT_FRAMEWORK_INITIALIZE, EVENT_SUBID.EVENT_SUBID_FRAMEWORK_INITIALIZE_REG_NOTIFYEVENT);
            Tick(restarted, 2);
            restarted.Release();
            server.Stop();

            // A sync that reads the saved EntryList pushes no reservation a second time.
            Assert.Equal(pushed, server.PushedReservations.Count);
        }

        [Fact]
        public void NextSyncWaitsForTheIntervalOrASessionResult()
        {
            TVOukokuServer server;
            Framework framework = StartSync("secret", out server);
            Tick(framework, 1);
            // A second RESERVE inside InterVal must not start a sync. A 3-second poll is taken as
            // enough to show that.
            framework.Send(EVENT_ID.EVENT_FRAMEWORK_RESERVE, EVENT_SUBID.NULL);
            Assert.False(Framework.WaitFor(delegate() { return Framework.CountTrace("ConnectionFinished Start!") == 2; }, 3));

            SessionResult(framework);
            Tick(framework, 2);
            framework.Release();
            server.Stop();

            Assert.Contains("iCommand----------LastCommunicationTime and NextCommunicationTime are", Framework.Trace);
            // Both syncs must have included the settings step.
            Assert.Equal(2, Framework.CountTrace("SyncServerSetting is Start!"));
        }

        [Fact]
        public void UnreadableStoreDeletesNothingOnTheServer()
        {
            TVOukokuServer server;
            Framework framework = StartSync("secret", out server);
            // The server is stopped so that its pending requests can be replaced before Restart
            // reads them.
            server.Stop();
            File.WriteAllText(Framework.DataPath("Reservations.xml"), "<reservations/>");
            // Timer 1 is overwritten by a row with a non-numeric ID and empty fields, so the
            // module cannot tell whether the timer for remote 555 still exists.
            File.WriteAllText(Framework.DataPath("TimerRec.txt"), "x\tE_EVENT\tTERA\t1024\t50\t\t\t\t\t\t\n");
            server = Restart();
            Tick(framework, 1);
            framework.Release();
            server.Stop();

            // When the store cannot be read, the module must neither report 555 as removed nor
            // drop it from EntryList.
            Assert.DoesNotContain(server.PushedReservations, delegate(string pushed) { return pushed.StartsWith("555\t"); });
            Assert.Contains("RemoteID=\"555\"", Framework.ReadData("SystemSetting.ini"));
        }

        [Fact]
        public void RecordingFinishedWhileOfflineIsReportedLater()
        {
            TVOukokuServer server;
            Framework framework = StartSync("secret", out server);
            server.Stop();
            // With the server down, the sync still ends and prints ConnectionFinished, so the tick
            // returns.
            Tick(framework, 1);
            server = Restart();
            // The session result lets the second tick sync right away instead of waiting out
            // InterVal.
            SessionResult(framework);
            Tick(framework, 2);
            framework.Release();
            server.Stop();

            // The recording finished while offline is still reported as 556 with 4 once the server
            // is reachable.
            Assert.Contains("556\t4\t0\t", server.PushedReservations);
        }
    }
}
