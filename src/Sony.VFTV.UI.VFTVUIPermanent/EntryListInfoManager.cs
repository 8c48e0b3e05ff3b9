/*
 * Converts a list of EntryItem objects to and from an XML string. SetEntryList writes one item
 * element per EntryItem under a root element, with every field stored as an attribute, and
 * LoadEntryList parses that form back into EntryItem objects. Both methods use the attribute names
 * in the Const region, so renaming one there changes both the written and the accepted format.
 * Times are written in round-trip form and read with the invariant culture, so strings made by
 * SetEntryList load back under any machine culture. The class has only static members.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using Sony.VFTV.UI.VFTVUIInterfaceManager;
using Sony.VFTV.UI.VFTVUIPermanent;


namespace Sony.VFTV.UI.VFTVUIPermanent
{
    /// <summary>
    /// EntryListInfoManager
    /// </summary>
    internal class EntryListInfoManager
    {
        /// <summary>
        /// EntryListInfoManager class
        /// </summary>
        private EntryListInfoManager(){}

        /// <summary>
        /// Entry List情報を取得します。
        /// </summary>
        /// <param name="entryListXml"></param>
        /// <param name="entryList"></param>
        internal static void LoadEntryList(string entryListXml, ref List<EntryItem> entryList)
        {

            //初期化
            if (string.IsNullOrEmpty(entryListXml))
            {
                // Null or empty input returns before Clear, so the caller's list keeps whatever it
                // held; only a non-empty string replaces the contents.
                return;
            }
                
            // The passed list is emptied and refilled in place, so any other reference to the same
            // list sees the new items; malformed XML makes LoadXml throw after this point, leaving
            // the list empty.
            entryList.Clear();

            //読込xmlドキュメントオブジェクトを作成
            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, DTDs and external entities referenced by the string are not
            // fetched while loading.
            xmlDoc.XmlResolver = null;
            //指定のxmlを読込
            xmlDoc.LoadXml(entryListXml);

            //firstChildを取得
            XmlNode xmlNode = xmlDoc.FirstChild;

            //xmlの明細行（リストは一つあたりのファイルが1行分）
            foreach (XmlNode node in xmlNode.ChildNodes)
            {
                // FirstChild is taken as the root, which matches SetEntryList output because it
                // has no XML declaration; input starting with a declaration would make FirstChild
                // the declaration, which has no children, giving an empty list. Each child of the
                // root becomes one EntryItem.
                EntryItem entryItem = new EntryItem();

                // Each required attribute is looked up by name; if one is absent, GetNamedItem
                // returns null and reading InnerText throws, so one incomplete item aborts the
                // load with the list holding only the items read before it. Example: LocalID="42"
                // gives 42, while "-1" or "abc" makes Convert.ToUInt64 throw.
                entryItem.LocalResID  = Convert.ToUInt64(node.Attributes.GetNamedItem(LOCAL_ID).InnerText);
                entryItem.RemoteResID = Convert.ToUInt64(node.Attributes.GetNamedItem(REMOTE_ID).InnerText);
                // Parsed with the invariant culture to match the "o" format that SetEntryList
                // writes; a value carrying a Z or offset suffix comes back converted to local
                // time, while one without a suffix keeps an unspecified kind.
                entryItem.StartTime   = Convert.ToDateTime(node.Attributes.GetNamedItem(START_TIME).InnerText, CultureInfo.InvariantCulture);
                entryItem.EndTime     = Convert.ToDateTime(node.Attributes.GetNamedItem(END_TIME).InnerText, CultureInfo.InvariantCulture);
                entryItem.ServiceName = node.Attributes.GetNamedItem(SERVICE_NAME).InnerText;
                entryItem.ServiceID   = node.Attributes.GetNamedItem(SERVICE_ID).InnerText;
                // Convert.ToBoolean accepts "True" or "False" in any letter case, which covers the
                // form bool.ToString writes.
                entryItem.Syncflg     = Convert.ToBoolean(node.Attributes.GetNamedItem(SYNCFLG).InnerText);

                // platformId is the only optional attribute: if it is missing, the value falls
                // back to "1" instead of throwing, so lists written without it still load.
                XmlNode platformNode = node.Attributes.GetNamedItem(PLATFORM_ID);
                if (platformNode != null)
                {
                    entryItem.PlatForm = platformNode.InnerText;
                }
                else
                {
                    entryItem.PlatForm = "1";
                }
 
                entryList.Add(entryItem);
            }
        }

        /// <summary>
        /// Entry List情報を作成します。
        /// </summary>
        /// <param name="entryList"></param>
        /// <param name="entryListXml"></param>
        internal static void SetEntryList(ref List<EntryItem> entryList, ref string entryListXml)
        {
            // Builds the document from scratch on each call; the ref list is only read. Example:
            // an empty list yields "<root />", which LoadEntryList turns back into an empty list.
            XmlDocument xmlDoc = new XmlDocument();
            //rootノードを作成
            XmlNode xmlNode = xmlDoc.CreateNode(XmlNodeType.Element, ROOT, String.Empty);

            //リスト数文作成
            foreach (EntryItem entryItem in entryList)
            {
                //itemノードを作成
                XmlNode itemNode = xmlDoc.CreateNode(XmlNodeType.Element, ITEM, String.Empty);

                //idプロパティを作成
                XmlNode remoteResIDPropNode = xmlDoc.CreateNode(XmlNodeType.Attribute, REMOTE_ID, String.Empty);
                // Every attribute is created with an empty namespace so that LoadEntryList finds
                // it by its plain name.
                remoteResIDPropNode.Value = entryItem.RemoteResID.ToString();
                itemNode.Attributes.SetNamedItem(remoteResIDPropNode);

                //localIDプロパティを作成
                XmlNode localResIDPropNode = xmlDoc.CreateNode(XmlNodeType.Attribute, LOCAL_ID, String.Empty);
                localResIDPropNode.Value = entryItem.LocalResID.ToString();
                itemNode.Attributes.SetNamedItem(localResIDPropNode);

                //StartTimeプロパティを作成
                XmlNode startTimeNode = xmlDoc.CreateNode(XmlNodeType.Attribute, START_TIME, String.Empty);
                // The "o" format keeps full precision and the DateTimeKind marker, so the value
                // round-trips through LoadEntryList.
                startTimeNode.Value = entryItem.StartTime.ToString("o");
                itemNode.Attributes.SetNamedItem(startTimeNode);

                //EndTimeプロパティを作成
                XmlNode endTimeNode = xmlDoc.CreateNode(XmlNodeType.Attribute, END_TIME, String.Empty);
                endTimeNode.Value = entryItem.EndTime.ToString("o");
                itemNode.Attributes.SetNamedItem(endTimeNode);

                //ServiceNameプロパティを作成
                XmlNode serviceNameNode = xmlDoc.CreateNode(XmlNodeType.Attribute, SERVICE_NAME, String.Empty);
                serviceNameNode.Value = entryItem.ServiceName;
                itemNode.Attributes.SetNamedItem(serviceNameNode);
                
                //ServiceIDプロパティを作成
                XmlNode serviceIDNode = xmlDoc.CreateNode(XmlNodeType.Attribute, SERVICE_ID, String.Empty);
                serviceIDNode.Value = entryItem.ServiceID;
                itemNode.Attributes.SetNamedItem(serviceIDNode);

                //Syncflgプロパティを作成
                XmlNode syncflgNode = xmlDoc.CreateNode(XmlNodeType.Attribute, SYNCFLG, String.Empty);
                // bool.ToString writes "True" or "False".
                syncflgNode.Value = entryItem.Syncflg.ToString();
                itemNode.Attributes.SetNamedItem(syncflgNode);

                //PlatFormプロパティを作成
                XmlNode platFormNode = xmlDoc.CreateNode(XmlNodeType.Attribute, PLATFORM_ID, String.Empty);
                platFormNode.Value = entryItem.PlatForm;
                itemNode.Attributes.SetNamedItem(platFormNode);

                //rootノードにitemノードを追加
                xmlNode.AppendChild(itemNode);
            }

            //xmlドキュメントにrootノード追加
            xmlDoc.AppendChild(xmlNode);

            //xml文書を返す
            entryListXml = xmlDoc.OuterXml;
        }

        #region Const

        /// <summary>
        /// Attribute and element names shared by both methods; changing one changes the XML format,
        /// and existing strings using the old name would then fail to load, or, for platformId,
        /// fall back to "1".
        /// </summary>
        private const string START_TIME = "StartTime";
        private const string END_TIME = "EndTime";
        private const string REMOTE_ID = "RemoteID";
        private const string LOCAL_ID = "LocalID";
        private const string SERVICE_NAME = "ServiceName";
        private const string SERVICE_ID = "ServiceID";
        private const string SYNCFLG = "Syncflg";
        private const string ROOT = "root";
        private const string ITEM = "item";
        private const string PLATFORM_ID = "platformId";

        #endregion

    }

    /// <summary>
    /// Entry List情報
    /// </summary>
    internal class EntryItem
    {
        /// <summary>
        /// Remote ResourceID
        /// </summary>
        private ulong _RemoteResID;
        /// <summary>
        /// Plain data holder; LoadEntryList fills every property and SetEntryList writes them all
        /// out.
        /// </summary>
        internal ulong RemoteResID
        {
            get
            {
                return this._RemoteResID;
            }
            set
            {
                this._RemoteResID = value;
            }
        }

        /// <summary>
        /// Local Resource ID
        /// </summary>
        private ulong _LocalResID;
        internal ulong LocalResID
        {
            get
            {
                return this._LocalResID;
            }
            set
            {
                this._LocalResID = value;
            }
        }

        /// <summary>
        /// Start Time
        /// </summary>
        private System.DateTime _StartTime;
        internal DateTime StartTime
        {
            get
            {
                return this._StartTime;
            }
            set
            {
                this._StartTime = value;
            }
        }

        /// <summary>
        /// End Time
        /// </summary>
        private System.DateTime _EndTime;
        internal DateTime EndTime
        {
            get
            {
                return this._EndTime;
            }
            set
            {
                this._EndTime = value;
            }
        }

        /// <summary>
        /// Service Name
        /// </summary>
        private string _ServiceName;
        internal string ServiceName
        {
            get
            {
                return this._ServiceName;
            }
            set
            {
                this._ServiceName = value;
            }
        }

        /// <summary>
        /// Service ID
        /// </summary>
        private string _ServiceID;
        internal string ServiceID
        {
            get
            {
                return this._ServiceID;
            }
            set
            {
                this._ServiceID = value;
            }
        }

        /// <summary>
        /// Syncflg
        /// </summary>
        private bool _Syncflg;
        internal bool Syncflg
        {
            get
            {
                return this._Syncflg;
            }
            set
            {
                this._Syncflg = value;
            }
        }

        /// <summary>
        /// PlatForm
        /// </summary>
        private string _PlatForm;
        /// <summary>
        /// Set to "1" by LoadEntryList when the XML has no platformId attribute.
        /// </summary>
        public string PlatForm
        {
            get
            {
                return this._PlatForm;
            }
            set
            {
                this._PlatForm = value;
            }
        }
    }
}
