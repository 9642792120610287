using Aurora.Api;
using Aurora.View;
using System.Windows;
using System.Windows.Input;
using System;
using VisionCommon;
using MilVisionCommonUI.Pattern;
using System.Collections.ObjectModel;
using System.Linq;
using MilPattern;
using MilDisplay;
using static VisionCommonUI.EventConstant;
using System.Collections.Generic;
using VisionCommonUI;
using VisionCommonUI.Resources;

namespace MilUI
{
    /// <summary>
    /// LineIntersectionSettingView.xaml의 대한 상호 작용 클래스
    /// </summary>
    public class LineIntersectionSettingViewModel : NotifyPropertyChangedBase
    {
        #region
        /// <summary>
        /// Window 동작과 관련한 Command
        /// </summary>
        public ICommand CMD_VisibleChanged { get; }
        /// <summary>
        /// The view binds these commands. Only VisibleChanged and Cancel read the command
        /// parameter.
        /// </summary>
        public ICommand CMD_Save { get; }
        public ICommand CMD_Cancel { get; }
        public ICommand CMD_SetLight { get; }
        public ICommand CMD_SetPreProc { get; }
        public ICommand CMD_FindPattern { get; }
        public ICommand CMD_PatternBlockChanged { get; }
        #endregion
        #region Property
        private Logger _logger = new Logger("LineIntersectionSettingViewModel");
        /// <summary>
        /// 패턴 정보
        /// </summary>
        public PatternInfo PatternInfo
        {
            get { return _patternInfo; }
            set { SetProperty(ref _patternInfo, value); }
        }
        /// <summary>
        /// 패턴의 런타임 파라미터
        /// </summary>
        public LineIntersectionRunParam RunParam
        {
            get { return _runParam; }
            set { SetProperty(ref _runParam, value); }
        }
        /// <summary>
        /// 참조할 수 있는 Fixture 패턴 정보
        /// </summary>
        public IEnumerable<int> FixturePatterns
        {
            get { return _fixturePatterns; }
            set { SetProperty(ref _fixturePatterns, value); }
        }
        /// <summary>
        /// 참조할 수 있는 Mask 패턴 정보
        /// </summary>
        public ObservableCollection<int> BlockPatterns { get; set; }
        /// <summary>
        /// 선1 VIEW MODEL
        /// </summary>
        public PatternBlockSettingViewModel PatternBlock1SettingVM
        {
            get { return _patternBlock1SettingVM; }
            set { SetProperty(ref _patternBlock1SettingVM, value); }
        }
        /// <summary>
        /// 선2 VIEW MODEL
        /// </summary>
        public PatternBlockSettingViewModel PatternBlock2SettingVM
        {
            get { return _patternBlock2SettingVM; }
            set { SetProperty(ref _patternBlock2SettingVM, value); }
        }
        /// <summary>
        /// 선1 VIEW MODEL
        /// </summary>
        public LineSettingViewModel Line1ViewModel
        {
            get { return _line1ViewModel; }
            set { SetProperty(ref _line1ViewModel, value); }
        }
        /// <summary>
        /// 선2 VIEW MODEL
        /// </summary>
        public LineSettingViewModel Line2ViewModel
        {
            get { return _line2ViewModel; }
            set { SetProperty(ref _line2ViewModel, value); }
        }

        private PatternInfo _patternInfo;
        private LineIntersectionRunParam _runParam;
        private IEnumerable<int> _fixturePatterns;
        private PatternBlockSettingViewModel _patternBlock1SettingVM;
        private PatternBlockSettingViewModel _patternBlock2SettingVM;
        private LineSettingViewModel _line1ViewModel;

        private LineSettingViewModel _line2ViewModel;
        private PatternAgentBase _patternAgent = null;
        private CameraDisplay _cameraDisplay = null;
        /// <summary>
        /// 값만 참조하는 변수
        /// </summary>
        private FovInfo _fovInfo;
        /// <summary>
        /// 현재 열려있는 자식 창 저장하는 변수
        /// </summary>
        private Window _childWindow = null;
        #endregion
        /// <summary>
        /// The whole dialog state is built here: a block view model for each line, a line view
        /// model when that line's id is set, the run parameters and the fixture list.
        /// </summary>
        public LineIntersectionSettingViewModel(PatternAgentBase patternAgent, PatternInfo patternInfo, CameraDisplay milcameraDisplay, FovInfo fovInfo)
        {
            this._patternAgent = patternAgent;
            this._patternInfo = patternInfo;
            this._cameraDisplay = milcameraDisplay;
            this._fovInfo = fovInfo;

            CMD_VisibleChanged = new DelegateCommand(VisibleChanged);
            CMD_Save = new DelegateCommand(Save);
            CMD_Cancel = new DelegateCommand(Cancel);
            CMD_SetLight = new DelegateCommand(SetLight);
            CMD_SetPreProc = new DelegateCommand(SetPreProc);
            CMD_FindPattern = new DelegateCommand(FindPattern);
            CMD_PatternBlockChanged = new DelegateCommand(PatternBlockChanged);

            // Nothing in this class calls these loaders again, so later changes in the agent show
            // only in a new instance.
            SetPatternBlockId();
            SetLineViewModel();
            InitRunParam();
            InitFixturePatterns();
        }
        /// <summary>
        /// PatternBlock 초기화
        /// </summary>
        public void SetPatternBlockId()
        {
            // 선1
            PatternBlock1SettingVM = new PatternBlockSettingViewModel(_patternInfo, 1);
            // 선2
            PatternBlock2SettingVM = new PatternBlockSettingViewModel(_patternInfo, 2);
            //Mask-측정점 패턴 리스트 업데이트

            List<PatternInfo> patternInfos = _patternAgent.GetMainPatterns(_patternInfo, ePatternType.Mask);
            // BlockPatterns raises no change notification, so it has to be assigned before the
            // view binds, as the constructor does.
            BlockPatterns = new ObservableCollection<int>(patternInfos.Select(pi => pi.GetPatternId()).ToList());
        }
        /// <summary>
        /// 선 패턴에 대한 데이터 초기화
        /// </summary>
        public void SetLineViewModel()
        {
            // The agent's pattern for this info must implement IPatternBlock and return at least
            // two block ids; otherwise this throws.
            var patternFunction = this._patternAgent.GetPattern(_patternInfo);
            var patternBlock = patternFunction as IPatternBlock;
            var blockPatternIds = patternBlock.GetPatternBlockIds();

            // Cloned so that setting PatternId changes only the copy, not this dialog's own
            // pattern index.
            PatternIndex patternIndex = this._patternInfo.GetPatternIndex().Clone() as PatternIndex;
            patternIndex.PatternId = blockPatternIds[0]; // 선1 반영
            // A negative id, or a line pattern that no longer exists, skips creation and leaves
            // Line1ViewModel null.
            if (patternIndex.PatternId >= 0 && _patternAgent.IsPatternExist(patternIndex))
            {
                Line1ViewModel = new LineSettingViewModel(_patternAgent, _patternAgent.GetPatternInfo(patternIndex), _cameraDisplay, this._fovInfo);
            }
            patternIndex = this._patternInfo.GetPatternIndex().Clone() as PatternIndex;
            patternIndex.PatternId = blockPatternIds[1]; // 선2 반영
            if (patternIndex.PatternId >= 0 && _patternAgent.IsPatternExist(patternIndex))
            {
                Line2ViewModel = new LineSettingViewModel(_patternAgent, _patternAgent.GetPatternInfo(patternIndex), _cameraDisplay, this._fovInfo);
            }
        }
        /// <summary>
        /// RunParam 설정
        /// </summary>
        public void InitRunParam()
        {
            var runParam = _patternAgent.GetRunParam(_patternInfo);
            // The as-cast yields null when the stored run parameter is another type. Save and
            // FindPattern pass that value back to the agent as it is.
            RunParam = runParam as LineIntersectionRunParam;
        }
        /// <summary>
        /// 참조할 수 있는 Fixture 패턴 정보
        /// </summary>
        public void InitFixturePatterns()
        {
            FixturePatterns = _patternAgent.GetFixturePatternIndexListForFov(_patternInfo);
        }
        /// <summary>
        /// Window가 열렸는지 닫혔는지 확인
        /// </summary>
        /// <param name="obj"></param>
        private void VisibleChanged(object obj)
        {
            // The parameter must be a boolean or this throws. Cleanup runs only when the view
            // becomes hidden; becoming visible does nothing.
            bool visiableChanged = (bool)obj;
            if (visiableChanged == false)
            {
                CloseChildWindow();
                ClosingWindow();
            }
        }
        /// <summary>
        /// RunParam을 설정하고 저장
        /// </summary>
        /// <param name="obj"></param>
        private void Save(object obj)
        {
            // The edited parameters are handed to the agent before Save, so the save includes the
            // current values and not those loaded at open.
            int setRet = _patternAgent.SetRunParam(_patternInfo, RunParam);
            int saveRet = _patternAgent.Save(_patternInfo);
            // Save completed is shown only when both calls succeed; otherwise an error is shown.
            if (setRet == ErrorCodes.FUNC_OK && saveRet == ErrorCodes.FUNC_OK)
            {
                MessageBoxUtil.ShowMessageBoxOk(StrTokens.MSG_O_SaveCompleted);
            }
            else
            {
                MessageBoxUtil.ShowMessageBoxError(StrTokens.MSG_E_SaveFailed);
            }
        }
        /// <summary>
        /// Window창을 닫음
        /// </summary>
        /// <param name="obj"></param>
        private void Cancel(object obj)
        {
            // The child window closes first, then graphics are cleared, then this window. If the
            // parameter is not a Window, only the cleanup runs.
            CloseChildWindow();
            ClosingWindow();
            CloseWindow(obj);
        }
        /// <summary>
        /// CameraDisplay 초기화
        /// </summary>
        private void ClosingWindow()
        {
            // Only find shapes are removed here; measure shapes drawn by FindPattern stay until
            // the next search clears them.
            if (_cameraDisplay != null)
            {
                this._cameraDisplay.ClearFindGraphics(eGraphicToClear.ShapeOnly);
            }
        }
        /// <summary>
        /// Window창을 닫음
        /// </summary>
        /// <param name="obj"></param>
        private void CloseWindow(object obj)
        {
            if (obj is Window win)
            {
                win.Close();
            }
        }
        /// <summary>
        /// 자식 Window 닫음
        /// </summary>
        private void CloseChildWindow()
        {
            // Close raises Closed, and OnWindowClosed then resets the field to null.
            if (this._childWindow != null)
            {
                this._childWindow.Close();
            }
        }
        /// <summary>
        /// 패턴 Light 설정 윈도우 표시
        /// </summary>
        /// <param name="obj"></param>
        private void SetLight(object obj)
        {
            // PatternLightWindowManager manages the light window and _childWindow does not track
            // it, so CloseChildWindow never touches it.
            PatternLightWindowManager.ShowLightSettingWindow(_fovInfo, _patternInfo);
        }
        /// <summary>
        /// 패턴 이미지 전처리 윈도우 표시
        /// </summary>
        /// <param name="obj"></param>
        private void SetPreProc(object obj)
        {
            // At most one preprocessing window per dialog; a second request restores and
            // repositions the existing one instead of opening another.
            if (this._childWindow == null)
            {
                // Positioned before Show so it first appears at its computed place.
                this._childWindow = new PreProcessingWindow(_patternInfo, _cameraDisplay);
                ((IPatternSettingWindow)_childWindow).ResetPosition();
                // This handler is what clears _childWindow; without it the next request would try
                // to reuse a closed window.
                this._childWindow.Closed += OnWindowClosed;
                // The main window owns it, not this dialog, so it does not close with this dialog;
                // CloseChildWindow does that.
                this._childWindow.Owner = Application.Current.MainWindow;
                this._childWindow.Show();
            }
            else
            {
                ResetWindow();
            }
        }
        /// <summary>
        /// 창 최소화 상태이면 정상 표시로 변경 >> 창크기 및 위치 재설정
        /// </summary>
        private void ResetWindow()
        {
            // A minimized window is restored first; ResetPosition then moves it back into place.
            if (this._childWindow.WindowState == WindowState.Minimized)
            {
                this._childWindow.WindowState = WindowState.Normal;
            }
            ((IPatternSettingWindow)_childWindow).ResetPosition();
        }
        /// <summary>
        /// 자식 창 닫으면 _childWindow를 null
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnWindowClosed(object sender, EventArgs e)
        {
            // Clearing the field lets the next SetPreProc create a new window, because WPF cannot
            // show a window again after it is closed.
            this._childWindow = null;
        }

        /// <summary>
        /// RunParam을 이용해 패턴을 찾는다.
        /// </summary>
        private void FindPattern(object obj)
        {
            // Without a display there is no image, so the search is skipped without a message.
            if (_cameraDisplay != null)
            {
                var milImageID = _cameraDisplay.GetImage();

                // Earlier find and measure shapes are removed before drawing, so only this result
                // is shown.
                _cameraDisplay.ClearFindGraphics(eGraphicToClear.ShapeOnly);
                _cameraDisplay.ClearMeasureGraphics(eGraphicToClear.ShapeOnly);

                // The search runs with the values currently on screen, even if they have not been
                // saved.
                _patternAgent.SetRunParam(PatternInfo, RunParam);
                PatternResult recogResult = _patternAgent.Find(PatternInfo, milImageID, null);
                _patternAgent.Draw(PatternInfo, recogResult, _cameraDisplay, false);

                // Only Missed raises an error; any other status is drawn without a message.
                if (recogResult.Status == eFoundStatus.Missed)
                {
                    MessageBoxUtil.ShowMessageBoxError(StrTokens.MSG_E_PatternNotFound);
                }
            }
        }
        /// <summary>
        /// ComboBox에서 Pattern Block 변경되면 fitting element 지움
        /// </summary>
        /// <param name="obj"></param>
        private void PatternBlockChanged(object obj)
        {
            // Shapes fitted for the previous block are cleared; nothing is searched again until
            // FindPattern runs.
            if (_cameraDisplay != null)
            {
                _cameraDisplay.ClearFindGraphics(eGraphicToClear.ShapeOnly);
            }
        }
    }
}
