/*
 * Code-behind for a width and height settings panel. Visibility changes go to
 * WidthHeightSettingViewModel.CMD_VisibleChanged. A change on either slider sends both current
 * values to its SliderChanged. Subscriptions are added in the constructor and removed in Dispose.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using VisionCommonUI;

namespace MilUI
{
    /// <summary>
    /// WidthHeightSettingView.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class WidthHeightSettingView : UserControl, IDisposable
    {
        public WidthHeightSettingView()
        {
            InitializeComponent();
            IsVisibleChanged += (s, e) => (DataContext as WidthHeightSettingViewModel)?.CMD_VisibleChanged.Execute(e.NewValue);
            SetEventHandler();
        }

        private void SetEventHandler()
        {
            sliderWidth.SliderChangedEvent += new EventHandler(SliderChangedEventHandler);
            sliderHeight.SliderChangedEvent += new EventHandler(SliderChangedEventHandler);
        }

        private void ClearEventHandler()
        {
            sliderWidth.SliderChangedEvent -= new EventHandler(SliderChangedEventHandler);
            sliderHeight.SliderChangedEvent -= new EventHandler(SliderChangedEventHandler);
        }

        /// <summary>
        /// Both sliders share this handler, so the sender is ignored and both KeyValue values are
        /// read, giving the view model a complete pair each time.
        /// </summary>
        public void SliderChangedEventHandler(object sender, EventArgs e)
        {
            WidthHeightSettingViewModel viewModel = (WidthHeightSettingViewModel)this.DataContext;
            if (viewModel != null)
            {
                double width = sliderWidth.KeyValue;
                double height = sliderHeight.KeyValue;
                viewModel.SliderChanged(width, height);
            }
        }

        /// <summary>
        /// Unsubscribing with a new delegate works because delegate equality compares target and
        /// method.
        /// </summary>
        public void Dispose()
        {
            ClearEventHandler();
        }
    }
}
