// Stand-in for the vision framework's sub-system key (VisionCommon): the machine unit a FOV belongs to.
namespace VisionCommon
{
    public class SubSysInfo
    {
        public string SubSysName { get; }

        public SubSysInfo(string subSysName)
        {
            SubSysName = subSysName;
        }

        public override bool Equals(object obj)
        {
            return obj is SubSysInfo other && other.SubSysName == SubSysName;
        }

        public override int GetHashCode()
        {
            return (SubSysName ?? "").GetHashCode();
        }
    }
}
