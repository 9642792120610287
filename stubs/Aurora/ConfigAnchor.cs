namespace Aurora.Api.Config
{
    public class ConfigAnchor
    {
    }
}
