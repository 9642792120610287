namespace VisionCommonUI
{
    using VisionCommon;

    public abstract class PatternListViewModelBase
    {
        public abstract PatternInfo CreateDefaultPatternInfo(int patternId);
        public abstract void StartGrabFindSeq(PatternInfo patternInfo);
        public abstract void StartFindSeq(PatternInfo patternInfo);
        public abstract void RegisterPatternWindow();
        public abstract void CreatePatternSettingWindow();
    }
}
