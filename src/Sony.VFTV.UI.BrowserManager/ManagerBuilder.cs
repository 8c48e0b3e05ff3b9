namespace Sony.VFTV.UI.BrowserManager
{
    /// <summary>
    /// Hands out the browser's managers.
    /// </summary>
    public class ManagerBuilder
    {
        private static ManagerBuilder _ManagerBuilderInstance = new ManagerBuilder();
        private SettingManager _SettingManagerInstance = new SettingManager();
        private ContentInfoManagerTwoFt _ContentInfoManagerTwoFtInstance = new ContentInfoManagerTwoFt();
        private MSExportManager _MSExportManagerInstance = new MSExportManager();
        private FolderTreeManagerTwoFt _FolderTreeManagerTwoFtInstance = new FolderTreeManagerTwoFt();

        /// <summary>
        /// The managers.
        /// </summary>
        public static ManagerBuilder ManagerBuilderInstance
        {
            get { return _ManagerBuilderInstance; }
        }

        /// <summary>
        /// The browser's settings.
        /// </summary>
        public SettingManager SettingManagerInstance
        {
            get { return _SettingManagerInstance; }
        }

        /// <summary>
        /// The contents' information.
        /// </summary>
        public ContentInfoManagerTwoFt ContentInfoManagerTwoFtInstance
        {
            get { return _ContentInfoManagerTwoFtInstance; }
        }

        /// <summary>
        /// The export drives.
        /// </summary>
        public MSExportManager MSExportManagerInstance
        {
            get { return _MSExportManagerInstance; }
        }

        /// <summary>
        /// The folder tree.
        /// </summary>
        public FolderTreeManagerTwoFt FolderTreeManagerTwoFtInstance
        {
            get { return _FolderTreeManagerTwoFtInstance; }
        }
    }

    /// <summary>
    /// The browser's settings: whether its loaded data is current.
    /// </summary>
    public class SettingManager
    {
        private bool _IsDBLoadDataCurrent;
        private int _DBChangeType;

        /// <summary>
        /// Whether the browser's loaded data is current.
        /// </summary>
        public bool IsDBLoadDataCurrent
        {
            get { return _IsDBLoadDataCurrent; }
        }

        /// <summary>
        /// How the database changed since the data was loaded.
        /// </summary>
        public int DBChangeType
        {
            get { return _DBChangeType; }
        }

        /// <summary>
        /// Marks the loaded data current or not.
        /// </summary>
        public void SetDBLoadDateResult(bool isCurrent)
        {
            SetDBLoadDateResult(isCurrent, 0);
        }

        /// <summary>
        /// Marks the loaded data current or not, with how the database changed.
        /// </summary>
        public void SetDBLoadDateResult(bool isCurrent, int changeType)
        {
            _IsDBLoadDataCurrent = isCurrent;
            _DBChangeType = changeType;
        }
    }
}
