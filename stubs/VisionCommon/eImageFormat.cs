// Stand-in for the vision framework's image file format; its lower-case name is the file extension (VisionCommon).
namespace VisionCommon
{
    public enum eImageFormat
    {
        BMP,
        PNG,
        JPG,
    }
}
