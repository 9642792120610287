// Stand-in for the vision framework's registry of camera displays (VisionCommon): the display of each FOV on each screen.
using System.Collections.Generic;

namespace VisionCommon
{
    public static class CameraDisplayManager
    {
        private static readonly Dictionary<(eDisplayType, FovInfo), ICameraDisplay> _displays = new Dictionary<(eDisplayType, FovInfo), ICameraDisplay>();

        public static void SetDisplay(eDisplayType displayType, FovInfo fovInfo, ICameraDisplay display)
        {
            lock (_displays)
            {
                _displays[(displayType, fovInfo)] = display;
            }
        }

        /// <summary>The display, or null when none was set.</summary>
        public static ICameraDisplay GetDisplay(eDisplayType displayType, FovInfo fovInfo)
        {
            lock (_displays)
            {
                return _displays.TryGetValue((displayType, fovInfo), out var display) ? display : null;
            }
        }
    }
}
