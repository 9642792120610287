namespace VisionCommon
{
    public enum eCamId
    {
    }
}
