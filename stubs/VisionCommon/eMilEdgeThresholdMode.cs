namespace MilCommon
{
    public enum eMilEdgeThresholdMode
    {
    }
}
