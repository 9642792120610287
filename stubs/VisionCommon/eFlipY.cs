namespace VisionCalibrator
{
    public enum eFlipY
    {
    }
}
