// Stand-in for MIL's image model finder train parameters (MilPattern).
namespace MilPattern
{
    public class ImageModelFinderTrainParam : ImageTrainParam
    {
    }
}
