namespace VisionCommon
{
    public class CameraAgentBase
    {
    }
}
