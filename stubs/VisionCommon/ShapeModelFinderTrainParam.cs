// Stand-in for MIL's shape model finder train parameters (MilPattern): the synthetic shape and its sizes in pixels.
using MilCommon;

namespace MilPattern
{
    public class ShapeModelFinderTrainParam
    {
        public eModelType ModelType { get; set; } = eModelType.eCircle;
        public double Width { get; set; } = 100;
        public double Height { get; set; } = 100;
        public double Radius { get; set; } = 50;
        public double InnerRadius { get; set; } = 30;
        public double OuterRadius { get; set; } = 60;
        public double HorizontalThickness { get; set; } = 20;
        public double VerticalThickness { get; set; } = 20;

        public ShapeModelFinderTrainParam Clone()
        {
            return (ShapeModelFinderTrainParam)MemberwiseClone();
        }

        public void CopyTo(ShapeModelFinderTrainParam target)
        {
            target.ModelType = ModelType;
            target.Width = Width;
            target.Height = Height;
            target.Radius = Radius;
            target.InnerRadius = InnerRadius;
            target.OuterRadius = OuterRadius;
            target.HorizontalThickness = HorizontalThickness;
            target.VerticalThickness = VerticalThickness;
        }

        /// <summary>The sizes the model type draws with are all positive.</summary>
        public bool IsValid()
        {
            switch (ModelType)
            {
                case eModelType.eCircle:
                    return Radius > 0;
                case eModelType.eRing:
                    return InnerRadius > 0 && InnerRadius < OuterRadius;
                case eModelType.eCross:
                    return Width > 0 && Height > 0 && HorizontalThickness > 0 && VerticalThickness > 0;
                case eModelType.eSquare:
                    return Width > 0;
                default:
                    return Width > 0 && Height > 0;
            }
        }
    }
}
