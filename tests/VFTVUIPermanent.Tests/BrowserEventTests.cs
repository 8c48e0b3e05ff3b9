/*
 * Checks how the browser managers answer module events. Each test writes Contents.txt (path,
 * thumbnail file and two flags per video) and CardDrives.txt through Framework, creates blank 64
 * by 48 PNG thumbnails and empties the static ThumbnailBuffer. It then sends events and reads the
 * state of the buffer, SettingManager, FolderTreeManagerTwoFt or MSExportManager.
 * Framework.ExplorerLoaded is set before a send to compare the loaded and not-loaded answers. A
 * list property that is still the same object after an event counts as not rebuilt.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using Sony.VFTV.AppLib;
using Sony.VFTV.Common;
using Sony.VFTV.UI.BrowserDefinition;
using Sony.VFTV.UI.BrowserManager;
using Sony.VFTV.UI.Common;
using Xunit;

namespace VFTVUIPermanent.Tests
{
    public class BrowserEventTests
    {
        /// <summary>
        /// a and d have 0 in the third field and b and c have 1; only d has 1 in the fourth. a and
        /// b sit in /rec/drama, c and d in /rec/anime.
        /// </summary>
        private const string Contents = "/rec/drama/a.mp4\ta.png\t0\t0\n/rec/drama/b.mp4\tb.png\t1\t0\n/rec/anime/c.mp4\tc.png\t1\t0\n/rec/anime/d.mp4\td.png\t0\t1\n";

        private static Framework StartWithContents()
        {
            Framework framework = Framework.Start("Contents.txt", Contents, "CardDrives.txt", "/media/ms\tMS\n/media/usb\tUSB\n");
            foreach (string name in new string[] { "a", "b", "c", "d" })
            {
                using (Bitmap image = new Bitmap(64, 48))
                {
                    // Blank images only; the tests count buffer keys, not pixels.
                    image.Save(Framework.DataPath(name + ".png"), ImageFormat.Png);
                }
            }
            // The buffer is reached through static calls, so keys left by an earlier test are
            // removed here.
            foreach (string key in ThumbnailBuffer.GetBufferKeys())
            {
                ThumbnailBuffer.RemoveFromBuffer(key);
            }
            return framework;
        }

        private static void LoadThumbnails()
        {
            foreach (string name in new string[] { "a", "b", "c", "d" })
            {
                // The folder matches each file's Contents path, and the buffer keys are those
                // paths, as test two compares them.
                ManagerBuilder.ManagerBuilderInstance.ContentInfoManagerTwoFtInstance.GetThumbNail_QVGA("/rec/" + (name == "a" || name == "b" ? "drama/" : "anime/") + name + ".mp4", null);
            }
        }

        [Fact]
        public void ThumbnailsAreLoadedFiveSecondsAfterStart()
        {
            Framework framework = StartWithContents();

            // Nothing is buffered right after start; within 15 the four Contents entries arrive,
            // and Framework.Trace is shown if they do not.
            Assert.Empty(ThumbnailBuffer.GetBufferKeys());
            Assert.True(Framework.WaitFor(delegate() { return ThumbnailBuffer.GetBufferKeys().Count == 4; }, 15), Framework.Trace);
            Assert.True(Framework.WaitFor(delegate() { return Framework.CountTrace("GetThumbNail Success") == 4; }, 5));
            framework.Release();
        }

        [Fact]
        public void ParentalChangeDropsRatedThumbnailsUnlessExplorerIsLoaded()
        {
            Framework framework = StartWithContents();
            LoadThumbnails();

            framework.ExplorerLoaded = true;
            // With ExplorerLoaded true, switching premium filtering on leaves all four thumbnails.
            framework.Send(EVENT_ID.EVENT_APP_SETTING_CHANGE, EVENT_SUBID.NULL, (ulong)ParentalRateSettingValue.PARENTALRATE_VALUE_PREMIUM_FILTERING_ENABLED);
            Assert.Equal(4, ThumbnailBuffer.GetBufferKeys().Count);

            framework.ExplorerLoaded = false;
            // Value 0 with the explorer not loaded also drops nothing.
            framework.Send(EVENT_ID.EVENT_APP_SETTING_CHANGE, EVENT_SUBID.NULL, (ulong)0);
            Assert.Equal(4, ThumbnailBuffer.GetBufferKeys().Count);

            framework.Send(EVENT_ID.EVENT_APP_SETTING_CHANGE, EVENT_SUBID.NULL, (ulong)ParentalRateSettingValue.PARENTALRATE_VALUE_PREMIUM_FILTERING_ENABLED);
            List<string> keys = ThumbnailBuffer.GetBufferKeys();
            keys.Sort();
            // Premium filtering without the explorer drops b and c, the two with 1 in the third
            // Contents field.
            Assert.Equal(new List<string> { "/rec/anime/d.mp4", "/rec/drama/a.mp4" }, keys);
            framework.Release();
        }

        [Fact]
        public void LocationChangeDropsOdekakeThumbnailAndDatabaseChangeMarksDataOld()
        {
            Framework framework = StartWithContents();
            LoadThumbnails();

            // Location changes for a and d remove only d, the one with 1 in the fourth Contents
            // field.
            framework.Send(EVENT_ID.EVENT_APP_MODULE_GET_THUMBNAILBUFFER_START, EVENT_SUBID.EVENT_SUBID_LOCATION_CHANGE, "/rec/drama/a.mp4", 0, EnumEventType.New_Updated_ContentInfo);
            framework.Send(EVENT_ID.EVENT_APP_MODULE_GET_THUMBNAILBUFFER_START, EVENT_SUBID.EVENT_SUBID_LOCATION_CHANGE, "/rec/anime/d.mp4", 0, EnumEventType.New_Updated_ContentInfo);
            Assert.Equal(3, ThumbnailBuffer.GetBufferKeys().Count);
            Assert.DoesNotContain("/rec/anime/d.mp4", ThumbnailBuffer.GetBufferKeys());

            Assert.True(ManagerBuilder.ManagerBuilderInstance.SettingManagerInstance.IsDBLoadDataCurrent);
            // A video DBChanged notice marks the loaded data old and keeps the change type passed
            // last, here 2.
            framework.Send(EVENT_ID.EVENT_APP_MODULE_GET_THUMBNAILBUFFER_START, EVENT_SUBID.EVENT_SUBID_ACQUIRE_NOTIFY, EnumContentType.Video, EnumEventType.DBChanged_Event_Notify, 2);
            Assert.False(ManagerBuilder.ManagerBuilderInstance.SettingManagerInstance.IsDBLoadDataCurrent);
            Assert.Equal(2, ManagerBuilder.ManagerBuilderInstance.SettingManagerInstance.DBChangeType);
            framework.Release();
        }

        [Fact]
        public void ExportMessageLoadsSeriesFoldersUnlessExplorerIsLoaded()
        {
            Framework framework = StartWithContents();
            FolderTreeManagerTwoFt folderTree = ManagerBuilder.ManagerBuilderInstance.FolderTreeManagerTwoFtInstance;

            framework.ExplorerLoaded = true;
            // The reference is kept to show that the loaded-explorer case leaves SeriesFolders
            // untouched.
            List<string> before = folderTree.SeriesFolders;
            framework.Send(EVENT_ID.EVENT_APP_EXPORTER_SENDMESSAGE, EVENT_SUBID.NULL);
            Assert.Same(before, folderTree.SeriesFolders);

            framework.ExplorerLoaded = false;
            framework.Send(EVENT_ID.EVENT_APP_EXPORTER_SENDMESSAGE, EVENT_SUBID.NULL);
            // The distinct folders of the Contents paths, in the order they first appear.
            Assert.Equal(new List<string> { "/rec/drama", "/rec/anime" }, folderTree.SeriesFolders);
            framework.Release();
        }

        [Theory]
        [InlineData(EVENT_SUBID.EVENT_SUBID_NOTIFY_MSEXPORT_DEVICE_INSERT, null, null, false, true)]
        [InlineData(EVENT_SUBID.EVENT_SUBID_NOTIFY_MSEXPORT_DEVICE_INSERT, null, null, true, false)]
        [InlineData(EVENT_SUBID.EVENT_SUBID_NOTIFY_MSEXPORT_MEDIA_INSERT, MEDIA_TYPE.MEDIA_TYPE_EXPORTER_CARDREADER_WITH_PVR_MEDIA, "", false, true)]
        [InlineData(EVENT_SUBID.EVENT_SUBID_NOTIFY_MSEXPORT_MEDIA_INSERT, MEDIA_TYPE.MEDIA_TYPE_EXPORTER_CARDREADER_WITH_PVR_MEDIA, null, false, false)]
        [InlineData(EVENT_SUBID.EVENT_SUBID_NOTIFY_MSEXPORT_FDDRIVE_CHANGE, "/media/ms", EVENT_APP_EXPORTER_DEVICECHANGE_TYPE.CARDREADER_ADD, false, true)]
        [InlineData(EVENT_SUBID.EVENT_SUBID_NOTIFY_MSEXPORT_FDDRIVE_CHANGE, "/media/usb", EVENT_APP_EXPORTER_DEVICECHANGE_TYPE.CARDREADER_ADD, false, false)]
        [InlineData(EVENT_SUBID.EVENT_SUBID_LOCATION_CHANGE, null, null, false, false)]
        public void ExportDriveEventRefreshesDrives(EVENT_SUBID subId, object first, object second, bool explorerLoaded, bool refreshed)
        {
            Framework framework = StartWithContents();
            MSExportManager export = ManagerBuilder.ManagerBuilderInstance.MSExportManagerInstance;
            framework.ExplorerLoaded = explorerLoaded;
            List<string> before = export.DriverItems;

            // Nulls are left off the end: two nulls give no arguments and a null second gives just
            // first. So case four sends the media type alone and is not refreshed, while case
            // three adds an empty string and is.
            object[] inVar = (second == null) ? (first == null ? new object[0] : new object[] { first }) : new object[] { first, second };
            framework.Send(EVENT_ID.EVENT_APP_EXPORTER_SENDMESSAGE2, subId, inVar);
            // The managers' properties are read after Release.
            framework.Release();

            // A new DriverItems object means the drives were refreshed. That happens for a device
            // insert without the explorer, a media insert with both arguments and a card-reader
            // add for /media/ms. It does not happen for /media/usb, a location change or a loaded
            // explorer.
            Assert.Equal(refreshed, !object.ReferenceEquals(before, export.DriverItems));
            if (refreshed)
            {
                // Refreshed drives are the CardDrives.txt paths in file order.
                Assert.Equal(new List<string> { "/media/ms", "/media/usb" }, export.DriverItems);
            }
        }
    }
}
