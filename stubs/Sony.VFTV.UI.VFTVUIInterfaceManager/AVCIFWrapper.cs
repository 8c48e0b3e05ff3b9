// Stand-in for the recorder hardware: it records AVC (HD) qualities.
using Sony.VFTV.Common;

namespace Sony.VFTV.UI.VFTVUIInterfaceManager
{
    /// <summary>
    /// Stand-in for the recorder hardware.
    /// </summary>
    public class AVCIFWrapper
    {
        /// <summary>
        /// ERR_OK: AVC recording is supported.
        /// </summary>
        public ERRORCODE IsAVCRecSupported()
        {
            return ERRORCODE.ERR_OK;
        }
    }
}
