/*
 * Forwards visibility changes and angle-slider changes to the LineSettingViewModel held in
 * DataContext; the slider subscription is made at construction and removed by Dispose.
 */
using System;
using System.Windows.Controls;

namespace MilUI
{
    public partial class LineSettingView : UserControl, IDisposable
    {
        public LineSettingView()
        {
            InitializeComponent();
            // Sends the new visibility value to the view model's command, skipped when DataContext
            // is not a LineSettingViewModel.
            IsVisibleChanged += (s, e) => (DataContext as LineSettingViewModel)?.CMD_VisibleChanged.Execute(e.NewValue);
            SetEventHandler();
        }

        private void SetEventHandler()
        {
            sliderRoiAngle.SliderChangedEvent += SliderChangedEventHandler;
        }

        private void ClearEventHandler()
        {
            sliderRoiAngle.SliderChangedEvent -= SliderChangedEventHandler;
        }

        public void SliderChangedEventHandler(object sender, EventArgs e)
        {
            (this.DataContext as LineSettingViewModel).UpdateAngleOfFindRoi(sliderRoiAngle.KeyValue);
        }

        /// <summary>
        /// Detaches the slider handler so slider events stop reaching this view.
        /// </summary>
        public void Dispose()
        {
            ClearEventHandler();
        }

    }
}
