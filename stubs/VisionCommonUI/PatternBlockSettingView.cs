namespace VisionCommonUI
{
    public class PatternBlockSettingView : System.Windows.Controls.UserControl
    {
    }
}
