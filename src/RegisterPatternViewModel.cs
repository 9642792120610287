/*
 * Backs the pattern registration dialog. The type and quick-find setters write straight into the
 * PatternInfo passed in, and choosing a type also recomputes the model-finder and block flags.
 * Block types, those PatternConstants.IsPatternBlock accepts, are built from two existing Line
 * patterns. Save checks the type, description and block ids, creates the pattern through the
 * agent, attaches block run parameters, saves, and closes the window given as the command
 * parameter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Aurora.Api;
using Aurora.View;
using MilPattern;
using VisionCommon;
using VisionCommonUI;
using Resources = VisionCommonUI.Resources;

namespace MilUI {
    public class RegisterPatternViewModel : NotifyPropertyChangedBase {
        private PatternInfo _patternInfo;
        private ePatternType _patternType;
        private List<ePatternType> _patternTypes;
        private bool _isPatternBlock;
        private bool _isModelFinder;
        private bool _isQuickFind;
        /// <summary>
        /// -1 means no block pattern has been chosen, and IsValidForPatternBlock rejects any
        /// negative id.
        /// </summary>
        private int _blockPatternId1 = -1;
        private int _blockPatternId2 = -1;
        private List<int> _blockPatterns;
        private PatternAgentBase _patternAgent;

        public ICommand CMD_Save { get; }
        public ICommand CMD_Cancel { get; }
        /// <summary>
        /// Replacing the pattern recomputes IsPatternBlock from the new pattern's type. It leaves
        /// PatternType and the block lists as they were.
        /// </summary>
        public PatternInfo PatternInfo {
            get { return _patternInfo; }
            set {
                SetProperty(ref _patternInfo, value);
                IsPatternBlock = PatternConstants.IsPatternBlock(_patternInfo.PatternType);
            }
        }
        public ePatternType PatternType {
            get { return _patternType; }
            // This writes into PatternInfo without raising its own change notice. The flags are
            // then recomputed, and the block update may revert the type to Line.
            set {
                _patternType = value;
                PatternInfo.PatternType = _patternType;
                UpdatePatternBlockViewModels();
                UpdateModelFinderViewModels();
            }
        }
        public List<ePatternType> PatternTypes {
            get { return _patternTypes; }
            set { SetProperty(ref _patternTypes, value); }
        }
        public bool IsPatternBlock {
            get { return _isPatternBlock; }
            set { SetProperty(ref _isPatternBlock, value); }
        }
        public bool IsModelFinder {
            get { return _isModelFinder; }
            set { SetProperty(ref _isModelFinder, value); }
        }
        public bool IsQuickFind {
            get { return _isQuickFind; }
            // The notice is raised by hand because the value is also written into PatternInfo.
            set {
                _isQuickFind = value;
                PatternInfo.IsQuickFind = _isQuickFind;
                NotifyPropertyChanged("IsQuickFind");
            }
        }
        public List<int> BlockPatterns {
            get { return _blockPatterns; }
            set { SetProperty(ref _blockPatterns, value); }
        }
        public int BlockPatternId1 {
            get { return _blockPatternId1; }
            set { SetProperty(ref _blockPatternId1, value); }
        }
        public int BlockPatternId2 {
            get { return _blockPatternId2; }
            set { SetProperty(ref _blockPatternId2, value); }
        }

        private readonly Logger _logger = new Logger("RegisterPatternVM");

        public RegisterPatternViewModel(PatternAgentBase patternAgent, PatternInfo patternInfo) {
            _patternAgent = patternAgent;
            // _patternAgent and _patternInfo are set first, because the IsQuickFind and
            // PatternType setters write into PatternInfo and the block update queries the agent.
            _patternInfo = patternInfo;

            IsQuickFind = _patternInfo.IsQuickFind;

            CMD_Save = new DelegateCommand(Save);
            CMD_Cancel = new DelegateCommand(Cancel);

            // The dialog always starts at Image, whatever type the incoming pattern had, such as
            // NoPattern from a default slot.
            PatternType = GetDefaultPatternType();
            PatternTypes = GetSupportedPatternTypes();
        }

        private ePatternType GetDefaultPatternType() {
            return ePatternType.Image;
        }

        private List<ePatternType> GetSupportedPatternTypes() {
            List<ePatternType> patternTypes = new List<ePatternType> {
                ePatternType.Image,
                ePatternType.Shape,
                ePatternType.Correlation,
                ePatternType.Line,
                ePatternType.MultiLine,
                ePatternType.Caliper,
                ePatternType.Blob,
                ePatternType.Barcode,
                ePatternType.Brightness,
                ePatternType.LineIntersection,
                ePatternType.LineWidth
            };
            // Machine-specific types from the equipment adapter are appended after the built-in
            // list.
            patternTypes.AddRange(EquipAdapter.Instance.MachinePatternManager.GetMachinePatternTypes());
            return patternTypes;
        }

        private void UpdateModelFinderViewModels() {
            IsModelFinder = PatternConstants.IsModelFinder(_patternType);
        }

        /// <summary>
        /// The candidates are the agent's main Line patterns for this pattern. With fewer than two
        /// (for example, one Line registered and LineWidth chosen), an error is shown and the type
        /// goes back to Line through the backing field and PatternInfo, bypassing the setter. The
        /// PatternType notice is then queued on the UI dispatcher and raised after a 100 ms sleep
        /// there, outside the setter that is still running.
        /// </summary>
        private void UpdatePatternBlockViewModels() {
            IsPatternBlock = PatternConstants.IsPatternBlock(_patternType);
            if (IsPatternBlock == false) { return; }

            List<PatternInfo> mainPatterns = _patternAgent.GetMainPatterns(_patternInfo, ePatternType.Line);
            BlockPatterns = mainPatterns.Select(pi => pi.GetPatternId()).ToList();
            if (PatternConstants.IsPatternBlock(_patternType) && BlockPatterns.Count < 2) {
                MessageBoxUtil.ShowDialogMessageBoxError(Resources.StrTokens.MSG_E_RegisterLineFinderFirst);
                _patternType = ePatternType.Line;
                _patternInfo.PatternType = ePatternType.Line;
                IsPatternBlock = PatternConstants.IsPatternBlock(_patternType);
                Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                    System.Threading.Thread.Sleep(100);
                    NotifyPropertyChanged("PatternType");
                }));
            }
        }

        /// <summary>
        /// The checks run in order: type, then description, then block ids. Each failure shows its
        /// message and keeps the window open. Run parameters are set between Create and Save, so
        /// they are in place when the pattern is saved. If Create does not return FUNC_OK, the
        /// pattern-not-found message is shown and nothing is saved.
        /// </summary>
        private void Save(object obj) {
            if (_patternInfo.PatternType == ePatternType.NoPattern) {
                MessageBoxUtil.ShowDialogMessageBoxError(Resources.StrTokens.MSG_E_PatternTypeNone);
                return;
            }
            if (_patternInfo.Description == string.Empty) {
                MessageBoxUtil.ShowDialogMessageBoxError(Resources.StrTokens.MSG_E_DescriptionEmpty);
                return;
            }
            if (IsValidForPatternBlock() == false) { return; }

            int result = _patternAgent.Create(_patternInfo);
            if (result == ErrorCodes.FUNC_OK) {
                SetRunParamForPatternBlock();
                _patternAgent.Save(_patternInfo);
                MessageBoxUtil.ShowMessageBoxOk(Resources.StrTokens.MSG_O_SaveCompleted);
                CloseWindow(obj);
            } else {
                MessageBoxUtil.ShowMessageBoxError(Resources.StrTokens.MSG_E_PatternNotFound);
            }
        }

        /// <summary>
        /// Non-block types always pass. Block types need two ids that are non-negative and
        /// different: ids 2 and 2 fail, while 2 and 5 pass.
        /// </summary>
        private bool IsValidForPatternBlock() {
            if (IsPatternBlock == false) { return true; }
            if (BlockPatternId1 < 0 || BlockPatternId2 < 0) {
                MessageBoxUtil.ShowDialogMessageBoxError(Resources.StrTokens.MSG_E_SelectBlockId);  // 블록 패턴 id 선택이 되지 않았으면 return false         
                return false;
            }
            if (BlockPatternId1 == BlockPatternId2) {                                               
                MessageBoxUtil.ShowDialogMessageBoxError(Resources.StrTokens.MSG_E_SelectDifferenceBlockId);  //다른 블록 패턴이 선택되어 있지 않으면 false
                return false;
            }
            return true;
        }

        private void SetRunParamForPatternBlock() {
            if (IsPatternBlock == false) { return; }
            // LineWidth gets a LineWidthRunParam. LineIntersection and any other block type get a
            // LineIntersectionRunParam with the same two ids.
            switch (_patternInfo.PatternType) {
                case ePatternType.LineWidth:
                    _patternAgent.SetRunParam(_patternInfo, new LineWidthRunParam {
                        PatternId1 = BlockPatternId1,
                        PatternId2 = BlockPatternId2
                    });
                    break;
                case ePatternType.LineIntersection:
                default:
                    _patternAgent.SetRunParam(_patternInfo, new LineIntersectionRunParam {
                        PatternId1 = BlockPatternId1,
                        PatternId2 = BlockPatternId2
                    });
                    break;
            }
        }

        private void Cancel(object obj) {
            CloseWindow(obj);
            _logger.FuncI();
        }

        /// <summary>
        /// The command parameter is expected to be the window; anything else closes nothing.
        /// </summary>
        private void CloseWindow(object obj) {
            Window window = obj as Window;
            if (window != null) {
                window.Close();
            }
        }
    }
}
