using System;
using System.Drawing;
using Sony.VFTV.AppDB;
using Sony.VFTV.Common;
using Sony.VFTV.UI.Common;

namespace Sony.VFTV.UI.BrowserManager
{
    /// <summary>
    /// The contents' information from the content database.
    /// </summary>
    public class ContentInfoManagerTwoFt
    {
        private const int QVGA_WIDTH = 320;
        private const int QVGA_HEIGHT = 240;

        /// <summary>
        /// Loads the content's QVGA thumbnail into ThumbnailBuffer and returns it as an HBITMAP
        /// (the caller deletes it), or IntPtr.Zero when the content has none.
        /// </summary>
        public IntPtr GetThumbNail_QVGA(string filePath, object parameter)
        {
            string[] content = ContentDatabase.FindContent(filePath);
            if (null == content || string.IsNullOrEmpty(content[ContentDatabase.THUMBNAIL]))
            {
                return IntPtr.Zero;
            }
            try
            {
                Bitmap thumbnail;
                using (Image image = Image.FromFile(content[ContentDatabase.THUMBNAIL]))
                {
                    thumbnail = new Bitmap(image, QVGA_WIDTH, QVGA_HEIGHT);
                }
                ThumbnailBuffer.AddToBuffer(filePath, thumbnail);
                return thumbnail.GetHbitmap();
            }
            catch (Exception ex)
            {
                ReleaseTrace.Output("GetThumbNail_QVGA " + filePath + " : " + ex.Message);
                return IntPtr.Zero;
            }
        }

        /// <summary>
        /// Whether the content is an odekake (take-out) content.
        /// </summary>
        public bool IsSelectedContentOdekake(string filePath)
        {
            return IsMarked(filePath, ContentDatabase.ODEKAKE);
        }

        /// <summary>
        /// Whether the content is parental-rated.
        /// </summary>
        public bool GetPrentalRates(string filePath)
        {
            return IsMarked(filePath, ContentDatabase.PARENTAL);
        }

        private static bool IsMarked(string filePath, int field)
        {
            string[] content = ContentDatabase.FindContent(filePath);
            return null != content && "1" == content[field];
        }
    }
}
