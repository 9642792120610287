/*
 * Lets the user pick a mask layout and one region of it, writes that region into the pattern's
 * mask image, hands the image back to the pattern and saves the pattern. The layout list is filled
 * once in the constructor. Picking a layout refills the region list and selects its first entry.
 * Apply reads both selections. The control is its own DataContext, so the XAML combo boxes bind to
 * MaskLayoutItems and RegionItems here. Cancel closes the window the host puts in ParentWindow.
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
    /// <summary>
    /// Masks one region of a trained image model: the chosen layout is split into regions, the
    /// chosen region is written into the pattern's mask image, and the pattern is saved.
    /// </summary>
    public partial class ImageMaskView : UserControl, IDisposable
    {
        PatternAgentBase _patternAgent;
        PatternInfo _patternInfo;

        public Window ParentWindow { get; set; }

        #region ViewModel
        public IEnumerable<string> MaskLayoutItems { get; }

        /// <summary>
        /// Refilled in place by the layout handler; being observable, the bound region box follows
        /// each Clear and Add without a new collection.
        /// </summary>
        public ObservableCollection<string> RegionItems { get; set; } = new ObservableCollection<string>();
        #endregion

        Logger _logger = new Logger("ImageMaskView");

        #region Constructor
        public ImageMaskView(PatternAgentBase patternAgent, PatternInfo patternInfo)
        {
            InitializeComponent();

            _patternAgent = patternAgent;
            _patternInfo = patternInfo;

            MaskLayoutItems = MaskRegionUtil.GetMaskLayoutForSubPatternWithMask();

            // Set after MaskLayoutItems is assigned; that property raises no change notice, so
            // binding earlier would not pick up the filled list.
            this.DataContext = this;
        }
        #endregion

        #region Event Handler
        private void Apply_Button_Click(object sender, RoutedEventArgs e)
        {
            // Declared outside the try so the finally block can free whatever GetMaskImage
            // returned, even when a later step throws.
            MIL_ID maskImageId = MIL.M_NULL;
            try
            {
                string maskLayout = GetMaskLayout();
                // A pattern that is not an IPatternMask gives null here; the next call then
                // throws, the catch only logs it, and nothing is saved.
                var pattern = _patternAgent.GetPattern(_patternInfo.GetPatternIndex()) as IPatternMask;
                // The mask image is a copy; it is rewritten, handed back to the pattern and freed.
                maskImageId = pattern.GetMaskImage();

                // Clearing first means only the region written next is in the mask, with nothing
                // kept from the previous mask.
                MilEnvironment.ClearImage(maskImageId);
                // The row and column counts come from the layout string, and the region is the
                // zero-based index of the region box: the entry "1" is index 0.
                MaskRegionUtil.SetMaskToImage(maskImageId, MaskRegionUtil.GetMaskLayoutRowCount(maskLayout),
                    MaskRegionUtil.GetMaskLayoutColCount(maskLayout), comboBoxRegion.SelectedIndex);
                // Must come before Save so the saved pattern carries the new mask.
                pattern.SetMaskImage(maskImageId);

                _patternAgent.Save(_patternInfo);
                MessageBoxUtil.ShowMessageBoxOk(VisionCommonUI.Resources.StrTokens.MSG_O_SaveCompleted);
            }
            catch (Exception ex)
            {
                // Failures are only logged; no message box is shown, and the success message is
                // never reached.
                _logger.E(ex.Message, "Apply_Button_Click");
            }
            finally
            {
                MilEnvironment.FreeImage(maskImageId);
            }
        }

        private void Cancel_Button_Click(object sender, RoutedEventArgs e)
        {
            // When no host window was given, Cancel does nothing.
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
            // For a layout of, say, 4 regions, the list becomes "1" to "4" and the first entry is
            // selected, so Apply always has a region when any exist.
            int regionCount = MaskRegionUtil.GetRegionCount(GetMaskLayout());

            RegionItems.Clear();
            foreach (var regionNo in Enumerable.Range(1, regionCount))
            {
                RegionItems.Add(regionNo.ToString());
            }

            if (0 < RegionItems.Count)
            {
                comboBoxRegion.SelectedIndex = 0;
            }
        }

        private string GetMaskLayout()
        {
            // Throws if no layout is selected.
            return comboBoxMaskLayout.SelectedItem.ToString();
        }
    }
}
