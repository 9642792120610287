// Stand-in for the pre-processing morphology kinds (MilPattern); contiguous from 0.
namespace MilPattern
{
    public enum eMorphologyType
    {
        None,
        Erode,
        Dilate,
        Open,
        Close,
    }
}
