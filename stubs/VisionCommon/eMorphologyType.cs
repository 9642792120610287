namespace MilPattern
{
    public enum eMorphologyType
    {
    }
}
