namespace MilCommon
{
    public enum eMilCodeType
    {
    }
}
