// Stand-in for the vision framework's point in image pixels (VisionCommon).
namespace VisionCommon
{
    public class ImagePoint : DoublePoint
    {
        public ImagePoint()
        {
        }

        public ImagePoint(double x, double y)
            : base(x, y)
        {
        }
    }
}
