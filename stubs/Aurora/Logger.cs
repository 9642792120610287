namespace Aurora.Api
{
    public class Logger
    {
    }
}
