// Stand-in for the vision framework's pattern settings window contract (VisionCommon): title and placement.
namespace VisionCommon
{
    public interface IPatternSettingWindow
    {
        string WINDOW_TITLE { get; }

        /// <summary>Copies WINDOW_TITLE into the window's title.</summary>
        void SetTitle();

        /// <summary>Places the window relative to the main window.</summary>
        void ResetPosition();
    }
}
