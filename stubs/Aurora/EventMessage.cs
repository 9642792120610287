namespace Aurora.Api
{
    public class EventMessage
    {
    }
}
