// Stand-in for the host equipment's machine-specific pattern types and their windows (VisionCommon).
using System.Collections.Generic;
using System.Windows;

namespace VisionCommon
{
    /// <summary>
    /// A host adds its own pattern types and windows here; this host adds none.
    /// </summary>
    public class MachinePatternManager
    {
        public List<ePatternType> GetMachinePatternTypes()
        {
            return new List<ePatternType>();
        }

        /// <summary>
        /// No machine pattern has a window, so null (the callers handle null).
        /// </summary>
        public Window GetWindow(PatternAgentBase patternAgent, PatternInfo patternInfo, ICameraDisplay cameraDisplay, FovInfo fovInfo)
        {
            return null;
        }
    }
}
