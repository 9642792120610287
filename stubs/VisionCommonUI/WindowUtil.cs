// Stand-in for the vision framework's window placement helper (VisionCommon): positions relative to the main window.
using System.Windows;

namespace VisionCommon
{
    public static class WindowUtil
    {
        /// <summary>Left edge at the given fraction of the main window's width (the work area when there is none).</summary>
        public static double GetLeftWithRatioOnMainWindow(double ratio)
        {
            Rect area = MainArea();
            return area.Left + area.Width * ratio;
        }

        /// <summary>Top edge at the given fraction of the main window's height (the work area when there is none).</summary>
        public static double GetTopWithRatioOnMainWindow(double ratio)
        {
            Rect area = MainArea();
            return area.Top + area.Height * ratio;
        }

        private static Rect MainArea()
        {
            Window main = Application.Current?.MainWindow;
            // A maximized window's Left/Top are not its visible edges, so it counts as the work area.
            if (main == null || main.WindowState != WindowState.Normal || main.ActualWidth <= 0)
            {
                return SystemParameters.WorkArea;
            }
            return new Rect(main.Left, main.Top, main.ActualWidth, main.ActualHeight);
        }
    }
}
