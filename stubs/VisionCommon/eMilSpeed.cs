namespace MilCommon
{
    public enum eMilSpeed
    {
    }
}
