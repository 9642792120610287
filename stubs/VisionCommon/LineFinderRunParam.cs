// Stand-in for the framework's line finder run parameters (MilPattern).
namespace MilPattern
{
    public class LineFinderRunParam : RunParamBase
    {
    }
}
