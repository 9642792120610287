/*
 * Holds three things as one value: a display type, the DisplayMode that handles its events, and an
 * optional untyped payload that is null unless supplied.
 */
using Matrox.MatroxImagingLibrary;
using VisionCommon;

namespace MilUI
{
    public class DisplayModeParam
    {
        public eDisplayType DisplayType { get; set; }
        public DisplayMode DisplayMode { get; set; }
        public object Data { get; set; }

        public DisplayModeParam(eDisplayType displayType, DisplayMode displayMode, object data = null)
        {
            DisplayType = displayType;
            DisplayMode = displayMode;
            Data = data;
        }
    }
}
