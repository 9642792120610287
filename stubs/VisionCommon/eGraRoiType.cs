namespace VisionCommon
{
    public enum eGraRoiType
    {
    }
}
