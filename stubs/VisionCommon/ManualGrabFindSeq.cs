// Stand-in for the vision framework's manual grab & find sequence of one FOV (VisionSequence): grab, find, draw.
using Aurora.Api;
using Matrox.MatroxImagingLibrary;
using VisionCommon;

namespace VisionSequence.Pattern
{
    public class ManualGrabFindSeq : ISequence
    {
        private readonly Logger _logger = new Logger("ManualGrabFindSeq");

        /// <summary>Grab buffer kept between runs and handed back to the camera agent.</summary>
        private MIL_ID _grabImage = MIL.M_NULL;

        public SequenceRunState RunState { get; private set; } = SequenceRunState.Init;

        /// <summary>
        /// Grabs into the FOV's display through its camera agent, finds the pattern in the grabbed
        /// image and draws the result; runs to the end on the caller's thread, then is Init again.
        /// </summary>
        public void Start(object seqParams)
        {
            var param = (GrabFindProcSeqParams)seqParams;
            RunState = SequenceRunState.Running;
            try
            {
                var display = CameraDisplayManager.GetDisplay(param.DisplayType, param.FovInfo);
                CameraAgentBase cameraAgent = CameraAgentManager.GetCameraAgent(param.FovInfo);
                if (display == null || cameraAgent == null)
                {
                    _logger.FuncE($"no display or camera for {param.FovInfo}.");
                    return;
                }
                object grabImage = _grabImage;
                cameraAgent.GrabSync(display, ref grabImage);
                _grabImage = (MIL_ID)grabImage;
                GrabFindSeqUtil.FindAndDraw(param.FovInfo, param.PatternInfo, _grabImage, display);
            }
            finally
            {
                RunState = SequenceRunState.Init;
            }
        }
    }
}
