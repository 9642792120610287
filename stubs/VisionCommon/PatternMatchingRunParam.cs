// Stand-in for MIL's pattern matching run parameters (MilPattern).
namespace MilPattern
{
    public class PatternMatchingRunParam : RunParamBase
    {
    }
}
