// Stand-in for the tuner's channel scan: the channels are read from Data/Channels.txt,
// one a line: broadcast (TunerSource name) TAB service id TAB service name.
using System.Collections.Generic;
using System.IO;
using System.Text;
using Sony.VFTV.Common;

namespace Sony.VFTV.AppLib
{
    /// <summary>
    /// Stand-in for the tuner's channel scan.
    /// </summary>
    public class ChannelList : IChannelList
    {
        /// <summary>
        /// The channels of a broadcast.
        /// </summary>
        public ERRORCODE GetChannelList(TunerSource source, out ChannelItemList list)
        {
            List<ChannelItem> items = new List<ChannelItem>();
            string path = AppManager.GetDataFilePath("Channels.txt");
            if (File.Exists(path))
            {
                foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
                {
                    string[] fields = line.Split('\t');
                    if (fields.Length >= 3 && fields[0] == source.ToString())
                    {
                        ChannelItem item = new ChannelItem();
                        item.serviceID = ushort.Parse(fields[1]);
                        item.serviceName = fields[2];
                        items.Add(item);
                    }
                }
            }
            list = new ChannelItemList();
            list.items = items.ToArray();
            return ERRORCODE.ERR_OK;
        }
    }
}
