/*
 * Keeps timer-recording reservations on this machine in step with a remote reservation server,
 * using HTTPS request helpers and XML request builders and response parsers. An outside caller
 * polls CheckTime; once the scheduled time has passed, it queues ConnectionRun on a worker queue.
 * ConnectionRun pulls and pushes settings, applies remote add and cancel requests locally, reports
 * finished or failed recordings, and pushes cancelled, new and edited local reservations.
 * ConnectionFinished then fixes the next poll time and saves state. The shared _EntryList pairs
 * local timer IDs with remote IDs and is persisted in system settings, and power events arm a
 * resume timer so the machine wakes shortly before the next run.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Threading;
using Sony.VFTV;
using Sony.VFTV.AppLib;
using Sony.VFTV.UI.iCommand;
using Sony.VFTV.UI.VFTVUIInterfaceManager;
using Sony.VFTV.UI.BrowserDefinition;
using Sony.VFTV.VFTVVPMDefinition;
using Sony.VFTV.UI.iCommand.Manager;
using System.Collections.ObjectModel;
using System.Management;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Sony.VFTV.AppLib.Utility;
using Sony.VFTV.Common;

namespace Sony.VFTV.UI.VFTVUIPermanent
{
    //==========================================================================
    /// <summary>
    /// 予約同期処理クラス
    /// </summary>
    //==========================================================================
    class RemoteCommandReservation : IDisposable
    {
        #region const variable

        /// <summary>
        /// Second counts used by SetWaitableInfo to place the wake-up timer ahead of the next
        /// server exchange.
        /// </summary>
        private const int ONEMINUTE = 60;
        private const int TWOMINUTES = 120;
        private const int THREEMINUTES = 180;
        private const int THOUSAND = 1000;

        /// <summary>
        /// Operation tags appended to a result message from _LogStringDic whenever a history log
        /// line is written, so each line shows both the outcome and which exchange it came from.
        /// </summary>
        private const string LOG_STRING_PULL_SETTING = "[予約同期：リモート設定の取得]";
        private const string LOG_STRING_PULL_REMOTE_RESERVATION = "[予約同期：リモート予約の取得]";
        private const string LOG_STRING_PUSH_REMOTE_RESERVATION_RESPONSE = "[予約同期：リモート予約の結果通知]";
        private const string LOG_STRING_PUSH_RECORDED_RESERVATION = "[予約同期：予約録画の結果通知]";
        private const string LOG_STRING_RESERVATION_UPDATE = "[予約同期：ローカル予約の更新通知]";
        
        /// <summary>
        /// Status words matched against comma-separated fields of recorder history entries in
        /// ParseHistoryItem; field 1 is compared with the completion word and field 2 with the
        /// success or failure word.
        /// </summary>
        private const string RECORDSTATUS_COMPLETE = "録画終了";
        private const string RECORDSTATUS_SUCCESS = "成功";
        private const string RECORDSTATUS_STARTED = "録画開始";
        private const string RECORDSTATUS_FALSE = "失敗";
        #endregion

        #region private object
        /// <summary>
        /// Timer-recording database access, used to list local reservations and to read and cancel
        /// them by local ID.
        /// </summary>
        private ITimerRecDBAccess _timerRecDBAccess = AppManager.GetTimerRecDBAccess();
        /// <summary>
        /// _LastCommunicationTime is the base for interval scheduling, and _NextCommunicationTime
        /// is the moment CheckTime waits for. _LastConnectSuccessTime is the lower bound passed to
        /// the recorder history read, so recordings that ended after the last good exchange get
        /// reported.
        /// </summary>
        private DateTime _LastCommunicationTime = new DateTime();
        private DateTime _NextCommunicationTime = new DateTime();
        private DateTime _LastConnectSuccessTime = new DateTime();
        /// <summary>
        /// Pairs each synchronised local timer ID with its remote reservation ID plus start, end,
        /// station and a Syncflg mark. It is the only link used to translate IDs in either
        /// direction, and it is written back to the EntryList system setting after every run.
        /// </summary>
        private List<EntryItem> _EntryList = new List<EntryItem>();
        /// <summary>
        /// Set when the queue accepts a connection command and cleared in ConnectionFinished; while
        /// it is set, CheckTime queues no further run.
        /// </summary>
        private bool _IsConnecting = false;
        private ThreadedTaskQueueBase _ConnectTaskThread = null;
        private ISiPsi _iSiPsi = new SiPsi();
        /// <summary>
        /// Maps a server result code, cast to int, to a message for the history log; key 0 holds
        /// the generic message used when an exchange throws.
        /// </summary>
        private Dictionary<int, string> _LogStringDic = new Dictionary<int, string>();
        private IAppPowerManager _AppPowerManager = AppManager.GetAppPowerManager();
        /// <summary>
        /// Holds the enable flag as a string. Only the value "1" turns on polling and suspend-time
        /// wake-ups, and GetSyncData stores "0" when the setting is missing or unreadable.
        /// </summary>
        private string _RemoteCommandTaskRun = null;

        /// <summary>
        /// _CommonInfo carries the user credentials and client identity sent with every request.
        /// _SettingInfo carries the access schedule, selected stations and quality, and is what
        /// SyncServerSetting pushes to the server.
        /// </summary>
        private CommonInfoStruct _CommonInfo;
        private SettingInfoStruct _SettingInfo;
        /// <summary>
        /// Private-use characters mapped to readable text; filled by InitSpecialDictionary and
        /// applied by ConvertSpecialCharactor.
        /// </summary>
        private Dictionary<string, string> _SpecialCharDic = new Dictionary<string, string>();
        /// <summary>
        /// Resume-timer callback, created once in the constructor and handed to every
        /// SetResumeTimer call.
        /// </summary>
        private TimerCallback _TimerCallBack;
        /// <summary>
        /// Win32 call that reports whether the system last woke automatically rather than through
        /// user input; ConnectionFinished uses it to decide whether to suspend again.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern bool IsSystemResumeAutomatic();
        #endregion

        #region IDisposable Member
        //==========================================================================
        /// <summary>
        /// 終了処理
        /// </summary>
        //==========================================================================
        public void Dispose()
        {
            // Dispose(bool) has an empty body, so the worker queue is not released here; that
            // happens only in RemoteCommandReservationThreadDispose.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        //==========================================================================
        /// <summary>
        /// 終了処理
        /// </summary>
        //==========================================================================
        protected virtual void Dispose(bool flag)
        {
        }
        #endregion

        //==========================================================================
        /// <summary>
        /// コンストラクタ
        /// </summary>
        //==========================================================================
        internal RemoteCommandReservation()
        {
            // Both times start at now, so the first CheckTime after construction finds a run due
            // at once. GetSettingInfo also falls back to _LastCommunicationTime when the stored
            // success time can't be parsed, so this assignment must come before GetSyncData.
            _LastCommunicationTime = DateTime.Now;
            _NextCommunicationTime = DateTime.Now;
            
            //文字コード変換辞書作成
            InitSpecialDictionary();

            //ログ文字列の初期化
            InitLogStringDictionary();

            //初期化Sync対象データ
            GetSyncData();

            //EntryListを取得
            GetEntryList();

            // Subscribed only after GetSyncData has set _RemoteCommandTaskRun, because the handler
            // calls Equals on that field and would fail on null.
            _AppPowerManager.PowerBroadcastEventHandler += new PowerBroadcastEventDelegate(AppPowerManager_PowerBroadcastEventHandler);
            _TimerCallBack = new TimerCallback(TimerCallbackMethod);
            
         }

        void TimerCallbackMethod(Object state)
        {
            // Fired by the resume timer that SetWaitableInfo arms. It asks the power manager,
            // under the reservation-sync ID, for a continuous away-mode execution state.
            _AppPowerManager.SetExecuetionState(PowerMngID.PMID_ICOMMAND, EXECUTION_STATE.ES_AWAYMODE_REQUIRED | EXECUTION_STATE.ES_CONTINUOUS);
        }

        void AppPowerManager_PowerBroadcastEventHandler(PowerMode powerMode)
        {
            // Reacts only to a suspend notice while syncing is enabled; other power events and a
            // disabled flag leave the wake timer untouched.
            if ((powerMode == PowerMode.Suspend) && (_RemoteCommandTaskRun.Equals("1")))
            {
                SetWaitableInfo();
            }
        }

        void SetWaitableInfo()
        {
            // Picks the wake-up moment from the seconds left until _NextCommunicationTime. With
            // more than three minutes left it wakes two minutes early; otherwise it wakes one
            // minute from now. For example, 600 seconds left gives 480 seconds, while 150 seconds,
            // zero, a past time or the double.MinValue returned when syncing is off all give 60
            // seconds.
            double remainSeconds = 0;
            double sleepSeconds = 0;
            remainSeconds = GetRemainSeconds();

            if (remainSeconds > THREEMINUTES)
            {
                sleepSeconds = remainSeconds - TWOMINUTES;
            }
            else
            {
                sleepSeconds = ONEMINUTE;
            }
            ReleaseTrace.Output("iCommand----------SetWaitableInfo sleepSeconds is {0}", sleepSeconds.ToString());
            // The timer is registered under the reservation-sync power ID and calls
            // TimerCallbackMethod when it fires.
            _AppPowerManager.SetResumeTimer(PowerMngID.PMID_ICOMMAND, _TimerCallBack, DateTime.Now.AddSeconds(sleepSeconds));
        }
        //=====================
        /// <summary>
        /// Entrylist情報獲得
        /// </summary>
        //=====================
        void GetEntryList()
        {
            string resultEntryList = string.Empty;
            try
            {
                // The saved pairing list is loaded only when the setting reads back as ERR_OK and
                // non-empty. Otherwise, or if parsing throws, _EntryList keeps what it already
                // holds, which in the constructor is an empty list.
                if (ERRORCODE.ERR_OK == SettingManager.SystemSettingInstance.GetSystemSetting("iCommand", "EntryList", out resultEntryList) &&
                    !string.IsNullOrEmpty(resultEntryList))
                {
                    EntryListInfoManager.LoadEntryList(resultEntryList, ref _EntryList);
                }
            }
            catch (Exception ex)
            {
                ReleaseTrace.Output("iCommand----------GetEntryList ENTRYLIST error, error info : {0}", ex.ToString());
            }
        }

        //=====================
        /// <summary>
        /// Entrylist情報セット
        /// </summary>
        //=====================
        void SetEntryList()
        {
            try
            {
                string result = string.Empty;
                // Serialises the whole list into result and stores it under EntryList.
                // ConnectionFinished calls this after every run, so pairs added or removed during
                // the run survive a restart; failures are only traced, leaving the previously
                // stored value.
                EntryListInfoManager.SetEntryList(ref _EntryList, ref result);
                SettingManager.SystemSettingInstance.SetSystemSetting("iCommand", "EntryList", result);
            }
            catch (Exception ex)
            {
                ReleaseTrace.Output("iCommand----------SetEntryList ENTRYLIST error, error info : {0}", ex.ToString());
            }
        }
        //=====================
        /// <summary>
        /// EntryListデータ位置検索
        /// </summary>
        ///<param name="status">
        /// picking up type
        /// </param>
        ///<param name="resID">
        /// picking up remote reservation ID
        /// </param> 
        //=====================
        int FindEntryList(ResStatus status, ulong resID)
        {
            // Linear scan returning the index of the first entry whose RemoteResID (for E_Remote)
            // or LocalResID (for any other status) equals resID, or -1 when none does. Callers
            // remove by this index right away, so an index is valid only until the list next
            // changes.
            int index = -1;
            if (ResStatus.E_Remote == status)
            {
                for (int i = 0; i < _EntryList.Count; i++)
                {
                    if (_EntryList[i].RemoteResID == resID)
                    {
                        index = i;
                        break;
                    }
                }
            }
            else
            {
                for (int i = 0; i < _EntryList.Count; i++)
                {
                    if (_EntryList[i].LocalResID == resID)
                    {
                        index = i;
                        break;
                    }
                }
            }
            return index;
        }

        #region Get Sync Info
        //=====================
        /// <summary>
        /// get sync info.
        /// </summary>
        //=====================
        internal void GetSyncData()
        {
            //初期化User情報
            _CommonInfo = GetCommonInfo();

            //初期化サーバ設定情報
            _SettingInfo = GetSettingInfo();

            // GetSyncData replaces _CommonInfo and _SettingInfo wholesale. CheckTime calls it
            // again while credentials are empty, so values saved in the settings after startup are
            // picked up on a later poll.
            ERRORCODE syncCheckResult = ERRORCODE.ERR_OK;
            string outVal = string.Empty;
            try
            {
                syncCheckResult = SettingManager.SystemSettingInstance.GetSystemSetting("iCommand", "RemoteCommandTaskRun", out outVal);
            }
            catch (Exception ex)
            {
                ReleaseTrace.Output("iCommand----------GetSystemSetting REMOTE_COMMAND_TASK_RUN error, error info : {0}", ex.ToString());
            }
            // Any value other than "1", including the "0" stored when the read fails, keeps
            // polling and suspend-time wake-ups off.
            if (ERRORCODE.ERR_OK == syncCheckResult && !string.IsNullOrEmpty(outVal))
            {
                //リモート設定の「連携機能有効／無効」のFlagを設定する
                _RemoteCommandTaskRun = outVal;
            }
            else
            {
                _RemoteCommandTaskRun = "0";
            }
        }

        //=====================
        /// <summary>
        /// user info.
        /// </summary>
        ///<returns>
        /// CommonInfoStruct
        ///</returns> 
        //=====================

        CommonInfoStruct GetCommonInfo()
        {
            // Builds the identity sent with each request from the Uid and UPwd settings plus a
            // client ID. A setting that fails or is empty leaves that field at its struct default,
            // which CheckTime then treats as missing credentials.
            UserNodeStruct userNode = new UserNodeStruct();
            ClientNodeStruct clientNode = new ClientNodeStruct();
            CommonInfoStruct commonInfo = new CommonInfoStruct();

            //ユーザー名GET
            ERRORCODE result = ERRORCODE.ERR_OK;
            string outName = String.Empty;
            try
            {
                result = SettingManager.SystemSettingInstance.GetSystemSetting("iCommand", "Uid", out outName);

            }
            catch (Exception ex)
            {
                ReleaseTrace.Output("iCommand----------GetSystemSetting USER_ID error, error info : {0}", ex.ToString());
            }
            if (result == ERRORCODE.ERR_OK && !string.IsNullOrEmpty(outName))
            {
                userNode.Name = outName;
            }

            //userPwdGET
            string outPwd = String.Empty;
            try
            {
                // result is reused: if this read throws, the check below still sees the outcome of
                // the user-name read.
                result = SettingManager.SystemSettingInstance.GetSystemSetting("iCommand", "UPwd", out outPwd);
            }
            catch (Exception ex)
            {
                ReleaseTrace.Output("iCommand----------GetSystemSetting USER_PASSWORD error, error info : {0}", ex.ToString());
            }
            if (result == ERRORCODE.ERR_OK && !string.IsNullOrEmpty(outPwd))
            {
                userNode.Password = outPwd;
            }

            //クライアント情報
            string macAddress = GetNetCardMacAddress();
            if (!string.IsNullOrEmpty(macAddress))
            {
                // The adapter address is read as hexadecimal digits once its colons are removed.
                // Six two-digit groups give a 12-digit, 48-bit value, which fits in a long.
                clientNode.ID = long.Parse(macAddress.Replace(":", string.Empty), System.Globalization.NumberStyles.AllowHexSpecifier);
            }
            else
            {
                // With no IP-enabled adapter, a fixed numeric ID is used instead.
                clientNode.ID = 1234567890;
            }
            // The client name and type are fixed strings sent as part of the client node.
            clientNode.Name = "Giga Pocket Digital";
            clientNode.Type = "//Sony Corporation//VAIO 1.0//JA";

            //共通情報をセットする
            commonInfo.UserInfo = userNode;
            commonInfo.ClientInfo = clientNode;
            return commonInfo;
        }

        string GetNetCardMacAddress()
        {
            // Queries WMI for network adapter configurations and keeps the MacAddress of the last
            // IP-enabled adapter enumerated, because each match overwrites the previous one. With
            // no IP-enabled adapter the result is an empty string.
            ManagementClass mc = new ManagementClass("Win32_NetworkAdapterConfiguration");
            ManagementObjectCollection moc = mc.GetInstances();
            string macAddress = string.Empty;
            foreach (ManagementObject mo in moc)
            {
                if ((bool)mo["IPEnabled"])
                {
                    macAddress = mo["MacAddress"].ToString();
                }
            }
            moc.Dispose();
            mc.Dispose();

            return macAddress;
        }
        //=====================
        /// <summary>
        /// server setting info obtain.
        /// </summary>
        ///<returns>
        /// SettingInfoStruct
        ///</returns> 
        //=====================
        SettingInfoStruct GetSettingInfo()
        {
            // Rebuilds the server-facing settings from system settings. Env becomes the access
            // type, InterVal the polling interval, TimeSet the daily times, ChannelSet the
            // stations and Quality the recording quality. Each value that is missing or fails to
            // convert keeps its struct default. The method also loads _LastConnectSuccessTime as a
            // side effect.
            ERRORCODE result = ERRORCODE.ERR_OK;
            SettingInfoStruct settingInfo = new SettingInfoStruct();
            AccessNodeStruct access = new AccessNodeStruct();

            //Env
            string outEnv = string.Empty;
            try
            {
                result = SettingManager.SystemSettingInstance.GetSystemSetting("iCommand", "Env", out outEnv);
            }
            catch (Exception ex)
            {
                ReleaseTrace.Output("iCommand----------GetSystemSetting ENV error, error info : {0}", ex.ToString());
            }
            if (result == ERRORCODE.ERR_OK && !string.IsNullOrEmpty(outEnv))
            {
                try
                {
                    ReleaseTrace.Output("iCommand----------GetSystemSetting ENV success, value = {0}", outEnv);
                    // Access type 0 means interval polling and any other value means fixed daily
                    // times; GetNextCommunicationTime and UpdateSetting both branch on this.
                    access.Type = Convert.ToInt32(outEnv);
                }
                catch (Exception ex)
                {
                    ReleaseTrace.Output("iCommand----------Convert.ToInt32(outEnv) error, error info : {0}", ex.ToString());
                }
            }

            //interVal get
            string interVal = String.Empty;
            try
            {
                result = SettingManager.SystemSettingInstance.GetSystemSetting("iCommand", "InterVal", out interVal);
            }
            catch (Exception ex)
            {
                ReleaseTrace.Output("iCommand----------GetSystemSetting INTERVAL error, error info : {0}", ex.ToString());
            }
            if (result == ERRORCODE.ERR_OK && !string.IsNullOrEmpty(interVal))
            {
                try
                {
                    ReleaseTrace.Output("iCommand----------GetSystemSetting INTERVAL success, value = {0}", interVal);
                    // Read as seconds: GetNextCommunicationTime adds it with AddSeconds, so a
                    // value of 3600 polls hourly.
                    access.Interval = Convert.ToInt64(interVal);
                }
                catch (Exception ex)
                {
                    ReleaseTrace.Output("iCommand----------Convert.ToInt64(interVal) error, error info : {0}", ex.ToString());
                }
            }

            //time set get
            string timeCycle = String.Empty;
            try
            {
                result = SettingManager.SystemSettingInstance.GetSystemSetting("iCommand", "TimeSet", out timeCycle);
            }
            catch (Exception ex)
            {
                ReleaseTrace.Output("iCommand----------GetSystemSetting TIME_SET error, error info : {0}", ex.ToString());
            }
            if (result == ERRORCODE.ERR_OK && !string.IsNullOrEmpty(timeCycle))
            {
                ReleaseTrace.Output("iCommand----------GetSystemSetting TIME_SET success, value = {0}", timeCycle);
                // Split on '|' into time-of-day strings. For example, "06:00|18:00" gives two
                // entries, which GetNextCommunicationTime parses against today's date.
                access.Times = timeCycle.Split('|');
            }

            List<StationNodeStruct> stationStructList = new List<StationNodeStruct>();
            //station get
            string outStationList = String.Empty;
            try
            {
                result = SettingManager.SystemSettingInstance.GetSystemSetting("iCommand", "ChannelSet", out outStationList);
            }
            catch (Exception ex)
            {
                ReleaseTrace.Output("iCommand----------GetSystemSetting CHANNEL_SET error, error info : {0}", ex.ToString());
            }
            // Unlike the other reads, this one checks only for a non-empty value, not the result
            // code.
            if (!string.IsNullOrEmpty(outStationList))
            {
                try
                {
                    ReleaseTrace.Output("iCommand----------GetSystemSetting CHANNEL_SET success, value = {0}", outStationList);
                    // Each '|' entry has the form "platform/service/name", so "1/1024/X" gives
                    // PlatformId "1", ServiceID "1024" and Name "X". An entry with fewer than
                    // three parts throws; the catch below then ends the loop, and the stations
                    // parsed before it are kept.
                    string[] channelList = outStationList.Split('|');
                    StationNodeStruct stationNode = new StationNodeStruct();
                    for (int i = 0; i < channelList.Length; i++)
                    {
                        string[] channelInfo = channelList[i].Split('/');
                        stationNode.PlatformId = channelInfo[0];
                        stationNode.ServiceID = channelInfo[1];
                        stationNode.Name = channelInfo[2];

                        stationStructList.Add(stationNode);
                    }
                }
                catch (Exception ex)
                {
                    ReleaseTrace.Output("iCommand----------Error occurs in RemoteReservation when get stationlist, error info : {0}", ex.ToString());
                }
            }

            //quality get
            string quality = String.Empty;
            try
            {
                result = SettingManager.SystemSettingInstance.GetSystemSetting("iCommand", "Quality", out quality);
            }
            catch (Exception ex)
            {
                ReleaseTrace.Output("iCommand----------GetSystemSetting QUALITY error, error info : {0}", ex.ToString());
            }
            if (!string.IsNullOrEmpty(quality) && result == ERRORCODE.ERR_OK)
            {
                try
                    {
                    long qualityIndex = 0;
                    // A value that isn't a whole number leaves QualityId at its default, while a
                    // missing value or failed read selects DR_MODE below.
                    if (long.TryParse(quality, out qualityIndex))
                    {
                        settingInfo.Recording.QualityId = qualityIndex;
                    }
                }
                catch (Exception ex)
                {
                    ReleaseTrace.Output("iCommand----------Error occurs in RemoteReservation when get qualitylist, error info : {0}", ex.ToString());
                }
            }
            else
                {
                    settingInfo.Recording.QualityId = (long)MyQualityMode.DR_MODE;
                }

            //-----Set quality info
            settingInfo.Qualities = new QualityNodeStruct[5];
            settingInfo.Qualities[0].ID = (long)MyQualityMode.DR_MODE;
            settingInfo.Qualities[0].Name = "DR モード";
            settingInfo.Qualities[1].ID = (long)MyQualityMode.HD_HIGH_QUALITY_MODE;
            settingInfo.Qualities[1].Name = "HD 高画質モード";
            settingInfo.Qualities[2].ID = (long)MyQualityMode.HD_NORMAL_MODE;
            settingInfo.Qualities[2].Name = "HD 標準モード";
            settingInfo.Qualities[3].ID = (long)MyQualityMode.HD_LONGTIME_MODE;
            settingInfo.Qualities[3].Name = "HD 長時間モード";
            settingInfo.Qualities[4].ID = (long)MyQualityMode.SD_LONGTIME_MODE;
            settingInfo.Qualities[4].Name = "SD 長時間モード";

            //lastConnectSuccessTime get
            string lastConnectSuccessTime = String.Empty;
            try
            {
                result = SettingManager.SystemSettingInstance.GetSystemSetting("iCommand", "LastConnectSuccessTime", out lastConnectSuccessTime);

            }
            catch (Exception ex)
            {
                ReleaseTrace.Output("iCommand----------GetSystemSetting LAST_CONNECT_SUCCESS_TIME error, error info : {0}", ex.ToString());
            }

            if (ERRORCODE.ERR_OK == result && !string.IsNullOrEmpty(lastConnectSuccessTime))
            {
                try
                {
                    // Parsed with the invariant culture to match the round-trip "o" format that
                    // ConnectionRun writes. When the setting is absent, _LastConnectSuccessTime
                    // keeps DateTime's default, the earliest possible value, which
                    // RecCompletedNotice then passes to ReadHistory.
                    _LastConnectSuccessTime = Convert.ToDateTime(lastConnectSuccessTime, CultureInfo.InvariantCulture);
                }
                catch (Exception ex)
                {
                    ReleaseTrace.Output("iCommand----------Convert.ToDateTime(lastConnectSuccessTime) error, error info : {0}", ex.ToString());
                    // An unparseable stored value falls back to the time the constructor recorded.
                    _LastConnectSuccessTime = _LastCommunicationTime;
                }
            }
            settingInfo.Access = access;
            settingInfo.Stations = stationStructList.ToArray();
            return settingInfo;
        }
        #endregion
        //=====================
        /// <summary>
        ///  check time for remote communication
        /// </summary>
        //=====================
        internal void CheckTime()
        {
            // Starts a run only when none is in progress, syncing is enabled and the scheduled
            // time has passed.
            if (!_IsConnecting && _RemoteCommandTaskRun.Equals("1") && (DateTime.Now >= _NextCommunicationTime))
            {
                if (!string.IsNullOrEmpty(_CommonInfo.UserInfo.Name) && !string.IsNullOrEmpty(_CommonInfo.UserInfo.Password))
                {
                    RunThread();
                }
                else
                {
                    // Without a user name and password, all settings are re-read instead and
                    // _NextCommunicationTime is left alone, so every later call re-checks until
                    // credentials appear.
                    GetSyncData();
                    ReleaseTrace.Output("iCommand----------CommonInfo error, user name or password is empty!");
                }
            }
        }

        //=====================
        /// <summary>
        ///  run checking thread.
        /// </summary>
        //=====================
        void RunThread()
        {
            // Wraps one sync run as a queued command: ConnectionRun does the work and
            // ConnectionFinished follows it.
            ThreadCommand command = new ThreadCommand();
            command.Executed = new ThreadCommand.ExecutedThreadEventHandle(ConnectionRun);
            command.CommandID = THREAD_COMMAND_ID.NONE;
            command.Complete = new ThreadCommand.CompleteThreadEventHandle(ConnectionFinished);
            command.IsUseDispatcher = false;
            // The queue is created lazily, which also lets a run start again after
            // RemoteCommandReservationThreadDispose has cleared it.
            if (_ConnectTaskThread == null)
            {
                _ConnectTaskThread = new ThreadedTaskQueueBase();
            }
            if (_ConnectTaskThread.Enqueue(command))
            {
                // _IsConnecting is set only when the queue accepts the command; if Enqueue fails,
                // the next due CheckTime tries again.
                _IsConnecting = true;
            }

        }

        //=====================
        /// <summary>
        /// finish Connection.
        /// </summary>
        ///<param name="parameter">
        /// parameter
        /// </param> 
        //=====================
        internal void ConnectionFinished(object parameter)
        {
            // Completion step of a run. It fixes the next poll time from now and saves the pairing
            // list, then clears _IsConnecting. When the machine woke without user input, it
            // re-arms the wake timer and suspends again.
            ReleaseTrace.Output("iCommand----------ConnectionFinished Start!");

            //通信時刻を記録する
            _LastCommunicationTime = DateTime.Now;
            // Computed after _LastCommunicationTime is updated, because interval mode adds the
            // interval to it.
            _NextCommunicationTime = GetNextCommunicationTime();
            ReleaseTrace.Output("iCommand----------LastCommunicationTime and NextCommunicationTime are {0}, and {1}", _LastCommunicationTime.ToString(), _NextCommunicationTime.ToString());

            //リストにフラッシュする
            SetEntryList();

            // Cleared only after the save, so CheckTime sees a run in progress until the list has
            // been written.
            _IsConnecting = false;

            bool isSystemResumeAutomatic = IsSystemResumeAutomatic();
            if (isSystemResumeAutomatic)
            {
                // The order matters: the system-required state is requested first, then the resume
                // timer for the next poll is armed, and only then is suspend requested.
                _AppPowerManager.SetExecuetionState(PowerMngID.PMID_ICOMMAND, EXECUTION_STATE.ES_SYSTEM_REQUIRED | EXECUTION_STATE.ES_CONTINUOUS);
                SetWaitableInfo();
                _AppPowerManager.SetSuspend(PowerState.Suspend);
            }
        }

        //=====================
        /// <summary>
        /// run Connection to Server or Vz and sync.
        /// </summary>
        ///<param name="parameter">
        /// parameter
        /// </param> 
        //=====================
        void ConnectionRun(object parameter)
        {
            // Runs six exchanges in a fixed order, each in its own try, so one failure doesn't
            // stop the rest. Failures are traced, and some are also written to the history log
            // with the generic key-0 message. result carries over, so after a step that throws,
            // the check below sees the previous step's result.
            EnumIRCResult result = EnumIRCResult.IRC_SUCCEED;

            //サーバとやり取りする
            try
            {
                result = SyncServerSetting();
            }
            catch (Exception ex)
            {
                ReleaseTrace.Output("iCommand----------SyncServerSetting error, error info : {0}", ex.ToString());
                HistoryManager.WriteLog(_LogStringDic[0] + LOG_STRING_PULL_SETTING);
            }
            if (result != EnumIRCResult.IRC_SUCCEED)
            {
                ReleaseTrace.Output("iCommand----------SyncServerSetting error, error info : {0}", result.ToString());
            }
            ReleaseTrace.Output("iCommand----------SyncServerSetting is finished!");

            //サーバとやり取りする
            try
            {
                // Remote add and cancel requests are applied before local reservations are listed.
                // Reservations created here therefore already have pairs when GetLocalReservation
                // looks them up, and are not pushed back as new local ones.
                result = ServerReqToVz();
            }
            catch (Exception ex)
            {
                ReleaseTrace.Output("iCommand----------ServerReqToVz error, error info : {0}", ex.ToString());
                HistoryManager.WriteLog(_LogStringDic[0] + LOG_STRING_PULL_REMOTE_RESERVATION);
            }
            if (result != EnumIRCResult.IRC_SUCCEED)
            {
                ReleaseTrace.Output("iCommand----------ServerReqToVz error, error info : {0}", result.ToString());
            }
            ReleaseTrace.Output("iCommand----------ServerReqToVz is Finished!");

            //past data
            //サーバとやり取りする
            EnumIRCResult completedResult = EnumIRCResult.IRC_FATAL_ERROR;
            try
            {
                result = completedResult = RecCompletedNotice();
            }
            catch (Exception ex)
            {
                ReleaseTrace.Output("iCommand----------RecCompletedNotice error, error info : {0}", ex.ToString());
                HistoryManager.WriteLog(_LogStringDic[0] + LOG_STRING_PUSH_RECORDED_RESERVATION);
            }
            if (result != EnumIRCResult.IRC_SUCCEED)
            {
                ReleaseTrace.Output("iCommand----------RecCompletedNotice error, error info : {0}", result.ToString());
            }
            ReleaseTrace.Output("iCommand----------RecCompletedNotice is Finished!");

            //ローカルマシンの予約
            //サーバとやり取りする
            List<TimerRecItem> localRecList = null;

            try
            {
                // GetLocalReservation clears every Syncflg and re-marks the unchanged pairs, and
                // RecCanceledNotice reads those flags next. If it throws, localRecList stays null
                // and RecReservedNotice skips its push.
                result = GetLocalReservation(out localRecList);
            }
            catch(Exception ex)
            {
                ReleaseTrace.Output("iCommand----------GetLocalReservation error, error info: {0}", ex.ToString());
            }
            if (result != EnumIRCResult.IRC_SUCCEED)
            {
                ReleaseTrace.Output("iCommand----------GetLocalReservation error, error info : {0}", result.ToString());
            }

            //削除しましたノーティス
            try
            {
                // Runs before RecReservedNotice, because that step adds fresh pairs with Syncflg
                // true. An edited reservation therefore goes out as a cancel for its old pair,
                // followed by an add under a new remote ID.
                result = RecCanceledNotice();
            }
            catch (Exception ex)
            {
                ReleaseTrace.Output("iCommand----------RecCanceledNotice error, error info: {0}", ex.ToString());
            }
            if (result != EnumIRCResult.IRC_SUCCEED)
            {
                ReleaseTrace.Output("iCommand----------RecCanceledNotice error, error info : {0}", result.ToString());
            }
            //further data
            try
            {
                // localRecList holds only reservations without a pair or with changed details, as
                // sorted by GetLocalReservation.
                result = RecReservedNotice(localRecList);
            }
            catch (Exception ex)
            {
                ReleaseTrace.Output("iCommand----------RecReservedNotice error, error info: {0}", ex.ToString());
                HistoryManager.WriteLog(_LogStringDic[0] + LOG_STRING_RESERVATION_UPDATE);
            }
            if (result != EnumIRCResult.IRC_SUCCEED)
            {
                ReleaseTrace.Output("iCommand----------RecReservedNotice error, error info: {0}", result.ToString());
            }

            ReleaseTrace.Output("iCommand----------RecReservedNotice is Finished!");
            
            //通信成功時刻を記録する（録画結果を通知できなかった時は、次回に通知するため記録しない）
            if (completedResult != EnumIRCResult.IRC_SUCCEED)
            {
                return;
            }
            // The round-trip "o" format written here is read back by GetSettingInfo with the
            // invariant culture.
            _LastConnectSuccessTime = DateTime.Now;
            try
            {
                SettingManager.SystemSettingInstance.SetSystemSetting("iCommand", "LastConnectSuccessTime",
                    _LastConnectSuccessTime.ToString("o"));
            }
            catch (Exception ex)
            {
                        ReleaseTrace.Output("iCommand----------SetSystemSetting LAST_CONNECT_SUCCESS_TIME error, error info : {0}", ex.ToString());
                    }
        }
        //=====================
        /// <summary>
        /// delete reservation
        /// </summary>
        ///<returns>
        /// EnumIRCResult
        ///</returns> 
        //=====================
        EnumIRCResult RecCanceledNotice()
        {
            // Every pair whose Syncflg is false is reported as Del_Complete under its remote ID.
            // After a successful GetLocalReservation, those are the pairs not found unchanged in
            // the latest local list; after a failed one, the flags keep their earlier values.
            List<ReservationInfoStruct> delReservationList = new List<ReservationInfoStruct>();

            for (int i = 0; i < _EntryList.Count; i++)
            {
                if (!_EntryList[i].Syncflg)
                {
                    ReservationInfoStruct delEntryData = new ReservationInfoStruct();
                    delEntryData.ID = (long)_EntryList[i].RemoteResID;
                    delEntryData.Status = (int)PushEntryStatus.Del_Complete;
                    delReservationList.Add(delEntryData);
                }
            }

            // Nothing is sent when every pair is still flagged, and the method then returns
            // success.
            if (delReservationList.Count != 0)
            {
                //サーバに通知する
                CreateSynchronizationRequest request = new CreateSynchronizationRequest();
                request.Create_PushReservationsRequest_XmlNode(_CommonInfo, delReservationList.ToArray());
                // An empty response returns IRC_ERROR_INTERNET and leaves every pair in place, so
                // the same cancellations are sent again next run.
                string recData = HttpsConnectionManager.PushReservationsHttpsRequest(request);
                if (String.IsNullOrEmpty(recData))
                {
                    ReleaseTrace.Output("iCommand----------PushCompleteNoticeToServer PushReservationsHttpsRequest error!");
                    return EnumIRCResult.IRC_ERROR_INTERNET;
                }
                ParseSynchronizationResponse response = new ParseSynchronizationResponse();
                response.LoadXml(recData);
                ReservationsResponseStruct resultResponse = response.Parse_PullReservationsResponse_XmlNode();
                // Pairs are dropped only for IDs the server echoes back with E_OK. On any other
                // code they stay, and the method still returns success.
                if (ResultCode.E_OK == resultResponse.Result.Code)
                {
                    int entryIndex = -1;
                    for (int i = 0; i < resultResponse.Reservations.Length; i++)
                    {
                        entryIndex = FindEntryList(ResStatus.E_Remote, (ulong)resultResponse.Reservations[i].ID);
                        if (-1 != entryIndex)
                        {
                            ReleaseTrace.Output("iCommand----------PushCompleteNoticeToServer FindEntryList success ReservationsID = {0}", resultResponse.Reservations[i].ID);
                            _EntryList.RemoveAt(entryIndex);
                        }
                    }
                }

            }
            return EnumIRCResult.IRC_SUCCEED;
        }

        //=====================
        /// <summary>
        /// get Server setting and resultnotication
        /// </summary>
        ///<returns>
        /// EnumIRCResult
        ///</returns> 
        //=====================

        EnumIRCResult SyncServerSetting()
        {
            ReleaseTrace.Output("iCommand----------SyncServerSetting is Start!");
            //pull server setting
            CreateSynchronizationRequest settingRequest = new CreateSynchronizationRequest();
            settingRequest.Create_PullSettingRequest_XmlNode(_CommonInfo);
            // The pull-settings response isn't examined here, and neither is the push response
            // below. The method therefore returns IRC_SUCCEED unless a call throws, which
            // ConnectionRun catches.
            HttpsConnectionManager.PullSettingHttpsRequest(settingRequest);

            //push server setting
            CreateSynchronizationRequest resultNoticeRequest = new CreateSynchronizationRequest();
            resultNoticeRequest.Create_PushSettingRequest_XmlNode(_CommonInfo, _SettingInfo);
            HttpsConnectionManager.PushSettingHttpsRequest(resultNoticeRequest);
            return EnumIRCResult.IRC_SUCCEED;
        }
        //=====================

        /// <summary>
        /// compare local setting and server
        /// </summary>
        ///<param name="serverSetting">
        /// server's setting
        /// </param> 
        ///<returns>
        /// bool
        ///</returns>
        //=====================
        bool CompareToLocalSetting(SettingInfoStruct serverSetting)
        {
            // Returns true when the server's access settings differ from _SettingInfo: a different
            // type, a different interval for type 0, or, for type 1, a different number of times
            // or a different hour at any position. Minutes are not compared, so local
            // "06:00|18:00" against server "06:30|18:00" returns false.
            if (_SettingInfo.Access.Type == serverSetting.Access.Type)
            {
                if (_SettingInfo.Access.Type == 0)
                {
                    if (_SettingInfo.Access.Interval != serverSetting.Access.Interval)
                    {
                        return true;
                    }

                }
                else if (1 == _SettingInfo.Access.Type)
                {
                    if (_SettingInfo.Access.Times.Length != serverSetting.Access.Times.Length)
                    {
                        return true;
                    }

                    DateTime oldTime = DateTime.Now;
                    DateTime newTime = DateTime.Now;

                    for (int i = 0; i < _SettingInfo.Access.Times.Length; i++)
                    {
                        // A time that fails to parse keeps the value from the previous position,
                        // or the current time at the first position, so the hour comparison still
                        // runs.
                        try
                        {
                            oldTime = DateTime.Parse(serverSetting.Access.Times[i]);
                        }
                        catch (Exception ex)
                        {
                            ReleaseTrace.Output("iCommand----------DateTime.Parse oldTime error, error info : {0}, time = {1}", ex.ToString(), serverSetting.Access.Times[i]);
                        }
                        try
                        {
                            newTime = DateTime.Parse(_SettingInfo.Access.Times[i]);
                        }
                        catch (Exception ex)
                        {
                            ReleaseTrace.Output("iCommand----------DateTime.Parse newTime error, error info : {0}, time = {1}", ex.ToString(), _SettingInfo.Access.Times[i]);
                        }
                        if (newTime.Hour != oldTime.Hour)
                        {
                            return true;
                        }

                    }
                }
            }
            else
            {
                return true;
            }

            return false;
        }

        //=====================
        /// <summary>
        /// update server info
        /// </summary>
        ///<param name="settingInfo">
        /// setting info
        /// </param> 
        //=====================
        void UpdateSetting(SettingInfoStruct settingInfo)
        {
            // Writes Env first, then InterVal or TimeSet depending on the type, then Quality.
            // TimeSet is joined with '|' so that GetSettingInfo's split reads it back.
            SettingManager.SystemSettingInstance.SetSystemSetting("iCommand", "Env",
                settingInfo.Access.Type.ToString());
            if (settingInfo.Access.Type == 0)
            {
                SettingManager.SystemSettingInstance.SetSystemSetting("iCommand", "InterVal",
                    settingInfo.Access.Interval.ToString());
            }
            else
            {
                SettingManager.SystemSettingInstance.SetSystemSetting("iCommand", "TimeSet",
                    string.Join("|", settingInfo.Access.Times));
            }

            SettingManager.SystemSettingInstance.SetSystemSetting("iCommand", "Quality",
                settingInfo.Recording.QualityId.ToString());
        }

        //=====================
        /// <summary>
        /// send resultnotication to server 
        /// </summary>
        ///<returns>
        /// EnumIRCResult
        ///</returns> 
        //=====================
        EnumIRCResult ServerReqToVz()
        {
            // Pulls the remote reservation list, logs the server result code and applies the list
            // only when the code is E_OK and the array isn't null. A failed pull returns its
            // error; every other case returns success.
            ReleaseTrace.Output("iCommand----------ServerReqToVz is Start!");
            //サーバ問合せ
            ReservationsResponseStruct resultResponse = new ReservationsResponseStruct();

            //リモート予約リスト問合せ
            EnumIRCResult result = GetServerRequest(out resultResponse);

            try
            {
                // A result code missing from _LogStringDic makes the indexer throw
                // KeyNotFoundException, which the catch turns into a trace line.
                HistoryManager.WriteLog(_LogStringDic[(int)resultResponse.Result.Code] + LOG_STRING_PULL_REMOTE_RESERVATION);
            }
            catch (Exception ex)
            {
                ReleaseTrace.Output("iCommand----------HistoryManager.WriteLog LOG_STRING_PULL_REMOTE_RESERVATION error, error info: {0}", ex.ToString());
            }

            if (result != EnumIRCResult.IRC_SUCCEED)
            {
                return result;
            }
            ReleaseTrace.Output("iCommand----------GetServerRequest function success!");
            if (ResultCode.E_OK == resultResponse.Result.Code && resultResponse.Reservations != null)
            {
                //ローカルマシンで予約を登録する
                ResultNoticeToServer(resultResponse);
                ReleaseTrace.Output("iCommand----------ResultNoticeToServer is finished!");

            }
            return EnumIRCResult.IRC_SUCCEED;
        }

        //=====================
        /// <summary>
        /// get reservation info from remote command server
        /// </summary>
        ///<param name="reservationsResponseStruct">
        /// response struct
        /// </param> 
        ///<returns>
        /// EnumIRCResult
        ///</returns> 
        //=====================
        EnumIRCResult GetServerRequest(out ReservationsResponseStruct reservationsResponseStruct)
        {
            // An empty HTTPS response yields IRC_ERROR_INTERNET with a default response struct.
            // Otherwise the XML is parsed and success is returned, whatever result code the server
            // sent.
            CreateSynchronizationRequest request = new CreateSynchronizationRequest();
            request.Create_PullReservationsRequest_XmlNode(_CommonInfo);
            string resData = HttpsConnectionManager.PullReservationsHttpsRequest(request);
            if (String.IsNullOrEmpty(resData))
            {
                reservationsResponseStruct = new ReservationsResponseStruct();
                return EnumIRCResult.IRC_ERROR_INTERNET;
            }
            ParseSynchronizationResponse response = new ParseSynchronizationResponse();
            response.LoadXml(resData);
            reservationsResponseStruct = response.Parse_PullReservationsResponse_XmlNode();
            return EnumIRCResult.IRC_SUCCEED;
        }
        //=====================
        /// <summary>
        /// got response of resultnotication 
        /// </summary>
        ///<param name="resultEntryData">
        /// response struct
        /// </param> 
        //=====================
        void ResultNoticeToServer(ReservationsResponseStruct resultEntryData)
        {
            // Handles each pulled reservation in place: registration requests go to VzInsertEntry,
            // cancel requests to CancelTimerRec, and other statuses pass through unchanged. Status
            // and ErrorCode are written back into the array elements, then a single push reports
            // each ID with its new status.
            ReleaseTrace.Output("iCommand----------ResultNoticeToServer is Start!");
            ERRORCODE error = ERRORCODE.ERR_OK;
            for (int i = 0; i < resultEntryData.Reservations.Length; i++)
            {
                switch (resultEntryData.Reservations[i].Status)
                {
                    //エントリリストに登録する
                    case (int)PullEntryStatus.RegistRecordReservation:
                        // Passed by ref so that VzInsertEntry and RegistTimerRec can update this
                        // array element directly.
                        VzInsertEntry(ref resultEntryData.Reservations[i]);
                        break;
                    case (int)PullEntryStatus.CancelRecordReservation:

                        //エントリリストから削除する
                        error = CancelTimerRec((ulong)resultEntryData.Reservations[i].ID);
                        if (error == ERRORCODE.ERR_OK)
                        {
                            ReleaseTrace.Output("iCommand----------CancelTimerRec success!");
                            // CancelTimerRec also returns ERR_OK when the remote ID has no pair,
                            // so such requests are reported as Del_Complete as well.
                            resultEntryData.Reservations[i].Status = (int)PushEntryStatus.Del_Complete;
                        }
                        else
                        {
                            ReleaseTrace.Output("iCommand----------CancelTimerRec false!");
                            resultEntryData.Reservations[i].ErrorCode = GetMessageID(error);
                            resultEntryData.Reservations[i].Status = (int)PushEntryStatus.Del_Error;
                        }
                        break;
                    default:
                        break;
                }
            }
            //ここにResultをサーバに通知する 
            if (resultEntryData.Reservations.Length != 0)
            {
                // Only ID and Status are copied into the reply. The server's answer to this push
                // is used only for the history log line.
                ReservationInfoStruct[] reservations = new ReservationInfoStruct[resultEntryData.Reservations.Length];
                for (int i = 0; i < resultEntryData.Reservations.Length; i++)
                {
                    reservations[i].ID = resultEntryData.Reservations[i].ID;
                    reservations[i].Status = resultEntryData.Reservations[i].Status;
                }
                CreateSynchronizationRequest request = new CreateSynchronizationRequest();
                request.Create_PushReservationsRequest_XmlNode(_CommonInfo, reservations);
                string resData = HttpsConnectionManager.PushReservationsHttpsRequest(request);
                ParseSynchronizationResponse response = new ParseSynchronizationResponse();
                response.LoadXml(resData);
                ReservationsResponseStruct resultResponse = response.Parse_PullReservationsResponse_XmlNode();
                try
                {
                    HistoryManager.WriteLog(_LogStringDic[(int)resultResponse.Result.Code] + LOG_STRING_PUSH_REMOTE_RESERVATION_RESPONSE);
                }
                catch (Exception ex)
                {
                    ReleaseTrace.Output("iCommand----------HistoryManager.WriteLog LOG_STRING_PUSH_REMOTE_RESERVATION_RESPONSE error, error info: {0}", ex.ToString());
                }
            }
            else
            {
                ReleaseTrace.Output("iCommand----------Remote reservation list is empty!");
            }

        }

        //=====================
        /// <summary>
        /// set timer reservation info. 
        /// </summary>
        ///<param name="entryData">
        /// reservation
        /// </param> 
        //=====================
        void VzInsertEntry(ref ReservationInfoStruct entryData)
        {
            // Registers a remote request only when its platform and service match a station from
            // the ChannelSet setting. On success, the status becomes Add_Complete and a pair is
            // stored from the schedule as RegistTimerRec left it. Otherwise, the status becomes
            // Add_Error with a message ID from GetMessageID.
            ReleaseTrace.Output("iCommand----------VzInsertEntry is Start!");
            ERRORCODE error = ERRORCODE.ERR_OK;
            // 対象チャンネルのみ判定 FQA#5246
            ulong recID = 0;
            ReleaseTrace.Output("iCommand----------IsChannelChecked ServiceID = {0}", entryData.Schedule.Value.Station.ServiceID);
            if (IsChannelChecked(entryData.Schedule.Value.Station.ServiceID, entryData.Schedule.Value.Station.PlatformId))
            {
                ReleaseTrace.Output("iCommand----------IsChannelChecked is true!");
                error = RegistTimerRec(ref entryData, out recID);
                if (error == ERRORCODE.ERR_OK)
                {
                    ReleaseTrace.Output("iCommand----------RegistTimerRec reservation is success!");
                    entryData.Status = (int)PushEntryStatus.Add_Complete;
                    AddEntryData(recID, entryData);
                }
                else
                {
                    ReleaseTrace.Output("iCommand----------RegistTimerRec reservation is false, error info : {0}", error);
                    entryData.ErrorCode = GetMessageID(error);
                    entryData.Status = (int)PushEntryStatus.Add_Error;
                }
            }
            else
            {
                ReleaseTrace.Output("iCommand----------IsChannelChecked is false!");
                // A station outside the selected list is reported with whatever message ID
                // GetMessageID gives for this error code.
                entryData.ErrorCode = GetMessageID(unchecked((ERRORCODE)(-2130575046)));
                entryData.Status = (int)PushEntryStatus.Add_Error;
                ReleaseTrace.Output("iCommand----------Regist timer reservation error, the reservation's channel is not checked!");
            }
            
            ReleaseTrace.Output("iCommand----------VzInsertEntry is Finished!");
        }

        private bool IsChannelChecked(String serviceID, String platformId)
        {
            // Returns false for an empty service or platform ID. Otherwise it returns true only
            // when some selected station has the same platform and service strings under an
            // invariant-culture comparison, so "1024" and "01024" do not match.
            Boolean isCheck = false;
            if (string.IsNullOrEmpty(serviceID) || string.IsNullOrEmpty(platformId))
            {
                return isCheck;
            }
            foreach (StationNodeStruct station in _SettingInfo.Stations)
            {
                if ((string.Compare(station.PlatformId, platformId, StringComparison.InvariantCulture) == 0) && 
                    (string.Compare(station.ServiceID, serviceID, StringComparison.InvariantCulture) == 0))
                {
                    isCheck = true;
                    break;
                }
            }

            return isCheck;

        }
        //=====================
        /// <summary>
        /// check history info.
        /// </summary>
        ///<returns>
        /// EnumIRCResult
        ///</returns> 
        //=====================
        EnumIRCResult RecCompletedNotice()
        {
            // Reads all recorder history entries from _LastConnectSuccessTime on, with
            // uint.MaxValue as the count, and reports them through ParseHistoryItem. Because the
            // success time moves only when this step succeeds, entries from a failed run are read
            // again next time.
            ReleaseTrace.Output("iCommand----------RecCompletedNotice is Start!");
            //history check, if has info then notice to server.
            HistoryItem[] histories;
            EnumIRCResult result = EnumIRCResult.IRC_SUCCEED;
            if (ERRORCODE.ERR_OK != HistoryManager.HistoryInstance.ReadHistory(HistoryManager.HistoryKindName_Recorder, _LastConnectSuccessTime, uint.MaxValue, out histories))
            {
                ReleaseTrace.Output("iCommand----------Get history HistoryKindName_Recorder list error!");
                // A failed history read returns IRC_ERROR_VZIF, and any exception from parsing or
                // pushing becomes IRC_FATAL_ERROR below.
                return EnumIRCResult.IRC_ERROR_VZIF;
            }
            if (histories != null && histories.Length != 0)
            {
                try
                {
                    result = ParseHistoryItem(histories);
                }
                catch (Exception)
                {
                    result = EnumIRCResult.IRC_FATAL_ERROR;
                }
                if (result != EnumIRCResult.IRC_SUCCEED)
                {
                    return result;
                }

            }
            ReleaseTrace.Output("iCommand----------RecCompletedNotice is finished!");
            return EnumIRCResult.IRC_SUCCEED;

        }

        //=====================
        /// <summary>
        /// chenk history infos.
        /// </summary>
        ///<param name="remoteResID">
        /// remote ID
        /// </param> 
        ///<param name="origin">
        /// orgin
        /// </param> 
        ///<returns>
        /// EnumIRCResult
        ///</returns> 
        //=====================
        ReservationInfoStruct GetCanceledReservation(UInt64 remoteResID, string origin)
        {
            // Builds a Del_Complete record for a remote ID. Its origin comes from origin parsed as
            // an int RecType, and a non-numeric origin throws from Convert.ToInt32.
            ReleaseTrace.Output("iCommand----------GetCanceledReservation is start!");
            ReservationInfoStruct reservationInfo = new ReservationInfoStruct();
            reservationInfo.ID = (Int64)remoteResID;
            reservationInfo.Origin = GetReservationOrigin((RecType)Convert.ToInt32(origin));
            reservationInfo.Status = (int)PushEntryStatus.Del_Complete;
            ReleaseTrace.Output("iCommand----------cancel reservation ID={0}, Status={1}, origion={2}", reservationInfo.ID, reservationInfo.Status, reservationInfo.Origin);
            ReleaseTrace.Output("iCommand----------GetCanceledReservation is finished!");
            return reservationInfo;
        }

        //=====================
        /// <summary>
        /// parse history
        /// </summary>
        ///<param name="histories">
        /// histories
        /// </param> 
        ///<returns>
        /// EnumIRCResult
        ///</returns> 
        //=====================
        EnumIRCResult ParseHistoryItem(HistoryItem[] histories)
        {
            // Each history value is split on commas and needs at least eight fields: field 1 is
            // the stage, field 2 the result, field 3 an error text and field 7 the local
            // reservation ID. A successful completion becomes Complete, and a failure becomes
            // Error with field 3 as ErrorMessage, in both cases under the remote ID paired with
            // that local ID.
            ReleaseTrace.Output("iCommand----------ParseHistoryItem is start!");
            List<string> split = new List<string>();
            List<ReservationInfoStruct> reservationList = new List<ReservationInfoStruct>();
            foreach (HistoryItem history in histories)
            {
                // The same list is reused for every entry, so it is emptied first.
                split.RemoveRange(0, split.Count);

                split.AddRange(history.strValue.Split(','));
                //录像结束并且成功的
                if (split.Count >= 8)
                {
                    ReservationInfoStruct reservationInfo;

                    //録画の結果はsuccess，incomplete，または failed
                    if (split[2].Equals(RECORDSTATUS_SUCCESS))
                    {
                        // A success is reported only once the stage field shows completion; a
                        // successful entry at any other stage is skipped.
                        if (split[1].Equals(RECORDSTATUS_COMPLETE) && !string.IsNullOrEmpty(split[7]))
                        {
                            UInt64 recID = 0;
                            try
                            {
                                // An ID that isn't a valid unsigned number skips only this entry.
                                recID = Convert.ToUInt64(split[7]);

                            }
                            catch
                            {
                                ReleaseTrace.Output("iCommand----------Convert.ToUInt64 ReservationID error");
                                continue;
                            }
                            // A local ID with no pair belongs to a reservation not synced here and
                            // is not reported.
                            int entryListIndex = FindEntryList(ResStatus.E_Local, recID);
                            if (-1 != entryListIndex)
                            {
                                reservationInfo = new ReservationInfoStruct();
                                //history info
                                reservationInfo.ID = (Int64)_EntryList[entryListIndex].RemoteResID;
                                reservationInfo.Status = (int)PushEntryStatus.Complete;
                                ReleaseTrace.Output("iCommand----------reservationInfo ID={0}, status={1}", reservationInfo.ID, reservationInfo.Status);
                                reservationList.Add(reservationInfo);
                            }

                        }

                    }
                    else if ((string.Compare(split[2], RECORDSTATUS_FALSE, StringComparison.InvariantCulture) == 0) && !string.IsNullOrEmpty(split[7]))
                    {
                        UInt64 recID = 0;
                        try
                        {
                            recID = Convert.ToUInt64(split[7]);

                        }
                        catch
                        {
                            ReleaseTrace.Output("iCommand----------Convert.ToUInt64 ReservationID error");
                            continue;
                        }
                        int entryListIndex = FindEntryList(ResStatus.E_Local, recID);
                        if (-1 != entryListIndex)
                        {
                            reservationInfo = new ReservationInfoStruct();
                            //history info
                            reservationInfo.ID = (Int64)_EntryList[entryListIndex].RemoteResID;
                            reservationInfo.Status = (int)PushEntryStatus.Error;
                            // The error text is taken verbatim from field 3; commas inside it
                            // would already have shifted the fields when the value was split.
                            reservationInfo.ErrorMessage = split[3];
                            ReleaseTrace.Output("iCommand----------reservationInfo ID={0}, status={1}", reservationInfo.ID, reservationInfo.Status);
                            reservationList.Add(reservationInfo);
                        }
                    }
                }
            }

            if (reservationList.Count != 0)
            {
                EnumIRCResult result = PushCompleteNoticeToServer(reservationList);
                // Only an internet failure from the push is passed on. Other results count as
                // success, so RecCompletedNotice, and through it the success timestamp, treat the
                // notice as delivered.
                if (result == EnumIRCResult.IRC_ERROR_INTERNET)
                {
                    ReleaseTrace.Output("iCommand----------ParseHistoryItem function, PushCompleteNoticeToServer error!");
                    return result;
                }
                ReleaseTrace.Output("iCommand----------ParseHistoryItem function finished!");
            }
            return EnumIRCResult.IRC_SUCCEED;
        }
        //=====================
        /// <summary>
        /// push recorded info to server
        /// </summary>
        ///<param name="reservationList">
        /// response list
        /// </param> 
        ///<returns>
        /// EnumIRCResult
        ///</returns> 
        //=====================
        EnumIRCResult PushCompleteNoticeToServer(List<ReservationInfoStruct> reservationList)
        {
            // Pushes the finished and failed records. With E_OK, every echoed remote ID has its
            // pair removed, so finished recordings drop out of later cancel and change checks.
            ReleaseTrace.Output("iCommand----------PushCompleteNoticeToServer function start!");
            EnumIRCResult result = EnumIRCResult.IRC_SUCCEED;

            //サーバに通知する
            CreateSynchronizationRequest request = new CreateSynchronizationRequest();
            request.Create_PushReservationsRequest_XmlNode(_CommonInfo, reservationList.ToArray());
            string recData = HttpsConnectionManager.PushReservationsHttpsRequest(request);
            if (String.IsNullOrEmpty(recData))
            {
                ReleaseTrace.Output("iCommand----------PushCompleteNoticeToServer PushReservationsHttpsRequest error!");
                // An empty response returns IRC_ERROR_INTERNET. Any non-OK code still returns
                // success, with the pairs kept.
                return EnumIRCResult.IRC_ERROR_INTERNET;
            }
            ParseSynchronizationResponse response = new ParseSynchronizationResponse();
            response.LoadXml(recData);
            ReservationsResponseStruct resultResponse = response.Parse_PullReservationsResponse_XmlNode();
            try
            {
                HistoryManager.WriteLog(_LogStringDic[(int)resultResponse.Result.Code] + LOG_STRING_PUSH_RECORDED_RESERVATION);
            }
            catch (Exception ex)
            {
                ReleaseTrace.Output("iCommand----------HistoryManager.WriteLog LOG_STRING_PUSH_REMOTE_RESERVATION_RESPONSE error, error info: {0}", ex.ToString());
            }
            if (ResultCode.E_OK == resultResponse.Result.Code)
            {
                int entryIndex = -1;
                for (int i = 0; i < resultResponse.Reservations.Length; i++)
                {
                    entryIndex = FindEntryList(ResStatus.E_Remote, (ulong)resultResponse.Reservations[i].ID);
                    if (-1 != entryIndex)
                    {
                        ReleaseTrace.Output("iCommand----------PushCompleteNoticeToServer FindEntryList success ReservationsID = {0}", resultResponse.Reservations[i].ID);
                        _EntryList.RemoveAt(entryIndex);
                    }
                }

            }

            return result;
        }
        //=====================
        /// <summary>
        /// touch local reservation
        /// </summary>
        ///<param name="localRecList">
        /// reservation list
        /// </param> 
        ///<returns>
        /// EnumIRCResult
        ///</returns> 
        //=====================
        EnumIRCResult RecReservedNotice(List<TimerRecItem> localRecList)
        {
            // Pushes new and edited local reservations. A null list means the local read failed or
            // found nothing, and returns success without doing anything; an empty list is only
            // traced.
            ReleaseTrace.Output("iCommand----------RecCompletedNotice is Start!");
            EnumIRCResult result = EnumIRCResult.IRC_SUCCEED;

            //local reservation check, if has new local preservation  then worrck 
            List<ReservationInfoStruct> localRec = new List<ReservationInfoStruct>();
            if (localRecList != null)
            {
                if (localRecList.Count != 0)
                {
                    // The push happens only if every record was built; the pairs CreateSyncInfo
                    // adds stay in place until SyncLocalRec confirms or removes them.
                    result = CreateSyncInfo(localRecList, ref localRec);
                    if (result == EnumIRCResult.IRC_SUCCEED)
                    {
                        //updateServerLocalRec
                        result = SyncLocalRec(localRec);

                    }
                    else
                    {
                        ReleaseTrace.Output("iCommand----------CreateSyncInfo error, error info : {0}", result);
                    }

                }
                else
                {
                    ReleaseTrace.Output("iCommand----------localRecList is empty");

                }
            }
            return result;
        }

        //=====================
        /// <summary>
        /// get local reservation list
        /// </summary>
        ///<param name="recItemList">
        /// reservation list
        /// </param> 
        ///<returns>
        /// EnumIRCResult
        ///</returns> 
        //=====================
        EnumIRCResult GetLocalReservation(out List<TimerRecItem> recItemList)
        {
            // Queries the timer database with one condition: EndDate LessThanOrEqualTo the current
            // time, for I_RECTIMER entries. On success, every pair's Syncflg is cleared and each
            // returned reservation is sorted: no pair means new, a pair with changed details means
            // edited, and an unchanged pair gets Syncflg set again.
            ReleaseTrace.Output("iCommand----------GetLocalReservation is Start!");
            EnumIRCResult result = EnumIRCResult.IRC_SUCCEED;
            recItemList = null;

            TimerRecItem[] reservationList;
            Collection<SEARCHItem> searchDateItems = new Collection<SEARCHItem>();

            SEARCHItem searchItem = new SEARCHItem();
            searchItem.SearchKey = SearchKey.EndDate;
            searchItem.SearchLogic = SearchLogic.LessThanOrEqualTo;
            searchItem.Value = DateTime.Now;
            searchItem.ConditionType = ConditionType.I_RECTIMER;
            searchDateItems.Add(searchItem);

            ERRORCODE error = _timerRecDBAccess.GetTimerRecList(searchDateItems, null, out reservationList);
            if (error == ERRORCODE.ERR_OK && reservationList != null)
            {
                for (int i = 0; i < _EntryList.Count; i++)
                {
                    _EntryList[i].Syncflg = false;
                }
                ReleaseTrace.Output("iCommand----------GetLocalReservation GetTimerRecList is success!");
                if (reservationList.Length != 0)
                {
                    
                    //new eventが重なる場合も除外する
                    recItemList = new List<TimerRecItem>();
                    for (int i = 0; i < reservationList.Length; i++)
                    {
                        int listIndex = FindEntryList(ResStatus.E_Local, reservationList[i].timerRecID);
                        if (-1 == listIndex)
                        {
                            //local add reservation
                            recItemList.Add(reservationList[i]);
                        }
                        else if (IsReserveChanged(_EntryList[listIndex], reservationList[i]))
                        {
                            //local edit
                            recItemList.Add(reservationList[i]);
                            // The old pair is left unflagged so that RecCanceledNotice withdraws
                            // its remote ID; CreateSyncInfo later adds a second pair for the same
                            // local ID.
                            _EntryList[listIndex].Syncflg = false;
                        }
                        else
                        {//nomal event
                            _EntryList[listIndex].Syncflg = true;
                        }
                    }

                }
                else
                {
                    ReleaseTrace.Output("iCommand----------Get reservationList's lenth is zero!");
                }
            }
            else
            {
                // On failure the flags keep their previous values, and recItemList stays null.
                result = EnumIRCResult.IRC_ERROR_VZIF;
                ReleaseTrace.Output("iCommand----------GetTimerRecList error, error info : {0}", result);
            }
            return result;
        }

        //=====================
        /// <summary>
        /// compare locl reservation 
        /// </summary>
        ///<param name="oldRecEntry">
        /// previous reservation
        /// </param> 
        ///<param name="newRecEntry">
        /// current reservation
        /// </param> 
        ///<returns>
        /// bool
        ///</returns>
        //=====================
        bool IsReserveChanged(EntryItem oldRecEntry, TimerRecItem newRecEntry)
        {
            // Start and end are compared through their default string forms, so any difference
            // visible in ToString counts as a change.
            bool result = false;
            ChannelItemList list;

            if (!oldRecEntry.StartTime.ToString().Equals(newRecEntry.entry.startDateTime.ToString())
                || !oldRecEntry.EndTime.ToString().Equals(newRecEntry.entry.endDateTime.ToString()) 
                )
            {
                result = true;
            }
            else if (string.IsNullOrEmpty(oldRecEntry.ServiceID))
            {
                // When the pair has no ServiceID, the service name found in the channel list is
                // compared with the stored name. A failed channel-list read in this branch reports
                // no change.
                IChannelList channelList = new ChannelList();
                ERRORCODE error = channelList.GetChannelList(newRecEntry.entry.broadcast, out list);
                if (error == ERRORCODE.ERR_OK && list.items != null)
                {
                    string serviceName = String.Empty;
                    for (int i = 0; i < list.items.Length; i++)
                    {
                        if (newRecEntry.entry.serviceID == list.items[i].serviceID)
                        {
                            serviceName = list.items[i].serviceName;
                            break;
                        }
                    }
                    if (!string.Equals(serviceName, oldRecEntry.ServiceName))
                    {
                        result = true;
                    }
                }
            }
            else
            {
                // For pairs made from local reservations, PlatForm holds the same GetPlatFormID
                // number that CreateScheduleNode stored, so an unchanged reservation compares
                // equal.
                string newPlatForm = GetPlatFormID(newRecEntry.entry.broadcast).ToString();
                if (string.Compare(oldRecEntry.PlatForm, newPlatForm, StringComparison.InvariantCulture) != 0)
                {
                    result = true;
                }
                if (string.Compare(oldRecEntry.ServiceID, newRecEntry.entry.serviceID.ToString(), StringComparison.InvariantCulture) != 0)
                {
                    result = true;
                }
            }

            return result;
        }

        //=====================
        /// <summary>
        /// set localreservation info to remote command type
        /// </summary>
        ///<param name="recList">
        /// local reservation list
        /// </param> 
        ///<param name="recStruct">
        /// uploadinfo
        /// </param>
        ///<returns>
        /// EnumIRCResult
        ///</returns>
        //=====================
        EnumIRCResult CreateSyncInfo(List<TimerRecItem> recList, ref List<ReservationInfoStruct> recStruct)
        {
            // Turns each local reservation into an Add_Complete record with a generated remote ID,
            // an origin and a schedule. Each is paired right away with Syncflg true, before the
            // server has answered; SyncLocalRec removes those pairs again if the push fails or the
            // server rejects a record. An exception anywhere returns IRC_FATAL_ERROR.
            ReleaseTrace.Output("iCommand----------CreateSyncInfo is start!");
            EnumIRCResult result = EnumIRCResult.IRC_SUCCEED;
            try
            {
                int seed = 0;
                foreach (TimerRecItem item in recList)
                {
                    ReservationInfoStruct allRecord = new ReservationInfoStruct();

                    // seed grows by one per item, so items handled within the same millisecond get
                    // differently seeded Random instances in SetRemoteRecID.
                    seed++;
                    allRecord.ID = SetRemoteRecID(seed);
                    //status record_reservation
                    allRecord.Status = (int)PushEntryStatus.Add_Complete;
                    //origin type
                    allRecord.Origin = GetReservationOrigin(item.entry.recType);

                    allRecord.Schedule = CreateScheduleNode(item);

                    recStruct.Add(allRecord);
                    ReleaseTrace.Output("iCommand----------CreateSyncInfo reservation ID={0}, status={1}, origion={2}", allRecord.ID, allRecord.Status, allRecord.Origin);
                    // Storing the pair now gives SyncLocalRec a remote ID to look up whether the
                    // push succeeds or fails.
                    AddEntryData(item.timerRecID, allRecord);

                }
            }
            catch
            {
                result = EnumIRCResult.IRC_FATAL_ERROR;
                ReleaseTrace.Output("iCommand----------CreateSyncInfo error, error info : {0}", result);
            }
            ReleaseTrace.Output("iCommand----------CreateSyncInfo is finished!");
            return result;

        }

        //=====================
        /// <summary>
        /// add new reservation local ID and server ID to list
        /// </summary>
        ///<param name="localID">
        /// local reservation ID
        /// </param> 
        ///<param name="entryData">
        /// server reservation ID
        /// </param>
        //=====================
        void AddEntryData(UInt64 localID, ReservationInfoStruct entryData)
        {
            // Copies the remote ID, schedule times and station fields from entryData into a new
            // pair marked Syncflg true. entryData.Schedule must have a value, because
            // Nullable.Value throws otherwise.
            EntryItem pushEntry = new EntryItem();
            pushEntry.LocalResID = localID;
            pushEntry.RemoteResID = (UInt64)entryData.ID;
            pushEntry.StartTime = entryData.Schedule.Value.StartTime; 
            pushEntry.EndTime = entryData.Schedule.Value.EndTime; 
            pushEntry.ServiceName = entryData.Schedule.Value.Station.Name;
            pushEntry.ServiceID = entryData.Schedule.Value.Station.ServiceID;
            pushEntry.Syncflg = true;
            pushEntry.PlatForm = entryData.Schedule.Value.Station.PlatformId;
            _EntryList.Add(pushEntry);
        }

        //=====================
        /// <summary>
        /// local info to remote order
        /// </summary>
        ///<param name="item">
        /// local reservation item
        /// </param> 
        ///<returns>
        /// ScheduleNodeStruct
        ///</returns> 
        //=====================
        ScheduleNodeStruct CreateScheduleNode(TimerRecItem item)
        {
            // An eventID of 0 leaves EventID unset. The platform comes from GetPlatFormID, and the
            // station name comes from the channel list for the tuner source; the name stays empty
            // when the service isn't found or the list can't be read.
            ReleaseTrace.Output("iCommand----------CreateScheduleNode start");
            ScheduleNodeStruct scheduleNode = new ScheduleNodeStruct();

            //Schedule map
            if (item.entry.eventID != 0)
            {
                ReleaseTrace.Output("iCommand----------eventID is not zero");
                scheduleNode.EventID = item.entry.eventID.ToString();
            }
            else
            {
                ReleaseTrace.Output("iCommand----------eventID is zero!");
            }
            scheduleNode.StartTime = item.entry.startDateTime;
            scheduleNode.EndTime = item.entry.endDateTime;

            //platformID
            int platformID = GetPlatFormID(item.entry.broadcast);

            scheduleNode.Station.PlatformId = platformID.ToString();
            scheduleNode.Station.ServiceID = item.entry.serviceID.ToString();
            ChannelItemList list;
            IChannelList channelList = new ChannelList();
            ERRORCODE error = channelList.GetChannelList(item.entry.broadcast, out list);
            if (error == ERRORCODE.ERR_OK && list.items != null)
            {
                for (int i = 0; i < list.items.Length; i++)
                {
                    if (item.entry.serviceID == list.items[i].serviceID)
                    {
                        scheduleNode.Station.Name = list.items[i].serviceName;
                        break;
                    }
                }
            }

            scheduleNode.Program = new ProgramNodeStruct();
            scheduleNode.Program.Title = item.entry.title;
            return scheduleNode;
        }

        //=====================
        /// <summary>
        /// caractor - find the right 
        /// </summary>
        ///<param name="specialChar">
        /// special charactor
        /// </param> 
        ///<returns>
        /// string
        ///</returns>
        //=====================
        string ConvertSpecialCharactor(string specialChar)
        {
            // Replaces every occurrence of each dictionary key in turn, so one input may gain
            // several tags. With an empty dictionary or no matches, the input comes back as given.
            string returnChar = specialChar;
            if (_SpecialCharDic.Count != 0)
            {
                foreach (string key in _SpecialCharDic.Keys)
                {
                    returnChar = returnChar.Replace(key, _SpecialCharDic[key]);
                }
            }
            return returnChar;
        }

        //=====================
        /// <summary>
        /// record Log
        /// </summary>
        //=====================
        void InitLogStringDictionary()
        {
            // Keys are ResultCode values cast to int, plus 0 for the generic failure message that
            // ConnectionRun logs when a step throws. Add throws on a repeated key, so every key
            // here must be distinct.
            _LogStringDic.Add((int)ResultCode.E_OK, "[200]サーバーとの通信に成功しました。");
            _LogStringDic.Add((int)ResultCode.E_NOT_MODIFIED, "[304]サーバーとの通信に成功しました。");
            _LogStringDic.Add((int)ResultCode.E_BAD_REQUEST, "[400]サーバーとの通信に失敗しました。");
            _LogStringDic.Add((int)ResultCode.E_UNAUTHORIZED, "[401]ユーザIDまたはパスワードに誤りがあったため、通信に失敗しました。");
            _LogStringDic.Add((int)ResultCode.E_FORBIDDEN, "[403]サーバーとの通信に失敗しました。");
            _LogStringDic.Add((int)ResultCode.E_INTERNAL_SERVER_ERROR, "[500]サーバーとの通信に失敗しました。");
            _LogStringDic.Add((int)ResultCode.E_SERVICE_UNAVAILABLE, "[503]サーバーとの通信に失敗しました。");
            _LogStringDic.Add(0, "Gガイド.テレビ王国への接続が失敗しました。");



        }
        //=====================
        /// <summary>
        /// special charactor dictionary
        /// </summary>
        //=====================
        void InitSpecialDictionary()
        {
            // Fills two consecutive runs of private-use code points by incrementing keyChar
            // between entries. Inserting or removing an entry shifts every later mapping in that
            // run to a different code point.
            char keyChar = '\uE0F5';
            _SpecialCharDic.Add(keyChar.ToString(), "10");

            keyChar++;
            _SpecialCharDic.Add(keyChar.ToString(), "11");

            keyChar++;
            _SpecialCharDic.Add(keyChar.ToString(), "12");

            keyChar++;
            _SpecialCharDic.Add(keyChar.ToString(), "[HV]");

            keyChar++;
            _SpecialCharDic.Add(keyChar.ToString(), "[SD]");

            keyChar++;
            _SpecialCharDic.Add(keyChar.ToString(), "[P]");

            keyChar++;
            _SpecialCharDic.Add(keyChar.ToString(), "[W]");

            keyChar++;
            _SpecialCharDic.Add(keyChar.ToString(), "[MV]");

            keyChar++;
            _SpecialCharDic.Add(keyChar.ToString(), "[手]");

            keyChar++;
            _SpecialCharDic.Add(keyChar.ToString(), "[字]");

            keyChar++;
            _SpecialCharDic.Add(keyChar.ToString(), "[双]");

            // The second run restarts from a new base rather than continuing the first.
            keyChar = '\uE180';
            _SpecialCharDic.Add(keyChar.ToString(), "[デ]");

            keyChar++;
            _SpecialCharDic.Add(keyChar.ToString(), "[S]");

            keyChar++;
            _SpecialCharDic.Add(keyChar.ToString(), "[二]");

            keyChar++;
            _SpecialCharDic.Add(keyChar.ToString(), "[多]");

            keyChar++;
            _SpecialCharDic.Add(keyChar.ToString(), "[解]");

            keyChar++;
            _SpecialCharDic.Add(keyChar.ToString(), "[SS]");

            keyChar++;
            _SpecialCharDic.Add(keyChar.ToString(), "[B]");

            keyChar++;
            _SpecialCharDic.Add(keyChar.ToString(), "[N]");

            keyChar++;
            _SpecialCharDic.Add(keyChar.ToString(), "[??]");

            keyChar++;
            _SpecialCharDic.Add(keyChar.ToString(), "[??]");

            keyChar++;
            _SpecialCharDic.Add(keyChar.ToString(), "[天]");

            keyChar++;
            _SpecialCharDic.Add(keyChar.ToString(), "[交]");

            keyChar++;
            _SpecialCharDic.Add(keyChar.ToString(), "[映]");

            keyChar++;
            _SpecialCharDic.Add(keyChar.ToString(), "[無]");

            keyChar++;
            _SpecialCharDic.Add(keyChar.ToString(), "[料]");

            keyChar++;
            _SpecialCharDic.Add(keyChar.ToString(), "[鍵]");

            keyChar++;
            _SpecialCharDic.Add(keyChar.ToString(), "[前]");

            keyChar++;
            _SpecialCharDic.Add(keyChar.ToString(), "[後]");

            keyChar++;
            _SpecialCharDic.Add(keyChar.ToString(), "[再]");

            keyChar++;
            _SpecialCharDic.Add(keyChar.ToString(), "[新]");

            keyChar++;
            _SpecialCharDic.Add(keyChar.ToString(), "[初]");

            keyChar++;
            _SpecialCharDic.Add(keyChar.ToString(), "[終]");

            keyChar++;
            _SpecialCharDic.Add(keyChar.ToString(), "[生]");

            keyChar++;
            _SpecialCharDic.Add(keyChar.ToString(), "[販]");

            keyChar++;
            _SpecialCharDic.Add(keyChar.ToString(), "[声]");

            keyChar++;
            _SpecialCharDic.Add(keyChar.ToString(), "[吹]");

            keyChar++;
            _SpecialCharDic.Add(keyChar.ToString(), "[PPV]");

            keyChar++;
            _SpecialCharDic.Add(keyChar.ToString(), "(秘)");

            keyChar++;
            _SpecialCharDic.Add(keyChar.ToString(), "他");
        }
        //=====================
        /// <summary>
        /// set remote reservation ID
        /// </summary>
        ///<param name="seed">
        /// seed added in reservation ID
        /// </param> 
        ///<returns>
        /// long - server ID
        ///</returns>
        //=====================
        long SetRemoteRecID(int seed)
        {
            long remoteRecId = 0;
            //local CM rescd no + 6桁 server
            Random randomNumber = new Random(DateTime.Now.Millisecond + seed);
            StringBuilder remoteRecIdStr = new StringBuilder();
            remoteRecIdStr.Append(DateTime.Now.ToString("yyyyMMddHHmmss"));
            remoteRecIdStr.Append("1");
            remoteRecIdStr.Append(string.Format("{0:0000}", randomNumber.Next(10000)));
            try
            {
                remoteRecId = Convert.ToInt64(remoteRecIdStr.ToString());
            }
            catch (Exception ex)
            {
                ReleaseTrace.Output("iCommand----------Convert.ToInt64(remoteRecId) error, error info : {0}", ex.ToString());
            }
            return remoteRecId;
        }

        //=====================
        /// <summary>
        /// sync local reservation to server
        /// </summary>
        ///<param name="localRec">
        /// reservation list
        /// </param> 
        ///<returns>
        /// EnumIRCResult
        ///</returns>
        //=====================
        EnumIRCResult SyncLocalRec(List<ReservationInfoStruct> localRec)
        { 
            // Pushes the records built by CreateSyncInfo. With E_OK, any echoed record whose
            // status isn't Add_Complete loses its pair.
            ReleaseTrace.Output("iCommand----------SyncLocalRec is Start!");
            EnumIRCResult result = EnumIRCResult.IRC_SUCCEED;
               
               
            CreateSynchronizationRequest request = new CreateSynchronizationRequest();
            request.Create_PushReservationsRequest_XmlNode(_CommonInfo, localRec.ToArray());
            string recData = HttpsConnectionManager.PushReservationsHttpsRequest(request);
            bool responseOk = true;
            // An empty response is handled like a non-OK code: both lead to the cleanup below.
            if (String.IsNullOrEmpty(recData))
            {
                responseOk = false;
            }
            else
            {
                ReleaseTrace.Output("iCommand----------SyncLocalRec PushReservationsHttpsRequest success!");
                ParseSynchronizationResponse response = new ParseSynchronizationResponse();
                response.LoadXml(recData);
                ReservationsResponseStruct resultResponse = response.Parse_PullReservationsResponse_XmlNode();
                try
                {
                    HistoryManager.WriteLog(_LogStringDic[(int)resultResponse.Result.Code] + LOG_STRING_RESERVATION_UPDATE);
                }
                catch (Exception ex)
                {
                    ReleaseTrace.Output("iCommand----------HistoryManager.WriteLog LOG_STRING_RESERVATION_UPDATE error, error info: {0}", ex.ToString());
                }
                ReleaseTrace.Output("iCommand----------SyncLocalRec resultResponse.Result.Code = {0}", resultResponse.Result.Code);
                ReleaseTrace.Output("iCommand----------SyncLocalRec ResultCode.E_OK = {0}", ResultCode.E_OK);
                if (ResultCode.E_OK == resultResponse.Result.Code)
                {
                    int entryListIndex = -1;
                    foreach (ReservationInfoStruct localRecord in resultResponse.Reservations)
                    {
                        //予約の状態は「予約録画」だけエラーが無く登録できるので
                        if ((int)PushEntryStatus.Add_Complete != localRecord.Status)
                        {
                            entryListIndex = FindEntryList(ResStatus.E_Remote, (UInt64)localRecord.ID);
                            if (-1 != entryListIndex)
                            {
                                ReleaseTrace.Output("iCommand----------SyncLocalRec FindEntryList success ID={0}!", localRecord.ID);
                                _EntryList.RemoveAt(entryListIndex);
                            }
                        }
                    }
                }
                else
                {
                    responseOk = false;

                }
            }
            // Every pair created for this batch is removed, so the next run finds those local
            // reservations unpaired and sends them again; IRC_ERROR_INTERNET is returned.
            if (!responseOk)
            {
                //EntryListを消す
                result = EnumIRCResult.IRC_ERROR_INTERNET;
                int entryListIndex = -1;
                foreach (ReservationInfoStruct localRecord in localRec)
                {
                    entryListIndex = FindEntryList(ResStatus.E_Remote, (UInt64)localRecord.ID);
                    if (-1 != entryListIndex)
                    {
                        _EntryList.RemoveAt(entryListIndex);
                    }
                }
                ReleaseTrace.Output("iCommand----------push local reserved reservations error, error info : {0}", result);
            }
            return result;
        }

        //=====================
        /// <summary>
        /// reservationOrigin order from loacl
        /// </summary>
        ///<param name="recType">
        /// local rec type
        /// </param> 
        ///<returns>
        /// int
        ///</returns>
        //=====================
        int GetReservationOrigin(RecType recType)
        {
            // Maps a local recording type to the origin sent to the server as listed below.
            // E_EVENT and any type not listed report MANUAL.
            int result = 0;
            switch (recType)
            {
                case RecType.E_WEEK:
                    result = (int)EnumReservationOriginType.ReservationOriginType_TIME;
                    break;
                case RecType.E_VT_SD:
                    result = (int)EnumReservationOriginType.ReservationOriginType_WEEK;
                    break;
                case RecType.E_MANUAL:
                    result = (int)EnumReservationOriginType.ReservationOriginType_MANUAL;
                    break;
                case RecType.E_PAT:
                case RecType.E_D_PAT:
                    result = (int)EnumReservationOriginType.ReservationOriginType_PAT;
                    break;
                case RecType.E_EVENT:
                    result = (int)EnumReservationOriginType.ReservationOriginType_MANUAL;
                    break;
                default:
                    result = (int)EnumReservationOriginType.ReservationOriginType_MANUAL;
                    break;
            }
            return result;
        }

        //=====================
        /// <summary>
        /// message ID
        /// </summary>
        ///<param name="errorCode">
        /// error code
        /// </param> 
        ///<returns>
        /// int
        ///</returns>
        //=====================
        int GetMessageID(ERRORCODE errorCode)
        {
            // Translates a local registration error into the server's error-type ID. Two codes are
            // matched by their raw numeric value, and anything unmatched becomes ErrorType_UNKNOW.
            int messageId = 0;

            switch (errorCode)
            {
                //予約時刻重複の場合、失敗要因：通知
                case unchecked((ERRORCODE)(-2130575058)):
                    messageId = (int)EnumReservationErrorType.ErrorType_TIMECONFLICT;
                    break;
                //録画容量不足の場合、失敗要因：通知
                case ERRORCODE.E_APP_FULL_RESERVE_CAPACITY:
                    messageId = (int)EnumReservationErrorType.ErrorType_CAPACITY;
                    break;
                //最大予約本数エラー  （PAT予約時）の場合、失敗要因：通知
                case ERRORCODE.E_APP_TIMER_FULL_COUNT:
                    messageId = (int)EnumReservationErrorType.ErrorType_RESERVATIONCONFLICT;
                    break;
                //録画ストリーム数制限（１）  （PAT予約時）の場合、失敗要因：通知
                case unchecked((ERRORCODE)(-2130575053)):
                    messageId = (int)EnumReservationErrorType.ErrorType_CONFLICT;
                    break;
                //上記以外の理由による予約に失敗した場合、失敗要因：通知
                default:
                    messageId = (int)EnumReservationErrorType.ErrorType_UNKNOW;
                    break;
            }

            return messageId;
        }

        //=====================
        /// <summary>
        /// GetPlatFormID    
        /// </summary>
        ///<param name="tunerSource">
        /// local platform id
        /// </param> 
        ///<returns>
        /// int
        ///</returns>
        //=====================
        int GetPlatFormID(TunerSource tunerSource)
        {
            // TERA, BS, CS and ONESEG map to their platform IDs, and anything else falls back to
            // E_TDDigital. CreateScheduleNode and IsReserveChanged turn the returned int into a
            // string.
            EnumPlatFormID result = EnumPlatFormID.E_TDDigital;
            switch (tunerSource)
            {
                case TunerSource.TERA:
                    result = EnumPlatFormID.E_TDDigital;
                    break;
                case TunerSource.BS:
                    result = EnumPlatFormID.E_BSDigital;
                    break;
                case TunerSource.CS:
                    result = EnumPlatFormID.E_CSDigital;
                    break;
                case TunerSource.ONESEG:
                    result = EnumPlatFormID.E_OneSeg;
                    break;
                default:
                    result = EnumPlatFormID.E_TDDigital;
                    break;
            }

            return (int)result;
        }

        //=====================
        /// <summary>
        /// record regist
        /// </summary>
        ///<param name="reservation">
        /// reservation info
        /// </param> 
        ///<param name="recID">
        /// local id
        /// </param> 
        ///<returns>
        /// ERRORCODE
        ///</returns>
        //=====================
        ERRORCODE RegistTimerRec(ref ReservationInfoStruct reservation, out ulong recID)
        {
            // Converts a remote request into a local timer reservation. Service and event IDs are
            // parsed as ushort and stay 0 when missing or out of range.
            ushort serviceID = 0;
            ushort eventID = 0;
            TunerSource mediaType = 0;

            if (reservation.Schedule.HasValue)
            {
                try
                {
                    serviceID = Convert.ToUInt16(reservation.Schedule.Value.Station.ServiceID);
                }
                catch (Exception ex)
                {
                    ReleaseTrace.Output("iCommand----------Convert.ToUInt16 ServiceID error, error info : {0}", ex.ToString());
                }

                try
                {
                    eventID = Convert.ToUInt16(reservation.Schedule.Value.EventID);
                }
                catch (Exception ex)
                {
                    ReleaseTrace.Output("iCommand----------Convert.ToUInt16 EventID error, error info : {0}", ex.ToString());
                }

                // Platform strings "1", "2" and "3" select TERA, BS and CS, and anything else is
                // treated as TERA.
                switch (reservation.Schedule.Value.Station.PlatformId)
                {
                    case "1":
                        mediaType = TunerSource.TERA;
                        break;
                    case "2":
                        mediaType = TunerSource.BS;
                        break;
                    case "3":
                        mediaType = TunerSource.CS;
                        break;
                    default:
                        mediaType = TunerSource.TERA;
                        break;
                }
            }
            TimerRecEntry recEntry;
            ERRORCODE error;

            //GetEventDetail

            DetailProgramItem result = null;
            try
            {
                // The EPG lookup decides the kind of reservation. An event it resolves is reserved
                // by event; otherwise a time-based reservation is built from the schedule.
                result = IFWrapperManager.IFWrapperManagerInstance.DetailIFWrapperInstance.GetDetailEPGData(mediaType, serviceID, eventID, 
                    UIMode.DIRECT__TUNE);
            }
            catch(Exception ex)
            {
                ReleaseTrace.Output("iCommand----------GetDetailSiEventDataInfo error, error info : {0}", ex.ToString());
            }
            recEntry = new TimerRecEntry();
            error = ERRORCODE.ERR_OK;
            recID = 0;
            //return Nothing
            if (result == null || result.ServiceId == 0 || result.EventId == 0)
            {
                recEntry.recType = RecType.E_WEEK;
                recEntry.startDateTime = reservation.Schedule.Value.StartTime;
                recEntry.endDateTime = reservation.Schedule.Value.EndTime;
                string serviceName = reservation.Schedule.Value.Station.Name;
                foreach (StationNodeStruct station in _SettingInfo.Stations)
                {
                    if ((string.Compare(station.PlatformId, reservation.Schedule.Value.Station.PlatformId, StringComparison.InvariantCulture) == 0) && 
                        (string.Compare(station.ServiceID, reservation.Schedule.Value.Station.ServiceID, StringComparison.InvariantCulture) == 0))
                    {
                        serviceName = station.Name;
                        break;
                    }
                }
                // The title is the station name, preferring the ChannelSet name, then an
                // underscore, the start date as yyyyMMdd, another underscore and the start time as
                // HHmm. A start at 21:30 ends the title in "_2130".
                StringBuilder title = new StringBuilder();
                title.Append(serviceName);
                title.Append("_");
                title.Append(reservation.Schedule.Value.StartTime.ToString("yyyyMMdd"));
                title.Append("_");
                title.Append(reservation.Schedule.Value.StartTime.ToString("HHmm"));
                recEntry.title = title.ToString();
                recEntry.serviceID = serviceID;
                recEntry.broadcast = mediaType;
                recEntry.repetitionType = 0;
                // Because reservation is passed by ref, the new title, the cleared EventID and
                // summary, and the TIME origin all flow back into the caller's array element.
                ScheduleNodeStruct schedule = reservation.Schedule.Value;
                schedule.Program.Title = recEntry.title;
                schedule.EventID = null;
                schedule.Program.Summary = null;
                reservation.Schedule = schedule;
                reservation.Origin = (int)EnumReservationOriginType.ReservationOriginType_TIME;
                //タイマー予約の自動削除有無  有の場合、日数
                recEntry.retentionPeriod = GetAutoDeleteModeInfo();
                recEntry.qualityMode = GetQualityMode();
                recEntry.onlyQVGA = false;
                recEntry.autoDelType = ContentAutoDelType.E_HDDAUTO;
                //录像模式
                try
                {
                    error = IFWrapperManager.IFWrapperManagerInstance.ReservationIFWrapperInstance.RegistTimerRec(true, recEntry, out recID);
                    // When registration returns this particular error code, the same entry is
                    // tried once more with SD_AUTOPAT_MODE quality, and the second call's result
                    // is final.
                    if (-2130575049 == (int)error)
                    {
                        recEntry.qualityMode = QualityMode.SD_AUTOPAT_MODE;
                        error = IFWrapperManager.IFWrapperManagerInstance.ReservationIFWrapperInstance.RegistTimerRec(true, recEntry, out recID);
                    }
                }
                catch (Exception ex)
                {
                    ReleaseTrace.Output("iCommand----------_timerRecDBAccess.RegistTimerRec error, error info : {0}", ex.ToString());
                }

                // Logged whether or not registration succeeded.
                WriteReservationLog(recEntry, reservation);
            }
            else//in_time
            {
                recEntry.recType = RecType.E_EVENT;
                recEntry.broadcast = mediaType;
                recEntry.serviceID = serviceID;
                recEntry.eventID = eventID;
                // The EPG title is preferred, with the requested programme title as the fallback.
                recEntry.title = (!string.IsNullOrEmpty(result.Title)) ? result.Title : reservation.Schedule.Value.Program.Title;
                //自動削除有無  有の場合、日数
                recEntry.retentionPeriod = GetAutoDeleteModeInfo();
                recEntry.qualityMode = GetQualityMode();
                recEntry.onlyQVGA = false;
                recEntry.autoDelType = ContentAutoDelType.E_HDDAUTO;

                try
                {
                    error = IFWrapperManager.IFWrapperManagerInstance.ReservationIFWrapperInstance.RegistTimerRec(true, recEntry, out recID);
                    if (-2130575049 == (int)error)
                    {
                        recEntry.qualityMode = QualityMode.SD_AUTOPAT_MODE;
                        error = IFWrapperManager.IFWrapperManagerInstance.ReservationIFWrapperInstance.RegistTimerRec(true, recEntry, out recID);
                    }
                }
                catch (Exception ex)
                {
                    ReleaseTrace.Output("iCommand----------_timerRecDBAccess.RegistTimerRec error, error info : {0}", ex.ToString());
                   
                }
                WriteReservationLog(recEntry, reservation);
            }
            return error;
        }

        //=====================
        /// <summary>
        /// reservation reservation log
        /// </summary>
        ///<param name="recEntry">
        /// reservation entry
        /// </param>
        ///<param name="reservation">
        /// reservation info
        /// </param>
        //=====================
        void WriteReservationLog(TimerRecEntry recEntry, ReservationInfoStruct reservation)
        {
            // Before logging, event reservations take their start and end from the remote
            // schedule, and time-based reservations get eventID 0. Failures while building the log
            // item are traced and ignored.
            if (recEntry.recType == RecType.E_EVENT)
            {
                if (reservation.Schedule.HasValue)
                {
                    ScheduleNodeStruct schedule = reservation.Schedule.Value;
                    recEntry.startDateTime = schedule.StartTime;
                    recEntry.endDateTime = reservation.Schedule.Value.EndTime;
                }
            }
            else if (recEntry.recType == RecType.E_WEEK)
            {
                recEntry.eventID = 0;
            }
            recEntry.repetitionType = 0;
            try
            {
                VpmLogItem_reserveItem vpmLogItem = new VpmLogItem_reserveItem();
                TimerRecItem recItem = new TimerRecItem();
                recItem.entry = recEntry;
                vpmLogItem.SetParameter(enumVpmAppId.TVFUNC, recItem);
            }
            catch(Exception ex)
            {
                ReleaseTrace.Output("iCommand----------Reservation Log" + ex.ToString());
            }
        }

        //=====================
        /// <summary>
        /// addtional value for reservation
        /// </summary>
        ///<returns>
        /// QualityMode
        ///</returns>
        //=====================
        QualityMode GetQualityMode()
        {
            // Uses SD_AUTOPAT_MODE unless AVC recording is reported as supported. In that case the
            // QualityId from the Quality setting selects a mode as listed, and DR_MODE or an
            // unknown ID also gives SD_AUTOPAT_MODE.
            QualityMode qualityMode = QualityMode.SD_AUTOPAT_MODE;
            if (IFWrapperManager.IFWrapperManagerInstance.AVCIFWrapperInstance.IsAVCRecSupported() == ERRORCODE.ERR_OK)
            {
                MyQualityMode recmod = (MyQualityMode)_SettingInfo.Recording.QualityId;
                switch (recmod)
                {
                    case MyQualityMode.DR_MODE:
                        qualityMode = QualityMode.SD_AUTOPAT_MODE;
                        break;
                    case MyQualityMode.HD_HIGH_QUALITY_MODE:
                        qualityMode = QualityMode.HDR_MODE;
                        break;
                    case MyQualityMode.HD_LONGTIME_MODE:
                        qualityMode = QualityMode.HDL_MODE;
                        break;
                    case MyQualityMode.HD_NORMAL_MODE:
                        qualityMode = QualityMode.HDN_MODE;
                        break;
                    case MyQualityMode.SD_LONGTIME_MODE:
                        qualityMode = QualityMode.HDE_MODE;
                        break;
                    default:
                        qualityMode = QualityMode.SD_AUTOPAT_MODE;
                        break;
                }
            }
            return qualityMode;
        }

        //=====================
        /// <summary>
        /// reservation delete time
        /// </summary>
        ///<returns>
        /// TimeSpan
        ///</returns>
        //=====================
        TimeSpan GetAutoDeleteModeInfo()
        {
            string autoDeleteData;
            // Reads AutoDeleteMode as a whole number of days without checking the read's result
            // code.
            SettingManager.SystemSettingInstance.GetSystemSetting("iCommand", "AutoDeleteMode", out autoDeleteData);

            // An empty or unparseable value keeps 28 days, -1 becomes zero days, and "7" gives a
            // seven-day retention period.
            int autoDeleteMode = 28;
            if (!string.IsNullOrEmpty(autoDeleteData))
            {
                try
                {
                    //0 ～ 99
                    autoDeleteMode = Convert.ToInt32(autoDeleteData);
                }
                catch (Exception ex)
                {
                    ReleaseTrace.Output("iCommand----------Convert.ToUInt16 autoDeleteModle error, error info : {0}", ex.ToString());
                }
            }
            //-1（悪天候の残り削除無し時間なしの削除）は０日として登録
            return -1 == autoDeleteMode ? new TimeSpan(0, 0, 0, 0) : new TimeSpan(autoDeleteMode, 0, 0, 0);
        }

        //=====================
        /// <summary>
        /// cancel remote reservation
        /// </summary>
        ///<param name="remoteResID">
        /// remote reservation ID
        /// </param> 
        ///<returns>
        /// ERRORCODE
        ///</returns>
        //=====================
        ERRORCODE CancelTimerRec(UInt64 remoteResID)
        {
            // Looks the pair up by remote ID; when none exists, nothing is cancelled and ERR_OK is
            // returned. Otherwise the reservation's details are read first for the cancel log,
            // then the local timer is cancelled. The pair is removed and the log written only when
            // the cancel succeeds.
            ReleaseTrace.Output("iCommand----------CancelTimerRec is start!");
            ERRORCODE error = ERRORCODE.ERR_OK;
            int entryIndex = FindEntryList(ResStatus.E_Remote, remoteResID);
            TimerRecItem reserverItem = new TimerRecItem();
            if (-1 != entryIndex)
            {
                _timerRecDBAccess.GetTimerRecInfo(_EntryList[entryIndex].LocalResID, out reserverItem);
                error = _timerRecDBAccess.CancelTimerRec(_EntryList[entryIndex].LocalResID);
                if (error == ERRORCODE.ERR_OK)
                {
                    _EntryList.RemoveAt(entryIndex);
                    WriteCancelResLog(reserverItem);
                }
            }
            return error;
        }

        //=====================
        /// <summary>
        /// cancel reservation log
        /// </summary>
        ///<param name="reItem">
        /// reservation item
        /// </param>
        //=====================
        void WriteCancelResLog(TimerRecItem reItem)
        {
            try
            {
                VpmLogItem_reserveItem vpmLogItem = new VpmLogItem_reserveItem();
                vpmLogItem.SetParameter(enumVpmAppId.TVFUNC, reItem);
            }
            catch (Exception ex)
            {
                ReleaseTrace.Output("iCommand----------Reservation Log" + ex.ToString());
            }
        }

        //=====================
        /// <summary>
        /// Obtaining next connection time.
        /// </summary>
        ///<returns>
        /// DateTime - connection time.
        /// </returns> 
        //=====================
        DateTime GetNextCommunicationTime()
        {

            // In interval mode, the next time is _LastCommunicationTime plus Interval seconds, so
            // a run finishing at 10:00 with 1800 gives 10:30.
            DateTime nextTime = DateTime.Now;

            if (_SettingInfo.Access.Type == 0)
            {
                nextTime = _LastCommunicationTime.AddSeconds(_SettingInfo.Access.Interval);

            }
            else
            {
                int lastTimeIndex = -1;

                //現在時刻と最後通設定の時刻の比すると、利用可能の時刻を探す
                for (int i = 0; i < _SettingInfo.Access.Times.Length; i++)
                {
                    if (DateTime.Now < Convert.ToDateTime(_SettingInfo.Access.Times[i]))
                    {
                        lastTimeIndex = i;
                        break;
                    }
                }
                //次回の実行時刻は、一番早く実行時刻を指定します。
                if (-1 != lastTimeIndex)
                {
                    nextTime = Convert.ToDateTime(_SettingInfo.Access.Times[lastTimeIndex]);
                }
                else if(_SettingInfo.Access.Times.Length != 0)
                {
                    // When no entry is ahead, as at 20:00 in that example, the first entry's time
                    // tomorrow is used. With no entries at all, the result stays now.
                    nextTime = Convert.ToDateTime(_SettingInfo.Access.Times[0]).AddDays(1);
                }
            }
            return nextTime;
        }

        //=====================
        /// <summary>
        /// change connection time
        /// </summary>
        ///<param name="connectTime">
        /// connection time
        /// </param> 
        //=====================
        internal void ChangeConnectionTime(DateTime connectTime)
        {
            // Overrides the next poll time directly. The next CheckTime at or after it starts a
            // run, provided syncing is enabled and nothing is running.
            _NextCommunicationTime = connectTime;
        }

        //=====================
        /// <summary>
        /// change service flag
        /// </summary>
        ///<param name="flag">
        /// activation flag
        /// </param> 
        //=====================
        internal void ServiceFlagChanged(string flag)
        {
            // Stores the new flag. Turning syncing on with "1" restarts the schedule from now: one
            // interval ahead in interval mode, or the next listed time in daily-times mode.
            _RemoteCommandTaskRun = flag;
            if (flag.Equals("1"))
            {
                _LastCommunicationTime = DateTime.Now;
                _NextCommunicationTime = GetNextCommunicationTime();
            }
        }
        //=====================
        /// <summary>
        /// got remaining time for next connection
        /// </summary>
        ///<returns>
        /// double :remaining time 
        ///</returns> 
        //=====================
        private double GetRemainSeconds()
        {
            // Returns the seconds until _NextCommunicationTime, negative once it has passed, or
            // double.MinValue when syncing is off. SetWaitableInfo turns both of the latter into a
            // one-minute wake-up.
            double remainTime = 0;
            if (string.Equals(_RemoteCommandTaskRun, "1"))
            {
                TimeSpan span = _NextCommunicationTime - DateTime.Now;
                ReleaseTrace.Output("iCommand----------GetRemainSeconds remainTime = {0}", span.ToString());
                remainTime = span.TotalSeconds;

            }
            else
            {
                remainTime = double.MinValue;
            }
            return remainTime;
        }
        //=====================
        /// <summary>
        /// cheak connecting
        /// </summary>
        ///<returns>
        /// bool
        ///</returns>
        //=====================

        private bool GetConnectingStatus()
        {
            // Reports whether a run is queued or in progress, as tracked by _IsConnecting.
            return _IsConnecting;
        }

        //=====================
        /// <summary>
        /// disponse thread command thread
        /// </summary>
        //=====================

        internal void RemoteCommandReservationThreadDispose()
        {
            // Disposes the worker queue and clears the field, so a later RunThread builds a new
            // queue.
            if (_ConnectTaskThread != null)
            {
                _ConnectTaskThread.Dispose();
                _ConnectTaskThread = null;
            }
        }
    }
}
