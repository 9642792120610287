// Stand-in for the framework's line intersection block run parameters (MilPattern): two line pattern ids.
namespace MilPattern
{
    public class LineIntersectionRunParam : RunParamBase
    {
        /// <summary>-1 means no line chosen.</summary>
        public int PatternId1 { get; set; } = -1;
        public int PatternId2 { get; set; } = -1;
    }
}
