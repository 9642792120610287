/*
 * Code-behind for the line settings view. It forwards visibility changes to the view model's
 * command and passes the angle slider's value to the view model to rotate the find ROI. Dispose
 * removes the slider subscription made in the constructor.
 */
using System;
using System.Windows.Controls;
using VisionCommonUI;

namespace MilUI
{
    /// <summary>
    /// LineAllSettingView.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class LineAllSettingView : UserControl, IDisposable
    {
        #region 생성자/소멸자
        public LineAllSettingView()
        {
            InitializeComponent();
            IsVisibleChanged += (s, e) => (DataContext as LineSettingAllViewModel)?.CMD_VisibleChanged.Execute(e.NewValue);
            SetEventHandler();
        }
        #endregion

        #region 핸들러
        private void SetEventHandler()
        {
            sliderRoiAngle.SliderChangedEvent += new EventHandler(SliderChangedEventHandler);
        }

        private void ClearEventHandler()
        {
            // A new delegate with the same target and method compares equal, so this removes the
            // one added in SetEventHandler.
            sliderRoiAngle.SliderChangedEvent -= new EventHandler(SliderChangedEventHandler);
        }

        public void SliderChangedEventHandler(object sender, EventArgs e)
        {
            (DataContext as LineSettingAllViewModel).UpdateAngleOfFindRoi(sliderRoiAngle.KeyValue);
        }
        #endregion  핸들러

        #region Public 함수
        public void Dispose()
        {
            ClearEventHandler();
        }
        #endregion Public 함수

    }
}
