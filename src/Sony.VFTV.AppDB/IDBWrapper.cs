using System.Collections.Generic;
using Sony.VFTV.Common;

namespace Sony.VFTV.AppDB
{
    /// <summary>
    /// The content database.
    /// </summary>
    public interface IDBWrapper
    {
        /// <summary>
        /// The contents that have a QVGA thumbnail.
        /// </summary>
        ERRORCODE SearchQVGAForThumbnail(ref List<VideoItem> items, ref int count);
    }

    /// <summary>
    /// A recorded content.
    /// </summary>
    public class VideoItem
    {
        /// <summary>
        /// The content's file.
        /// </summary>
        public string FilePath;
    }
}
