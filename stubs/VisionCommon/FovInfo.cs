// Stand-in for the vision framework's FOV key (VisionCommon): a field of view of one sub-system, seen by one camera.
namespace VisionCommon
{
    /// <summary>
    /// Two FovInfos are equal when sub-system and FOV id match, so a copy finds the same recipe.
    /// </summary>
    public class FovInfo
    {
        public string SubSysName { get; }
        public int FovId { get; }
        public string FovName { get; }

        public FovInfo(string subSysName, int fovId, string fovName)
        {
            SubSysName = subSysName;
            FovId = fovId;
            FovName = fovName;
        }

        public SubSysInfo ToSubSysInfo()
        {
            return new SubSysInfo(SubSysName);
        }

        /// <summary>"SubSys.FovId", e.g. "Main.0".</summary>
        public string GetKey()
        {
            return $"{SubSysName}.{FovId}";
        }

        public override bool Equals(object obj)
        {
            return obj is FovInfo other && other.SubSysName == SubSysName && other.FovId == FovId;
        }

        public override int GetHashCode()
        {
            return GetKey().GetHashCode();
        }

        public override string ToString()
        {
            return $"{GetKey()} ({FovName})";
        }
    }
}
