/*
 * Caliper settings view. It sends visibility changes to the view model's command and angle slider
 * changes to UpdateAngleOfFindRoi. Dispose detaches the slider handler.
 */
using System;
using System.Windows.Controls;

namespace MilUI
{
    /// <summary>
    /// CaliperSettingView.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class CaliperSettingView : UserControl, IDisposable
    {
        public CaliperSettingView()
        {
            InitializeComponent();
            IsVisibleChanged += (s, e) => (DataContext as CaliperSettingViewModel)?.CMD_VisibleChanged.Execute(e.NewValue);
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

        /// <summary>
        /// Assumes DataContext is a CaliperSettingViewModel. With any other DataContext the call
        /// throws NullReferenceException.
        /// </summary>
        public void SliderChangedEventHandler(object sender, EventArgs e)
        {
            (this.DataContext as CaliperSettingViewModel).UpdateAngleOfFindRoi(sliderRoiAngle.KeyValue);
        }

        public void Dispose()
        {
            ClearEventHandler();
        }
    }
}
