// Stand-in for the recommendation engine: it traces what it is asked; it can be used once its
// data (Data/Recommended.txt) is there.
using System.IO;
using Sony.VFTV.AppLib;
using Sony.VFTV.Common;

namespace Sony.VFTV.UI.VFTVUIInterfaceManager
{
    /// <summary>
    /// Stand-in for the recommendation engine.
    /// </summary>
    public class RecommendedIFWrapper
    {
        /// <summary>
        /// ERR_OK once the engine's data is there.
        /// </summary>
        public ERRORCODE IsRecommendCanUse()
        {
            return File.Exists(AppManager.GetDataFilePath("Recommended.txt")) ? ERRORCODE.ERR_OK : ERRORCODE.E_FAILED;
        }

        /// <summary>
        /// Traces the EPG update.
        /// </summary>
        public void UpdateEPGData(TunerSource source)
        {
            ReleaseTrace.Output("RecommendedIFWrapper.UpdateEPGData " + source);
        }

        /// <summary>
        /// Traces the recommendation refresh.
        /// </summary>
        public void UpdateRecommendedContents(bool isAuto)
        {
            ReleaseTrace.Output("RecommendedIFWrapper.UpdateRecommendedContents " + isAuto);
        }
    }
}
