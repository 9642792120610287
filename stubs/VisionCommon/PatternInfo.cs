// Stand-in for the vision framework's pattern info (VisionCommon): what a pattern is and where it lives.
using System;
using Matrox.MatroxImagingLibrary;
using MilPattern;

namespace VisionCommon
{
    public class PatternInfo : ICloneable
    {
        public PatternIndex PatternIndex { get; set; }
        public ePatternType PatternType { get; set; } = ePatternType.NoPattern;
        public string Description { get; set; } = string.Empty;
        /// <summary>New patterns start active; an inactive one is never found.</summary>
        public bool IsActivated { get; set; } = true;
        public bool IsQuickFind { get; set; }
        public MIL_ID MilSystemId { get; set; } = MIL.M_NULL;
        public LightInfo LightInfo { get; set; } = new LightInfo();
        public PreProcessingParam PreProcParam { get; set; } = new PreProcessingParam();

        public PatternIndex GetPatternIndex()
        {
            return PatternIndex;
        }

        public int GetPatternId()
        {
            return PatternIndex.PatternId;
        }

        public int GetPatternSubId()
        {
            return PatternIndex.PatternSubId;
        }

        public void SetPatternSubId(int patternSubId)
        {
            PatternIndex.PatternSubId = patternSubId;
        }

        /// <summary>A deep copy of the same kind (FOV or camera), so edits on it leave this one alone.</summary>
        public object Clone()
        {
            var pi = (PatternInfo)MemberwiseClone();
            pi.PatternIndex = (PatternIndex)PatternIndex?.Clone();
            pi.LightInfo = LightInfo?.Clone();
            pi.PreProcParam = PreProcParam?.Clone();
            return pi;
        }

        public override string ToString()
        {
            return $"{PatternIndex} {PatternType} \"{Description}\"";
        }
    }
}
