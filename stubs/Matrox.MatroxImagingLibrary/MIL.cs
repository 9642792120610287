namespace Matrox.MatroxImagingLibrary
{
    public class MIL
    {
    }
}
