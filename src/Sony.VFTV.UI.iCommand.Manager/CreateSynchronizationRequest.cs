/*
 * Builds the XML body of each synchronization request as one request element holding user and
 * client children, plus setting or reservation children for the push requests. Every Create_*
 * method starts a fresh document through CreateRequestNode, so only the last one called is kept,
 * and RequestXml serializes it for HttpsConnectionManager to post. AppendElement creates nodes
 * from that current document, so it can only run after CreateRequestNode has replaced it. Null
 * attribute values are left out rather than written as empty, and the response parser likewise
 * reads a missing attribute back as null.
 */
using System.Xml;
using Sony.VFTV.UI.iCommand;

namespace Sony.VFTV.UI.iCommand.Manager
{
    /// <summary>
    /// テレビ王国サーバへの同期要求XMLを作成するクラス
    /// </summary>
    public class CreateSynchronizationRequest
    {
        #region private object
        /// <summary>
        /// Stays null until the first Create_* call, and each later call replaces it rather than
        /// adding to it.
        /// </summary>
        private XmlDocument _RequestDocument = null;
        #endregion

        #region public property
        /// <summary>
        /// 作成した要求XML（未作成の場合は空文字列）
        /// </summary>
        public string RequestXml
        {
            get
            {
                // Before any Create_* call there is nothing to serialize, so the empty string is
                // returned, and that is what would be posted as the body.
                if (_RequestDocument == null)
                {
                    return string.Empty;
                }
                // No declaration node is ever added, so OuterXml is just the request element and
                // its subtree.
                return _RequestDocument.OuterXml;
            }
        }
        #endregion

        #region public method
        /// <summary>
        /// リモート設定取得要求を作成する
        /// </summary>
        /// <param name="commonInfo">ユーザー・クライアント情報</param>
        public void Create_PullSettingRequest_XmlNode(CommonInfoStruct commonInfo)
        {
            // A pull request carries only the user and client identification, so the common part
            // is the whole request.
            CreateRequestNode(commonInfo);
        }

        /// <summary>
        /// リモート設定通知要求を作成する
        /// </summary>
        /// <param name="commonInfo">ユーザー・クライアント情報</param>
        /// <param name="settingInfo">設定情報</param>
        public void Create_PushSettingRequest_XmlNode(CommonInfoStruct commonInfo, SettingInfoStruct settingInfo)
        {
            XmlElement request = CreateRequestNode(commonInfo);
            // Children of setting appear in append order: access, then recording, then any
            // stations, then any qualities.
            XmlElement setting = AppendElement(request, "setting");

            XmlElement access = AppendElement(setting, "access");
            SetAttribute(access, "type", settingInfo.Access.Type.ToString());
            SetAttribute(access, "interval", settingInfo.Access.Interval.ToString());
            // A null Times leaves access without time children, and each entry becomes its own
            // time element, duplicates included.
            if (settingInfo.Access.Times != null)
            {
                foreach (string time in settingInfo.Access.Times)
                {
                    AppendElement(access, "time").InnerText = time;
                }
            }

            XmlElement recording = AppendElement(setting, "recording");
            SetAttribute(recording, "qualityId", settingInfo.Recording.QualityId.ToString());

            // A null Stations or Qualities is skipped, which gives a setting element without those
            // children.
            if (settingInfo.Stations != null)
            {
                foreach (StationNodeStruct station in settingInfo.Stations)
                {
                    AppendStation(setting, station);
                }
            }
            if (settingInfo.Qualities != null)
            {
                foreach (QualityNodeStruct quality in settingInfo.Qualities)
                {
                    XmlElement qualityNode = AppendElement(setting, "quality");
                    SetAttribute(qualityNode, "id", quality.ID.ToString());
                    SetAttribute(qualityNode, "name", quality.Name);
                }
            }
        }

        /// <summary>
        /// リモート予約取得要求を作成する
        /// </summary>
        /// <param name="commonInfo">ユーザー・クライアント情報</param>
        public void Create_PullReservationsRequest_XmlNode(CommonInfoStruct commonInfo)
        {
            CreateRequestNode(commonInfo);
        }

        /// <summary>
        /// 予約結果通知要求を作成する
        /// </summary>
        /// <param name="commonInfo">ユーザー・クライアント情報</param>
        /// <param name="reservations">通知する予約</param>
        public void Create_PushReservationsRequest_XmlNode(CommonInfoStruct commonInfo, ReservationInfoStruct[] reservations)
        {
            XmlElement request = CreateRequestNode(commonInfo);
            // reservations must not be null, and an empty array yields a request holding only user
            // and client.
            foreach (ReservationInfoStruct reservation in reservations)
            {
                XmlElement reservationNode = AppendElement(request, "reservation");
                SetAttribute(reservationNode, "id", reservation.ID.ToString());
                SetAttribute(reservationNode, "status", reservation.Status.ToString());
                SetAttribute(reservationNode, "origin", reservation.Origin.ToString());
                SetAttribute(reservationNode, "errorCode", reservation.ErrorCode.ToString());
                // A null ErrorMessage leaves the attribute out entirely, through SetAttribute.
                SetAttribute(reservationNode, "errorMessage", reservation.ErrorMessage);
                // Schedule is nullable, and without a value no schedule element is written. The
                // parser likewise leaves Schedule without a value when that element is absent.
                if (reservation.Schedule.HasValue)
                {
                    ScheduleNodeStruct schedule = reservation.Schedule.Value;
                    XmlElement scheduleNode = AppendElement(reservationNode, "schedule");
                    SetAttribute(scheduleNode, "eventId", schedule.EventID);
                    // The "s" pattern writes yyyy-MM-ddTHH:mm:ss with no time-zone part, and the
                    // parser reads it back with DateTime.Parse under the invariant culture.
                    SetAttribute(scheduleNode, "start", schedule.StartTime.ToString("s"));
                    SetAttribute(scheduleNode, "end", schedule.EndTime.ToString("s"));
                    AppendStation(scheduleNode, schedule.Station);
                    XmlElement programNode = AppendElement(scheduleNode, "program");
                    SetAttribute(programNode, "title", schedule.Program.Title);
                    SetAttribute(programNode, "summary", schedule.Program.Summary);
                }
            }
        }
        #endregion

        #region private method
        /// <summary>
        /// 新しい要求を作成し、user・clientノードを付ける
        /// </summary>
        private XmlElement CreateRequestNode(CommonInfoStruct commonInfo)
        {
            // A new document per request discards the previous one, so one builder instance holds
            // one request at a time.
            _RequestDocument = new XmlDocument();
            XmlElement request = _RequestDocument.CreateElement("request");
            _RequestDocument.AppendChild(request);

            XmlElement user = AppendElement(request, "user");
            SetAttribute(user, "name", commonInfo.UserInfo.Name);
            SetAttribute(user, "password", commonInfo.UserInfo.Password);

            XmlElement client = AppendElement(request, "client");
            SetAttribute(client, "id", commonInfo.ClientInfo.ID.ToString());
            SetAttribute(client, "name", commonInfo.ClientInfo.Name);
            SetAttribute(client, "type", commonInfo.ClientInfo.Type);
            return request;
        }

        /// <summary>
        /// stationノードを付ける
        /// </summary>
        private void AppendStation(XmlElement parent, StationNodeStruct station)
        {
            XmlElement stationNode = AppendElement(parent, "station");
            SetAttribute(stationNode, "platformId", station.PlatformId);
            SetAttribute(stationNode, "serviceId", station.ServiceID);
            SetAttribute(stationNode, "name", station.Name);
        }

        /// <summary>
        /// 子ノードを付ける
        /// </summary>
        private XmlElement AppendElement(XmlElement parent, string name)
        {
            // An element must be created by the document it is inserted into, so this relies on
            // _RequestDocument being the one that CreateRequestNode just made.
            XmlElement element = _RequestDocument.CreateElement(name);
            parent.AppendChild(element);
            return element;
        }

        /// <summary>
        /// 属性を設定する（nullの場合は付けない）
        /// </summary>
        private static void SetAttribute(XmlElement element, string name, string value)
        {
            // Skipping null keeps absent values out of the XML instead of writing an empty
            // attribute, so the receiver can tell a missing value from an empty one.
            if (value != null)
            {
                element.SetAttribute(name, value);
            }
        }
        #endregion
    }
}
