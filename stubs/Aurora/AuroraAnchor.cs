// Keeps the host platform's namespace Aurora present for the src files that import it; they use no type from it.
namespace Aurora
{
    public class AuroraAnchor
    {
    }
}
