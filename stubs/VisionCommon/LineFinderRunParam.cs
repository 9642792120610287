namespace MilPattern
{
    public class LineFinderRunParam
    {
    }
}
