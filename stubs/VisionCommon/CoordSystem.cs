namespace VisionCalibrator
{
    public enum CoordSystem
    {
    }
}
