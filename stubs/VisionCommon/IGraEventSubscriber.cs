namespace VisionCommon
{
    public interface IGraEventSubscriber
    {
    }
}
