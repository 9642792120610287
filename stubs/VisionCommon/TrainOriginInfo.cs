// Stand-in for the framework's train origin row (MilPattern): a pattern's found origin and its offset from the reference.
using System.Windows.Media;
using VisionCommon;

namespace MilPattern
{
    public class TrainOriginInfo
    {
        public PatternInfo PaternInfo { get; }
        public SolidColorBrush Brush { get; }
        public ImagePoint OriginPoint { get; set; } = new ImagePoint();
        public Angle T { get; set; } = new Angle();
        public ImagePoint OriginOffset { get; set; } = new ImagePoint();
        public Angle TOffset { get; set; } = new Angle();

        public TrainOriginInfo(PatternInfo patternInfo, SolidColorBrush brush)
        {
            PaternInfo = patternInfo;
            Brush = brush;
        }

        /// <summary>Shares the pattern info, so a clone still compares equal to its source by PaternInfo.</summary>
        public TrainOriginInfo Clone()
        {
            var info = (TrainOriginInfo)MemberwiseClone();
            info.OriginPoint = OriginPoint.Clone() as ImagePoint;
            info.T = T.Clone() as Angle;
            info.OriginOffset = OriginOffset.Clone() as ImagePoint;
            info.TOffset = TOffset.Clone() as Angle;
            return info;
        }
    }
}
