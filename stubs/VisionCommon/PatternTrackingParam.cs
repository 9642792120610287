// Stand-in for the vision framework's pattern tracking setting (VisionCommon): draw the last found positions of a FOV.
namespace VisionCommon
{
    public class PatternTrackingParam
    {
        public bool Enabled { get; set; }

        /// <summary>How many earlier positions are drawn.</summary>
        public int Count { get; set; } = 5;
    }
}
