// Stand-in for the vision framework's geometry helpers (VisionCommon): distance and rotation of points.
using System;

namespace VisionCommon
{
    public static class MathUtil
    {
        public static double CalculateDistance(DoublePoint p1, DoublePoint p2)
        {
            double dx = p2.X - p1.X;
            double dy = p2.Y - p1.Y;
            return Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>Rotates p by angle about center (the origin when none is given); p's type is kept.</summary>
        public static T Rotate<T>(T p, Angle angle, DoublePoint center = null) where T : DoublePoint
        {
            double cx = center?.X ?? 0;
            double cy = center?.Y ?? 0;
            double cos = Math.Cos(angle.Radian);
            double sin = Math.Sin(angle.Radian);
            double dx = p.X - cx;
            double dy = p.Y - cy;
            var ret = (T)p.Clone();
            ret.X = cx + dx * cos - dy * sin;
            ret.Y = cy + dx * sin + dy * cos;
            return ret;
        }
    }
}
