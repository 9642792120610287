namespace VisionCommon
{
    public enum eDisplayMode
    {
    }
}
