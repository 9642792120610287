namespace VisionCommon.Events
{
    public class EventsAnchor
    {
    }
}
