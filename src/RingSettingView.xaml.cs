/*
 * Code-behind for the ring settings view: it forwards the view's visibility changes and both
 * radius sliders' changes to the RingSettingViewModel held in DataContext.
 */
namespace MilUI
{
    using System;
    using System.Windows.Controls;
    using VisionCommonUI;

    /// <summary>
    /// RingSettingView.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class RingSettingView : UserControl, IDisposable
    {
        public RingSettingView()
        {
            InitializeComponent();
            // Passes the new visibility as the command argument, and the view model casts it to
            // bool. Nothing happens while DataContext is not a RingSettingViewModel.
            IsVisibleChanged += (s, e) => (DataContext as RingSettingViewModel)?.CMD_VisibleChanged.Execute(e.NewValue);
            SetEventHandler();
        }
        private void SetEventHandler()
        {
            sliderInnerRadius.SliderChangedEvent += SliderChangedEventHandler;
            sliderOuterRadius.SliderChangedEvent += SliderChangedEventHandler;
        }
        private void ClearEventHandler()
        {
            sliderInnerRadius.SliderChangedEvent -= SliderChangedEventHandler;
            sliderOuterRadius.SliderChangedEvent -= SliderChangedEventHandler;
        }
        /// <summary>
        /// Both sliders share this handler, which always sends both current values, inner first and
        /// outer second. This order matches SliderChanged's ring case.
        /// </summary>
        public void SliderChangedEventHandler(object sender, EventArgs e)
        {
            var viewModel = (RingSettingViewModel)this.DataContext;
            if (viewModel != null)
            {
                double innerRadius = sliderInnerRadius.KeyValue;
                double outerRadius = sliderOuterRadius.KeyValue;
                viewModel.SliderChanged(innerRadius, outerRadius);
            }
        }
        /// <summary>
        /// Detaches the slider handlers; the IsVisibleChanged lambda stays attached.
        /// </summary>
        public void Dispose()
        {
            ClearEventHandler();
        }


    }
}
