// Stand-in for the vision framework's sequence mode (VisionSequence).
namespace VisionSequence.Pattern
{
    public enum eSeqMode
    {
        Normal,
    }
}
