// Stand-in for the evaluation (VPM) service: it traces what it is asked.
using Sony.VFTV.Common;

namespace Sony.VFTV.UI.VFTVUIInterfaceManager
{
    /// <summary>
    /// Stand-in for the evaluation service.
    /// </summary>
    public class VpmIFWrapper
    {
        /// <summary>
        /// Traces the EPG update notice.
        /// </summary>
        public void NotifyVPMEPGUpdate(bool isAuto)
        {
            ReleaseTrace.Output("VpmIFWrapper.NotifyVPMEPGUpdate " + isAuto);
        }

        /// <summary>
        /// Traces the evaluation refresh.
        /// </summary>
        public void UpdateEvaluationStatus()
        {
            ReleaseTrace.Output("VpmIFWrapper.UpdateEvaluationStatus");
        }
    }
}
