namespace VisionCommon
{
    public enum eColor
    {
        Red,
        FindRoi,
    }
}
