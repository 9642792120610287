/*
 * Hosts a radius slider and forwards its changes and the control's visibility changes to a
 * CircleSettingViewModel found in DataContext; the slider subscription is made in the constructor
 * and removed by Dispose.
 */
using System;
using System.Windows.Controls;
using VisionCommonUI;

namespace MilUI
{
    /// <summary>
    /// CircleSettingView.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class CircleSettingView : UserControl, IDisposable
    {
        #region Constructor
        public CircleSettingView()
        {
            InitializeComponent();
            // The as-cast makes this a no-op when DataContext is null or of another type; the new
            // visibility value is passed as the command parameter.
            IsVisibleChanged += (s, e) => (DataContext as CircleSettingViewModel)?.CMD_VisibleChanged.Execute(e.NewValue);
            SetEventHandler();
        }
        #endregion

        #region Slider Event
        private void SetEventHandler()
        {
            sliderRadius.SliderChangedEvent += SliderChangedEventHandler;
        }

        private void ClearEventHandler()
        {
            sliderRadius.SliderChangedEvent -= SliderChangedEventHandler;
        }

        public void SliderChangedEventHandler(object sender, EventArgs e)
        {
            // A direct cast, so DataContext must be null or a CircleSettingViewModel; any other
            // type throws InvalidCastException before the null check.
            CircleSettingViewModel viewModel = (CircleSettingViewModel)this.DataContext;

            if (viewModel == null)
                return;

            // The slider is expected to raise its event with SliderChangedEventArgs; other
            // argument types throw here.
            double value = ((SliderChangedEventArgs)e).NewValue;

            viewModel.SliderChanged(value);
        }
        #endregion

        public void Dispose()
        {
            ClearEventHandler();
        }
    }
}
