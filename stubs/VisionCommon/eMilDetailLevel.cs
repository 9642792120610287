namespace MilCommon
{
    public enum eMilDetailLevel
    {
    }
}
