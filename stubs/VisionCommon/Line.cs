namespace VisionCommon
{
    public class Line<T>
    {
    }
}
