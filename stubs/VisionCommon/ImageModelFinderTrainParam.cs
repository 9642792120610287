namespace MilPattern
{
    public class ImageModelFinderTrainParam
    {
    }
}
