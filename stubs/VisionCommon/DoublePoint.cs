// Stand-in for the vision framework's 2-D point of doubles (VisionCommon), base of ImagePoint and StaticPoint.
using System;

namespace VisionCommon
{
    /// <summary>
    /// The operators keep the runtime type of the left operand, so (a + b) as ImagePoint works
    /// when a is an ImagePoint.
    /// </summary>
    public class DoublePoint : ICloneable
    {
        public double X { get; set; }
        public double Y { get; set; }

        public DoublePoint()
        {
        }

        public DoublePoint(double x, double y)
        {
            X = x;
            Y = y;
        }

        public object Clone()
        {
            return MemberwiseClone();
        }

        private static DoublePoint With(DoublePoint like, double x, double y)
        {
            var p = (DoublePoint)like.Clone();
            p.X = x;
            p.Y = y;
            return p;
        }

        public static DoublePoint operator +(DoublePoint a, DoublePoint b)
        {
            return With(a, a.X + b.X, a.Y + b.Y);
        }

        public static DoublePoint operator -(DoublePoint a, DoublePoint b)
        {
            return With(a, a.X - b.X, a.Y - b.Y);
        }

        public static DoublePoint operator *(DoublePoint a, double k)
        {
            return With(a, a.X * k, a.Y * k);
        }

        public override string ToString()
        {
            return $"({X:0.###}, {Y:0.###})";
        }
    }
}
