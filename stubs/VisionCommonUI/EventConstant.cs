namespace VisionCommonUI
{
    public static class EventConstant
    {
    }
}
