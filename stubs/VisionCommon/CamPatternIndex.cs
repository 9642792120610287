// Stand-in for the vision framework's per-camera pattern index (VisionCommon).
namespace VisionCommon
{
    public class CamPatternIndex : PatternIndex
    {
        public eCamId CamId { get; }

        public override string Scope => CamId.ToString();

        public CamPatternIndex(eCamId camId, int patternId, int patternSubId)
            : base(patternId, patternSubId)
        {
            CamId = camId;
        }
    }
}
