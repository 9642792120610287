/*
 * Backs a camera-scoped pattern list. Patterns come from the agent returned for the FOV recipe's
 * camera id, and new slots are filled with camera-indexed NoPattern placeholders. From the list it
 * can start the per-FOV manual grab-and-find sequence or a find on the image already on the camera
 * display. It also opens the registration window or the type-specific setting window for a clone
 * of the selected pattern.
 */
using System.Windows;
using Aurora.Api;
using Aurora.View;
using Matrox.MatroxImagingLibrary;
using MilPattern;
using VisionCommon;
using VisionCommonUI;
using VisionSequence.Pattern;

namespace MilUI {
    public class CamPatternListViewModel : PatternListViewModelBase {
        private SubSysInfo _SubSysInfo;
        private FovInfo _FovInfo;
        private FovRecipe _FovRecipe;
        private CameraView _CameraView;
        private eCamId _CamId;

        private readonly Logger _logger;

        /// <summary>
        /// The fields are filled before InitPatternList(0). CreateDefaultPatternInfo reads _CamId
        /// and _FovRecipe, so they are ready if list initialization calls it.
        /// </summary>
        public CamPatternListViewModel(FovInfo fovInfo, CameraView cameraView)
            : base(fovInfo, 10)
        {
            _SubSysInfo = fovInfo.ToSubSysInfo();
            _FovInfo = fovInfo;
            _FovRecipe = VisionRecipeManager.GetFovRecipe(fovInfo);
            _CameraView = cameraView;
            _CamId = _FovRecipe.CamRecipe.CamId;
            _logger = new Logger("CamPatternListVM");

            // The agent is looked up by camera id, not by FOV.
            _patternAgent = CamPatternAgentManager.GetAgent(_CamId);
            InitPatternList(0);
        }

        /// <summary>
        /// This builds an empty slot with the NoPattern type. PatternViewUtil maps that type to no
        /// setting window, and RegisterPatternViewModel.Save refuses it. The slot uses the MIL
        /// system chosen for this camera.
        /// </summary>
        public override PatternInfo CreateDefaultPatternInfo(int patternId) {
            PatternInfo pi = new CamPatternInfo {
                PatternIndex = new CamPatternIndex(_CamId, patternId, 0)
            };
            pi.PatternType = ePatternType.NoPattern;
            pi.MilSystemId = FovPatternAgent.GetMilSystemId(_FovRecipe.CamRecipe.CamId);
            pi.LightInfo = GetDefaultLightInfo();
            return pi;
        }

        /// <summary>
        /// The sequence starts only when it is in Init. A null sequence, a Running one and any
        /// other state are logged and ignored. The grab-find state is cleared only on the start
        /// path.
        /// </summary>
        public override void StartGrabFindSeq(PatternInfo patternInfo) {
            ISequence manualFixtureProcSeq = ManualGrabFindSeqManager.GetSeq(_FovInfo);
            if (manualFixtureProcSeq == null) {
                _logger.FuncE("manualFixtureProcSeq is null.", "StartGrabFindSeq");
                return;
            }
            if (manualFixtureProcSeq.RunState == SequenceRunState.Running) {
                _logger.FuncE("manualFixtureProcSeq is running.", "StartGrabFindSeq");
                return;
            }
            if (manualFixtureProcSeq.RunState == SequenceRunState.Init) {
                GrabFindSeqUtil.Clear(_SubSysInfo);
                GrabFindProcSeqParams seqParam = new GrabFindProcSeqParams(_FovInfo, patternInfo, eDisplayType.Graphics, eSeqMode.Normal);
                manualFixtureProcSeq.Start(seqParam);
            } else {
                _logger.FuncE("manualFixtureProcSeq is not idle.", "StartGrabFindSeq");
            }
        }

        /// <summary>
        /// This finds on the image currently shown instead of grabbing a new one, and measure
        /// graphics are cleared before the image is taken. It does nothing, and logs nothing, if
        /// the shared manual find sequence is missing or not in Init.
        /// </summary>
        public override void StartFindSeq(PatternInfo patternInfo) {
            ISequence manualFindSeq = VisionEnv.AuroraEnv.SequenceEntry[VisionKeys.ManualFindSeqKey];
            if (manualFindSeq != null && manualFindSeq.RunState == SequenceRunState.Init) {
                CameraDisplay cameraDisplay = _CameraView.GetDisplay();
                cameraDisplay.ClearMeasureGraphics(eGraphicToClear.Measure);
                MIL_ID image = cameraDisplay.GetImage();
                FindSeqParams seqParams = new FindSeqParams(image, _FovInfo, patternInfo, eDisplayType.Graphics, eSeqMode.Normal);
                manualFindSeq.Start(seqParams);
            }
        }

        public override void RegisterPatternWindow() {
            _window = new RegisterPatternWindow(_patternAgent, Patterns[SelectedPatternIndex].Clone() as PatternInfo);            
        }

        public override void CreatePatternSettingWindow() {
            _window = CreatePatternSettingWindow(_patternAgent, Patterns[SelectedPatternIndex].Clone() as PatternInfo, _CameraView.GetDisplay());
        }

        private Window CreatePatternSettingWindow(PatternAgentBase patternAgent, PatternInfo patternInfo, CameraDisplay milCameraDisplay) {
            return PatternViewUtil.CreatePatternSettingWindow(patternAgent, Patterns[SelectedPatternIndex].Clone() as PatternInfo, milCameraDisplay, _FovInfo);
        }
    }
}
