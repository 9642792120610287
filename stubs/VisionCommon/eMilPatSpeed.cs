namespace MilCommon
{
    public enum eMilPatSpeed
    {
    }
}
