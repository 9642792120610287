// Stand-in for the vision framework's find sequence parameters (VisionSequence): find on a given image.
using Matrox.MatroxImagingLibrary;
using VisionCommon;

namespace VisionSequence.Pattern
{
    public class FindSeqParams
    {
        public MIL_ID Image { get; }
        public FovInfo FovInfo { get; }
        public PatternInfo PatternInfo { get; }
        /// <summary>The screen whose display shows the result.</summary>
        public eDisplayType DisplayType { get; }
        public eSeqMode SeqMode { get; }

        public FindSeqParams(MIL_ID image, FovInfo fovInfo, PatternInfo patternInfo, eDisplayType displayType, eSeqMode seqMode)
        {
            Image = image;
            FovInfo = fovInfo;
            PatternInfo = patternInfo;
            DisplayType = displayType;
            SeqMode = seqMode;
        }
    }
}
