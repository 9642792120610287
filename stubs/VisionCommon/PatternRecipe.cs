namespace VisionCommon
{
    public class PatternRecipe
    {
    }
}
