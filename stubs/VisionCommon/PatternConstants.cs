// Stand-in for the vision framework's pattern type rules (VisionCommon).
namespace VisionCommon
{
    public static class PatternConstants
    {
        /// <summary>Sub ids 1 and up are sub-patterns; 0 is the main pattern.</summary>
        public static bool IsSubPattern(PatternIndex patternIndex)
        {
            return patternIndex.PatternSubId > 0;
        }

        /// <summary>Types whose settings window shows sub-pattern tabs.</summary>
        public static bool IsSubPatternSupport(ePatternType patternType)
        {
            return IsTrainType(patternType) || patternType == ePatternType.Line;
        }

        /// <summary>Types built from two registered line patterns.</summary>
        public static bool IsPatternBlock(ePatternType patternType)
        {
            return patternType == ePatternType.LineIntersection || patternType == ePatternType.LineWidth;
        }

        public static bool IsModelFinder(ePatternType patternType)
        {
            return patternType == ePatternType.Image || patternType == ePatternType.Shape;
        }

        /// <summary>Types that must be trained before they can be found.</summary>
        public static bool IsTrainType(ePatternType patternType)
        {
            return IsModelFinder(patternType) || patternType == ePatternType.Correlation;
        }
    }
}
