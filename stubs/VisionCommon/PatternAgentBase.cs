namespace VisionCommon
{
    public class PatternAgentBase
    {
    }
}
