// Stand-in for the vision framework's grab & find sequence parameters (VisionSequence).
using VisionCommon;

namespace VisionSequence.Pattern
{
    public class GrabFindProcSeqParams
    {
        public FovInfo FovInfo { get; }
        public PatternInfo PatternInfo { get; }
        /// <summary>The screen whose display shows the grab and the result.</summary>
        public eDisplayType DisplayType { get; }
        public eSeqMode SeqMode { get; }

        public GrabFindProcSeqParams(FovInfo fovInfo, PatternInfo patternInfo, eDisplayType displayType, eSeqMode seqMode)
        {
            FovInfo = fovInfo;
            PatternInfo = patternInfo;
            DisplayType = displayType;
            SeqMode = seqMode;
        }
    }
}
