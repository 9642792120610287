/*
 * A dialog view that edits a cloned copy of a pattern's pre-processing parameters and previews
 * them live on the camera display. The constructor clones the parameters, pads the filter and
 * morphology lists to five slots, builds the combo box choices and takes a gray snapshot of the
 * display image. Every slider, check box, radio button and combo box change calls ApplyThreshold.
 * That method runs pre-processing on the untouched snapshot and copies the result into the display
 * buffer. Apply copies the parameters back to the pattern, while Cancel restores the snapshot.
 * Dispose must run afterwards to detach the sliders and free the two buffers this view allocated.
 */
using Aurora.Api;
using MilCommon;
using MilPattern;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using VisionCommon;

namespace MilUI
{
    /// <summary>
    /// PreProcessingSettingView.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class PreProcessingSettingView : UserControl, INotifyPropertyChanged, IDisposable
    {
        #region TEST LINE
        /// <summary>
        /// Assigning this field directly skips PropertyChanged, so bindings only see changes made
        /// through PreProcParam.
        /// </summary>
        public PreProcessingParam _preProcParam;
        #endregion
        #region Property
        /// <summary>
        /// When null, Apply and Cancel still do their work but close nothing.
        /// </summary>
        public Window ParentWindow { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public PreProcessingParam PreProcParam
        {
            get
            {
                return _preProcParam;
            }
            set
            {
                _preProcParam = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// These lists do not raise PropertyChanged, so they must be filled before DataContext is
        /// set in the constructor.
        /// </summary>
        public IEnumerable<eFilteringType> FilteringTypes { get; set; }
        public IEnumerable<eMorphologyType> MorphologyTypes { get; set; }

        /// <summary>
        /// Slot count for both filter and morphology steps, matching the five sliderFilter and five
        /// sliderMorph controls.
        /// </summary>
        private int REPEATLIMIT = 5;
        Logger _logger = new Logger("PreProcessingSettingView");
        private PatternInfo _patternInfo;
        /// <summary>
        /// The as-cast leaves this null when the display is not an IMilCameraDisplay, and the later
        /// GetImage calls would then throw.
        /// </summary>
        private IMilCameraDisplay _milCameraDisplay;
        #endregion

        #region Variables
        /// <summary>
        /// Used only to decide whether image buffers can be created at all.
        /// </summary>
        Matrox.MatroxImagingLibrary.MIL_ID _systemId = Matrox.MatroxImagingLibrary.MIL.M_NULL;  // 전용 시스템ID
        /// <summary>
        /// Owned by the camera display: this view writes previews into it but never frees it.
        /// </summary>
        Matrox.MatroxImagingLibrary.MIL_ID _displayImage = Matrox.MatroxImagingLibrary.MIL.M_NULL; // Display Image
        Matrox.MatroxImagingLibrary.MIL_ID _srcImage = Matrox.MatroxImagingLibrary.MIL.M_NULL; // Source Image
        Matrox.MatroxImagingLibrary.MIL_ID _preProcImage = Matrox.MatroxImagingLibrary.MIL.M_NULL; // PreProcessed Image
        #endregion

        #region Constructor
        /// <summary>
        /// Order matters: the clone must exist before padding, buffers before slider events can
        /// trigger previews, and DataContext comes last so bindings read the finished lists and
        /// padded parameters.
        /// </summary>
        public PreProcessingSettingView(PatternInfo patternInfo, ICameraDisplay cameraDisplay)
        {
            InitializeComponent();
            _patternInfo = patternInfo;
            _milCameraDisplay = cameraDisplay as IMilCameraDisplay;

            SetParam();
            InitDefaultParam();
            SetFilteringTypes();
            SetMorphologyTypes();

            InitImageBuffers();
            SetEventHandler();

            this.DataContext = this;
        }

        private void SetParam()
        {
            // Edits go to a clone, so the pattern is untouched until Apply and Cancel only has to
            // drop the copy.
            PreProcParam = _patternInfo.PreProcParam.Clone();
        }

        private void InitDefaultParam()
        {
            // A mismatch in either list resets both. For example, 3 types and 5 counts become 5
            // NONE types and 5 zero counts, dropping the old choices.
            if(PreProcParam.FilParam.Types.Count != REPEATLIMIT || PreProcParam.FilParam.RepeatCounts.Count != REPEATLIMIT)
            {
                PreProcParam.FilParam.Types.Clear();
                PreProcParam.FilParam.RepeatCounts.Clear();
                for (int i = 0; i < REPEATLIMIT; i++)
                {
                    PreProcParam.FilParam.Types.Add(eFilteringType.NONE);
                    PreProcParam.FilParam.RepeatCounts.Add(0);
                }
            }

            if (PreProcParam.MorphParam.Types.Count != REPEATLIMIT || PreProcParam.MorphParam.RepeatCounts.Count != REPEATLIMIT)
            {
                PreProcParam.MorphParam.Types.Clear();
                PreProcParam.MorphParam.RepeatCounts.Clear();
                for (int i = 0; i < REPEATLIMIT; i++)
                {
                    PreProcParam.MorphParam.Types.Add(eMorphologyType.None);
                    PreProcParam.MorphParam.RepeatCounts.Add(0);
                }
            }
        }

        private void SetFilteringTypes()
        {
            List<eFilteringType> filteringTypes = new List<eFilteringType>();
            // Casting each index from 0 to Length-1 lists the real members only when the enum
            // values run consecutively from 0.
            for(int i = 0; i < Enum.GetValues(typeof(eFilteringType)).Length; i++)
            {
                filteringTypes.Add((eFilteringType)i);
            }

            FilteringTypes = filteringTypes;
        }

        private void SetMorphologyTypes()
        {
            List<eMorphologyType> morphologyTypes = new List<eMorphologyType>();
            for (int i = 0; i < Enum.GetValues(typeof(eMorphologyType)).Length; i++)
            {
                morphologyTypes.Add((eMorphologyType)i);
            }

            MorphologyTypes = morphologyTypes;
        }

        private void InitImageBuffers()
        {
            // TEST 결과가 넘어오지 않았을 경우를 대비 하여 페턴인포에서 시스템ID를 재사용한다.
            _systemId = _patternInfo.MilSystemId;

            // With no system, all buffers stay M_NULL and ApplyThreshold skips rebuilding the
            // snapshot.
            if (_systemId == Matrox.MatroxImagingLibrary.MIL.M_NULL)
                return;

            // Frees the previous snapshot and preview before reallocating, because ApplyThreshold
            // can call this method again.
            FreeImageBuffers();
            _displayImage = _milCameraDisplay.GetImage();
            // The snapshot is the unprocessed image that every preview starts from, so the filters
            // never stack on their own output.
            _srcImage = MilEnvironment.GetCompatibleGrayImageBuffer(_displayImage);
            MilEnvironment.CopyImage(_displayImage, _srcImage);
            
            _preProcImage = MilEnvironment.GetCompatibleGrayImageBuffer(_srcImage);
            MilEnvironment.CopyImage(_srcImage, _preProcImage);
        }

        private void FreeImageBuffers()
        {
            MilEnvironment.FreeImage(_srcImage);
            MilEnvironment.FreeImage(_preProcImage);
        }
        #endregion

        #region PreProcess, etc
        private void ApplyThreshold()
        {
            // Rebuilds the snapshot when the camera display now hands out a different buffer than
            // the one captured, so the preview uses the current image.
            if (_displayImage != Matrox.MatroxImagingLibrary.MIL.M_NULL && _displayImage != _milCameraDisplay.GetImage())
            {
                InitImageBuffers();
            }

            Stopwatch watch = Stopwatch.StartNew();
            // The returned image replaces the field, whose previous buffer is freed first.
            MilEnvironment.FreeImage(_preProcImage);
            _preProcImage = ImgPreProcessor.GetPreProcessedImage(_srcImage, PreProcParam);
            _logger.I($"Pre-Processing Time : {watch.ElapsedMilliseconds} ms", "ApplyThreshold");

            // Writing into the display buffer is what makes the preview appear on screen.
            MilEnvironment.CopyImage(_preProcImage, _displayImage);
        }

        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void ReloadImageBtn_Clicked(object sender, RoutedEventArgs e)
        {
            // Discards unapplied edits by cloning the pattern's parameters again.
            SetParam();
            InitDefaultParam();
            // The bindings read the clone before it was padded, so they read it again.
            OnPropertyChanged(nameof(PreProcParam));

            // Restores the display from the existing snapshot. The snapshot itself is recaptured
            // only if ApplyThreshold finds a new display buffer.
            MilEnvironment.CopyImage(_srcImage, _displayImage);

            ApplyThreshold();
        }

        private void ApplyBtn_Clicked(object sender, RoutedEventArgs e)
        {
            // Cloned again so later edits in this view, before it closes, do not reach the
            // pattern.
            _patternInfo.PreProcParam = PreProcParam.Clone();
            ParentWindow?.Close();
        }

        private void CancelBtn_Clicked(object sender, RoutedEventArgs e)
        {
            // Undoes the live preview on screen. The pattern's parameters are left as they were.
            MilEnvironment.CopyImage(_srcImage, _displayImage);
            ParentWindow?.Close();
        }
        #endregion

        #region OnOff
        private void FilOnOff_Clicked(object sender, RoutedEventArgs e)
        {
            ApplyThreshold();
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection changes on an empty combo box do not trigger a preview.
            if(((ComboBox) sender).Items.Count > 0)
            {
                ApplyThreshold();
            }
        }

        #endregion

        #region Slider Event
        /// <summary>
        /// All twelve sliders share one handler that ignores its arguments and recomputes the
        /// preview from the current PreProcParam.
        /// </summary>
        private void SetEventHandler()
        {
            sliderThresholdLow.SliderChangedEvent += ThresholdChangedEventHandler;
            sliderThresholdHigh.SliderChangedEvent += ThresholdChangedEventHandler;

            sliderFilter1.SliderChangedEvent += ThresholdChangedEventHandler;
            sliderFilter2.SliderChangedEvent += ThresholdChangedEventHandler;
            sliderFilter3.SliderChangedEvent += ThresholdChangedEventHandler;
            sliderFilter4.SliderChangedEvent += ThresholdChangedEventHandler;
            sliderFilter5.SliderChangedEvent += ThresholdChangedEventHandler;

            sliderMorph1.SliderChangedEvent += ThresholdChangedEventHandler;
            sliderMorph2.SliderChangedEvent += ThresholdChangedEventHandler;
            sliderMorph3.SliderChangedEvent += ThresholdChangedEventHandler;
            sliderMorph4.SliderChangedEvent += ThresholdChangedEventHandler;
            sliderMorph5.SliderChangedEvent += ThresholdChangedEventHandler;
        }

        /// <summary>
        /// Must remove exactly the subscriptions added in SetEventHandler so the sliders stop
        /// calling into a disposed view.
        /// </summary>
        private void ClearEventHandler()
        {
            sliderThresholdLow.SliderChangedEvent -= ThresholdChangedEventHandler;
            sliderThresholdHigh.SliderChangedEvent -= ThresholdChangedEventHandler;

            sliderFilter1.SliderChangedEvent -= ThresholdChangedEventHandler;
            sliderFilter2.SliderChangedEvent -= ThresholdChangedEventHandler;
            sliderFilter3.SliderChangedEvent -= ThresholdChangedEventHandler;
            sliderFilter4.SliderChangedEvent -= ThresholdChangedEventHandler;
            sliderFilter5.SliderChangedEvent -= ThresholdChangedEventHandler;

            sliderMorph1.SliderChangedEvent -= ThresholdChangedEventHandler;
            sliderMorph2.SliderChangedEvent -= ThresholdChangedEventHandler;
            sliderMorph3.SliderChangedEvent -= ThresholdChangedEventHandler;
            sliderMorph4.SliderChangedEvent -= ThresholdChangedEventHandler;
            sliderMorph5.SliderChangedEvent -= ThresholdChangedEventHandler;
        }

        public void ThresholdChangedEventHandler(object sender, EventArgs e)
        {
            ApplyThreshold();
        }
        #endregion

        #region Radio Event
        private void ForegroundButton_Clicked(object sender, RoutedEventArgs e)
        {
            ApplyThreshold();
        }
        #endregion

        #region CheckBox
        private void BinOnOff_Clicked(object sender, RoutedEventArgs e)
        {
            // Turning binarization off also clears the morphology check box before the preview is
            // recomputed.
            if(PreProcParam.BinaryEnabled() == false)
                ckBoxMorphEnabled.IsChecked = false;
            ApplyThreshold();
        }
        private void MorphOnOff_Clicked(object sender, RoutedEventArgs e)
        {
            ApplyThreshold();
        }
        #endregion

        /// <summary>
        /// Called from the hosting window's OnClosing. It frees the snapshot and preview but leaves
        /// the display buffer to the camera display.
        /// </summary>
        public void Dispose()
        {
            ClearEventHandler();
            FreeImageBuffers();
        }

        private void ckBoxMaskEnabled_Click(object sender, RoutedEventArgs e)
        {
            ApplyThreshold();
        }

        /// <summary>
        /// 마스킹 폴더 열기
        /// </summary>
        private string GetLoadFilePath()
        {

            // Any exception from folder creation or the dialog is swallowed and treated like a
            // cancel.
            try
            {
                // The folder is created if missing so the dialog always opens inside it.
                string maskingDirPath = Path.Combine(VisionSettingManager.VisionSetting.RootDirPath, "MaskingImages");
                if (!Directory.Exists(maskingDirPath))
                {
                    Directory.CreateDirectory(maskingDirPath);
                }

                System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog();
                ofd.Multiselect = false;
                ofd.Filter = "All files (*.*)|*.*";
                ofd.InitialDirectory = maskingDirPath;
                if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    return ofd.FileName;
                }
            }
            catch (Exception)
            {
            }

            // An empty string means either cancel or failure.
            return "";
        }

        private void BtnOpenMaskingImageFolder_Click(object sender, RoutedEventArgs e)
        {
            var filePath = GetLoadFilePath();
            // Only the file name is stored, without its folder, and the preview is not recomputed
            // here.
            if (filePath != "")
                PreProcParam.CustomizeMaskParam.MaskingImageName = Path.GetFileName(filePath);
        }
    }
}
