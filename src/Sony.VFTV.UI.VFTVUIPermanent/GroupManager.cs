/*
 * Hosts a framework service that receives module events through SendMsg and routes them to auto
 * and remote-command reservation objects, EPG update timers, the shared thumbnail buffer,
 * recommendation refreshes and export-drive refreshes. Messages go back to the framework through
 * whatever is subscribed to SendMsgEvent. The constructor starts a background thread that queries
 * AVC recording support, waits five seconds and then pre-fetches QVGA thumbnails. Order matters:
 * the REG_NOTIFYEVENT initialize step creates the reservation objects that later reservation
 * events use, POSTINIT starts the refresh timers, and RELEASE stops the pre-fetch thread and
 * disposes the reservations. bAutoFlag, bIsAutoUpdate_TimerUse and epgUpdateTimer link the tune
 * events to the two-phase EPG update.
 */
using System;
using System.Collections.Generic;
using Sony.VFTV.Framework;
using Sony.VFTV.Common;
using Sony.VFTV.AppLib;
using Sony.VFTV.VEPDefinition;
using Sony.VFTV.AppDB;
using Sony.VFTV.UI.BrowserDefinition;
using System.Threading;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Sony.VFTV.UI.BrowserManager;
using Sony.VFTV.UI.VFTVUIInterfaceManager;
using Sony.VFTV.UI.Common;

namespace Sony.VFTV.UI.VFTVUIPermanent
{
    /// <summary>
    /// One instance receives every event listed in RegisterNotifyEvent, plus the framework
    /// initialize and reserve events, and answers through the SendMsg return code and outVar.
    /// </summary>
    public class GroupManager : IUIFrameworkService, IDisposable
    {
        #region[变量定义]
        /// <summary>
        /// Stays null until the REG_NOTIFYEVENT initialize step, so the RESERVE and AVCEVENT paths
        /// check for null before using it.
        /// </summary>
        private RemoteCommandReservation _RemoteCommandReservation;
        /// <summary>
        /// Also created only in the REG_NOTIFYEVENT step. The AutoReserve and RELEASE paths use it
        /// without a null check, so those events need that step to have run first.
        /// </summary>
        private AutoReservation _AutoReservation;
        /// <summary>
        /// Holds the same thread object as initAVC, so the RELEASE step can abort the thumbnail
        /// pre-fetch while it is still running.
        /// </summary>
        private System.Threading.Thread _GetThumbNailThread;
        /// <summary>
        /// Taken once when the instance is built. GetThumbNail does nothing when it is null.
        /// </summary>
        private IDBWrapper _IDBWrapper = AppLib.AppManager.GetAppDBWrapper();
        private List<Sony.VFTV.VEPDefinition.IVideoItem> videoItemList = new List<Sony.VFTV.VEPDefinition.IVideoItem>();
        private List<string> strHeaderList = new List<string>();
        private List<int> strIndexList = new List<int>();
        /// <summary>
        /// File paths from the QVGA search. GetThumbNail clears and refills it, and
        /// GetThumbNailList reads it on the same background thread.
        /// </summary>
        private List<string> strFilePath = new List<string>();
        /// <summary>
        /// Static, so thumbnail-buffer event handling is serialized across all instances, not only
        /// within this one.
        /// </summary>
        private static object _Lock = new object();
        /// <summary>
        /// Drives the periodic recommendation and evaluation refresh in timer_Tick. It is started
        /// at POSTINIT and stopped at POSTFINI.
        /// </summary>
        private System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
        /// <summary>
        /// Polls once a minute until recommendations become usable, then stops itself in
        /// Osusume_Timer_Tick.
        /// </summary>
        private System.Windows.Forms.Timer osusumeTimer = new System.Windows.Forms.Timer();
        /// <summary>
        /// Set to true only after GetThumbNailList gets through its whole loop.
        /// InitAVCSupportedValue checks it so the pre-fetch does not run again once it has
        /// completed.
        /// </summary>
        private bool bHasGetThumbNailFlag;

        /// <summary>
        /// Runs InitAVCSupportedValue once, starting in the constructor.
        /// </summary>
        private System.Threading.Thread initAVC; // for AVC 1080p 30fps masterId issue
        #endregion[变量定义]

        /// <summary>
        /// Frees the GDI handle that GetThumbNail_QVGA returns, once GetThumbNailList has checked
        /// that the handle is non-zero.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr ptr);

        #region[Dispose]

        /// <summary>
        /// Uses the usual dispose pattern: it calls the virtual overload with true, then tells the
        /// GC that no finalizer run is needed.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// An overridable hook. flag is true when it is reached from Dispose() rather than from a
        /// finalizer.
        /// </summary>
        protected virtual void Dispose(bool flag)
        {
        }
        #endregion[Dispose]

        #region[GroupManager]
        /// <summary>
        /// Marks the DB load-date result as true, then returns at once. The thumbnail pre-fetch
        /// runs on its own thread, at the same time as the incoming SendMsg calls.
        /// </summary>
        public GroupManager()
        {
            ManagerBuilder.ManagerBuilderInstance.SettingManagerInstance.SetDBLoadDateResult(true);

            // For AVC issue
            initAVC = new Thread(new ThreadStart(InitAVCSupportedValue));
            // Sharing the reference is what lets the RELEASE step find and abort this thread.
            _GetThumbNailThread = initAVC;
            initAVC.Start();
        }
        #endregion[GroupManager 构造函数]

        #region[线程函数]
        // for AVC 1080p 30fps masterId issue
        private void InitAVCSupportedValue()
        {
            // The return value is discarded here, so only the call's side effect matters to this
            // thread.
            VFTVUIInterfaceManager.IFWrapperManager.IFWrapperManagerInstance.AVCIFWrapperInstance.IsAVCRecSupported();
            // Delays the thumbnail pre-fetch by 5000 ms (five seconds) after the AVC query.
            Thread.Sleep(5000);

            // The flag is read without _Lock. It is only ever set to true, by GetThumbNailList on
            // this same thread.
            if (!bHasGetThumbNailFlag)
            {
                ReleaseTrace.Output("GetThumbNail start...");
                GetThumbNail();
                ReleaseTrace.Output("GetThumbNail end...");
            }
        }
        #endregion[线程函数]

        #region[IUIFrameworkService members]
        /// <summary>
        /// The multicast delegate behind SendMsgEvent. FireSendMsgEvent invokes it.
        /// </summary>
        private Sony.VFTV.Framework.SendMsgEventHandler _SendMsgEventHandler;
        /// <summary>
        /// Dispatches on eventID and then on eventSubID. RET starts as success, and only the
        /// branches that assign it change it. Event IDs that are not handled return
        /// ERR_SYSTEM_CURRENT_STATE_NOT_SUPPORT_OP.
        /// </summary>
        public ERRORCODE SendMsg(EVENT_ID eventID, EVENT_SUBID eventSubID, MODULE_ID senderModuleID, object[] inVar, ref object[] outVar)
        {
            ERRORCODE RET = ERRORCODE.ERR_CALLBACK_RESULT_SUCCEED;
            switch (eventID)
            {
                // Framework lifecycle steps: register notifications, post-init, post-fini and
                // release, plus the module and UI ID queries.
                case EVENT_ID.EVENT_FRAMEWORK_INITIALIZE:
                    switch (eventSubID)
                    {
                        // 不能再Perment初始化数据库了，应统一放在Main中
                        case EVENT_SUBID.EVENT_SUBID_FRAMEWORK_INITIALIZE_REG_NOTIFYEVENT:
                            // Tells the framework which events to forward before the reservation
                            // objects exist. The objects are created here, so later RESERVE and
                            // AutoReserve events can reach them.
                            RegisterNotifyEvent();
                            _RemoteCommandReservation = new RemoteCommandReservation();
                            _AutoReservation = new AutoReservation();
                            break;
                        // 界面启动后，再开启自动更新数据功能（为了提高界面与后台架构集成的性能）
                        case EVENT_SUBID.EVENT_SUBID_FRAMEWORK_INITIALIZEUID_POSTINIT:

                           
                            timer.Tick += new EventHandler(timer_Tick);
                            // 3 * 60 * 60 * 1000 = 10,800,000 ms, so timer_Tick fires every three
                            // hours.
                            timer.Interval = 3 * 60 * 60 * 1000;    // 3h hourly auto update  
                            timer.Start();

                            osusumeTimer.Tick += new EventHandler(Osusume_Timer_Tick);
                            // 60000 ms, which is one poll per minute.
                            osusumeTimer.Interval = 60000;  // Jump detect, in 1min 
                            // The poll starts only when recommendations cannot be used yet. When
                            // they already can, the first refresh comes from the three-hour timer
                            // instead.
                            if (VFTVUIInterfaceManager.IFWrapperManager.IFWrapperManagerInstance.RecommendedIFWrapperInstance.IsRecommendCanUse()!= ERRORCODE.ERR_CALLBACK_RESULT_SUCCEED)
                            {
                                osusumeTimer.Start();
                            }
                            
                            break;
                        case EVENT_SUBID.EVENT_SUBID_FRAMEWORK_INITIALIZE_POSTFINI:
                            // Only the three-hour timer is stopped here; osusumeTimer is left as
                            // it is. Removing a newly built handler works because delegates
                            // compare equal when their target and method match.
                            if (timer.Enabled)
                            {
                                timer.Stop();
                                timer.Tick -= new EventHandler(timer_Tick);
                                
                            }
                            
                            break;
                        // 本模块释放时，需停止自动更新，释放资源，等功能
                        case EVENT_SUBID.EVENT_SUBID_FRAMEWORK_INITIALIZE_RELEASE:
                            // Abort is wrapped so that a failure to stop the pre-fetch thread is
                            // logged and does not prevent the reservation disposal that follows.
                            try
                            {
                                if (_GetThumbNailThread.IsAlive)
                                {
                                    _GetThumbNailThread.Abort();
                                }
                            }
                            catch (Exception ex)
                            {
                                ReleaseTrace.Output("stop GetThumbNail Exception is " + ex.ToString());
                            }

                            _AutoReservation.ReserveDispose();
                            _RemoteCommandReservation.RemoteCommandReservationThreadDispose();
                            break;

                        case EVENT_SUBID.EVENT_SUBID_FRAMEWORK_INITIALIZE_GETMODULE_ID:
                            // Reports this module's identity to the framework through the first
                            // outVar slot, so outVar must have at least one element.
                            outVar[0] = MODULE_ID.MODULE_ID_VFTV_PERMANENT;
                            break;

                        case EVENT_SUBID.EVENT_SUBID_FRAMEWORK_INITIALIZE_GETUI_ID:
                            // Declares a single UI, the initialize UI, as belonging to this
                            // module.
                            Sony.VFTV.Common.UI_ID[] UiList = new Sony.VFTV.Common.UI_ID[1] { Sony.VFTV.Common.UI_ID.UI_ID_VFTV_INITIALIZE };
                            outVar[0] = UiList;
                            break;
                        default:
                            // the remaining initialize steps between release and get module id need no handling
                            if (eventSubID <= EVENT_SUBID.EVENT_SUBID_FRAMEWORK_INITIALIZE_RELEASE
                                || eventSubID >= EVENT_SUBID.EVENT_SUBID_FRAMEWORK_INITIALIZE_GETMODULE_ID)
                            {
                                RET = ERRORCODE.ERR_SYSTEM_CURRENT_STATE_NOT_SUPPORT_OP;
                            }
                            break;
                    }
                    break;
                // The periodic time check. The remote-command check runs whenever that object
                // exists. The auto check also needs the static IsAutoRecEnable switch, which the
                // AutoReserve Creat and Restart states turn on.
                case EVENT_ID.EVENT_FRAMEWORK_RESERVE:
                    if (null != _RemoteCommandReservation)
                    {
                        _RemoteCommandReservation.CheckTime();
                    }

                    if ((true == AutoReservation.IsAutoRecEnable) && (null != _AutoReservation))
                    {
                        _AutoReservation.CheckTime();
                    }
                    break;

                case EVENT_ID.EVENT_APP_TUNE_SERVICE_IND:
                    // Tune start clears bAutoFlag and cancels any pending EPG write-out. This
                    // stops an earlier scheduled NotifyVPMEPGUpdate from firing during the tune,
                    // and an automatic EPG update event received before the tune ends is ignored.
                    if (EVENT_SUBID.EVENT_SUBID_TUNE_SERVICE_IND_START == eventSubID)
                    {
                        bAutoFlag = false;
                        if (epgUpdateTimer != null)
                        {
                            epgUpdateTimer.Stop();
                            epgUpdateTimer.Dispose();
                            epgUpdateTimer = null;
                        }
                    }
                    break;

                case EVENT_ID.EVENT_APP_TUNE_SERVICE_CHNAGED:
                    // Tune end runs a user-mode update only if a tune start came first. Example:
                    // START sets bAutoFlag to false; END calls EPGUpdate(false), which schedules a
                    // 1-minute timer; that timer then calls NotifyVPMEPGUpdate(false). An END
                    // without a START does not update.
                    if (EVENT_SUBID.EVENT_SUBID_TUNE_SERVICE_CHANGED_END == eventSubID)
                    {
                        try
                        {
                            if (false == bAutoFlag)
                            {
                                EPGUpdate(bAutoFlag);
                            }
                        }
                        catch (Exception ex)
                        {
                            ReleaseTrace.Output("VFTVUIPermanent: epgOperation.NotifyVPMEPGUpdate(NotifyVPM.USER) Exception" + ex.ToString());
                        }
                        // Restored even when EPGUpdate threw, so automatic EPG updates resume
                        // after every tune end.
                        bAutoFlag = true;
                    }
                    break;

                case EVENT_ID.EVENT_WINDOW_MESSAGE_INTERUPT:
                    // inVar[6] holds the recording quality. A mode not listed below leaves appKey
                    // at the enum's default value.
                    QualityMode qualityMode = (QualityMode)inVar[6];
                    APPLICATIONKEYEnum appKey = default(APPLICATIONKEYEnum);
                    switch (qualityMode)
                    {
                        case QualityMode.QUALITY_HIGHEST:
                            appKey = APPLICATIONKEYEnum.REC_QUALITY_HIGHEST;
                            break;
                        case QualityMode.QUALITY_HIGH:
                            appKey = APPLICATIONKEYEnum.REC_QUALITY_HIGH;
                            break;
                        case QualityMode.QUALITY_STANDARD:
                            appKey = APPLICATIONKEYEnum.REC_QUALITY_STANDARD;
                            break;
                        case QualityMode.QUALITY_LOW:
                            appKey = APPLICATIONKEYEnum.REC_QUALITY_LOW;
                            break;
                        case QualityMode.QUALITY_LONG:
                            appKey = APPLICATIONKEYEnum.REC_QUALITY_LONG;
                            break;
                        case QualityMode.QUALITY_LONGEST:
                            appKey = APPLICATIONKEYEnum.REC_QUALITY_LONGEST;
                            break;
                    }

                    // The start notification counts the chosen quality key. The end notification
                    // counts either the success key or the failing error code itself.
                    if (EVENT_SUBID.EVENT_SUBID_REC_START_NOTIFY == eventSubID)
                    {
                        WriteNinja(appKey, CommonCustomEnum.Custom, 1);
                    }
                    else if (EVENT_SUBID.EVENT_SUBID_REC_END_NOTIFY == eventSubID)
                    {
                        // inVar[5] must hold a boxed uint. Any other boxed type makes this
                        // unboxing throw out of SendMsg.
                        ERRORCODE recResult = (ERRORCODE)(uint)inVar[5];
                        if (ErrorcodeHelper.SUCCEEDED(recResult))
                        {
                            WriteNinja(APPLICATIONKEYEnum.REC_RESULT_SUCCEEDED, CommonCustomEnum.Custom, 1);
                        }
                        else
                        {
                            // The numeric error code is reused directly as the application key.
                            WriteNinja((APPLICATIONKEYEnum)recResult, CommonCustomEnum.Custom, 1);
                        }
                    }
                    break;

                case EVENT_ID.EVENT_APP_TUNE_SERVICE_ENTERSTANDBY:
                    // The standby result is whatever inVar[3] carries, which also has to be a
                    // boxed uint.
                    RET = (ERRORCODE)(uint)inVar[3];
                    break;

                // These events are registered, but they are acknowledged with success and nothing
                // else happens.
                case EVENT_ID.EVENT_APP_DATABASE_FINISH_INIT:
                case EVENT_ID.EVENT_APP_DATABASE_DVB_UPDATE:
                    break;

                case EVENT_ID.EVENT_APP_DATABASE_EPG_UPDATE:
                    ReleaseTrace.FrameWorkCSTrace.NormalTrace("case EVENT_ID.EVENT_APP_DATABASE_EPG_UPDATE:(Receive)");
                    // Set on every EPG update event and cleared in EPGUpdate_WriteFilePart once
                    // the write-out notification has gone out.
                    NeedAutoRec = true;
                    try
                    {
                        // Automatic updates run only outside a tune start/end window, because tune
                        // start clears bAutoFlag.
                        if (true == bAutoFlag)
                        {
                            EPGUpdate(bAutoFlag);
                        }
                    }
                    catch (Exception ex)
                    {
                        ReleaseTrace.Output("VFTVUIPermanent: epgOperation.NotifyVPMEPGUpdate(NotifyVPM.AUTO) Exception" + ex.ToString());
                    }

                    break;

                case EVENT_ID.EVENT_APP_SETTING_CHANGE:
                    RET = ERRORCODE.ERR_CALLBACK_RESULT_SUCCEED;
                    // Only a change of the parental setting to premium filtering leads to pruning
                    // of the thumbnail buffer.
                    if (true == IsParentalChanged(eventSubID, senderModuleID, inVar, ref outVar))
                    {
                        RET = SettingParentalChanged();
                    }
                    break;

                case EVENT_ID.EVENT_APP_AVCEVENT:
                    // inVar[2] is expected to be an object array: element 0 holds the change kind,
                    // and for a session-info change element 1 holds a string. Any other shape
                    // skips the event.
                    object[] iCommandChange = inVar[2] as object[];
                    if (iCommandChange != null)
                    {
                        switch ((EVENT_PARAM_UI_ICOMMAND_CHANGE)iCommandChange[0])
                        {
                            case EVENT_PARAM_UI_ICOMMAND_CHANGE.EVENT_PARAM_UI_ICOMMAND_GET_SESSION_INFO_CHANGE:
                                if (null != _RemoteCommandReservation)
                                {
                                    _RemoteCommandReservation.ServiceFlagChanged((string)iCommandChange[1]);
                                }
                                break;
                            case EVENT_PARAM_UI_ICOMMAND_CHANGE.EVENT_PARAM_UI_ICOMMAND_GET_SESSION_INFO_RESULT:
                                if (null != _RemoteCommandReservation)
                                {
                                    _RemoteCommandReservation.GetSyncData();
                                    // Records the current local time as the connection time once
                                    // the synced data has been fetched.
                                    _RemoteCommandReservation.ChangeConnectionTime(DateTime.Now);
                                }
                                break;
                        }
                    }
                    break;

                case EVENT_ID.EVENT_APP_AutoReserve:
                    // inVar[2] carries the requested thread state. The XML data is reloaded before
                    // every state change, including suspend and resume.
                    AutoReservation.ReserveThreadEnum ReserveThread = (AutoReservation.ReserveThreadEnum)inVar[2];
                    ReleaseTrace.Output("AutoReservation.AutoReserveThread.state--->" + ReserveThread);
                    _AutoReservation.GetXmlData();
                    switch (ReserveThread)
                    {
                        case AutoReservation.ReserveThreadEnum.Reserve_Creat:
                            // Creat turns on the static switch that the RESERVE path checks, then
                            // starts a NORMAL reservation thread.
                            AutoReservation.IsAutoRecEnable = true;
                            _AutoReservation.createAutoReserveThread(AutoReservation.CreatThreadType.NORMAL);
                            break;
                        case AutoReservation.ReserveThreadEnum.Reserve_Destroy:
                            // Destroy turns the switch off, so later RESERVE events skip the auto
                            // check.
                            AutoReservation.IsAutoRecEnable = false;
                            AutoReservation.XmlFile.setCompareDeleteHistory(false);
                            _AutoReservation.ReserveDispose();
                            break;
                        case AutoReservation.ReserveThreadEnum.Reserve_Suspend:
                            _AutoReservation.ReserveFlagSuspend();
                            break;
                        case AutoReservation.ReserveThreadEnum.Reserve_Resume:
                            _AutoReservation.ReserveResume();
                            break;

                        // Restart works like Destroy followed by Creat, with the keyword history
                        // also cleared in between.
                        case AutoReservation.ReserveThreadEnum.Reserve_Restart:
                            AutoReservation.IsAutoRecEnable = true;
                            VFTVUIInterfaceManager.IFWrapperManager.IFWrapperManagerInstance.ReservationIFWrapperInstance.DeleteKeywordHistory();
                            AutoReservation.XmlFile.setCompareDeleteHistory(false);
                            _AutoReservation.ReserveDispose();
                            _AutoReservation.createAutoReserveThread(AutoReservation.CreatThreadType.NORMAL);
                            break;
                        // Differs from Restart in setting the compare-delete-history flag to true
                        // and in starting CreateDeleteAndRecThread. It leaves IsAutoRecEnable as
                        // it was.
                        case AutoReservation.ReserveThreadEnum.Reserve_EPGUpdate_Start:
                            VFTVUIInterfaceManager.IFWrapperManager.IFWrapperManagerInstance.ReservationIFWrapperInstance.DeleteKeywordHistory();
                            AutoReservation.XmlFile.setCompareDeleteHistory(true);
                            _AutoReservation.ReserveDispose();
                            _AutoReservation.CreateDeleteAndRecThread();
                            break;
                    }
                    break;
                case EVENT_ID.EVENT_APP_MODULE_GET_THUMBNAILBUFFER_START:
                    // All thumbnail-buffer notifications are handled under the static lock, so
                    // buffer removals and the DB-load flag update never interleave.
                    lock (_Lock)
                    {
                        if (EVENT_SUBID.EVENT_SUBID_ACQUIRE_NOTIFY == eventSubID)
                        {
                            if ((!bHasGetThumbNailFlag) && EnumContentType.Video.Equals(inVar[0])
                                && EnumEventType.Viewing_Impression.Equals(inVar[1]))
                            {
                            }
                        }
                        //OTV delete cached thumbnail until new OTV come
                        else if (EVENT_SUBID.EVENT_SUBID_LOCATION_CHANGE == eventSubID
                                    && EnumEventType.New_Updated_ContentInfo.Equals(inVar[2]))
                        {
                            // inVar[0] is the content file name, and inVar[1] must convert to an
                            // int. The cached thumbnail is dropped only when
                            // IsSelectedContentOdekake reports true for that file.
                            string thumbfile = inVar[0].ToString();
                            string thumbnailSrc = Convert.ToInt32(inVar[1]).ToString();
                            if (ManagerBuilder.ManagerBuilderInstance.ContentInfoManagerTwoFtInstance.IsSelectedContentOdekake(thumbfile))
                            {
                                ThumbnailBuffer.RemoveFromBuffer(thumbfile);
                            }
                        }

                        //Setting DBLoadData flag

                        if (EnumEventType.DBChanged_Event_Notify.Equals(inVar[1]))
                        {
                            // This check runs for every sub-ID of this event. If inVar[2] is not a
                            // boxed int, the empty catch leaves the change type at 0 before the DB
                            // load-date result is set to false, the opposite of the constructor's
                            // true.
                            int dbChangeType = 0;
                            try
                            {
                                dbChangeType = (int)inVar[2];
                            }
                            catch { }
                            // inVar[2]-->changeType
                            ManagerBuilder.ManagerBuilderInstance.SettingManagerInstance.SetDBLoadDateResult(false, dbChangeType);
                        }
                    }
                    break;
                case EVENT_ID.EVENT_APP_MODULE_REC_UPDATE:
                    // Reservation information is notified.
                    VFTVUIInterfaceManager.IFWrapperManager.IFWrapperManagerInstance.ReservationIFWrapperInstance.UpdateDataHandle += new UpdateAllDateHandle(NotifyGetRECComplate);

                    // inVar[1] must be a boxed ulong and inVar[0] a DTVAPP_DATABASE_CHANGE_TYPE,
                    // or the casts throw.
                    RecUpdateParameterClass obj = new RecUpdateParameterClass((ulong)inVar[1], (DTVAPP_DATABASE_CHANGE_TYPE)inVar[0]);
                    VFTVUIInterfaceManager.IFWrapperManager.IFWrapperManagerInstance.ReservationIFWrapperInstance.UpdateAllData(obj);
                    break;
                case EVENT_ID.EVENT_APP_EXPORTER_SENDMESSAGE:
                    {
                        if (IsUIContentsExplorerLunched()) // contentExporter running, don't response event
                        {
                            // This break leaves the switch, so no folder reload happens while the
                            // contents explorer is loaded.
                            break;
                        }
                        ManagerBuilder.ManagerBuilderInstance.FolderTreeManagerTwoFtInstance.LoadSeriesFolderInfo();
                    }
                    break;

                case EVENT_ID.EVENT_APP_EXPORTER_SENDMESSAGE2:
                    {
                        if (IsUIContentsExplorerLunched()) // contentExporter running, don't response event
                        {
                            break;
                        }
                        // The distributor's return code is ignored, so this event always answers
                        // with success.
                        MSExportDriverInfoSubEventDistribute(eventSubID, senderModuleID, inVar, ref outVar);
                    }
                    break;

                case EVENT_ID.EVENT_APP_CONTENT_DIRECTORY_CHANGE:
                case EVENT_ID.EVENT_APP_VIEW_CHANGE:
                case EVENT_ID.EVENT_APP_INDEPENDENT_VIEW_CHANGE:
                    // Answered as not supported, the same as the default branch.
                    RET = ERRORCODE.ERR_SYSTEM_CURRENT_STATE_NOT_SUPPORT_OP;
                    break;

                default:
                    RET = ERRORCODE.ERR_SYSTEM_CURRENT_STATE_NOT_SUPPORT_OP;
                    break;
            }
            return RET;
        }

        /// <summary>
        /// Adds count to the usage counter kept under appKey through NinjaFeatureWrapper.
        /// </summary>
        private void WriteNinja(APPLICATIONKEYEnum appKey, CommonCustomEnum common, int count)
        {
            NinjaFeatureWrapper.IncreaseApplicationCount(appKey, common, count);
        }

        /// <summary>
        /// Prunes the thumbnail buffer only while the contents explorer UI is not loaded, and
        /// always reports success.
        /// </summary>
        private ERRORCODE SettingParentalChanged()
        {
            ERRORCODE ret = ERRORCODE.ERR_CALLBACK_RESULT_SUCCEED;
            if (!IsBrowserOpend())
            {
                ChangeThumbnailBuffer();
            }
            return ret;
        }

        /// <summary>
        /// Only the inVar element whose index equals the SETTING_ITEM_PARENTAL_SETTING value is
        /// examined. If inVar is shorter than that, the result is false. That element must be a
        /// boxed ulong, or the cast throws out of SendMsg.
        /// </summary>
        private bool IsParentalChanged(Sony.VFTV.Common.EVENT_SUBID eventSubID, Sony.VFTV.Common.MODULE_ID senderModuleID, object[] inVar, ref object[] outVar)
        {
            bool flag = false;
            ReleaseTrace.Output("Perment: EVENT_ID.EVENT_APP_SETTING_CHANGE");
            if (null == inVar)
            {
                ReleaseTrace.Output("Perment: null == inVar");
                return flag;
            }
            for (int i = 0; i < inVar.Length; i++)
            {
                if (i == (int)SettingItem.SETTING_ITEM_PARENTAL_SETTING)
                {
                    if ((ulong)ParentalRateSettingValue.PARENTALRATE_VALUE_PREMIUM_FILTERING_ENABLED == (ulong)inVar[i])
                    {
                        flag = true;
                    }
                }
            }
            return flag;
        }

        /// <summary>
        /// Asks the framework, through this module's own subscribers, whether the contents explorer
        /// is loaded. With no subscriber, outVar[0] stays null and the result is false. A non-bool
        /// reply is logged and also gives false.
        /// </summary>
        private bool IsBrowserOpend()
        {
            bool _isOpend = false;
            object[] inVar = new object[1];
            object[] outVar = new object[1];
            inVar[0] = UI_ID.UI_ID_UICONTENTSEXPLORER;
            FireSendMsgEvent(EVENT_ID.EVENT_FRAMEWORK_ISLOADED, EVENT_SUBID.NULL, inVar, ref outVar);
            if (null != outVar[0])
            {
                try
                {
                    bool isLoaded = (bool)outVar[0];
                    if (true == isLoaded)
                    {
                        ReleaseTrace.Output("Browser: UI_ID_UICONTENTSEXPLORER has opened....");
                        _isOpend = true;
                        return _isOpend;
                    }
                }
                catch (Exception ex)
                {
                    ReleaseTrace.Output("Browser: convert object to bool Exception..." + ex.ToString());
                }
            }
            return _isOpend;
        }

        //清除PermantUI buffer 中的内存
        private void ChangeThumbnailBuffer()
        {
            // Removes every buffered thumbnail for which GetPrentalRates returns true. Other
            // entries stay cached.
            foreach (string fileName in ThumbnailBuffer.GetBufferKeys())
            {
                if (ManagerBuilder.ManagerBuilderInstance.ContentInfoManagerTwoFtInstance.GetPrentalRates(fileName))
                {
                    ThumbnailBuffer.RemoveFromBuffer(fileName);
                }
            }
        }
        /// <summary>
        /// The pending timer for the EPG write-out phase. It is null when nothing is pending.
        /// EPGUpdate replaces it, and tune start and the timer's own tick clear it.
        /// </summary>
        private System.Windows.Forms.Timer epgUpdateTimer;

        /// <summary>
        /// Guarded by lockAutoRec through NeedAutoRec, because it is set from SendMsg and cleared
        /// from the timer tick.
        /// </summary>
        private bool bNeedAutoRec = false;
        private object lockAutoRec = new object();
        private bool NeedAutoRec
        {
            get
            {
                bool tmpValue;
                lock (lockAutoRec)
                {
                    tmpValue = bNeedAutoRec;
                }
                return tmpValue;
            }
            set
            {
                lock (lockAutoRec)
                {
                    bNeedAutoRec = value;
                }
            }
        }
       
        /// <summary>
        /// True except between a tune start and the following tune end. It picks the automatic or
        /// the user update path.
        /// </summary>
        private bool bAutoFlag = true;
        /// <summary>
        /// The mode of the pending write-out. False means a user update is pending, and automatic
        /// requests are ignored until its tick resets the flag to true.
        /// </summary>
        private bool bIsAutoUpdate_TimerUse = true;
        /// <summary>
        /// Works in two phases: it refreshes EPG data for the cable source at once, then schedules
        /// NotifyVPMEPGUpdate through epgUpdateTimer. Example: an automatic call waits 5 * 60 *
        /// 1000 = 300,000 ms; a user call waits 60,000 ms.
        /// </summary>
        public void EPGUpdate(bool isAutoUpdate)
        {
            ReleaseTrace.FrameWorkCSTrace.NormalTrace("[Start]public void EPGUpdate(bool " + isAutoUpdate.ToString() + ")");

            // While a user update is pending, an automatic request returns before any refresh or
            // rescheduling, so it cannot turn the pending write-out back into an automatic one.
            if (false == bIsAutoUpdate_TimerUse)
            {//if user update on EpgPresetting,pleas cancel Auto--->update
                if (true == isAutoUpdate)
                {
                    return;
                }
            }
            bIsAutoUpdate_TimerUse = isAutoUpdate;

            ReleaseTrace.FrameWorkCSTrace.NormalTrace("[Start]public void EPGUpdate_UpdateUIPart)");
            VFTVUIInterfaceManager.IFWrapperManager.IFWrapperManagerInstance.RecommendedIFWrapperInstance.UpdateEPGData(Sony.VFTV.AppLib.TunerSource.SOURCE_CABLE);
            ReleaseTrace.FrameWorkCSTrace.NormalTrace("[End]public void EPGUpdate_UpdateUIPart)");
            // Cancels the previous timer so that only one write-out is ever pending. Each call
            // restarts the delay: automatic calls at 0 and 4 minutes lead to one write-out at 9
            // minutes.
            if (epgUpdateTimer != null)
            {
                epgUpdateTimer.Stop();
                epgUpdateTimer.Dispose();
                epgUpdateTimer = null;
            }
            //新建触发器
            if (epgUpdateTimer == null)
            {
                // A new timer per call, which its own tick disposes, so it fires at most once.
                epgUpdateTimer = new System.Windows.Forms.Timer();
                epgUpdateTimer.Tick += new EventHandler(EPGUpdate_WriteFilePart);
                if (bIsAutoUpdate_TimerUse)
                {
                    epgUpdateTimer.Interval = 5 * 60 * 1000;
                    ReleaseTrace.FrameWorkCSTrace.NormalTrace("[Start]epgUpdateTimer.Interval = (5 * 60 * 1000);");
                }
                else
                {
                    epgUpdateTimer.Interval = 1 * 60 * 1000;
                    ReleaseTrace.FrameWorkCSTrace.NormalTrace("[Start]epgUpdateTimer.Interval = (60 * 1000);");
                }
                epgUpdateTimer.Start();
            }
            ReleaseTrace.FrameWorkCSTrace.NormalTrace("[End]public void EPGUpdate(bool " + isAutoUpdate.ToString() + ")");
        }
        /// <summary>
        /// Runs once per scheduled update. It disposes its own timer, reads the mode that was
        /// scheduled, then resets the mode to automatic so that later automatic requests are
        /// accepted again.
        /// </summary>
        private void EPGUpdate_WriteFilePart(object sender, EventArgs e)
        {
            ReleaseTrace.FrameWorkCSTrace.NormalTrace("[Start]public void EPGUpdate_WriteFilePart)");
            bool isAutoUpdate=bIsAutoUpdate_TimerUse;
            bIsAutoUpdate_TimerUse = true;
            if (epgUpdateTimer != null)
            {
                epgUpdateTimer.Stop();
                epgUpdateTimer.Dispose();
                epgUpdateTimer = null;
            }

            // The scheduled mode decides the argument: false for a user update and true for an
            // automatic one.
            if (false == isAutoUpdate)
            {
                VFTVUIInterfaceManager.IFWrapperManager.IFWrapperManagerInstance.VpmIFWrapperInstance.NotifyVPMEPGUpdate(false);
                ReleaseTrace.FrameWorkCSTrace.NormalTrace("NotifyVPMEPGUpdate(NotifyVPM.USER);");
            }
            else
            {
                VFTVUIInterfaceManager.IFWrapperManager.IFWrapperManagerInstance.VpmIFWrapperInstance.NotifyVPMEPGUpdate(true);
                ReleaseTrace.FrameWorkCSTrace.NormalTrace("NotifyVPMEPGUpdate(NotifyVPM.AUTO);");
            }
            NeedAutoRec = false;
            #region[强制释放内存]
            //手动强制释放内存
            GC.Collect();
            // Waiting for finalizers between the two collections lets the second pass reclaim
            // objects that the finalizers released.
            GC.WaitForPendingFinalizers();
            GC.Collect();
            #endregion

            ReleaseTrace.FrameWorkCSTrace.NormalTrace("[End]public void EPGUpdate_WriteFilePart)");
        }

        /// <summary>
        /// A one-shot completion handler. It unsubscribes first, so each REC_UPDATE event leads to
        /// one recommendation refresh, called with false.
        /// </summary>
        public void NotifyGetRECComplate(object channel)
        {
            VFTVUIInterfaceManager.IFWrapperManager.IFWrapperManagerInstance.ReservationIFWrapperInstance.UpdateDataHandle -= new UpdateAllDateHandle(NotifyGetRECComplate);
            VFTVUIInterfaceManager.IFWrapperManager.IFWrapperManagerInstance.RecommendedIFWrapperInstance.UpdateRecommendedContents(false);
        }

        /// <summary>
        /// Every three hours it refreshes recommended contents, called with true, then the
        /// evaluation status.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            VFTVUIInterfaceManager.IFWrapperManager.IFWrapperManagerInstance.RecommendedIFWrapperInstance.UpdateRecommendedContents(true);
            VFTVUIInterfaceManager.IFWrapperManager.IFWrapperManagerInstance.VpmIFWrapperInstance.UpdateEvaluationStatus();
        }

        /// <summary>
        /// Each minute it checks whether recommendations are usable. The first time they are, it
        /// stops polling and does the same refresh as timer_Tick.
        /// </summary>
        private void Osusume_Timer_Tick(object sender, EventArgs e)
        {
            if (VFTVUIInterfaceManager.IFWrapperManager.IFWrapperManagerInstance.RecommendedIFWrapperInstance.IsRecommendCanUse() == ERRORCODE.ERR_CALLBACK_RESULT_SUCCEED)
            {
                osusumeTimer.Stop();
                VFTVUIInterfaceManager.IFWrapperManager.IFWrapperManagerInstance.RecommendedIFWrapperInstance.UpdateRecommendedContents(true);
                VFTVUIInterfaceManager.IFWrapperManager.IFWrapperManagerInstance.VpmIFWrapperInstance.UpdateEvaluationStatus();
            }
        }
        #endregion[IUIFrameworkService members]

        #region[接口定义]


        /// <summary>
        /// Sends a message with this module as the sender. With no subscriber it returns
        /// ERR_CALLBACK_RESULT_ERROR. With several subscribers, the multicast call returns the last
        /// one's result.
        /// </summary>
        public ERRORCODE FireSendMsgEvent(EVENT_ID eventID, EVENT_SUBID eventSubID, object[] inVar, ref object[] outVar)
        {
            if (null != _SendMsgEventHandler) { return _SendMsgEventHandler(eventID, eventSubID, MODULE_ID.MODULE_ID_VFTV_PERMANENT, inVar, ref outVar); }
            else { return ERRORCODE.ERR_CALLBACK_RESULT_ERROR; }

        }

        /// <summary>
        /// Synchronized accessors lock on the instance, so concurrent subscribe and unsubscribe
        /// calls cannot lose a handler.
        /// </summary>
        public event SendMsgEventHandler SendMsgEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { _SendMsgEventHandler += value; }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { _SendMsgEventHandler -= value; }
        }
        #endregion[public 函数]
        #region[private 函数]
        /// <summary>
        /// Passes the array of 13 event IDs as the single inVar element, under the
        /// CURRENT_RECIEVENOTIFY sub-ID, so that the framework forwards those events to SendMsg.
        /// </summary>
        private void RegisterNotifyEvent()
        {
            EVENT_ID[] RecieveNotifyMessageList = new EVENT_ID[] { EVENT_ID.EVENT_APP_DATABASE_EPG_UPDATE, EVENT_ID.EVENT_FRAMEWORK_RESERVE, EVENT_ID.EVENT_APP_DATABASE_DVB_UPDATE,
                EVENT_ID.EVENT_APP_EXPORTER_SENDMESSAGE2, EVENT_ID.EVENT_APP_EXPORTER_SENDMESSAGE,EVENT_ID.EVENT_APP_MODULE_GET_THUMBNAILBUFFER_START,
                EVENT_ID.EVENT_APP_MODULE_REC_UPDATE,EVENT_ID.EVENT_APP_TUNE_SERVICE_CHNAGED,EVENT_ID.EVENT_APP_TUNE_SERVICE_IND,EVENT_ID.EVENT_APP_DATABASE_FINISH_INIT,
                EVENT_ID.EVENT_APP_SETTING_CHANGE, EVENT_ID.EVENT_WINDOW_MESSAGE_INTERUPT,EVENT_ID.EVENT_APP_TUNE_SERVICE_ENTERSTANDBY};
            object[] inVar = new object[1] { RecieveNotifyMessageList };
            object[] outVar = new object[0];
            FireSendMsgEvent(EVENT_ID.EVENT_FRAMEWORK_INITIALIZE, EVENT_SUBID.EVENT_SUBID_FRAMEWORK_INITIALIZE_CURRENT_RECIEVENOTIFY, inVar, ref outVar);
        }

        /// <summary>
        /// Runs on the background thread. If the QVGA search fails or finds nothing, strFilePath
        /// keeps its previous contents and no thumbnails are requested. Any exception is logged and
        /// ends the pre-fetch.
        /// </summary>
        private void GetThumbNail()
        {
            if (null != _IDBWrapper)
            {
                try
                {
                    List<VideoItem> itmList = null;
                    int count = 0;
                    ERRORCODE ret = _IDBWrapper.SearchQVGAForThumbnail(ref itmList, ref count);
                    if (ret == ERRORCODE.ERR_CALLBACK_RESULT_SUCCEED && itmList != null && itmList.Count > 0)
                    {
                        strFilePath.Clear();
                        for (int i = 0; i < itmList.Count; i++)
                        {
                            strFilePath.Add(itmList[i].FilePath);
                        }

                        GetThumbNailList();
                    }
                }
                catch (Exception ex)
                {
                    ReleaseTrace.Output("start _GetThumbNailThread Exception..." + ex.ToString());
                }

            }
        }
        /// <summary>
        /// Requests each QVGA thumbnail and deletes the returned handle straight away, so only the
        /// call's side effect is kept. A failed entry is logged and the loop continues. An
        /// exception stops the loop and leaves bHasGetThumbNailFlag false.
        /// </summary>
        private void GetThumbNailList()
        {

            if (strFilePath == null || strFilePath.Count < 1)
            {
                return;
            }
            try
            {
                ContentInfoManagerTwoFt _ContentInfoManagerTwoFt = ManagerBuilder.ManagerBuilderInstance.ContentInfoManagerTwoFtInstance;
                IntPtr ptr;
                foreach (string str in strFilePath)
                {
                    ptr = _ContentInfoManagerTwoFt.GetThumbNail_QVGA(str, null);
                    if (IntPtr.Zero == ptr)
                    {

                        ReleaseTrace.Output("_ContentInfoManagerTwoFt.GetThumbNail failed...");
                    }
                    else
                    {
                        DeleteObject(ptr);
                        ReleaseTrace.Output("_ContentInfoManagerTwoFt.GetThumbNail Success...");
                    }
                }

                ReleaseTrace.Output("GetThumbNailList thread id is " + Thread.CurrentThread.ManagedThreadId.ToString() + "name is " + Thread.CurrentThread.Name);

                bHasGetThumbNailFlag = true;
            }
            catch (Exception ex)
            {
                ReleaseTrace.Output("_ContentInfoManagerTwoFt.GetThumbNail Exception..." + ex.ToString());
            }
        }

        /// <summary>
        /// Sends the query with the static SendMessageEvent rather than through this module's
        /// subscribers, and names the export module as the sender. Any exception, or a null reply,
        /// gives false.
        /// </summary>
        public bool IsUIContentsExplorerLunched()
        {
            bool isLoad = false;
            try
            {
                object[] msgData = new object[1];
                object[] outVar = new object[1];
                msgData[0] = UI_ID.UI_ID_UICONTENTSEXPLORER;
                SendMessageEvent.SendEvent(Sony.VFTV.Common.EVENT_ID.EVENT_FRAMEWORK_ISLOADED, EVENT_SUBID.NULL, MODULE_ID.MODULE_ID_MSEXPORT, msgData, ref outVar);

                if (outVar[0] != null)
                {
                    isLoad = (bool)outVar[0];
                }
            }
            catch (Exception ex)
            {
                ReleaseTrace.FrameWorkCSTrace.NormalTrace("MSExportManager IsUIExporterLunched. " + ex.Message);
            }

            return isLoad;
        }

        /// <summary>
        /// Decides whether every export drive item should be refreshed. Device insert and
        /// check-done events always refresh; media insert and drive change events refresh only for
        /// qualifying media or drives.
        /// </summary>
        private ERRORCODE MSExportDriverInfoSubEventDistribute(EVENT_SUBID eventSubID, MODULE_ID senderModuleID, object[] inVar, ref object[] outVar)
        {
            ERRORCODE RET = (ERRORCODE)int.MaxValue; // 防止无返回值发生
            bool refreshMSFlag = false;
            string path = null;
            switch (eventSubID)
            {
                // device insert
                case EVENT_SUBID.EVENT_SUBID_NOTIFY_MSEXPORT_DEVICE_INSERT:
                case EVENT_SUBID.EVENT_SUBID_NOTIFY_MSEXPORT_DEVICE_CHECKMADEDONE:
                    refreshMSFlag = true;
                    break;
                // media plug in
                case EVENT_SUBID.EVENT_SUBID_NOTIFY_MSEXPORT_MEDIA_INSERT:
                    // Requires at least two inVar entries and reads only the first. The refresh
                    // happens only for USB or card-reader exporter media that carry PVR media.
                    if (null != inVar && 2 <= inVar.Length)
                    {
                        Sony.VFTV.AppLib.MEDIA_TYPE mediaType = (Sony.VFTV.AppLib.MEDIA_TYPE)inVar[0];
                        if (mediaType == Sony.VFTV.AppLib.MEDIA_TYPE.MEDIA_TYPE_EXPORTER_USB_WITH_PVR_MEDIA 
                            || mediaType == Sony.VFTV.AppLib.MEDIA_TYPE.MEDIA_TYPE_EXPORTER_CARDREADER_WITH_PVR_MEDIA)
                        {
                            refreshMSFlag = true;
                        }
                    }
                    break;
                // device change notify
                case EVENT_SUBID.EVENT_SUBID_NOTIFY_MSEXPORT_FDDRIVE_CHANGE:
                    if (null != inVar && 2 <= inVar.Length)
                    {
                        // spDeviceName & spDeviceInsertInformation is same data
                        path = inVar[0] as string;
                        EVENT_APP_EXPORTER_DEVICECHANGE_TYPE type = (EVENT_APP_EXPORTER_DEVICECHANGE_TYPE)inVar[1];
                        if (false == string.IsNullOrEmpty(path) && ManagerBuilder.ManagerBuilderInstance.MSExportManagerInstance.IsMSDriverOrSDDriver(path))
                        {
                            if (type == EVENT_APP_EXPORTER_DEVICECHANGE_TYPE.DEVICEWITH_MSFORMAT_DELETE
                                || type == EVENT_APP_EXPORTER_DEVICECHANGE_TYPE.CARDREADER_DELETE
                                || type == EVENT_APP_EXPORTER_DEVICECHANGE_TYPE.CARDREADER_ADD
                                || type == EVENT_APP_EXPORTER_DEVICECHANGE_TYPE.DEVICEDONE_ADD)
                            {
                                refreshMSFlag = true;
                            }
                        }
                    }
                    break;
                default:
                    break;
            }

            if (refreshMSFlag)
            {
                // At most one full refresh runs per call, however many conditions matched.
                ManagerBuilder.ManagerBuilderInstance.MSExportManagerInstance.RefreshAllDriverItem();
            }

            return RET;
        }
        #endregion
    }

}
