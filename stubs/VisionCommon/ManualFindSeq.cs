// Stand-in for the vision framework's manual find sequence (VisionSequence): find on a given image and draw.
using Aurora.Api;
using VisionCommon;

namespace VisionSequence.Pattern
{
    /// <summary>
    /// The sequence the host keeps under VisionKeys.ManualFindSeqKey in VisionEnv.AuroraEnv.SequenceEntry.
    /// </summary>
    public class ManualFindSeq : ISequence
    {
        private readonly Logger _logger = new Logger("ManualFindSeq");

        public SequenceRunState RunState { get; private set; } = SequenceRunState.Init;

        /// <summary>
        /// Finds the pattern in the image of the params and draws the result on the FOV's display;
        /// runs to the end on the caller's thread, then is Init again.
        /// </summary>
        public void Start(object seqParams)
        {
            var param = (FindSeqParams)seqParams;
            RunState = SequenceRunState.Running;
            try
            {
                var display = CameraDisplayManager.GetDisplay(param.DisplayType, param.FovInfo);
                if (display == null)
                {
                    _logger.FuncE($"no display for {param.FovInfo}.");
                    return;
                }
                GrabFindSeqUtil.FindAndDraw(param.FovInfo, param.PatternInfo, param.Image, display);
            }
            finally
            {
                RunState = SequenceRunState.Init;
            }
        }
    }
}
