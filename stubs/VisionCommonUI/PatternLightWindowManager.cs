// Stand-in for the vision framework UI's pattern light window (VisionCommonUI): shows the light levels a pattern would set.
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using VisionCommon;

namespace VisionCommonUI
{
    public static class PatternLightWindowManager
    {
        private static Window _window;

        /// <summary>
        /// Shows the pattern's light levels, one line per channel; a window still open from an earlier
        /// call is replaced.
        /// </summary>
        public static void ShowLightSettingWindow(FovInfo fovInfo, PatternInfo patternInfo)
        {
            ShowLevels(ref _window, "Pattern Light", patternInfo.LightInfo,
                $"FOV: {fovInfo}", $"Pattern: {patternInfo.GetPatternIndex()} {patternInfo.Description}");
        }

        /// <summary>Replaces the window in <paramref name="window"/> with one listing the headers and the levels.</summary>
        internal static void ShowLevels(ref Window window, string title, LightInfo lightInfo, params string[] headers)
        {
            if (window?.IsLoaded == true)
            {
                window.Close();
            }

            var panel = new StackPanel { Margin = new Thickness(10) };
            var levels = lightInfo?.Levels;
            var lines = levels == null || levels.Count == 0
                ? new[] { "No light channel set." }
                : levels.Select((level, channel) => $"Channel {channel + 1}: {level}");
            foreach (var line in headers.Concat(lines))
            {
                panel.Children.Add(new TextBlock { Text = line });
            }

            var shown = new Window
            {
                Title = title,
                Content = panel,
                SizeToContent = SizeToContent.WidthAndHeight,
                Owner = Application.Current?.MainWindow,
                Left = WindowUtil.GetLeftWithRatioOnMainWindow(0.7),
                Top = WindowUtil.GetTopWithRatioOnMainWindow(0.3),
            };
            shown.Show();
            window = shown;
        }
    }
}
