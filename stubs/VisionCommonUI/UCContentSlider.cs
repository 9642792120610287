namespace VisionCommonUI
{
    public class UCContentSlider : System.Windows.Controls.UserControl
    {
    }
}
