namespace VisionCommon
{
    public enum eFovUiPos
    {
    }
}
