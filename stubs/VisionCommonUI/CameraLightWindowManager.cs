// Stand-in for the vision framework UI's camera light window (VisionCommonUI): shows the light levels the FOV's grab would set.
using System.Windows;
using VisionCommon;

namespace VisionCommonUI
{
    public static class CameraLightWindowManager
    {
        private static Window _window;

        /// <summary>
        /// Shows the FOV's camera and light levels, one line per channel; a window still open from an
        /// earlier call is replaced.
        /// </summary>
        public static void ShowLightSettingWindow(FovInfo fovInfo)
        {
            var recipe = VisionRecipeManager.GetFovRecipe(fovInfo);
            PatternLightWindowManager.ShowLevels(ref _window, "Camera Light", recipe?.LightInfo,
                $"FOV: {fovInfo}", $"Camera: {recipe?.CamRecipe.CamId}");
        }
    }
}
