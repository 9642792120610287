namespace AuroraUIComponent.ImageBoardBase
{
    public class ImageBoardBaseAnchor
    {
    }
}
