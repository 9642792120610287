// Stand-in for the vision framework's kind of screen a camera view sits on (VisionCommon).
namespace VisionCommon
{
    public enum eDisplayType
    {
        /// <summary>The main operator screen.</summary>
        Graphics,
        /// <summary>The force-OK view.</summary>
        ForceOk,
    }
}
