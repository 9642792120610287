namespace VisionCommon
{
    public class ImagePoint
    {
    }
}
