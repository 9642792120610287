namespace VisionCommon
{
    public enum eGraphicToClear
    {
        All,
        Measure,
    }
}
