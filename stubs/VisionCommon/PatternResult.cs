namespace VisionCommon
{
    public class PatternResult
    {
    }
}
