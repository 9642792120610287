/*
 * Holds the XAML-defined view for train origin sync together with a settable parent window
 * reference. Its Dispose, which TrainOriginSyncWindow calls on closing, has no work to do.
 */
using Aurora.Api.DataType;
using Aurora.View;
using MilCommon;
using MilPattern;
using System;

using System.Windows;
using System.Windows.Controls;
using Matrox.MatroxImagingLibrary;
using VisionCommon;
using VisionCommonUI;
using VisionCommonUI.Resources;

namespace MilUI
{
    /// <summary>
    /// TrainOriginSyncView.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class TrainOriginSyncView : UserControl, IDisposable
    {   
        public Window ParentWindow { get; set; }
        public TrainOriginSyncView()
        {
            InitializeComponent();
        }

        public void Dispose()
        {            
        }
    }
}
