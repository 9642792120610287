/*
 * Code-behind for the square settings panel. It forwards visibility changes to
 * SquareSettingViewModel.CMD_VisibleChanged and sends the single width slider's new value to its
 * SliderChanged, unsubscribing in Dispose.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using VisionCommonUI;

namespace MilUI
{
    /// <summary>
    /// SquareSettingView.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class SquareSettingView : UserControl, IDisposable
    {
        public SquareSettingView()
        {
            InitializeComponent();
            IsVisibleChanged += (s, e) => (DataContext as SquareSettingViewModel)?.CMD_VisibleChanged.Execute(e.NewValue);
            SetEventHandler();
        }

        private void SetEventHandler()
        {
            sliderWidth.SliderChangedEvent += new EventHandler(SliderChangedEventHandler);
        }

        private void ClearEventHandler()
        {
            sliderWidth.SliderChangedEvent -= new EventHandler(SliderChangedEventHandler);
        }

        /// <summary>
        /// The width comes from the event arguments rather than KeyValue, so e must be a
        /// VisionCommonUI.SliderChangedEventArgs or the cast throws.
        /// </summary>
        public void SliderChangedEventHandler(object sender, EventArgs e)
        {
            var viewModel = (SquareSettingViewModel)this.DataContext;
            if (viewModel != null)
            {
                double width = ((VisionCommonUI.SliderChangedEventArgs)e).NewValue;
                viewModel.SliderChanged(width);
            }
        }

        public void Dispose()
        {
            ClearEventHandler();
        }
    }
}
