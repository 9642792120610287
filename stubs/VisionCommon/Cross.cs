// Stand-in for the vision framework's cross mark (VisionCommon): an origin, a rotation and an arm length.
using System;

namespace VisionCommon
{
    public class Cross : ICloneable
    {
        public ImagePoint Origin { get; set; } = new ImagePoint();
        public Angle Angle { get; set; } = new Angle();
        /// <summary>Length of each arm from the origin.</summary>
        public double Length { get; set; } = 10;

        public Cross()
        {
        }

        public Cross(ImagePoint origin, double length = 10)
            : this(origin, null, length)
        {
        }

        public Cross(ImagePoint origin, Angle angle, double length)
        {
            Origin = origin;
            Angle = angle ?? new Angle();
            Length = length;
        }

        /// <summary>The arm along the (rotated) Y axis.</summary>
        public Line<ImagePoint> VerticalLine => Arm(0, Length);

        /// <summary>The arm along the (rotated) X axis.</summary>
        public Line<ImagePoint> HorizontalLine => Arm(Length, 0);

        private Line<ImagePoint> Arm(double dx, double dy)
        {
            var end = MathUtil.Rotate(new ImagePoint(Origin.X + dx, Origin.Y + dy), Angle, Origin);
            var start = MathUtil.Rotate(new ImagePoint(Origin.X - dx, Origin.Y - dy), Angle, Origin);
            return new Line<ImagePoint>(start, end);
        }

        public object Clone()
        {
            return new Cross((ImagePoint)Origin.Clone(), (Angle)Angle.Clone(), Length);
        }

        /// <summary>Same origin, angle and length.</summary>
        public override bool Equals(object obj)
        {
            return obj is Cross c && c.Origin.X == Origin.X && c.Origin.Y == Origin.Y
                && c.Angle.Degree == Angle.Degree && c.Length == Length;
        }

        public override int GetHashCode()
        {
            return Origin.X.GetHashCode() ^ Origin.Y.GetHashCode() ^ Angle.Degree.GetHashCode() ^ Length.GetHashCode();
        }

        public override string ToString()
        {
            return $"Cross{Origin} {Angle}";
        }
    }
}
