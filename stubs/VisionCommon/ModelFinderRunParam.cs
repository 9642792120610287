// Stand-in for MIL's model finder run parameters (MilPattern).
namespace MilPattern
{
    public class ModelFinderRunParam : RunParamBase
    {
    }
}
