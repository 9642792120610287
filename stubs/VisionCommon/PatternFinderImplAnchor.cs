namespace VisionCommon.PatternFinderImpl
{
    public class PatternFinderImplAnchor
    {
    }
}
