namespace VisionCommon
{
    public interface IUpdateRecipe
    {
    }
}
