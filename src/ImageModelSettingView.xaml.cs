/*
 * Relays UI events to the ImageModelSettingViewModel set as DataContext. Visibility changes go to
 * CMD_VisibleChanged with the new bool, and angle slider changes go to UpdateAngleOfTrainRoi;
 * Dispose unhooks the slider handler.
 */
using System;
using System.Windows.Controls;

namespace MilUI
{
    public partial class ImageModelSettingView : UserControl, IDisposable
    {
        public ImageModelSettingView()
        {
            InitializeComponent();
            // The ?. skips the command while DataContext is not that view model, for example
            // before it is assigned.
            IsVisibleChanged += (s, e) => (DataContext as ImageModelSettingViewModel)?.CMD_VisibleChanged.Execute(e.NewValue);
            SetEventHandler();
        }

        void SetEventHandler()
        {
            sliderRoiAngle.SliderChangedEvent += new EventHandler(SliderChangedEventHandler);
        }

        void ClearEventHandler()
        {
            // Removal with a new delegate works because delegates compare equal by target and
            // method.
            sliderRoiAngle.SliderChangedEvent -= new EventHandler(SliderChangedEventHandler);
        }

        public void SliderChangedEventHandler(object sender, EventArgs e)
        {
            (DataContext as ImageModelSettingViewModel).UpdateAngleOfTrainRoi(sliderRoiAngle.KeyValue);
        }

        public void Dispose()
        {
            ClearEventHandler();
        }
    }
}
