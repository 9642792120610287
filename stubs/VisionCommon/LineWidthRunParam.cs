// Stand-in for the framework's line width block run parameters (MilPattern): two line pattern ids.
namespace MilPattern
{
    public class LineWidthRunParam : LineIntersectionRunParam
    {
    }
}
