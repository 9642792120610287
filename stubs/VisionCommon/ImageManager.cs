namespace VisionCommon
{
    public class ImageManager
    {
    }
}
