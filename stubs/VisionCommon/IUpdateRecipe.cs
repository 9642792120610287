// Stand-in for the vision framework's contract of a view that reloads or pushes its recipe (VisionCommon).
namespace VisionCommon
{
    public interface IUpdateRecipe
    {
        void UpdateRecipeFromFile();
        void UpdateRecipeFromUI();
    }
}
