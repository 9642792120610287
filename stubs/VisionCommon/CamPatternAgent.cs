// Stand-in for the vision framework's pattern agent of one camera (VisionCommon).
using Matrox.MatroxImagingLibrary;

namespace VisionCommon
{
    public class CamPatternAgent : PatternAgentBase
    {
        private readonly eCamId _camId;

        public CamPatternAgent(eCamId camId)
            : base(camId.ToString())
        {
            _camId = camId;
        }

        protected override MIL_ID GetMilSystemIdOf(PatternIndex patternIndex)
        {
            return FovPatternAgent.GetMilSystemId(_camId);
        }
    }
}
