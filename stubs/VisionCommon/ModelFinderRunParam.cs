namespace MilPattern
{
    public class ModelFinderRunParam
    {
    }
}
