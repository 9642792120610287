namespace Aurora.Api.Devices
{
    public class Position
    {
    }
}
