// Stand-in for the vision framework's keys into the host's registries (VisionCommon).
namespace VisionCommon
{
    public static class VisionKeys
    {
        /// <summary>Key of the manual find sequence in VisionEnv.AuroraEnv.SequenceEntry.</summary>
        public const string ManualFindSeqKey = "ManualFindSeq";
    }
}
