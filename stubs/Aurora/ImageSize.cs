// Stand-in for the host platform's image size (Aurora.Api.DataType): width, height, channels, bit depth.
namespace Aurora.Api.DataType
{
    public class ImageSize
    {
        public int Width { get; set; }
        public int Height { get; set; }
        public int Channel { get; set; }
        public int BitDepth { get; set; }

        public override string ToString()
        {
            return $"{Width}x{Height}x{Channel} ({BitDepth}bit)";
        }
    }
}
