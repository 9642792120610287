// Stand-in for the vision framework's camera view helpers (VisionCommon).
namespace VisionCommon
{
    public static class CamCommon
    {
        /// <summary>The main operator screen (Graphics) is the main type; others, like ForceOk, are not.</summary>
        public static bool IsMainType(eDisplayType displayType)
        {
            return displayType == eDisplayType.Graphics;
        }
    }
}
