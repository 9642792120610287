namespace MilUI
{
    public class ImageMaskView : System.Windows.Controls.UserControl
    {
        public ImageMaskView(VisionCommon.PatternAgentBase a, VisionCommon.PatternInfo p) { }
    }
}
