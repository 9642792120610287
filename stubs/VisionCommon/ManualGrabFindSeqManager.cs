// Stand-in for the vision framework's manual grab & find sequences (VisionSequence): one sequence per FOV.
using System.Collections.Generic;
using VisionCommon;

namespace VisionSequence.Pattern
{
    public static class ManualGrabFindSeqManager
    {
        private static readonly Dictionary<FovInfo, ISequence> _seqs = new Dictionary<FovInfo, ISequence>();

        /// <summary>The FOV's grab & find sequence, made on first use.</summary>
        public static ISequence GetSeq(FovInfo fovInfo)
        {
            if (!_seqs.TryGetValue(fovInfo, out ISequence seq))
            {
                seq = new ManualGrabFindSeq();
                _seqs[fovInfo] = seq;
            }
            return seq;
        }
    }
}
