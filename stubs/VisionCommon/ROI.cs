// Stand-in for the vision framework's region of interest (VisionCommon): an axis box plus a rotation about its centre.
using System;

namespace VisionCommon
{
    public class ROI : ICloneable
    {
        public double Left { get; set; }
        public double Top { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public Angle Angle { get; set; } = new Angle();

        public double Right => Left + Width;
        public double Bottom => Top + Height;
        public double CenterX => Left + Width * 0.5;
        public double CenterY => Top + Height * 0.5;
        public ImagePoint LeftTop => new ImagePoint(Left, Top);

        public ROI()
        {
        }

        /// <summary>From the upper-left and lower-right corners.</summary>
        public ROI(double left, double top, double right, double bottom, Angle angle = null)
        {
            Left = left;
            Top = top;
            Width = right - left;
            Height = bottom - top;
            Angle = angle ?? new Angle();
        }

        /// <summary>From the centre and the size.</summary>
        public ROI(ImagePoint center, double width, double height, Angle angle = null)
            : this(center.X - width * 0.5, center.Y - height * 0.5, center.X + width * 0.5, center.Y + height * 0.5, angle)
        {
        }

        /// <summary>True when there is no ROI or it has no area.</summary>
        public static bool IsNullOrEmpty(ROI roi)
        {
            return roi == null || roi.Width <= 0 || roi.Height <= 0;
        }

        public object Clone()
        {
            var roi = (ROI)MemberwiseClone();
            roi.Angle = (Angle)Angle?.Clone();
            return roi;
        }

        public override string ToString()
        {
            return $"ROI(C({CenterX:0.##}, {CenterY:0.##}), {Width:0.##}x{Height:0.##}, {Angle})";
        }
    }
}
