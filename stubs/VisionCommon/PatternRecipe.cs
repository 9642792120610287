// Stand-in for the vision framework's pattern settings of one FOV (VisionCommon).
namespace VisionCommon
{
    public class PatternRecipe
    {
        public PatternTrackingParam TrackingParam { get; set; } = new PatternTrackingParam();
    }
}
