// Stand-in for the vision framework's find result of a pattern (VisionCommon).
using System.Collections.Generic;

namespace VisionCommon
{
    public class PatternResult
    {
        public eFoundStatus Status { get; set; } = eFoundStatus.NotFound;
        public List<BaseResult> Results { get; set; } = new List<BaseResult>();
        /// <summary>The region that was searched; null when no search ran.</summary>
        public ROI FindRoi { get; set; }
    }
}
