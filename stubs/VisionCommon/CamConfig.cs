namespace VisionCommon
{
    public class CamConfig
    {
    }
}
