namespace MilCommon
{
    public enum eModelType
    {
    }
}
