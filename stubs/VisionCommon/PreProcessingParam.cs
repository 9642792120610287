// Stand-in for the framework's pre-processing parameters (MilPattern): filter, binarize, morphology and masking steps.
using System.Collections.Generic;
using MilCommon;

namespace MilPattern
{
    public class PreProcessingParam
    {
        public FilteringParam FilParam { get; set; } = new FilteringParam();
        public BinarizationParam BinParam { get; set; } = new BinarizationParam();
        public MorphologyParam MorphParam { get; set; } = new MorphologyParam();
        public MaskingParam CustomizeMaskParam { get; set; } = new MaskingParam();

        /// <summary>Morphology works on the binarized image, so it needs this on.</summary>
        public bool BinaryEnabled()
        {
            return BinParam.Enabled;
        }

        public PreProcessingParam Clone()
        {
            return new PreProcessingParam
            {
                FilParam = new FilteringParam { Enabled = FilParam.Enabled, Types = new List<eFilteringType>(FilParam.Types), RepeatCounts = new List<int>(FilParam.RepeatCounts) },
                BinParam = new BinarizationParam { Enabled = BinParam.Enabled, ThresholdLow = BinParam.ThresholdLow, ThresholdHigh = BinParam.ThresholdHigh, Foreground = BinParam.Foreground },
                MorphParam = new MorphologyParam { Enabled = MorphParam.Enabled, Types = new List<eMorphologyType>(MorphParam.Types), RepeatCounts = new List<int>(MorphParam.RepeatCounts) },
                CustomizeMaskParam = new MaskingParam { Enabled = CustomizeMaskParam.Enabled, MaskingImageName = CustomizeMaskParam.MaskingImageName },
            };
        }

        /// <summary>Filter steps in order; step i runs Types[i] RepeatCounts[i] times.</summary>
        public class FilteringParam
        {
            public bool Enabled { get; set; }
            public List<eFilteringType> Types { get; set; } = new List<eFilteringType>();
            public List<int> RepeatCounts { get; set; } = new List<int>();
        }

        /// <summary>Grey levels from Low to High become the foreground colour, the rest the other one.</summary>
        public class BinarizationParam
        {
            public bool Enabled { get; set; }
            public int ThresholdLow { get; set; } = 128;
            public int ThresholdHigh { get; set; } = 255;
            public eMilForegroundColor Foreground { get; set; } = eMilForegroundColor.White;
        }

        public class MorphologyParam
        {
            public bool Enabled { get; set; }
            public List<eMorphologyType> Types { get; set; } = new List<eMorphologyType>();
            public List<int> RepeatCounts { get; set; } = new List<int>();
        }

        /// <summary>A masking image picked from the MaskingImages folder, by file name.</summary>
        public class MaskingParam
        {
            public bool Enabled { get; set; }
            public string MaskingImageName { get; set; } = string.Empty;
        }
    }
}
