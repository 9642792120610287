// Stand-in for the vision framework's point in calibrated (stage) units (VisionCommon).
namespace VisionCommon
{
    public class StaticPoint : DoublePoint
    {
        public StaticPoint()
        {
        }

        public StaticPoint(double x, double y)
            : base(x, y)
        {
        }
    }
}
