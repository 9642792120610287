namespace VisionCommon
{
    public class ROI
    {
    }
}
