namespace MilCommon
{
    public enum eMilThresholdMode
    {
    }
}
