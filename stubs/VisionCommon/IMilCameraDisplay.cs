namespace VisionCommon
{
    public interface IMilCameraDisplay
    {
    }
}
