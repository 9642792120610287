namespace VisionCommon
{
    public class PatternInfo
    {
    }
}
