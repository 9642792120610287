// Stand-in for the vision framework's angle (VisionCommon): kept in degrees, readable in radians.
using System;

namespace VisionCommon
{
    /// <summary>
    /// Operators build new instances from the degree values, leaving operands unchanged; ToString
    /// shows at most three decimals.
    /// </summary>
    public class Angle : ICloneable
    {
        public double Degree { get; set; }

        public double Radian => Degree * Math.PI / 180.0;

        public static Angle CreateWithDegree(double degree)
        {
            return new Angle { Degree = degree };
        }

        public static Angle CreateWithRadian(double radian)
        {
            return new Angle { Degree = radian * 180.0 / Math.PI };
        }

        public object Clone()
        {
            return MemberwiseClone();
        }

        public static Angle operator +(Angle a, Angle b)
        {
            return CreateWithDegree(a.Degree + b.Degree);
        }

        public static Angle operator -(Angle a, Angle b)
        {
            return CreateWithDegree(a.Degree - b.Degree);
        }

        public static Angle operator -(Angle a)
        {
            return CreateWithDegree(-a.Degree);
        }

        public override string ToString()
        {
            return $"{Degree:0.###} deg";
        }
    }
}
