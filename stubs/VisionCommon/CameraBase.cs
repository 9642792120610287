namespace VisionCommon
{
    public class CameraBase
    {
    }
}
