// The host's part: points the framework at the shipped recipe folder (one FOV, one camera), shows
// that FOV's CameraView and its pattern list with buttons on the list's commands.
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using MilUI;
using VisionCommon;
using VisionSequence.Pattern;

namespace MilUI.Example
{
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            VisionSettingManager.VisionSetting.RootDirPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "recipe");
            VisionEnv.AuroraEnv.SequenceEntry[VisionKeys.ManualFindSeqKey] = new ManualFindSeq();

            var app = new Application { ShutdownMode = ShutdownMode.OnMainWindowClose };
            // The host's styles that the settings windows look up for their sub-pattern tabs.
            app.Resources["styleSubPatternTabControl"] = new Style(typeof(TabControl));
            app.Resources["styleSubMenuRootTabItem"] = new Style(typeof(TabItem));
            FovInfo fovInfo = VisionRecipeManager.GetFovInfo(new FovInfo("Main", 0, null));
            var cameraView = new CameraView(fovInfo, eDisplayType.Graphics);
            var patternList = new FovPatternListViewModel(fovInfo, cameraView);

            var list = new ListBox { ItemsSource = patternList.Patterns, DataContext = patternList };
            list.SetBinding(ListBox.SelectedIndexProperty, nameof(patternList.SelectedPatternIndex));
            var buttons = new StackPanel { Orientation = Orientation.Horizontal };
            buttons.Children.Add(new Button { Content = "Register", Command = patternList.CMD_Register });
            buttons.Children.Add(new Button { Content = "Settings", Command = patternList.CMD_Setting });
            buttons.Children.Add(new Button { Content = "Grab & Find", Command = patternList.CMD_GrabFind });
            buttons.Children.Add(new Button { Content = "Find", Command = patternList.CMD_Find });

            var side = new DockPanel { Width = 260 };
            DockPanel.SetDock(buttons, Dock.Top);
            side.Children.Add(buttons);
            side.Children.Add(list);
            var root = new DockPanel();
            DockPanel.SetDock(side, Dock.Right);
            root.Children.Add(side);
            root.Children.Add(cameraView);

            var window = new Window { Title = "MilUI example", Width = 1200, Height = 800, Content = root };
            // Answers the fit button's "Show Camera Window" with a window holding a new CameraView.
            VisionEnv.AuroraEnv.EventObservable.AsObservable(VisionEventId.SHOW_FOV_CAMERA_VIEW_WINDOW).Subscribe(msg =>
            {
                var param = (FovCameraViewWindowParam)msg.Param;
                new Window { Title = "Camera Window", Width = 800, Height = 600, Content = new CameraView(param.fovInfo, param.displayType) }.Show();
            });
            app.Run(window);
        }
    }
}
