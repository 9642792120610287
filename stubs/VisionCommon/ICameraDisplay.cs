namespace VisionCommon
{
    public interface ICameraDisplay
    {
    }
}
