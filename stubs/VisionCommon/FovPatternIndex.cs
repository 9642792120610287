// Stand-in for the vision framework's per-FOV pattern index (VisionCommon).
namespace VisionCommon
{
    public class FovPatternIndex : PatternIndex
    {
        public FovInfo FovInfo { get; }
        public string FovName { get; }

        public override string Scope => FovName;

        public FovPatternIndex(FovInfo fovInfo, string fovName, int patternId, int patternSubId)
            : base(patternId, patternSubId)
        {
            FovInfo = fovInfo;
            FovName = fovName;
        }
    }
}
