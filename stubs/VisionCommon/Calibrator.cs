namespace VisionCalibrator
{
    public class Calibrator
    {
    }
}
