// A stand-in for the テレビ王国 remote reservation server: it answers the module's
// PullSetting, PushSetting, PullReservations and PushReservations requests with the
// same XML as the real server, for tests and for trying the module by hand.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;

namespace Sony.VFTV.Stubs.TVOukokuServer
{
    /// <summary>
    /// The stand-in server: HttpListener on http://127.0.0.1:PORT/, one request at a time.
    /// </summary>
    public class TVOukokuServer
    {
        #region private object
        private HttpListener _Listener = new HttpListener();
        private Thread _ListenThread = null;
        private string _User;
        private string _Password;
        private XmlDocument _Pending = new XmlDocument();
        private List<string> _PushedReservations = new List<string>();
        private string _PushedSetting = null;
        #endregion

        #region public member
        /// <summary>
        /// Creates the server; the pending remote reservation requests are read from reservationsFile.
        /// </summary>
        public TVOukokuServer(int port, string user, string password, string reservationsFile)
        {
            _User = user;
            _Password = password;
            _Pending.Load(reservationsFile);
            _Listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        /// <summary>
        /// The pushed reservations, one "id\tstatus\terrorCode\ttitle" line each.
        /// </summary>
        public List<string> PushedReservations
        {
            get { return _PushedReservations; }
        }

        /// <summary>
        /// The last pushed setting element's XML; null when none was pushed.
        /// </summary>
        public string PushedSetting
        {
            get { return _PushedSetting; }
        }

        /// <summary>
        /// Starts listening.
        /// </summary>
        public void Start()
        {
            _Listener.Start();
            _ListenThread = new Thread(Listen);
            _ListenThread.IsBackground = true;
            _ListenThread.Start();
        }

        /// <summary>
        /// Stops listening.
        /// </summary>
        public void Stop()
        {
            _Listener.Close();
            _ListenThread.Join();
        }

        /// <summary>
        /// TVOukokuServer.exe PORT USER PASSWORD RESERVATIONS_FILE
        /// </summary>
        public static void Main(string[] args)
        {
            if (args.Length != 4)
            {
                Console.WriteLine("usage: TVOukokuServer.exe PORT USER PASSWORD RESERVATIONS_FILE");
                Environment.Exit(1);
            }
            TVOukokuServer server = new TVOukokuServer(int.Parse(args[0]), args[1], args[2], args[3]);
            server.Start();
            Console.WriteLine("TVOukokuServer listening on http://127.0.0.1:{0}/", args[0]);
            Thread.Sleep(Timeout.Infinite);
        }
        #endregion

        #region request handling
        /// <summary>
        /// Answers requests until the listener is closed.
        /// </summary>
        private void Listen()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = _Listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                string answer;
                try
                {
                    string body;
                    using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    {
                        body = reader.ReadToEnd();
                    }
                    string[] segments = context.Request.Url.AbsolutePath.TrimEnd('/').Split('/');
                    answer = Answer(segments[segments.Length - 1], body);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("bad request: {0}", ex.Message);
                    answer = "<response code=\"400\"/>";
                }
                byte[] bytes = Encoding.UTF8.GetBytes(answer);
                context.Response.ContentType = "text/xml; charset=utf-8";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        /// <summary>
        /// Checks the account, then does the command; returns the response XML.
        /// </summary>
        private string Answer(string command, string body)
        {
            XmlDocument request = new XmlDocument();
            request.XmlResolver = null;
            request.LoadXml(body);
            XmlElement user = (XmlElement)request.DocumentElement.SelectSingleNode("user");
            if (user == null || user.GetAttribute("name") != _User || user.GetAttribute("password") != _Password)
            {
                Console.WriteLine("{0}: wrong account, 401", command);
                return "<response code=\"401\"/>";
            }

            XmlDocument response = new XmlDocument();
            XmlElement root = response.CreateElement("response");
            response.AppendChild(root);
            root.SetAttribute("code", "200");
            if (command == "PullReservations")
            {
                foreach (XmlNode reservation in _Pending.DocumentElement.SelectNodes("reservation"))
                {
                    root.AppendChild(response.ImportNode(reservation, true));
                }
                Console.WriteLine("PullReservations: {0} pending", root.ChildNodes.Count);
            }
            else if (command == "PushReservations")
            {
                foreach (XmlElement reservation in request.DocumentElement.SelectNodes("reservation"))
                {
                    PushReservation(reservation);
                    root.AppendChild(response.ImportNode(reservation, true));
                }
            }
            else if (command == "PushSetting")
            {
                XmlNode setting = request.DocumentElement.SelectSingleNode("setting");
                _PushedSetting = (setting == null) ? null : setting.OuterXml;
                Console.WriteLine("PushSetting: {0}", _PushedSetting);
            }
            else if (command == "PullSetting")
            {
                if (_PushedSetting != null)
                {
                    XmlDocument setting = new XmlDocument();
                    setting.LoadXml(_PushedSetting);
                    root.AppendChild(response.ImportNode(setting.DocumentElement, true));
                }
                Console.WriteLine("PullSetting: {0}", (_PushedSetting == null) ? "none" : "kept setting");
            }
            else
            {
                Console.WriteLine("{0}: unknown command, 400", command);
                root.SetAttribute("code", "400");
            }
            return response.OuterXml;
        }

        /// <summary>
        /// Records and prints a pushed reservation and removes the pending request with its id.
        /// </summary>
        private void PushReservation(XmlElement reservation)
        {
            string id = reservation.GetAttribute("id");
            XmlElement program = (XmlElement)reservation.SelectSingleNode("schedule/program");
            string line = id + "\t" + reservation.GetAttribute("status") + "\t" + reservation.GetAttribute("errorCode") + "\t" +
                ((program == null) ? string.Empty : program.GetAttribute("title"));
            _PushedReservations.Add(line);
            Console.WriteLine("PushReservations: {0}", line);

            XmlNode answered = _Pending.DocumentElement.SelectSingleNode("reservation[@id='" + id + "']");
            if (answered != null)
            {
                _Pending.DocumentElement.RemoveChild(answered);
            }
        }
        #endregion
    }
}
