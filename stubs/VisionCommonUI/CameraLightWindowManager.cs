// Stand-in for the vision framework UI's camera light window (VisionCommonUI): shows the light levels the FOV's grab would set.
using System.Linq;
using System.Windows;
using System.Windows.Controls;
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
            _window?.Close();

            var recipe = VisionRecipeManager.GetFovRecipe(fovInfo);
            var panel = new StackPanel { Margin = new Thickness(10) };
            panel.Children.Add(new TextBlock { Text = $"FOV: {fovInfo}" });
            panel.Children.Add(new TextBlock { Text = $"Camera: {recipe?.CamRecipe.CamId}" });
            var levels = recipe?.LightInfo?.Levels;
            if (levels == null || levels.Count == 0)
            {
                panel.Children.Add(new TextBlock { Text = "No light channel set." });
            }
            else
            {
                foreach (var line in levels.Select((level, channel) => $"Channel {channel + 1}: {level}"))
                {
                    panel.Children.Add(new TextBlock { Text = line });
                }
            }

            var window = new Window
            {
                Title = "Camera Light",
                Content = panel,
                SizeToContent = SizeToContent.WidthAndHeight,
                Owner = Application.Current?.MainWindow,
                Left = WindowUtil.GetLeftWithRatioOnMainWindow(0.7),
                Top = WindowUtil.GetTopWithRatioOnMainWindow(0.3),
            };
            window.Closed += (s, e) =>
            {
                if (_window == window)
                {
                    _window = null;
                }
            };
            _window = window;
            window.Show();
        }
    }
}
