// Stand-in for the host platform's motion position (Aurora.Api.Devices).
namespace Aurora.Api.Devices
{
    public class Position
    {
        public double X { get; set; }
        public double Y { get; set; }
    }
}
