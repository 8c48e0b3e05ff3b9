namespace Sony.VFTV.UI.VFTVUIInterfaceManager
{
    /// <summary>
    /// Hands out the wrappers of the application's services.
    /// </summary>
    public class IFWrapperManager
    {
        /// <summary>
        /// Created during type initialization, so every caller shares one manager and its wrappers
        /// are built eagerly, before the first getter runs.
        /// </summary>
        private static IFWrapperManager _IFWrapperManagerInstance = new IFWrapperManager();
        /// <summary>
        /// Each wrapper is created once per manager, so its getter returns the same object on every
        /// call.
        /// </summary>
        private ReservationIFWrapper _ReservationIFWrapperInstance = new ReservationIFWrapper();
        private RecommendedIFWrapper _RecommendedIFWrapperInstance = new RecommendedIFWrapper();
        private VpmIFWrapper _VpmIFWrapperInstance = new VpmIFWrapper();
        private AVCIFWrapper _AVCIFWrapperInstance = new AVCIFWrapper();
        private DetailIFWrapper _DetailIFWrapperInstance = new DetailIFWrapper();

        /// <summary>
        /// The wrappers.
        /// </summary>
        public static IFWrapperManager IFWrapperManagerInstance
        {
            get { return _IFWrapperManagerInstance; }
        }

        /// <summary>
        /// The reservations.
        /// </summary>
        public ReservationIFWrapper ReservationIFWrapperInstance
        {
            get { return _ReservationIFWrapperInstance; }
        }

        /// <summary>
        /// The recommendation engine.
        /// </summary>
        public RecommendedIFWrapper RecommendedIFWrapperInstance
        {
            get { return _RecommendedIFWrapperInstance; }
        }

        /// <summary>
        /// The evaluation service.
        /// </summary>
        public VpmIFWrapper VpmIFWrapperInstance
        {
            get { return _VpmIFWrapperInstance; }
        }

        /// <summary>
        /// The recorder hardware.
        /// </summary>
        public AVCIFWrapper AVCIFWrapperInstance
        {
            get { return _AVCIFWrapperInstance; }
        }

        /// <summary>
        /// The EPG.
        /// </summary>
        public DetailIFWrapper DetailIFWrapperInstance
        {
            get { return _DetailIFWrapperInstance; }
        }
    }
}
