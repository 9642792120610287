namespace MilPattern
{
    public enum eFilteringType
    {
    }
}
