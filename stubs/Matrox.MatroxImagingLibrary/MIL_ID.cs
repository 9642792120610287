namespace Matrox.MatroxImagingLibrary
{
    public struct MIL_ID
    {
    }
}
