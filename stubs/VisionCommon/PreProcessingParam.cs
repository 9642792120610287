namespace MilPattern
{
    public class PreProcessingParam
    {
    }
}
