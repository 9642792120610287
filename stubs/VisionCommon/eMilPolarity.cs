namespace MilCommon
{
    public enum eMilPolarity
    {
    }
}
