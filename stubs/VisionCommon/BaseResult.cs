// Stand-in for the vision framework's single find result (VisionCommon): where, at what angle, how well.
namespace VisionCommon
{
    public class BaseResult
    {
        public ImagePoint ImagePosition { get; set; }
        public Angle Angle { get; set; } = new Angle();
        /// <summary>0 to 100.</summary>
        public double Score { get; set; }
    }
}
