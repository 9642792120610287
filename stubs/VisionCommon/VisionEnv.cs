// Stand-in for the vision framework's access to the host platform (VisionCommon): one shared AuroraEnv.
namespace VisionCommon
{
    public static class VisionEnv
    {
        public static AuroraEnv AuroraEnv { get; } = new AuroraEnv();
    }
}
