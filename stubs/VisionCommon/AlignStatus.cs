namespace VisionCommon
{
    public enum AlignStatus
    {
    }
}
