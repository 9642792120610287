// Stand-in for the framework's caliper run parameters (MilPattern).
namespace MilPattern
{
    public class CaliperRunParam : RunParamBase
    {
    }
}
