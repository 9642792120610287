namespace VisionDirector
{
    public class MotionDirector
    {
    }
}
