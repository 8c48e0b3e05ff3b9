/*
 * Posts a built synchronization request to the configured server and returns the response body as
 * text. The four public methods differ only in the command name appended to the server URL, and
 * each passes its CreateSynchronizationRequest to PostRequest; its RequestXml must already be
 * built. Every failure, from a missing server setting to a network or HTTP error, is logged and
 * turned into an empty string. Callers therefore cannot tell a failure from an empty reply, and
 * must check before handing the text to ParseSynchronizationResponse.LoadXml, which throws on
 * empty input.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using Sony.VFTV.AppLib.Utility;
using Sony.VFTV.Common;

namespace Sony.VFTV.UI.iCommand.Manager
{
    /// <summary>
    /// テレビ王国サーバとの通信クラス（要求XMLをPOSTし、応答を返す）
    /// </summary>
    public static class HttpsConnectionManager
    {
        #region const variable
        /// <summary>
        /// In milliseconds, so 30 seconds, applied both to getting the response and to each read or
        /// write on the streams.
        /// </summary>
        private const int TIMEOUT = 30000;
        #endregion

        #region public method
        /// <summary>
        /// リモート設定を取得する
        /// </summary>
        /// <param name="request">要求</param>
        /// <returns>応答XML（応答が無い場合は空文字列）</returns>
        public static string PullSettingHttpsRequest(CreateSynchronizationRequest request)
        {
            return PostRequest("PullSetting", request);
        }

        /// <summary>
        /// リモート設定を通知する
        /// </summary>
        /// <param name="request">要求</param>
        /// <returns>応答XML（応答が無い場合は空文字列）</returns>
        public static string PushSettingHttpsRequest(CreateSynchronizationRequest request)
        {
            return PostRequest("PushSetting", request);
        }

        /// <summary>
        /// リモート予約を取得する
        /// </summary>
        /// <param name="request">要求</param>
        /// <returns>応答XML（応答が無い場合は空文字列）</returns>
        public static string PullReservationsHttpsRequest(CreateSynchronizationRequest request)
        {
            return PostRequest("PullReservations", request);
        }

        /// <summary>
        /// 予約の結果を通知する
        /// </summary>
        /// <param name="request">要求</param>
        /// <returns>応答XML（応答が無い場合は空文字列）</returns>
        public static string PushReservationsHttpsRequest(CreateSynchronizationRequest request)
        {
            return PostRequest("PushReservations", request);
        }
        #endregion

        #region private method
        /// <summary>
        /// サーバURL（システム設定 iCommand/ServerUrl）＋"/"＋commandへ要求XMLをPOSTする
        /// </summary>
        private static string PostRequest(string command, CreateSynchronizationRequest request)
        {
            try
            {
                string serverUrl = null;
                // A failed lookup and an empty value are treated alike, and in both cases no
                // request is sent.
                if (ERRORCODE.ERR_OK != SettingManager.SystemSettingInstance.GetSystemSetting("iCommand", "ServerUrl", out serverUrl) ||
                    string.IsNullOrEmpty(serverUrl))
                {
                    ReleaseTrace.Output("iCommand----------{0} error, ServerUrl is not set!", command);
                    return string.Empty;
                }

                // ContentLength below must be this UTF-8 byte count rather than the character
                // count, because multibyte characters take several bytes each.
                byte[] body = Encoding.UTF8.GetBytes(request.RequestXml);
                // Trailing slashes are trimmed, so exactly one slash separates the server URL from
                // the command whether or not the setting ends in one.
                HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(serverUrl.TrimEnd('/') + "/" + command);
                webRequest.Method = "POST";
                webRequest.ContentType = "text/xml; charset=utf-8";
                webRequest.ContentLength = body.Length;
                webRequest.Timeout = TIMEOUT;
                webRequest.ReadWriteTimeout = TIMEOUT;
                using (Stream requestStream = webRequest.GetRequestStream())
                {
                    requestStream.Write(body, 0, body.Length);
                }
                // GetResponse throws WebException for error status codes, and the catch below
                // turns that into an empty result.
                using (HttpWebResponse webResponse = (HttpWebResponse)webRequest.GetResponse())
                {
                    using (StreamReader reader = new StreamReader(webResponse.GetResponseStream(), Encoding.UTF8))
                    {
                        return reader.ReadToEnd();
                    }
                }
            }
            catch (Exception ex)
            {
                ReleaseTrace.Output("iCommand----------{0} error, error info : {1}", command, ex.ToString());
                return string.Empty;
            }
        }
        #endregion
    }
}
