/*
 * Loads a response XML from the server into a reusable document and turns a reservations response
 * into a ReservationsResponseStruct. LoadXml must be called first, and each call replaces the
 * document that the parse method reads from its root. GetAttribute and ToInt64 make missing values
 * harmless, giving null for strings and 0 for numbers. A present value that is not a valid number,
 * or a schedule missing its start or end, makes the parse throw.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using Sony.VFTV.UI.iCommand;

namespace Sony.VFTV.UI.iCommand.Manager
{
    /// <summary>
    /// テレビ王国サーバの応答XMLを解析するクラス
    /// </summary>
    public class ParseSynchronizationResponse
    {
        #region private object
        private XmlDocument _ResponseDocument = new XmlDocument();
        #endregion

        #region public method
        /// <summary>
        /// 応答XMLを読み込む（null・空・不正なXMLの場合は例外）
        /// </summary>
        /// <param name="xml">応答XML</param>
        public void LoadXml(string xml)
        {
            // With no resolver, external DTDs or entities referenced by the response are not
            // fetched while loading.
            _ResponseDocument.XmlResolver = null;
            _ResponseDocument.LoadXml(xml);
        }

        /// <summary>
        /// 予約応答を解析する
        /// </summary>
        /// <returns>結果コード（無い場合は0）と予約（無い場合は空の配列）</returns>
        public ReservationsResponseStruct Parse_PullReservationsResponse_XmlNode()
        {
            ReservationsResponseStruct response = new ReservationsResponseStruct();
            // DocumentElement is null until LoadXml succeeds. In that case the code reads as 0,
            // but SelectNodes below then throws.
            XmlElement root = _ResponseDocument.DocumentElement;
            response.Result.Code = (ResultCode)ToInt64(GetAttribute(root, "code"));

            List<ReservationInfoStruct> reservations = new List<ReservationInfoStruct>();
            // Only reservation elements directly under the root are taken, in document order, and
            // having none gives an empty array, not null.
            foreach (XmlNode node in root.SelectNodes("reservation"))
            {
                reservations.Add(ParseReservation((XmlElement)node));
            }
            response.Reservations = reservations.ToArray();
            return response;
        }
        #endregion

        #region private method
        /// <summary>
        /// reservationノードを解析する
        /// </summary>
        private static ReservationInfoStruct ParseReservation(XmlElement node)
        {
            ReservationInfoStruct reservation = new ReservationInfoStruct();
            reservation.ID = ToInt64(GetAttribute(node, "id"));
            reservation.Status = (int)ToInt64(GetAttribute(node, "status"));
            reservation.Origin = (int)ToInt64(GetAttribute(node, "origin"));
            reservation.ErrorCode = (int)ToInt64(GetAttribute(node, "errorCode"));
            reservation.ErrorMessage = GetAttribute(node, "errorMessage");

            // Without a schedule child the reservation keeps a Schedule with no value, matching
            // how the request builder omits it.
            XmlElement scheduleNode = (XmlElement)node.SelectSingleNode("schedule");
            if (scheduleNode != null)
            {
                ScheduleNodeStruct schedule = new ScheduleNodeStruct();
                schedule.EventID = GetAttribute(scheduleNode, "eventId");
                // A missing start or end attribute passes null to DateTime.Parse, which throws
                // ArgumentNullException; unlike numbers, there is no default.
                schedule.StartTime = DateTime.Parse(GetAttribute(scheduleNode, "start"), CultureInfo.InvariantCulture);
                schedule.EndTime = DateTime.Parse(GetAttribute(scheduleNode, "end"), CultureInfo.InvariantCulture);

                XmlElement stationNode = (XmlElement)scheduleNode.SelectSingleNode("station");
                // A missing station or program element is tolerated: GetAttribute returns null for
                // a null element, so these fields become null.
                schedule.Station.PlatformId = GetAttribute(stationNode, "platformId");
                schedule.Station.ServiceID = GetAttribute(stationNode, "serviceId");
                schedule.Station.Name = GetAttribute(stationNode, "name");

                XmlElement programNode = (XmlElement)scheduleNode.SelectSingleNode("program");
                schedule.Program.Title = GetAttribute(programNode, "title");
                schedule.Program.Summary = GetAttribute(programNode, "summary");
                reservation.Schedule = schedule;
            }
            return reservation;
        }

        /// <summary>
        /// 属性値を取得する（ノード・属性が無い場合はnull）
        /// </summary>
        private static string GetAttribute(XmlElement element, string name)
        {
            if (element == null || !element.HasAttribute(name))
            {
                return null;
            }
            return element.GetAttribute(name);
        }

        /// <summary>
        /// 数値に変換する（nullの場合は0）
        /// </summary>
        private static long ToInt64(string value)
        {
            if (value == null)
            {
                return 0;
            }
            // The invariant culture fixes the accepted format, so "42" gives 42 whatever the
            // machine locale. Non-digits throw FormatException, and values beyond the long range
            // throw OverflowException.
            return long.Parse(value, CultureInfo.InvariantCulture);
        }
        #endregion
    }
}
