// Stand-in for the vision framework UI's message strings (VisionCommonUI resources): plain English texts.
namespace VisionCommonUI.Resources
{
    public static class StrTokens
    {
        public const string MSG_O_SaveCompleted = "Saved.";
        public const string MSG_O_RegisterCompleted = "Registered.";
        public const string MSG_O_CopyCompleted = "Copied.";
        public const string MSG_O_TrainCompleted = "Training completed.";
        public const string MSG_Q_Delete = "Delete this pattern?";
        public const string MSG_Q_CopyPatternZero = "Copy the settings of the main pattern (sub-pattern 0) into this pattern?";
        public const string MSG_Q_ContinuToTrainPattern = "Train the pattern with the current train ROI and origin?";
        public const string MSG_Q_ApplyMaskToSubPatterns = "Apply the mask to the sub-patterns?";
        /// <summary>{0}: the sub-pattern index whose origin the others take.</summary>
        public const string MSG_Q_SyncPatternOriginFormat = "Sync the train origin of every sub-pattern to sub-pattern {0}?";
        public const string MSG_W_AllSubPatternRemoved = "All sub-patterns will be removed.";
        /// <summary>{0}: the sub-pattern ids that were not found.</summary>
        public const string MSG_W_PatternNotFoundFormat = "Pattern not found for sub-pattern(s): {0}";
        public const string MSG_E_PatternNotFound = "Pattern not found.";
        public const string MSG_E_PatternNotActivated = "The pattern is not activated.";
        public const string MSG_E_PatternNotTrained = "The pattern is not trained.";
        public const string MSG_E_TrainFailed = "Training failed.";
        public const string MSG_E_SaveFailed = "Saving failed.";
        public const string MSG_E_TrainRoiNotSet = "Set the train ROI first.";
        public const string MSG_E_InvalidTrainOrigin = "The train origin lies outside the find ROI.";
        public const string MSG_E_ImageNotReady = "No image to inspect. Grab or load an image first.";
        public const string MSG_E_NoSubPatterns = "The pattern has no sub-patterns.";
        public const string MSG_E_PatternTypeNone = "Choose a pattern type.";
        public const string MSG_E_DescriptionEmpty = "Enter a description.";
        public const string MSG_E_RegisterLineFinderFirst = "Register at least two line patterns first.";
        public const string MSG_E_SelectBlockId = "Choose both line patterns.";
        public const string MSG_E_SelectDifferenceBlockId = "Choose two different line patterns.";
    }
}
