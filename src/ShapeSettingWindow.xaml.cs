/*
 * Hosts the settings view for one shape model. The constructor sets the title and then adds one
 * view to the grid. That view is chosen by the model type, and each view gets a view model built
 * from the train parameters, the camera display and this window. On closing, the view in the grid
 * is disposed.
 */
using System;
using System.ComponentModel;
using System.Windows;

using VisionCommon;
using MilCommon;
using MilPattern;
using System.Windows.Controls;

namespace MilUI
{
    /// <summary>
    /// ShapeSettingWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ShapeSettingWindow : Window, IPatternSettingWindow
    {
        public string WINDOW_TITLE { get { return "Shape Setting"; } }
        public ShapeSettingWindow(ShapeModelFinderTrainParam trainParam, CameraDisplay cameraDisplay)
        {
            InitializeComponent();

            SetTitle();

            SetChildView(trainParam, cameraDisplay);
        }

        public void SetTitle()
        {
            this.Title = WINDOW_TITLE;
        }

        private void SetChildView(ShapeModelFinderTrainParam trainParam, CameraDisplay cameraDisplay)
        {
            UserControl uc = CreateChildView(trainParam, cameraDisplay);
            gridShapeSettingWindow.Children.Add(uc);
        }

        /// <summary>
        /// Rectangle, ellipse, capsule and U-shape share the width-and-height view, and any model
        /// type not listed falls back to the circle view, the same as eCircle.
        /// </summary>
        private UserControl CreateChildView(ShapeModelFinderTrainParam trainParam, CameraDisplay cameraDisplay)
        {
            switch (trainParam.ModelType)
            {
                case eModelType.eCircle:
                    return new CircleSettingView() { DataContext = new CircleSettingViewModel(trainParam, cameraDisplay, this) };
                case eModelType.eSquare:
                    return new SquareSettingView() { DataContext = new SquareSettingViewModel(trainParam, cameraDisplay, this) };
                case eModelType.eRectangle:
                case eModelType.eEllipse:
                case eModelType.eCapsule:
                case eModelType.eUShape:
                    return new WidthHeightSettingView() { DataContext = new WidthHeightSettingViewModel(trainParam, cameraDisplay, this) };
                case eModelType.eCross:
                    return new CrossSettingView() { DataContext = new CrossSettingViewModel(trainParam, cameraDisplay, this) };
                case eModelType.eRing:
                    return new RingSettingView() { DataContext = new RingSettingViewModel(trainParam, cameraDisplay, this) };
            }
            return new CircleSettingView() { DataContext = new CircleSettingViewModel(trainParam, cameraDisplay, this) };
        }

        public void ResetPosition()
        {
            // Left and top are computed through WindowUtil from the ratios 0.55 and 0.15.
            this.Left = WindowUtil.GetLeftWithRatioOnMainWindow(0.55);
            this.Top = WindowUtil.GetTopWithRatioOnMainWindow(0.15);
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            
            // The first child of the grid is disposed, and the explicit cast throws if that child
            // does not implement IDisposable.
            if (0 < gridShapeSettingWindow.Children.Count)
            {
                IDisposable dispose = (IDisposable)gridShapeSettingWindow.Children[0];
                dispose.Dispose();
            }
        }
    }
}
