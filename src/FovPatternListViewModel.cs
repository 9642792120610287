/*
 * Backs an FOV-scoped pattern list. The pattern agent is the one FovPatternAgentManager returns
 * for the FOV's subsystem, and empty slots get FOV-indexed NoPattern placeholders named with the
 * recipe's FOV name. It can start the per-FOV manual grab-and-find sequence or a find on the
 * displayed image. It also opens the registration window or the type-specific setting window for a
 * clone of the selected pattern.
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
    public class FovPatternListViewModel : PatternListViewModelBase {
        private SubSysInfo _SubSysInfo;
        private FovInfo _FovInfo;
        private FovRecipe _FovRecipe;
        private CameraView _CameraView;
        private readonly Logger _logger = new Logger("PatternListVM");

        /// <summary>
        /// _FovRecipe is loaded before InitPatternList(0), so it is set if list initialization
        /// calls CreateDefaultPatternInfo, which reads the recipe's FovName and camera id.
        /// </summary>
        public FovPatternListViewModel(FovInfo fovInfo, CameraView cameraView)
            : base(fovInfo, 10)
        {
            _SubSysInfo = fovInfo.ToSubSysInfo();
            _FovInfo = fovInfo;
            _FovRecipe = VisionRecipeManager.GetFovRecipe(fovInfo);

            _CameraView = cameraView;

            _patternAgent = FovPatternAgentManager.GetAgent(fovInfo.ToSubSysInfo());
            InitPatternList(0);
        }

        /// <summary>
        /// The index carries the FOV and the recipe's FOV name, but the MIL system is still picked
        /// by the recipe's camera id.
        /// </summary>
        public override PatternInfo CreateDefaultPatternInfo(int patternId) {
            PatternInfo pi = new FovPatternInfo {
                PatternIndex = new FovPatternIndex(_FovInfo, _FovRecipe.FovName, patternId, 0)
            };
            pi.PatternType = ePatternType.NoPattern;
            pi.MilSystemId = FovPatternAgent.GetMilSystemId(_FovRecipe.CamRecipe.CamId);
            pi.LightInfo = GetDefaultLightInfo();

            return pi;
        }

        /// <summary>
        /// The guards are checked in this order: missing sequence, then Running, then any non-Init
        /// state. Only the Init state clears the subsystem's grab-find state and starts the
        /// sequence.
        /// </summary>
        public override void StartGrabFindSeq(PatternInfo patternInfo) {
            ISequence manualFixtureProcSeq = ManualGrabFindSeqManager.GetSeq(_FovInfo);
            if(manualFixtureProcSeq == null) {
                _logger.FuncE("manualFixtureProcSeq is null.", "StartGrabFindSeq");
                return;
            }
            if(manualFixtureProcSeq.RunState == SequenceRunState.Running) {
                _logger.FuncE("manualFixtureProcSeq is running.", "StartGrabFindSeq");
                return;
            }
            if(manualFixtureProcSeq.RunState == SequenceRunState.Init) {
                GrabFindSeqUtil.Clear(_SubSysInfo);
                GrabFindProcSeqParams seqParam = new GrabFindProcSeqParams(_FovInfo, patternInfo, eDisplayType.Graphics, eSeqMode.Normal);
                manualFixtureProcSeq.Start(seqParam);
            } else {
                _logger.FuncE("manualFixtureProcSeq is not idle.", "StartGrabFindSeq");
            }
        }

        /// <summary>
        /// This does nothing unless the shared sequence under ManualFindSeqKey exists and is in
        /// Init. When it runs, it finds on whatever image the camera display currently holds.
        /// </summary>
        public override void StartFindSeq(PatternInfo patternInfo) {
            ISequence manualFindSeq = VisionEnv.AuroraEnv.SequenceEntry[VisionKeys.ManualFindSeqKey];        //manual find seq key. 를 가져옴.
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
            // The window may be null when PatternViewUtil has no setting window for the selected
            // pattern's type.
            _window = CreatePatternSettingWindow(_patternAgent, Patterns[SelectedPatternIndex].Clone() as PatternInfo, _CameraView.GetDisplay());
        }

        private Window CreatePatternSettingWindow(PatternAgentBase patternAgent, PatternInfo patternInfo, CameraDisplay milCameraDisplay) {
            return PatternViewUtil.CreatePatternSettingWindow(patternAgent, Patterns[SelectedPatternIndex].Clone() as PatternInfo, milCameraDisplay, _FovInfo);
        }
    }
}
