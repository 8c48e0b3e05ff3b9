using System.Collections.Generic;
using System.Drawing;

namespace Sony.VFTV.UI.Common
{
    /// <summary>
    /// The contents' thumbnails kept in memory, by the content's file.
    /// </summary>
    public static class ThumbnailBuffer
    {
        private static Dictionary<string, Image> _Buffer = new Dictionary<string, Image>();

        /// <summary>
        /// Keeps a content's thumbnail.
        /// </summary>
        public static void AddToBuffer(string fileName, Image thumbnail)
        {
            lock (_Buffer)
            {
                RemoveFromBuffer(fileName);
                _Buffer[fileName] = thumbnail;
            }
        }

        /// <summary>
        /// A copy of the contents that have a thumbnail.
        /// </summary>
        public static List<string> GetBufferKeys()
        {
            lock (_Buffer)
            {
                return new List<string>(_Buffer.Keys);
            }
        }

        /// <summary>
        /// Drops a content's thumbnail.
        /// </summary>
        public static void RemoveFromBuffer(string fileName)
        {
            lock (_Buffer)
            {
                Image thumbnail;
                if (_Buffer.TryGetValue(fileName, out thumbnail))
                {
                    _Buffer.Remove(fileName);
                    thumbnail.Dispose();
                }
            }
        }
    }
}
