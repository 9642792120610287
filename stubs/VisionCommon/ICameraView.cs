namespace VisionCommon
{
    public interface ICameraView
    {
    }
}
