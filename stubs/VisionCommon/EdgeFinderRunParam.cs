namespace MilPattern
{
    public class EdgeFinderRunParam
    {
    }
}
