// Stand-in for the vision framework's sequence state (VisionSequence).
namespace VisionSequence.Pattern
{
    public enum SequenceRunState
    {
        /// <summary>Idle; Start is accepted.</summary>
        Init,
        Running,
    }
}
