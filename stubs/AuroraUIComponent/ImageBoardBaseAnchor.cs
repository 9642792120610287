// Keeps the host platform's namespace AuroraUIComponent.ImageBoardBase present for the src files that import it; they use no type from it.
namespace AuroraUIComponent.ImageBoardBase
{
    public class ImageBoardBaseAnchor
    {
    }
}
