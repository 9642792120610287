/*
 * Code-behind for a cross settings panel. It forwards visibility changes to the view model's
 * CMD_VisibleChanged. Whenever any of its four sliders reports a change, it reads all four slider
 * values and passes them together to the view model's SliderChanged. The slider subscriptions are
 * made in the constructor and removed in Dispose.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using VisionCommonUI;

namespace MilUI
{
    /// <summary>
    /// CrossSettingView.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class CrossSettingView : UserControl, IDisposable
    {
        public CrossSettingView()
        {
            InitializeComponent();
            // The as-cast makes this do nothing while DataContext is null or of another type;
            // e.NewValue is the boxed new visibility bool.
            IsVisibleChanged += (s, e) => (DataContext as CrossSettingViewModel)?.CMD_VisibleChanged.Execute(e.NewValue);
            SetEventHandler();
        }

        private void SetEventHandler()
        {
            sliderWidth.SliderChangedEvent += new EventHandler(SliderChangedEventHandler);
            sliderHeight.SliderChangedEvent += new EventHandler(SliderChangedEventHandler);
            sliderHorizontalThickness.SliderChangedEvent += new EventHandler(SliderChangedEventHandler);
            sliderVerticalThickness.SliderChangedEvent += new EventHandler(SliderChangedEventHandler);
        }

        private void ClearEventHandler()
        {
            sliderWidth.SliderChangedEvent -= new EventHandler(SliderChangedEventHandler);
            sliderHeight.SliderChangedEvent -= new EventHandler(SliderChangedEventHandler);
            sliderHorizontalThickness.SliderChangedEvent -= new EventHandler(SliderChangedEventHandler);
            sliderVerticalThickness.SliderChangedEvent -= new EventHandler(SliderChangedEventHandler);
        }

        /// <summary>
        /// All four sliders share this handler, so it ignores the sender and rereads every
        /// KeyValue; the direct cast requires DataContext to be null or a CrossSettingViewModel.
        /// </summary>
        public void SliderChangedEventHandler(object sender, EventArgs e)
        {
            CrossSettingViewModel viewModel = (CrossSettingViewModel)this.DataContext;
            if (viewModel != null)
            {
                double width = sliderWidth.KeyValue;
                double height = sliderHeight.KeyValue;
                double horizontalThickness = sliderHorizontalThickness.KeyValue;
                double verticalThickness = sliderVerticalThickness.KeyValue;
                viewModel.SliderChanged(width, height, horizontalThickness, verticalThickness);
            }
        }

        /// <summary>
        /// Unsubscribing with a fresh delegate works because delegates compare equal by target and
        /// method.
        /// </summary>
        public void Dispose()
        {
            ClearEventHandler();
        }
    }
}
