/*
 * Schedules and runs a daily automatic recording pass: it reads candidate programme lists from
 * VideoList, cancels outdated reservations of the automatic record types, registers new timer
 * recordings through the reservation wrapper, and stores the next run time in the shared XML file.
 * CheckTime decides when a pass is due and enqueues it on a below-normal-priority task queue. The
 * queued handler walks each list through ReserveVideoList, which hands each item to
 * reserveRecomend, which checks counts, duplicates and collisions before calling RegistTimerRec.
 * All instances share static state: the task queue, the suspend, running and dispose flags, the
 * XML file and the next run time. The worker polls the suspend and dispose flags only between
 * items, and a pass started by CheckTime may arm a resume timer for the next 2:00 and suspend the
 * machine when it ends.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;

using Sony.VFTV.UI.BrowserDefinition;
using Sony.VFTV.UI.VFTVUIInterfaceManager;
using Sony.VFTV.AppLib;
using Sony.VFTV.Common;
using Sony.VFTV.UI;
using Sony.VFTV.UI.AutoReservation;
using Sony.VFTV.VFTVVPMDefinition;

namespace Sony.VFTV.UI.VFTVUIPermanent
{
    /// <summary>
    /// Every flag, the task queue, the XML file and the next run time are static, so all instances
    /// of this class read and change the same values; only the power manager and the wake-up flag
    /// are per instance.
    /// </summary>
    public class AutoReservation
    {
        #region ReserveThread

        /// <summary>
        /// Passed as the queued command's parameter: EPGUPDARE limits a pass to the first list,
        /// TWOHOUR is what CheckTime sends, and NORMAL is the fallback when the parameter is
        /// missing or cannot be cast.
        /// </summary>
        public enum CreatThreadType
        {
            EPGUPDARE,
            TWOHOUR,
            NORMAL            
        } 

        public enum ReserveThreadEnum
        {
            Reserve_Creat,
            Reserve_Destroy,
            Reserve_Suspend,
            Reserve_Resume,
            Reserve_Restart,
            Reserve_EPGUpdate_Start
        }

        /// <summary>
        /// Hour of day for the daily run; GetNextAutoReserveTime adds it to midnight of today or
        /// tomorrow.
        /// </summary>
        private const int AutoReserveStartTime = 2;

        /// <summary>
        /// reserveRecomend stops registering once the reservation store already holds this many
        /// entries.
        /// </summary>
        private const int AutoReserveMaxCount = 200;

        /// <summary>
        /// While true, ReserveSuspend blocks the worker at its next check; it is set by
        /// ReserveFlagSuspend and cleared by ReserveResume or ReserveDispose.
        /// </summary>
        private static bool _SusPend = false;
        private bool IsSusPend
        {
            get { return _SusPend; }    set { _SusPend = value; }
        }
        /// <summary>
        /// True from the start of a worker handler until it ends or throws; CheckTime schedules a
        /// new pass only while this is false.
        /// </summary>
        private static bool _IsRunning = false;
        private bool IsRunning
        {
            get { return _IsRunning; }       set { _IsRunning = value; }
        }
        /// <summary>
        /// Raised by ReserveDispose only while a pass runs; worker loops return at their next
        /// check, and a newly started handler waits while it stays set.
        /// </summary>
        private static bool _IsDispose = false;
        private bool IsDispose
        {
            get { return _IsDispose; }   set { _IsDispose = value; }
        }

        /// <summary>
        /// Milliseconds to pause before each list, after each successful registration, after each
        /// cancel, and between polls while a dispose is pending.
        /// </summary>
        private const int SleepTime = 2000;

        /// <summary>
        /// Created on demand by either create method; ReserveDispose disposes it and sets it to
        /// null, and the suspend, resume and dispose calls do nothing while it is null.
        /// </summary>
        private static ThreadedTaskQueueBase _ReserveThreadedTask = null;
        private ThreadedTaskQueueBase ReserveThreadedTask
        {
            get { return _ReserveThreadedTask; }
            set { _ReserveThreadedTask = value; }
        }
        /// <summary>
        /// Loaded from the XML file in the constructor.
        /// </summary>
        private static bool _IsAutoRecEnable = false;
        public static bool IsAutoRecEnable { get { return _IsAutoRecEnable; } set { _IsAutoRecEnable = value; } }

        public static AutoReservationXml XmlFile { get { return _XmlFile; } set { _XmlFile = value; } }

        /// <summary>
        /// Shared store for the last reserve date, the delete-history flag and the enjoy-level
        /// settings used by every pass.
        /// </summary>
        private static AutoReservationXml _XmlFile = new AutoReservationXml();

        private DateTime NextAutoReserveTime { get { return _NextAutoReserveTime; } set { _NextAutoReserveTime = value; } }

        /// <summary>
        /// MinValue means no run time is known yet; CheckTime then tries to load it from the XML
        /// file.
        /// </summary>
        private static DateTime _NextAutoReserveTime = DateTime.MinValue;

        #region Variables
        IAppPowerManager _AppPowerManager = AppManager.GetAppPowerManager();

        

        #endregion

        #region IsSystemResumeAutomatic
        /// <summary>
        /// Win32 call that reports whether the system woke automatically rather than through user
        /// activity; the worker suspends again only in that case.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("kernel32.dll")]
        private static extern bool IsSystemResumeAutomatic();
        #endregion



        #region Functions

        #region Initialize

        /// <summary>
        /// Each new instance subscribes to power broadcasts again, so the resume timer is re-armed
        /// on every resume; the callback created here is the one handed to SetResumeTimer.
        /// </summary>
        public AutoReservation()
        {
            IsAutoRecEnable = XmlFile.getIsAllEnable();
             _AppPowerManager.PowerBroadcastEventHandler += new PowerBroadcastEventDelegate(AppPowerManager_PowerBroadcastEventHandler);
            _TimerCallBack = new System.Threading.TimerCallback(TimerCallbackFunction);
        }
        
        #endregion




        /// <summary>
        /// reserveThread end by reserveFlag
        /// </summary>
        public void ReserveFlagSuspend()
        {
            ReleaseTrace.Output("AutoReservation.AutoReserveThread.ReserveFlagSuspend()");

            // Only sets the flag; the worker notices it at its next check between lists, items or
            // reservations.
            if (ReserveThreadedTask == null) return;

            IsSusPend = true;
        }
        /// <summary>
        /// reserveThread end by reserveFlag
        /// </summary>
        private void ReserveSuspend()
        {
            ReleaseTrace.Output("AutoReservation.AutoReserveThread.ReserveSuspend()");
             
            if (ReserveThreadedTask == null) return;

            // Blocks the worker's own thread, polling every 500 ms, until ReserveResume or
            // ReserveDispose clears the flag.
            while (IsSusPend)
            {
                System.Threading.Thread.Sleep(500);
            }
        }


        /// <summary>
        /// reserveThread resume  by reserveFlag
        /// </summary>
        public void ReserveResume()
        {
            ReleaseTrace.Output("AutoReservation.AutoReserveThread.ReserveResume()");

            if (ReserveThreadedTask == null) return;

            IsSusPend = false;
        }


        /// <summary>
        /// reserveThread end by Dispose once over 
        /// </summary>
        public void ReserveDispose()
        {
            ReleaseTrace.Output("AutoReservation.AutoReserveThread.ReserveDispose()");

            if (ReserveThreadedTask == null) return;
            // Clearing the pause first lets a worker stuck in ReserveSuspend leave the loop and
            // reach its IsDispose check.
            IsSusPend = false;

            // With no pass running there is nothing to stop, so the dispose flag is raised only
            // for an active worker.
            if (IsRunning == true)
            {
                IsDispose = true;
            }

            try
            {
                // The finally block clears both flags whether or not Dispose throws, so a later
                // pass does not wait on a stale dispose flag.
                ReserveThreadedTask.Dispose();
                ReserveThreadedTask = null;

            }
            catch (Exception ex)
            {
                ReleaseTrace.Output("ReserveThreadedTask.Dispose:" + ex.ToString());
            }
            finally
            {
                IsRunning = false;
                IsDispose = false;
            }

            ReleaseTrace.Output("AutoReservation--->IsRunning || IsDispose" + IsRunning + IsDispose);

           
        }


        /// <summary>
        /// check te time and  the thread conditions.
        /// </summary>
        internal void CheckTime()
        {
            DateTime dtXml = DateTime.MinValue;
            
            // Acts only when no pass is running; otherwise the call does nothing.
            if (IsRunning == false)//when the thread is disposed
            {
                if (NextAutoReserveTime == DateTime.MinValue)
                {
                    // If the XML read fails the time stays MinValue, so the due test below passes
                    // and a pass starts at once.
                    if (XmlFile.getXmlLastReserveDate(out dtXml))
                    {
                        NextAutoReserveTime = dtXml;
                    }
                }
                else if (NextAutoReserveTime > DateTime.MinValue)
                {
                    // Guards against the clock moving backwards: stored 2:00 on the 10th with now
                    // 23:00 on the 8th gives 23:00 on the 8th < 2:00 on the 9th, so the time is
                    // recomputed to 2:00 on the 9th and saved.
                    if (DateTime.Now < NextAutoReserveTime.AddDays(-1))
                    {
                        NextAutoReserveTime = GetNextAutoReserveTime();
                        XmlFile.setXmlLastReserveDate(NextAutoReserveTime);
                    }
                   
                }

                // Not yet due; the next CheckTime call tests again.
                if (DateTime.Now < NextAutoReserveTime) return;

                // Any previous queue is disposed before the new pass is queued, so the pass runs
                // on a fresh queue.
                ReserveDispose();
                // Tells the worker to consider suspending the machine again once this scheduled
                // pass ends.
                wakeupRecFlag = true;
                createAutoReserveThread(CreatThreadType.TWOHOUR);
            }
        }

        /// <summary>
        /// Set only by CheckTime and cleared by AutoReserveInThread after its wake-up step.
        /// </summary>
        private  bool wakeupRecFlag;
        
        /// <summary>
        /// GetNextAutoReserveTime
        /// </summary>
        public static  DateTime GetNextAutoReserveTime()
        {
            // At 01:30 the result is 02:00 today; at 02:00 or any later hour, e.g. 14:00, it is
            // 02:00 tomorrow, because Hour is 2 or more.
            DateTime currDT = DateTime.Now;
            DateTime nextAutoReserveTime;

            if (currDT.Hour < AutoReserveStartTime)
            {
                nextAutoReserveTime = currDT.Date.AddHours(AutoReserveStartTime);
            }
            else
            {
                // next day 2:00
                nextAutoReserveTime = currDT.Date.AddHours(AutoReserveStartTime + 24);
            }

            return nextAutoReserveTime;
        }



        /// <summary>
        /// Creates the queue if needed and enqueues one command whose handler is
        /// AutoReserveInThread with the given type as its parameter; nothing here stops a second
        /// command from being queued while a pass runs, and exceptions are only logged.
        /// </summary>
        public void createAutoReserveThread(CreatThreadType type)
        {
            try
            {
                ReleaseTrace.Output("AutoReservation.AutoReserveThread.createAutoReserveThread()");

                if (ReserveThreadedTask == null)
                {
                    ReserveThreadedTask = new ThreadedTaskQueueBase(System.Threading.ThreadPriority.BelowNormal);
                }

                ReleaseTrace.Output("AutoReservation--->IsRunning || IsDispose" + IsRunning + IsDispose);

                ThreadCommand command = new ThreadCommand();
                command.Priority = COMMAND_PRIORITY.COMMAND_PRIORITY_UIAPI;
                command.CommandID = THREAD_COMMAND_ID.TIMER_CHECK_COMMAND;
                command.Parameter = type;
                command.Executed += new ThreadCommand.ExecutedThreadEventHandle(AutoReserveInThread);
                ReserveThreadedTask.Enqueue(command);
            }
            catch (Exception ex)
            {
                ReleaseTrace.Output(ex.ToString());
                ReleaseTrace.Output(ex.StackTrace);
            }
        }


        private void AutoReserveInThread(object parameter)
        {
            // IsRunning is raised before waiting, so CheckTime will not queue another pass while
            // this one waits for a pending dispose to clear.
            IsRunning = true;
            while (IsDispose)
            {
                ReleaseTrace.Output("while (IsDispose)" + IsDispose);
                System.Threading.Thread.Sleep(SleepTime);
            }

            ReleaseTrace.Output("AutoReserveInThread Start Thread to begin normal");

            #region GetData

            List<VideoInfo> videoList = null, videoGroupList = null, videoNewList = null;
            VideoList vidList;
            CreatThreadType type;
            bool delFLag = false;
            List<TimerRecItem> items;

            try
            {
                vidList = new VideoList();
                type = CreatThreadType.NORMAL;
                if (parameter != null)
                {
                    try
                    {
                        // A parameter that is not a boxed CreatThreadType throws here and falls
                        // back to NORMAL.
                        type = (CreatThreadType)parameter;
                    }
                    catch
                    {
                        ReleaseTrace.BrowserCSTrace.ErrorOutput("parameter to (CreatThreadType) error");
                        type = CreatThreadType.NORMAL;
                    }
                }

                vidList.GetConditionAll();
               
                vidList.GetReserveVideoList(out videoList, out videoGroupList);
                vidList.GetReserveOtherVideoList(out videoNewList);

                ReleaseTrace.Output("AutoReserveInThread after getting list ");

                // When the XML flag is set, reservations no longer matching the fresh lists are
                // cancelled before any new ones are added, and the flag is cleared so later passes
                // skip this step.
                delFLag = XmlFile.getCompareDeleteHistory();
                if (delFLag)
                {
                    DeleteAndRecItems(videoList, RecType.SD_TIMER_REC_TYPE_RECOM);
                    DeleteOsusume(videoGroupList, videoNewList);
                    XmlFile.setCompareDeleteHistory(false);
                }
                // The reservation snapshot is taken after cancelling and shared by all lists for
                // collision checks; entries registered during this pass are not added to it.
                IFWrapperManager.IFWrapperManagerInstance.ReservationIFWrapperInstance.GetAllReservationItem(out items);
                ReserveVideoList(ref videoList, RecType.SD_TIMER_REC_TYPE_RECOM, true, type, items);
                // An EPGUPDARE pass reserves only the first list; the two group lists are left
                // alone.
                if (type != CreatThreadType.EPGUPDARE)
                {
                    ReserveVideoList(ref videoGroupList, RecType.SD_TIMER_REC_TYPE_RECOM_GROUP, false, type, items);
                    ReserveVideoList(ref videoNewList, RecType.SD_TIMER_REC_TYPE_RECOM_GROUP, true, type, items);
                }
               

                //更新现在时间为Xml保存时间
                NextAutoReserveTime = GetNextAutoReserveTime();
                // Reached only when the pass ends without an exception; after a throw the stored
                // date is left unchanged, so CheckTime treats it as still due.
                XmlFile.setXmlLastReserveDate(NextAutoReserveTime);

                IsRunning = false;
                IsDispose = false; 

                ReleaseTrace.Output("AutoReservation--->IsRunning || IsDispose Thread End normal" + IsRunning + IsDispose);
            }
            catch (Exception ex)
            {
                ReleaseTrace.Output("AutoReservation--->Dispose" + ex.ToString());
                // Only IsRunning is reset here; IsDispose keeps whatever value it had.
                IsRunning = false;
            }

            #endregion

              #region WakeUp
            // Runs even when a dispose or an exception cut the pass short, because those only
            // leave the lists early.
            if (wakeupRecFlag)
            {
                bool isSystemResumeAutomatic = IsSystemResumeAutomatic();
                // The machine is put back to sleep only after an unattended wake and when the app
                // allows suspend; the resume timer for the next 2:00 is armed first.
                if (isSystemResumeAutomatic
                    && AppManager.CanSuspend())
                {
                    SetWaitableInfo();
                    _AppPowerManager.SetSuspend(PowerState.Suspend);
                }
                wakeupRecFlag = false;
            }
            #endregion
        }
        #region Log

        public void OutRecMsg(VideoInfo item, string otherMsg)
        {
        }

        #endregion

        /// <summary>
        /// 全自动录画时，录画一个列表的节目
        /// </summary>
        /// <param name="reserveList">节目列表</param>
        /// <param name="recType">专家录画还是推荐录画</param>
        /// <param name="isExp">是否包含专欢乓欠瑾录画节目</param>
        private void ReserveVideoList(ref List<VideoInfo> reserveList, RecType recType, bool isExp, CreatThreadType type, List<TimerRecItem> items)
        {
            // A null list registers nothing and skips the initial pause.
            if (reserveList == null)
                return;

            // Pauses before each list, then honours a pending suspend and returns at once if a
            // dispose was requested.
            System.Threading.Thread.Sleep(SleepTime);
            if (IsSusPend)
            {
                ReserveSuspend();
            }
            if (IsDispose) return;

            int count = 0;

            string msg = "the reservelist count =";
            ReleaseTrace.Output(msg, reserveList.Count.ToString());

            //如果从Xml获取数据不成功，返回。
            if (recType != RecType.SD_TIMER_REC_TYPE_RECOM && GetXmlData() == false)
            {
                // Only the group record types need the XML data; the plain RECOM list skips this
                // check.
                ReleaseTrace.Output("AutoReservation Read Xml Fail");
                return;
            }

            Sony.VFTV.Common.ERRORCODE err = Sony.VFTV.Common.ERRORCODE.E_SUCCESS;

            int MaxEnjoyitemCount = 0, MaxEnjoyOtherItemCount = 0;
            int enableCount = 0;
            #region 读取欣赏度的值

            // Per-list limits come from the slider setting and are then reduced by the number
            // already registered, as computed in GetEnjoyNeedCount.
            GetOmakaseSettingValue(out MaxEnjoyitemCount, out MaxEnjoyOtherItemCount);
            GetEnjoyNeedCount(ref MaxEnjoyitemCount, ref MaxEnjoyOtherItemCount);
            #endregion

            foreach (VideoInfo item in reserveList)
            {
                #region 区别欣赏度，并计数
                // The plain RECOM list has no limit and no already-registered check here; each of
                // its items goes straight to reserveRecomend.
                if (recType != RecType.SD_TIMER_REC_TYPE_RECOM)
                {
                    if (isExp)
                    {
                        // isExp lists share a combined limit; the other group list uses only the
                        // main limit.
                        enableCount = MaxEnjoyOtherItemCount + MaxEnjoyitemCount;
                    }
                    else
                    {
                        enableCount = MaxEnjoyitemCount;
                    }
                    // Items already registered are skipped without using up a slot.
                    if (HasRecTheItem(item))
                    {
                        OutRecMsg(item, "HasRec -- No rec" + item);
                        ReleaseTrace.Output("!IsReserveJudge(item) || HasRecTheItem(item) continue");
                        continue;
                    }
                    // With enableCount 3, the first three items take counts 1, 2 and 3; the fourth
                    // makes count 4 > 3 and ends the list. With enableCount 0 or less, the first
                    // counted item ends it.
                    if (count <= enableCount) count++;
                    if (count > enableCount) break;
                    OutRecMsg(item, "\t" + item.EnjoyLevel + "\t" + count.ToString());
                }
                #endregion
               
                OutRecMsg(item, "Rec Start");

                err = reserveRecomend(item, recType, items);

                if (err != Sony.VFTV.Common.ERRORCODE.E_SUCCESS)
                {
                    OutRecMsg(item, "Rec -- " + err.ToString());
                    if (recType != RecType.SD_TIMER_REC_TYPE_RECOM)
                    {
                        // A failed registration gives its slot back, so the next item can use it.
                        count--;
                    }
                }

                //当发生预约硬盘容量不足的问题，应当停止预约。
                if((err == Sony.VFTV.Common.ERRORCODE.E_APP_FULL_RESERVE_CAPACITY)
                    || (err == Sony.VFTV.Common.ERRORCODE.E_APP_TIMER_INVALID_ERROR)
                )
                {
                    // The invalid-timer error also ends the list, while E_APP_TIMER_FULL_COUNT
                    // from the entry-count guard does not, so each remaining item fails that guard
                    // in turn.
                    OutRecMsg(item, "Rec -- No Successed E_APP_FULL_RESERVE_CAPACITY");
                    break;
                }
                if (err == Sony.VFTV.Common.ERRORCODE.E_SUCCESS)
                {
                    OutRecMsg(item, "Rec -- OK");
                    // Pauses only after a successful registration.
                    System.Threading.Thread.Sleep(SleepTime);
                }

                // Pause and dispose are checked after every item, so a request takes effect within
                // one registration.
                if (IsSusPend)
                {
                    ReserveSuspend();
                }
                if (IsDispose) return;
            }

        }

        /// <summary>
        /// Leaves both limits unchanged when the count query fails or nothing is registered yet;
        /// otherwise the remaining total is split between the two limits.
        /// </summary>
        private void GetEnjoyNeedCount(ref int maxEnjoyitemCount, ref int maxEnjoyOtherItemCount)
        {
            int osusumeCount = 0;
            Sony.VFTV.Common.ERRORCODE err = IFWrapperManager.IFWrapperManagerInstance.ReservationIFWrapperInstance.GetOsusumeRecCount(out osusumeCount);
            if (err == ERRORCODE.E_SUCCESS && osusumeCount != 0)
            {
                if (maxEnjoyOtherItemCount != 0)
                {
                    // Example: limits 10 and 5 with 3 already registered give all = 12.
                    int all = maxEnjoyitemCount + maxEnjoyOtherItemCount - osusumeCount;
                    
                    // all = 12 gives 8 and 13 / 3 = 4; all = 10 gives 6 and 11 / 3 = 3, with the
                    // shortfall of 1 added below to make 7 and 3.
                    int maxEnjoyitemC = all * 2/3;
                    int maxEnjoyOtherItemC = (all + 1) / 3;
            
                    // Integer division can lose one unit of the total; it is given to the main
                    // limit so the two parts still add up to all.
                    if (maxEnjoyitemC + maxEnjoyOtherItemC < all)
                    {
                        maxEnjoyitemC = maxEnjoyitemC + (all - (maxEnjoyitemC + maxEnjoyOtherItemC));
                    }
                    maxEnjoyitemCount = maxEnjoyitemC;
                    maxEnjoyOtherItemCount = maxEnjoyOtherItemC;
                }
                else
                {
                    // With no "other" limit the whole reduction falls on the main limit; 5 with 7
                    // registered gives -2, so that list registers nothing.
                    maxEnjoyitemCount = maxEnjoyitemCount - osusumeCount;
                }
            }
        }

        #region HasRecTheItem

        private bool HasRecTheItem(VideoInfo item)
        {
            bool retFlag = false;

            // An item with no channel counts as not registered.
            if (item.Channel != null)
            {
                retFlag = IFWrapperManager.IFWrapperManagerInstance.ReservationIFWrapperInstance.HasBeenRegisted(item.BroadCast, (ushort)item.Channel, item.EventID);
                // Only the trace is inside the try; an exception from the lookup above still
                // reaches the caller.
                try
                {
                    ReleaseTrace.Output("HasRecTheItem(item)" + item.BroadCast +","+ item.Channel.Value +"," + item.EventID  );
                }
                catch
                {
                }

            }

            return retFlag;
        }

        #endregion

        #region GetOmakaseSettingValue

        /// <summary>
        /// Maps the slider degree to limits from DicEnjoyLevel; the second limit is filled only
        /// when the "other" check is enabled, and an unrecognised degree leaves both at 0 and
        /// returns false.
        /// </summary>
        private bool GetOmakaseSettingValue(out int MaxEnjoyitemCount, out int MaxEnjoyOtherItemCount)
        {

            bool GetValueOK = false;
            MaxEnjoyitemCount = 0;
            MaxEnjoyOtherItemCount = 0;

            if (XmlFile.IsEnjoyInfo.TempIsSliderMode == EnumVideoDegree.SD_VIDEO_DEGREE_THREE)
            {
                MaxEnjoyitemCount = Dictionaries.DicEnjoyLevel[EnjoyLevel.SD_VIDEO_DEGREE_THREE];

                if (XmlFile.IsEnjoyInfo.TempOtherEnjoyCheckEnable != false)
                {
                    MaxEnjoyOtherItemCount = Dictionaries.DicEnjoyLevel[EnjoyLevel.SD_VIDEO_DEGREE_ELSE_THREE];
                }
                GetValueOK = true;
            }
            else if (XmlFile.IsEnjoyInfo.TempIsSliderMode == EnumVideoDegree.SD_VIDEO_DEGREE_TWO)
            {
                MaxEnjoyitemCount = Dictionaries.DicEnjoyLevel[EnjoyLevel.SD_VIDEO_DEGREE_TWO];

                if (XmlFile.IsEnjoyInfo.TempOtherEnjoyCheckEnable != false)
                {
                    MaxEnjoyOtherItemCount = Dictionaries.DicEnjoyLevel[EnjoyLevel.SD_VIDEO_DEGREE_ELSE_TWO];

                }
                GetValueOK = true;
            }
            else if (XmlFile.IsEnjoyInfo.TempIsSliderMode == EnumVideoDegree.SD_VIDEO_DEGREE_ONE)
            {
                MaxEnjoyitemCount = Dictionaries.DicEnjoyLevel[EnjoyLevel.SD_VIDEO_DEGREE_ONE];

                if (XmlFile.IsEnjoyInfo.TempOtherEnjoyCheckEnable != false)
                {
                    MaxEnjoyOtherItemCount = Dictionaries.DicEnjoyLevel[EnjoyLevel.SD_VIDEO_DEGREE_ELSE_ONE];

                }
                GetValueOK = true;
            }

            return GetValueOK;
        }

        #endregion




        #region IsReserveJudge

        private bool IsReserveJudge(VideoInfo item)
        {
            if (item.EnjoyLevel == 3)
            {
                return true;
            }

            if (NextAutoReserveTime == DateTime.MinValue)
            {
                NextAutoReserveTime = GetNextAutoReserveTime();
            }

            if (item.StartTime <= NextAutoReserveTime.AddMinutes(2))
            {
                return true;
            }
            return false;
        }
        #endregion



        /// <summary>
        /// 推荐預约
        /// </summary>
        /// <param name="info"></param>
        /// <returns>0 成功其他失败</returns>
        private ERRORCODE reserveRecomend(VideoInfo info, RecType recType, List<TimerRecItem> items)
        {
            // Steps in order: fill the entry, check the total count, reject a duplicate by key,
            // reject a collision with the snapshot, register, log, and write history on success.
            TimerRecEntry timerRecEntry = new TimerRecEntry();
            setTimeRecInfo(info, recType, ref timerRecEntry);

            //Check Collision
            uint count = 0;
            IFWrapperManager.IFWrapperManagerInstance.ReservationIFWrapperInstance.GetCount ( out count );
            // At 200 or more stored entries no registration is attempted, and the error is
            // returned to the caller.
            if (count >= AutoReserveMaxCount)
            {
                return ERRORCODE.E_APP_TIMER_FULL_COUNT;
            }

            string judgeUniqueStr;
            // The key is broadcast:serviceID:eventID, so any stored entry for the same event
            // counts as a duplicate whatever its settings.
            judgeUniqueStr = timerRecEntry.broadcast + ":" + timerRecEntry.serviceID + ":" + timerRecEntry.eventID;
            string judgeUniqueRecStr;
            // This key adds retention days, quality mode and the QVGA flag, so it matches only an
            // entry with the same recording options.
            judgeUniqueRecStr = timerRecEntry.broadcast + ":" + timerRecEntry.serviceID + ":" + timerRecEntry.eventID
                + ":" + timerRecEntry.retentionPeriod.TotalDays.ToString()
                + ":" + timerRecEntry.qualityMode
                + ":" + timerRecEntry.onlyQVGA;
            bool databool = false;
            bool databoolRec = false;

            IFWrapperManager.IFWrapperManagerInstance.ReservationIFWrapperInstance.JudgeDataExist(judgeUniqueStr, out databool);
            if (databool == true)
            {
                //既に登録されている
                return ERRORCODE.E_FAILED;
            }

            IFWrapperManager.IFWrapperManagerInstance.ReservationIFWrapperInstance.JudgeRecDataExist(judgeUniqueRecStr, out databoolRec);
            if (databoolRec == true)
            {
                //既に登録されている
                return ERRORCODE.E_FAILED;
            }


           

            // Checks against the snapshot taken at the start of the pass, not against the live
            // store.
            if (IsSameChannelCollision(timerRecEntry, items))
            {
                //既に登録されている
                return ERRORCODE.E_FAILED;
            }



            ERRORCODE ret = Sony.VFTV.Common.ERRORCODE.E_SUCCESS;

            // Register timerRec to timerRecDB.
            ulong timerRecID = 0;
            ret =  IFWrapperManager.IFWrapperManagerInstance.ReservationIFWrapperInstance.RegistTimerRec(
                true,
                timerRecEntry,
                out timerRecID);
            ReleaseTrace.Output("after RegistTimerRec function ");
            // The log item is built inside its own try, so a logging failure never changes the
            // returned result.
            try
            {
                VpmLogItem_reserveItem logItem = new VpmLogItem_reserveItem();
                AppLib.TimerRecItem put = new AppLib.TimerRecItem();
                put.entry = timerRecEntry;
                logItem.SetParameter(enumVpmAppId.VPM_APP_TIMER, put);
            }
            catch (Exception ex)
            {
                ReleaseTrace.Output("Reservation Log" + ex.ToString());
            }


            if (ret == Sony.VFTV.Common.ERRORCODE.E_SUCCESS)
            {
                // History is written only for a successful registration; any other code is
                // returned unchanged.
                IFWrapperManager.IFWrapperManagerInstance.ReservationIFWrapperInstance.WriteHistory(timerRecEntry);
                return Sony.VFTV.Common.ERRORCODE.E_SUCCESS; // no errror.
            }
            else
            {
                return ret;
            }
        }

        private void setTimeRecInfo(VideoInfo info, RecType recType, ref TimerRecEntry timerRecEntry)
        {
            // Fills the entry from the programme info; the end time is the start plus the
            // duration, and retention is AutoDeleteDay whole days.
            timerRecEntry.isExtendEnable = true;
            timerRecEntry.isEventRelayEnable = true;
            timerRecEntry.retentionPeriod= new TimeSpan(info.AutoDeleteDay, 0, 0, 0); // retention days
            timerRecEntry.qualityMode =info.RecordMode;
            timerRecEntry.onlyQVGA =info.OnlyQVGA;
            timerRecEntry.recType = recType;  
            // Casting a null Channel throws InvalidOperationException, which escapes to the
            // worker's catch and ends the pass.
            timerRecEntry.serviceID = (ushort)info.Channel;// symbol service id
            timerRecEntry.eventID = (ushort)info.EventID;
            timerRecEntry.startDateTime =info.StartTime;
            timerRecEntry.endDateTime = (info.StartTime).Add(info.Duration);
            timerRecEntry.title = info.VideoName;
            timerRecEntry.broadcast = info.BroadCast;

            ReleaseTrace.LowerOutput("AutoReservation.SearchReservation.setTimeRecInfo:" + timerRecEntry.retentionPeriod);
            ReleaseTrace.LowerOutput("AutoReservation.SearchReservation.setTimeRecInfo:" + timerRecEntry.recType);
            ReleaseTrace.LowerOutput("AutoReservation.SearchReservation.setTimeRecInfo:" + timerRecEntry.serviceID);
            ReleaseTrace.LowerOutput("AutoReservation.SearchReservation.setTimeRecInfo:" + timerRecEntry.eventID);
            ReleaseTrace.LowerOutput("AutoReservation.SearchReservation.setTimeRecInfo:" + timerRecEntry.startDateTime);
            ReleaseTrace.LowerOutput("AutoReservation.SearchReservation.setTimeRecInfo:" + timerRecEntry.endDateTime);
            ReleaseTrace.LowerOutput("AutoReservation.SearchReservation.broadcast:" + timerRecEntry.broadcast);
        }

        public static  bool IsSameChannelCollision(TimerRecEntry timerRecEntry, List<TimerRecItem> items)
        {
            // A null list, or any exception while scanning, is reported as no collision.
            try
            {
                if (items != null)
                {
                    for (int i = 0; i < items.Count; i++)
                    {
                        ReleaseTrace.LowerOutput("AutoReservation.SearchReservation.reserveRecomend.List:" + items[i].timerRecID);
                        ReleaseTrace.LowerOutput("AutoReservation.SearchReservation.reserveRecomend.List:" + items[i].entry.serviceID);
                        ReleaseTrace.LowerOutput("AutoReservation.SearchReservation.reserveRecomend.List:" + items[i].entry.eventID);
                        ReleaseTrace.LowerOutput("AutoReservation.SearchReservation.reserveRecomend.List:" + items[i].entry.startDateTime);
                        ReleaseTrace.LowerOutput("AutoReservation.SearchReservation.reserveRecomend.List:" + items[i].entry.endDateTime);
                        // First test: an existing entry for the same event on the same service and
                        // broadcast.
                        if (items[i].entry.eventID == timerRecEntry.eventID
                            && items[i].entry.serviceID == timerRecEntry.serviceID
                            && items[i].entry.broadcast == timerRecEntry.broadcast
                            )
                        {
                            return true;
                        }
                        // Second test, for non-manual existing entries and a non-analog new entry:
                        // both services are mapped through DicChannelTSID using keys such as
                        // "1:101" (broadcast as an int, then service id).
                        if (items[i].entry.recType != RecType.SD_TIMER_REC_TYPE_MANUAL
                            && timerRecEntry.broadcast != TunerSource.TUNER_TYPE_ANALOG
                            )
                        {
                            ushort chan1, chan2;
                            chan1 = chan2 = 0;
                            Dictionaries.DicChannelTSID.TryGetValue(((int)items[i].entry.broadcast).ToString() + ":" + items[i].entry.serviceID.ToString(), out chan1);
                            Dictionaries.DicChannelTSID.TryGetValue(((int)timerRecEntry.broadcast).ToString() + ":" + timerRecEntry.serviceID.ToString(), out chan2);

                            // TryGetValue leaves 0 for a missing key, so the nonzero check stops
                            // two unmapped services from matching each other.
                            if (chan1 == chan2 && chan1 != 0 && items[i].entry.eventID == timerRecEntry.eventID)// event idはチャンネル変更に対応できない。
                            {
                                return true;
                            }
                        }
                        // Third test: on the same service and broadcast, overlapping times decided
                        // by IsReservationCollision count as a collision.
                        if (items[i].entry.serviceID == timerRecEntry.serviceID
                            && items[i].entry.broadcast == timerRecEntry.broadcast
                            )
                        {
                            if (ReservationIFWrapper.IsReservationCollision(items[i].entry, timerRecEntry))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ReleaseTrace.Output("AutoReservation.SearchReservation.reserveRecomend.GetTimerRecList:" + ex.ToString());
                   return false;
            }
            return false;

        }



        /// <summary>
        /// 取消某类型的预约
        /// </summary>
        /// <param name="videoListItems"></param>
        /// <param name="type"></param>
        private void DeleteAndRecItems(List<VideoInfo> videoListItems, RecType type)
        {
            // For each stored reservation of the given type, it looks for a candidate with the
            // same event, service, broadcast, retention, quality and QVGA flag whose reservation
            // starts before now plus 10 minutes.
            List<Sony.VFTV.AppLib.TimerRecItem> tempItems = null;
            try
            {
                IFWrapperManager.IFWrapperManagerInstance.ReservationIFWrapperInstance.GetAllReservationItem(out tempItems);
                if (tempItems != null)
                {
                    foreach (TimerRecItem item in tempItems)
                    {
                        // Pause and dispose are honoured before each reservation; a dispose
                        // returns with the rest unprocessed.
                        if (IsSusPend)
                        {
                            ReserveSuspend();
                        }
                        if (IsDispose) return;
                        
                        bool find = false;
                        // Reservations starting more than 10 minutes from now never match, so they
                        // are cancelled and their candidates stay in the list for re-registration.
                        DateTime dtMMandRECPre = DateTime.Now;
                        dtMMandRECPre = dtMMandRECPre.AddMinutes(10);
                        if (type == item.entry.recType)
                        {
                            if (videoListItems != null)
                            {
                                #region  videoListItems 内部的数据转换
                                foreach (VideoInfo a in videoListItems)
                                {
                                    TimeSpan autoSpan = new TimeSpan(a.AutoDeleteDay, 0, 0, 0);
                                    if (a.EventID == item.entry.eventID
                                        && a.Channel == item.entry.serviceID
                                        && a.BroadCast == item.entry.broadcast
                                        && autoSpan == item.entry.retentionPeriod
                                        && a.RecordMode == item.entry.qualityMode
                                        && item.entry.startDateTime < dtMMandRECPre
                                        && a.OnlyQVGA == item.entry.onlyQVGA
                                        )
                                    {
                                        // Removing the match means it is not registered again
                                        // later in the pass and cannot match a second reservation;
                                        // the break right after is what keeps the foreach valid.
                                        videoListItems.Remove(a);
                                        find = true;
                                        break;
                                    }
                                }
                                #endregion
                            }

                            if (find == false)
                            {
                                // Unmatched reservations of this type are cancelled, with a pause
                                // after each cancel.
                                IFWrapperManager.IFWrapperManagerInstance.ReservationIFWrapperInstance.CancelTimerRec(item.timerRecID);
                                System.Threading.Thread.Sleep(SleepTime);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {

                // An exception stops the scan; reservations not reached yet are left as they are.
                ReleaseTrace.Output("DeleteAndRecItems" + ex.ToString());
            }
        }


        public void CreateDeleteAndRecThread()
        {
            try
            {
                ReleaseTrace.Output("AutoReservation.AutoReserveThread.createDeleteThread()");

                if (ReserveThreadedTask == null)
                {
                    ReserveThreadedTask = new ThreadedTaskQueueBase(System.Threading.ThreadPriority.BelowNormal);
                }

                ReleaseTrace.Output("AutoReservation createDeleteThread--->IsRunning || IsDispose" + IsRunning + IsDispose);
                
                ThreadCommand command = new ThreadCommand();
                command.Priority = COMMAND_PRIORITY.COMMAND_PRIORITY_UIAPI;
                command.CommandID = THREAD_COMMAND_ID.TIMER_CHECK_COMMAND;
                // Same as createAutoReserveThread but with DeleteAndRecInThread as the handler and
                // no parameter, so that pass always runs as NORMAL.
                command.Executed += new ThreadCommand.ExecutedThreadEventHandle(DeleteAndRecInThread);
                ReserveThreadedTask.Enqueue(command);
            }
            catch (Exception ex)
            {
                ReleaseTrace.Output(ex.ToString());
                ReleaseTrace.Output(ex.StackTrace);
            }
        }


        private void DeleteOsusume(List<VideoInfo> enjoydRecList, List<VideoInfo> enjoydOtherRecList)
        {
            // Merges both lists into a new list, so candidates removed during matching stay in the
            // caller's lists, and a group reservation survives if it matches an item from either
            // list.
            List<VideoInfo> deletList = new List<VideoInfo>();
            if (enjoydRecList != null && enjoydRecList.Count > 0)
            {
                deletList.AddRange(enjoydRecList);
            }
            if (enjoydOtherRecList != null && enjoydOtherRecList.Count > 0)
            {
                foreach( VideoInfo item in enjoydOtherRecList)
                {
                    // Items of the second list that Contains finds in the first are not added
                    // twice.
                    if (!(deletList.Count > 0 && deletList.Contains(item)))
                    {
                        deletList.Add(item);
                    }
                }
            }
            DeleteAndRecItems(deletList, RecType.SD_TIMER_REC_TYPE_RECOM_GROUP);
        }


        /// <summary>
        /// Like AutoReserveInThread but it always cancels before reserving, always reserves all
        /// three lists, and has no wake-up or suspend step.
        /// </summary>
        private void DeleteAndRecInThread(object parameter)
        {

            IsRunning = true;

            while (IsDispose)
            {
                ReleaseTrace.Output("while (IsDispose)" + IsDispose) ;
                System.Threading.Thread.Sleep(SleepTime);
            }

            ReleaseTrace.Output("DeleteAndRecInThread Start Thread to begin Delete");

            #region GetData

            List<VideoInfo> videoList = null, videoGroupList = null, videoNewList = null;
            VideoList vidList;
            CreatThreadType type;

            try
            {
                vidList = new VideoList();

                vidList.GetConditionAll();
                                

                vidList.GetReserveVideoList(out videoList, out videoGroupList);
                vidList.GetReserveOtherVideoList(out videoNewList);

                ReleaseTrace.Output("DeleteAndRecInThread after getting list ");

                type = CreatThreadType.NORMAL;
                if (parameter != null)
                {
                    try
                    {
                        type = (CreatThreadType)parameter;
                    }
                    catch
                    {
                        ReleaseTrace.BrowserCSTrace.ErrorOutput("parameter to (CreatThreadType) error");
                        type = CreatThreadType.NORMAL;
                    }
                }
             

                // Cancelling runs whatever the XML delete-history flag says; the flag is then
                // cleared like in the scheduled pass.
                DeleteAndRecItems(videoList, RecType.SD_TIMER_REC_TYPE_RECOM);
                DeleteOsusume(videoGroupList, videoNewList);
                XmlFile.setCompareDeleteHistory(false);                

                List<TimerRecItem> items;
                // The snapshot is taken after cancelling, so cancelled reservations no longer
                // count as collisions.
                IFWrapperManager.IFWrapperManagerInstance.ReservationIFWrapperInstance.GetAllReservationItem(out items);
                ReserveVideoList(ref videoList, RecType.SD_TIMER_REC_TYPE_RECOM, true, type, items);
                ReserveVideoList(ref videoGroupList, RecType.SD_TIMER_REC_TYPE_RECOM_GROUP, false, type, items);
                ReserveVideoList(ref videoNewList, RecType.SD_TIMER_REC_TYPE_RECOM_GROUP, true, type, items);


                //更新现在时间为Xml保存时间
                NextAutoReserveTime = GetNextAutoReserveTime();
                // As in the scheduled pass, the next run time is saved only when no exception
                // occurred.
                XmlFile.setXmlLastReserveDate(NextAutoReserveTime);

                IsRunning = false;
                IsDispose = false; 
                

                ReleaseTrace.Output("AutoReservation--->IsRunning || IsDispose" + IsRunning + IsDispose);
                ReleaseTrace.Output("DeleteAndRecInThread thread end");
            }
            catch (Exception ex)
            {
                ReleaseTrace.Output("AutoReservation--->Dispose" + ex.ToString());
                IsRunning = false;
            }

            #endregion




           
        }

        /// <summary>
        /// Only the group-type lists in ReserveVideoList require this read to succeed.
        /// </summary>
        public bool GetXmlData()
        {
            return XmlFile.getXmlData();
        }
        #endregion

        #region AppTimer

        /// <summary>
        /// Handed to SetResumeTimer together with the start time each time the resume timer is
        /// armed.
        /// </summary>
        private System.Threading.TimerCallback _TimerCallBack = null;

        private void TimerCallbackFunction(object state)
        {
        }

        private void AppPowerManager_PowerBroadcastEventHandler(PowerMode powerMode)
        {
            // Only a resume event re-arms the timer, and only when the XML file reports automatic
            // recording as enabled.
            if (powerMode == PowerMode.PowerResume)
            {
                if (XmlFile.getIsAllEnable())
                {
                    SetWaitableInfo();
                }

            }
        }

        private void SetWaitableInfo()
        {
            // The timer is set for the next 2:00 from now and registered under PwrAutoRec_ID, both
            // on resume and before the worker suspends the machine.
            DateTime startTime = GetNextAutoReserveTime();
           
            _AppPowerManager.SetResumeTimer(PowerMngID.PwrAutoRec_ID, _TimerCallBack, startTime);
        }

        #endregion

        #endregion
    }
}
