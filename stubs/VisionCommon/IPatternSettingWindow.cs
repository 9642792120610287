namespace VisionCommon
{
    public interface IPatternSettingWindow
    {
    }
}
