// Stand-in for the vision framework's reference point of a FOV (VisionCommon).
namespace VisionCommon
{
    public class RefPointRecipe
    {
        /// <summary>The reference point in calibrated units, measured from the image centre.</summary>
        public StaticPoint Offset { get; set; } = new StaticPoint(0, 0);
    }
}
