namespace MilPattern
{
    public class ShapeModelFinderTrainParam
    {
    }
}
