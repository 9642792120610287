namespace VisionCalibrator
{
    public class CalibratorManager
    {
    }
}
