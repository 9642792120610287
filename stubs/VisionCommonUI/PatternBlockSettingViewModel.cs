// Stand-in for the vision framework UI's pattern block model (MilVisionCommonUI.Pattern): which block of a block pattern.
using VisionCommon;

namespace MilVisionCommonUI.Pattern
{
    /// <summary>
    /// One of the two line blocks that a line intersection / line width pattern combines.
    /// </summary>
    public class PatternBlockSettingViewModel
    {
        public PatternInfo PatternInfo { get; }

        /// <summary>1 for the first line, 2 for the second.</summary>
        public int BlockNo { get; }

        public PatternBlockSettingViewModel(PatternInfo patternInfo, int blockNo)
        {
            PatternInfo = patternInfo;
            BlockNo = blockNo;
        }
    }
}
