// Stand-in for the pre-processing filter kinds (MilPattern); contiguous from 0.
namespace MilPattern
{
    public enum eFilteringType
    {
        NONE,
        SMOOTH,
        MEDIAN,
        SHARPEN,
    }
}
