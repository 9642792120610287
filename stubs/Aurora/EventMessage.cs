// Stand-in for the host platform's event message (Aurora.Api): who sent it, which event, and its payload.
namespace Aurora.Api
{
    public class EventMessage
    {
        public string From { get; }
        public string EventId { get; }
        public object Param { get; }

        public EventMessage(string from, string eventId, object param)
        {
            From = from;
            EventId = eventId;
            Param = param;
        }
    }
}
