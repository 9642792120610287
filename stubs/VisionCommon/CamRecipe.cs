// Stand-in for the vision framework's camera part of a FOV recipe (VisionCommon): which camera sees the FOV.
namespace VisionCommon
{
    public class CamRecipe
    {
        public eCamId CamId { get; set; } = eCamId.NONE;
    }
}
