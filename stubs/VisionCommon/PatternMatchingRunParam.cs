namespace MilPattern
{
    public class PatternMatchingRunParam
    {
    }
}
