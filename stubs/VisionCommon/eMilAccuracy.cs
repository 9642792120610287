namespace MilCommon
{
    public enum eMilAccuracy
    {
    }
}
