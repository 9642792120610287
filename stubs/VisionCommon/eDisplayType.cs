namespace VisionCommon
{
    public enum eDisplayType
    {
    }
}
