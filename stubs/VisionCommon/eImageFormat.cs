namespace VisionCommon
{
    public enum eImageFormat
    {
    }
}
