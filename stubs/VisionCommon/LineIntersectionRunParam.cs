namespace MilPattern
{
    public class LineIntersectionRunParam
    {
    }
}
