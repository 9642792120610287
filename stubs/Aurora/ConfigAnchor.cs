// Keeps the host platform's namespace Aurora.Api.Config present for the src files that import it; they use no type from it.
namespace Aurora.Api.Config
{
    public class ConfigAnchor
    {
    }
}
