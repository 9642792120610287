// Stand-in for the framework's edge finder run parameters (MilPattern).
namespace MilPattern
{
    public class EdgeFinderRunParam : RunParamBase
    {
    }
}
