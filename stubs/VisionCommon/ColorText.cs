// Stand-in for the vision framework's text line with its own colour (VisionCommon).
namespace VisionCommon
{
    public class ColorText
    {
        public eColor Color { get; set; }
        public string Text { get; set; }
    }
}
