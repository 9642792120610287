// Stand-in for the vision framework's sequence contract (VisionSequence): a step chain that runs from Init.
namespace VisionSequence.Pattern
{
    public interface ISequence
    {
        SequenceRunState RunState { get; }

        /// <summary>Runs the sequence with its parameters (GrabFindProcSeqParams, FindSeqParams).</summary>
        void Start(object seqParams);
    }
}
