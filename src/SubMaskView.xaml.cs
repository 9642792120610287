/*
 * A panel that splits the main pattern's mask into a grid of regions and writes each region into
 * its own sub-pattern, using a run of consecutive sub ids. The layout combo sets the grid, and the
 * target range combo lists every start id whose run fits within sub ids 1 to 5. Apply can first
 * remove sub ids 1 to 5, then copies the main pattern into each target id, writes that region's
 * mask and saves it. The control is its own DataContext, and the Cancel button closes
 * ParentWindow.
 */
using Aurora.Api;
using Matrox.MatroxImagingLibrary;
using MilCommon;
using MilPattern;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using VisionCommon;
using VisionCommonUI;

namespace MilUI
{
    public partial class SubMaskView : UserControl, IDisposable
    {
        PatternAgentBase _patternAgent;
        PatternInfo _patternInfo;

        public Window ParentWindow { get; set; }

        #region ViewModel
        public IEnumerable<string> MaskLayoutItems { get; }

        public ObservableCollection<string> TargetRangeItems { get; set; } = new ObservableCollection<string>();
        #endregion

        Logger _logger = new Logger("SubMaskView");

        #region Constructor
        public SubMaskView(PatternAgentBase patternAgent, PatternInfo patternInfo)
        {
            InitializeComponent();

            _patternAgent = patternAgent;
            _patternInfo = patternInfo;

            // The layout strings come from MaskRegionUtil, which also turns each one into a row,
            // column and region count.
            MaskLayoutItems = MaskRegionUtil.GetMaskLayoutForSubPatternWithMask();

            // Binding to itself exposes MaskLayoutItems and TargetRangeItems directly to the XAML.
            this.DataContext = this;
        }
        #endregion

        #region Event Handler
        private void Apply_Button_Click(object sender, RoutedEventArgs e)
        {
            var result = MessageBoxUtil.ShowMessageBoxQuestion(GetQuestionMessage());
            if (result == MessageBoxResult.Yes)
            {
                MIL_ID maskImageId = MIL.M_NULL;

                try
                {
                    string maskLayout = GetMaskLayout();
                    if (IsClearOthersEnabled())
                    {
                        // The removal is done before any copy and is not undone if a later step
                        // fails.
                        RemoveAllSubPatterns();
                    }

                    var srcPattern = _patternAgent.GetPattern(_patternInfo.GetPatternIndex()) as IPatternMask;
                    // The main pattern's mask image is reused as a scratch buffer for every region
                    // and is freed in the finally block.
                    maskImageId = srcPattern.GetMaskImage();

                    int rows = MaskRegionUtil.GetMaskLayoutRowCount(maskLayout);
                    int cols = MaskRegionUtil.GetMaskLayoutColCount(maskLayout);
                    int startPatternSubId = GetStartPatternSubId();

                    //SubPattern에 복사하고, Mask적용후 Save
                    int regionNo = 0;
                    bool isSaved = true;
                    // Example: a 1×2 layout starting at 3 fills sub ids 3 and 4 with regions 0 and
                    // 1.
                    foreach (var subId in Enumerable.Range(startPatternSubId, rows * cols))
                    {
                        var destPatternIndex = _patternInfo.GetPatternIndex().Clone() as PatternIndex;
                        destPatternIndex.PatternSubId = subId;

                        // A failed copy is skipped without affecting isSaved. regionNo still
                        // advances below, so each sub id keeps its own region.
                        if(_patternAgent.CopyPattern(_patternInfo.GetPatternIndex(), destPatternIndex) == ErrorCodes.FUNC_OK)
                        {
                            var destPattern = _patternAgent.GetPattern(destPatternIndex) as IPatternMask;

                            //mask이미지는 clear후 region셋
                            MilEnvironment.ClearImage(maskImageId);
                            // The buffer is cleared first so only region regionNo is set in the
                            // mask given to this sub-pattern.
                            MaskRegionUtil.SetMaskToImage(maskImageId, rows, cols, regionNo);
                            destPattern.SetMaskImage(maskImageId);

                            var destPatternInfo = _patternAgent.GetPatternInfo(destPatternIndex);

                            if (_patternAgent.Save(destPatternInfo) != ErrorCodes.FUNC_OK)
                            {
                                isSaved = false;
                            }
                        }
                        regionNo++;
                    }
                    // Every target is attempted before one combined failure message is shown.
                    if (!isSaved)
                    {
                        MessageBoxUtil.ShowMessageBoxError(VisionCommonUI.Resources.StrTokens.MSG_E_SaveFailed);
                        return;
                    }
                    MessageBoxUtil.ShowMessageBoxOk(VisionCommonUI.Resources.StrTokens.MSG_O_SaveCompleted);
                }
                catch (Exception ex)
                {
                    _logger.E(ex.Message, "Apply_Button_Click");
                    MessageBoxUtil.ShowMessageBoxError(VisionCommonUI.Resources.StrTokens.MSG_E_SaveFailed);
                }
                finally
                {
                    MilEnvironment.FreeImage(maskImageId);
                }
            }
        }

        private string GetQuestionMessage()
        {
            if (IsClearOthersEnabled())
            {
                return VisionCommonUI.Resources.StrTokens.MSG_W_AllSubPatternRemoved + "\n" + VisionCommonUI.Resources.StrTokens.MSG_Q_ApplyMaskToSubPatterns;
            }

            return VisionCommonUI.Resources.StrTokens.MSG_Q_ApplyMaskToSubPatterns;
        }

        private bool IsClearOthersEnabled()
        {
            // An indeterminate check box counts as unchecked.
            if (checkBoxClearOthers.IsChecked == null)
            {
                return false;
            }

            return checkBoxClearOthers.IsChecked.Value; 
        }

        private void RemoveAllSubPatterns()
        {
            // Enumerable.Range(1, 5) yields the sub ids 1 to 5.
            foreach (var subId in Enumerable.Range(1, 5))
            {
                var patternIndex = _patternInfo.GetPatternIndex().Clone() as PatternIndex;
                patternIndex.PatternSubId = subId;
                if (_patternAgent.IsPatternExist(patternIndex))
                {
                    _patternAgent.Remove(patternIndex);
                }
            }
        }

        private void Cancel_Button_Click(object sender, RoutedEventArgs e)
        {
            if (ParentWindow != null)
            {
                ParentWindow.Close();
            }
        }

        public void Dispose()
        {
            
        }
        #endregion

        private void ComboBox_MaskLayout_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateTargetIdRangeItems();
        }

        private void UpdateTargetIdRangeItems()
        {
            string maskLayout = GetMaskLayout();

            // The number of sub-patterns the layout needs, which limits the starts offered below.
            int regionCount = MaskRegionUtil.GetRegionCount(maskLayout);

            TargetRangeItems.Clear();
            foreach (var startIndex in Enumerable.Range(1, 5))
            {
                // A start is offered only if its last id stays within 5; with 2 regions the choices
                // are "1 ~ 2", "2 ~ 3", "3 ~ 4" and "4 ~ 5".
                if (startIndex + regionCount - 1 <= 5)
                {
                    TargetRangeItems.Add(GetTargetIdRange(startIndex, regionCount));
                }
            }

            // The first range is preselected. If no start fits, the list stays empty and nothing
            // is selected.
            if (0 < TargetRangeItems.Count)
            {
                comboBoxTargetRange.SelectedIndex = 0;
            }
        }

        private string GetMaskLayout()
        {
            // Throws if no layout is selected, because SelectedItem is then null.
            return comboBoxMaskLayout.SelectedItem.ToString();
        }

        private string GetTargetIdRange(int startPatternSubId, int regionCount)
        {
            return string.Format("{0} ~ {1}", startPatternSubId, startPatternSubId + regionCount - 1);
        }

        private int GetStartPatternSubId()
        {
            var targetIdRangeStr = comboBoxTargetRange.SelectedItem.ToString();
            // Only the first character is parsed, so "3 ~ 4" gives 3; starts are single digits
            // because they never exceed 5.
            return Convert.ToInt32(targetIdRangeStr.Substring(0, 1));
        }
    }
}
