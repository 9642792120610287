/*
 * Holds the string keys of four display-mode events; each key joins the class name and the member
 * name.
 */
using System.Windows;
using VisionCommon;

namespace MilUI
{
    public static class DiplayModeEvent
    {
        public const string On = "DiplayModeEvent_On";
        public const string Off = "DiplayModeEvent_Off";
        public const string SubMode = "DiplayModeEvent_SubMode";
        public const string Action = "DiplayModeEvent_Action";
    }
}
