// Stand-in for the vision framework UI's camera device window (VisionCommonUI): edits the FOV camera's config, saves it and grabs a frame with it.
using System;
using System.Windows;
using System.Windows.Controls;
using Aurora.Api;
using Matrox.MatroxImagingLibrary;
using MilCommon;
using VisionCommon;

namespace VisionCommonUI
{
    public class CamDeviceSettingWindow : Window
    {
        private static CamDeviceSettingWindow _instance;

        private readonly TextBlock _camName = new TextBlock();
        private readonly TextBox _imageFile = new TextBox { MinWidth = 240 };
        private readonly TextBox _width = new TextBox();
        private readonly TextBox _height = new TextBox();
        private readonly TextBlock _status = new TextBlock();
        private FovInfo _fovInfo;
        private ICameraDisplay _display;

        /// <summary>The one window; closing it only hides it.</summary>
        public static CamDeviceSettingWindow Instance => _instance ?? (_instance = new CamDeviceSettingWindow());

        private CamDeviceSettingWindow()
        {
            Title = "Camera Device";
            SizeToContent = SizeToContent.WidthAndHeight;
            var grid = new Grid { Margin = new Thickness(10) };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            AddRow(grid, "Camera", _camName);
            AddRow(grid, "Image file", _imageFile);
            AddRow(grid, "Width", _width);
            AddRow(grid, "Height", _height);
            var apply = new Button { Content = "Apply && Grab", Margin = new Thickness(0, 6, 0, 0) };
            apply.Click += (s, e) => Apply();
            AddRow(grid, "", apply);
            AddRow(grid, "", _status);
            Content = grid;
            Closing += (s, e) =>
            {
                e.Cancel = true;
                Hide();
            };
        }

        /// <summary>Shows the config of the FOV's camera; Apply grabs onto the display.</summary>
        public void Show(FovInfo fovInfo, ICameraDisplay display)
        {
            _fovInfo = fovInfo;
            _display = display;
            var config = GetConfig();
            _camName.Text = config?.Name ?? "(no camera)";
            _imageFile.Text = config?.ImageFile;
            _width.Text = config?.Width.ToString();
            _height.Text = config?.Height.ToString();
            _status.Text = "";
            Show();
            Activate();
        }

        /// <summary>
        /// Writes the fields into the config and CamConfig.xml, tells the views to rebuild their grab
        /// buffers, then grabs one frame onto the display.
        /// </summary>
        private void Apply()
        {
            var config = GetConfig();
            if (config == null || !int.TryParse(_width.Text, out var width) || !int.TryParse(_height.Text, out var height) || width <= 0 || height <= 0)
            {
                _status.Text = "Width and height must be positive numbers.";
                return;
            }
            config.ImageFile = _imageFile.Text.Trim();
            config.Width = width;
            config.Height = height;
            VisionEnv.AuroraEnv.DeviceManager.Save();
            VisionEnv.AuroraEnv.EventPublisher.Publish(new EventMessage(config.Name, VisionEventId.CAMERA_UPDATE_GRAB_IMAGE_BUFFER, config));

            object image = MIL.M_NULL;
            try
            {
                CameraAgentManager.GetCameraAgent(_fovInfo)?.GrabSync(_display, ref image);
                _status.Text = $"Grabbed {MilEnvironment.GetImageSize((MIL_ID)image)}.";
            }
            catch (Exception ex)
            {
                _status.Text = ex.Message;
            }
            finally
            {
                MilEnvironment.FreeImage((MIL_ID)image);
            }
        }

        private CamConfig GetConfig()
        {
            var camId = VisionRecipeManager.GetCamRecipe(_fovInfo)?.CamId;
            return camId == null ? null : VisionEnv.AuroraEnv.DeviceManager.GetDeviceConfig(camId.ToString()) as CamConfig;
        }

        private static void AddRow(Grid grid, string label, UIElement field)
        {
            int row = grid.RowDefinitions.Count;
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            var text = new TextBlock { Text = label, Margin = new Thickness(0, 2, 8, 2) };
            Grid.SetRow(text, row);
            Grid.SetRow(field, row);
            Grid.SetColumn(field, 1);
            grid.Children.Add(text);
            grid.Children.Add(field);
        }
    }
}
