// Stand-in for the vision framework's line segment between two points (VisionCommon).
namespace VisionCommon
{
    public class Line<T>
    {
        public T StartPoint { get; set; }
        public T EndPoint { get; set; }

        public Line(T startPoint, T endPoint)
        {
            StartPoint = startPoint;
            EndPoint = endPoint;
        }
    }
}
