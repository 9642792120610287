// Stand-in for the vision framework UI's pattern list (VisionCommonUI): the pattern slots of a FOV or camera and their commands.
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using Aurora.Api;
using Aurora.View;
using VisionCommon;

namespace VisionCommonUI
{
    /// <summary>
    /// Lists the pattern slots 0..count-1: the registered pattern where the agent has one, else the
    /// default slot from CreateDefaultPatternInfo. The commands work on the selected slot and show
    /// the window the overrides put in _window.
    /// </summary>
    public abstract class PatternListViewModelBase : NotifyPropertyChangedBase
    {
        private readonly Logger _logger;
        private readonly int _patternCount;
        private int _selectedPatternIndex = -1;

        /// <summary>Set by the subclass before InitPatternList.</summary>
        protected PatternAgentBase _patternAgent;
        /// <summary>The window the last Register / Setting override made; null when none is open.</summary>
        protected Window _window;

        public ObservableCollection<PatternInfo> Patterns { get; } = new ObservableCollection<PatternInfo>();

        public int SelectedPatternIndex
        {
            get { return _selectedPatternIndex; }
            set { SetProperty(ref _selectedPatternIndex, value); }
        }

        public ICommand CMD_Register { get; }
        public ICommand CMD_Setting { get; }
        public ICommand CMD_GrabFind { get; }
        public ICommand CMD_Find { get; }

        protected PatternListViewModelBase(FovInfo fovInfo, int patternCount)
        {
            _logger = new Logger($"PatternList {fovInfo}");
            _patternCount = patternCount;

            CMD_Register = new DelegateCommand(o => ShowWindow(RegisterPatternWindow));
            CMD_Setting = new DelegateCommand(o => ShowWindow(CreatePatternSettingWindow));
            CMD_GrabFind = new DelegateCommand(o => RunOnSelected(StartGrabFindSeq));
            CMD_Find = new DelegateCommand(o => RunOnSelected(StartFindSeq));
        }

        public abstract PatternInfo CreateDefaultPatternInfo(int patternId);
        public abstract void StartGrabFindSeq(PatternInfo patternInfo);
        public abstract void StartFindSeq(PatternInfo patternInfo);
        public abstract void RegisterPatternWindow();
        public abstract void CreatePatternSettingWindow();

        /// <summary>Reloads every slot from the agent and selects the given index.</summary>
        protected void InitPatternList(int selectedIndex)
        {
            Patterns.Clear();
            for (int patternId = 0; patternId < _patternCount; patternId++)
            {
                PatternInfo slot = CreateDefaultPatternInfo(patternId);
                PatternIndex index = slot.GetPatternIndex();
                Patterns.Add(_patternAgent.IsPatternExist(index) ? _patternAgent.GetPatternInfo(index) : slot);
            }
            SelectedPatternIndex = selectedIndex;
        }

        /// <summary>A new slot starts with no light channel set.</summary>
        protected LightInfo GetDefaultLightInfo()
        {
            return new LightInfo();
        }

        private bool HasSelection()
        {
            return SelectedPatternIndex >= 0 && SelectedPatternIndex < Patterns.Count;
        }

        private void RunOnSelected(Action<PatternInfo> action)
        {
            if (HasSelection())
            {
                action(Patterns[SelectedPatternIndex]);
            }
        }

        /// <summary>
        /// Closes the window still open, lets the override make the new one and shows it; when it
        /// closes the list is reloaded, so a registered, saved or deleted pattern shows at once.
        /// </summary>
        private void ShowWindow(Action createWindow)
        {
            if (!HasSelection())
            {
                return;
            }
            _window?.Close();
            _window = null;
            createWindow();
            if (_window == null)
            {
                _logger.FuncI($"no window for pattern type {Patterns[SelectedPatternIndex].PatternType}.");
                return;
            }
            Window window = _window;
            window.Closed += (s, e) =>
            {
                if (_window == window)
                {
                    _window = null;
                }
                InitPatternList(SelectedPatternIndex);
            };
            window.Owner = Application.Current?.MainWindow;
            (window as IPatternSettingWindow)?.ResetPosition();
            window.Show();
        }
    }
}
