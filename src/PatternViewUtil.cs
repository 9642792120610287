/*
 * Maps a pattern's type to the settings window that edits it. Twelve built-in types get their own
 * window class, and the three machine pattern types are handed to the equipment adapter's machine
 * pattern manager. NoPattern, the nine types listed together and any unlisted value give null, so
 * every caller has to handle a null window.
 */
using System.Windows;
using MilPattern;
using VisionCommon;

namespace MilUI {
    public class PatternViewUtil {
        /// <summary>
        /// NoPattern returns null, so a freshly created default slot has no settings window until
        /// it is registered with a real type.
        /// </summary>
        public static Window CreatePatternSettingWindow(PatternAgentBase patternAgent, PatternInfo patternInfo, CameraDisplay cameraDisplay, FovInfo fovInfo) {
            Window window = null;
            // Each constructed window receives the same agent, pattern, display and FOV, and none
            // of them is checked for null here.
            switch (patternInfo.PatternType) {
                case ePatternType.NoPattern:
                    break;
                case ePatternType.Image:
                    window = new ImageModelSettingWindow(patternAgent, patternInfo, cameraDisplay, fovInfo);        //imagemodel setting.
                    break;
                case ePatternType.Shape:
                    window = new ShapeModelSettingWindow(patternAgent, patternInfo, cameraDisplay, fovInfo);
                    break;
                case ePatternType.Correlation:
                    window = new PatternMatchingSettingWindow(patternAgent, patternInfo, cameraDisplay, fovInfo);
                    break;
                case ePatternType.Line:
                    window = new LineSettingWindow(patternAgent, patternInfo, cameraDisplay, fovInfo);
                    break;
                case ePatternType.MultiLine:
                    window = new MultiLineSettingWindow(patternAgent, patternInfo, cameraDisplay, fovInfo);
                    break;
                // Edge has a window here, although RegisterPatternViewModel's list of supported
                // types does not offer it.
                case ePatternType.Edge:
                    window = new EdgeSettingWindow(patternAgent, patternInfo, cameraDisplay, fovInfo);
                    break;
                case ePatternType.Caliper:
                    window = new CaliperSettingWindow(patternAgent, patternInfo, cameraDisplay, fovInfo);
                    break;
                case ePatternType.Blob:
                    window = new BlobSettingWindow(patternAgent, patternInfo, cameraDisplay, fovInfo);
                    break;
                case ePatternType.Barcode:
                    window = new BarCodeSettingWindow(patternAgent, patternInfo, cameraDisplay, fovInfo);
                    break;
                case ePatternType.Brightness:
                    window = new BrightnessSettingWindow(patternAgent, patternInfo, cameraDisplay, fovInfo);
                    break;
                case ePatternType.LineIntersection:
                    window = new LineIntersectionSettingWindow(patternAgent, patternInfo, cameraDisplay, fovInfo);
                    break;
                case ePatternType.LineWidth:
                    window = new LineWidthSettingWindow(patternAgent, patternInfo, cameraDisplay, fovInfo);
                    break;
                // These nine types fall through to break and leave window null, the same as
                // NoPattern.
                case ePatternType.Pinhole:
                case ePatternType.Fiducial:
                case ePatternType.Golden:
                case ePatternType.Ocv:
                case ePatternType.PinholeOcv:
                case ePatternType.Tray:
                case ePatternType.TrayOcv:
                case ePatternType.Contact:
                case ePatternType.ContactOcv:
                    break;
                case ePatternType.MachinePattern1:
                case ePatternType.MachinePattern2:
                case ePatternType.MachinePattern3:
                    // The manager receives all four arguments and picks the window for these three
                    // types itself.
                    window = EquipAdapter.Instance.MachinePatternManager.GetWindow(patternAgent, patternInfo, cameraDisplay, fovInfo);
                    break;
                default:
                    break;
            }
            return window;
        }
    }
}
