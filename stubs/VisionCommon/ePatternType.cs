namespace VisionCommon
{
    public enum ePatternType
    {
    }
}
