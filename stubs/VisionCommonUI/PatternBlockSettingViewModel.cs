namespace MilVisionCommonUI.Pattern
{
    public class PatternBlockSettingViewModel
    {
    }
}
