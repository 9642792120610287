/*
 * Shows one FOV's camera image in a MIL display, with a toolbar for grid guides, ruler modes and
 * image load and save. The constructor reads the FOV recipe and runs Init. It then subscribes to
 * recipe updates, which rerun Init, and registers the view, its display and its live buttons with
 * the managers. Init refreshes the FOV and replaces the view model. Only when the recipe's camera
 * id changes does Init rebind the camera device, agent and config and reinitialize the display.
 * Dispose unregisters and unsubscribes at once, then queues the UI teardown.
 */
using Aurora.Api;
using MilCommon;
using Aurora.Api.Config;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Matrox.MatroxImagingLibrary;
using VisionCommon;
using VisionCommon.Directors;
using System.Reactive;
using VisionCommon.Events;
using VisionCommon.Inspections;
using VisionCommon.Datas;

namespace MilUI
{
    public partial class CameraView : UserControl, ICameraView, IDisposable
    {
        #region private
        private Logger _Logger;

        /// <summary>
        /// The camera device, agent and config are set together in Init, and only when the recipe's
        /// camera id differs from _CamId; until then they stay null.
        /// </summary>
        private CameraBase _CameraDev;
        private CameraAgentBase _CameraAgent;
        private CamConfig _CamConfig;

        private eDisplayType _DisplayType;
        private ImageManager _ImageManager = new ImageManager();

        private IDisposable _EventDisposable;

        /// <summary>
        /// Starts as NONE, so the first Init whose recipe names any other camera binds the device.
        /// A recipe camera of NONE leaves the device fields unset.
        /// </summary>
        private eCamId _CamId = eCamId.NONE;
        private FovInfo _FovInfo; 
        private FovRecipe _FovRecipe; 
        /// <summary>
        /// Resolved once in the constructor and reused by Dispose, so the same key is removed from
        /// CameraViewManager.
        /// </summary>
        private eFovUiPos _FovUiPos = eFovUiPos.NONE;

        /// <summary>
        /// Toggle state lives only in border backgrounds and is compared to these instances by
        /// reference. Backgrounds must therefore be set from these fields for IsStateOn to see
        /// them.
        /// </summary>
        private System.Windows.Media.SolidColorBrush BRUSH_STATE_ON = Brushes.LimeGreen;
        private System.Windows.Media.SolidColorBrush BRUSH_STATE_OFF = Brushes.White;

        /// <summary>
        /// Each list is one exclusive group: lighting one border turns the others in the same group
        /// off, while the other group is left alone.
        /// </summary>
        private List<Border> _GridModeBorders; 
        private List<Border> _RulerModeBorders; 
        
        #endregion

        #region public
        public int Row { get; set; } = 0;
        public int Col { get; set; } = 0;
        
        /// <summary>
        /// Reassigned on every Init from the named menu element.
        /// </summary>
        public MenuItem MenuShowCamWindow { get; set; }

        #endregion

        #region constructor
        public CameraView(FovInfo fovInfo, eDisplayType displayType)
        {
            _FovInfo = fovInfo; 
            _DisplayType = displayType;
            // The recipe is read before the logger is created because the logger name uses its
            // FovName; Init reads it again.
            _FovRecipe = VisionRecipeManager.GetFovRecipe(_FovInfo);
            _Logger = new Logger(string.Format("CameraView[{0}]",_FovRecipe.FovName));
            // Must come before Init, which touches menuShowCamWindow, milCameraDisplay and
            // DataContext.
            InitializeComponent();

            Init();
            // Subscribing after the first Init means recipe updates only rerun an already
            // initialized view.
            SetObservable();
            SetVisibility();
            // Fills the lists that the grid and ruler toggle handlers walk, so it must run before
            // any of those clicks.
            SetBorders();

            // The UI position comes from the recipe and the display type. The FOV is then recorded
            // under that position together with any other FOVs that share it.
            _FovUiPos = VisionRecipeManager.GetFovUiPos(_FovRecipe, _DisplayType); 
            CameraViewManager.Instance.SetSameUiPosFovInfos(_DisplayType, _FovUiPos, _FovInfo); 

            // Makes this view and its display reachable by display type and FOV.
            CameraViewManager.Instance.SetCameraView(displayType, fovInfo, this);
            CameraDisplayManager.SetDisplay(displayType, fovInfo, milCameraDisplay);

            // The live start and stop buttons are handed to CamLiveBtnManager with this display
            // type and FOV.
            CamLiveBtnManager.SetLiveBtnsForVisibility(displayType, fovInfo, btnLiveStart, btnLiveStop); 
        }
        /// <summary>
        /// 외부참조 : CameraView [View]
        /// </summary>
        /// <returns></returns>
        public FovInfo GetFovInfo()
        {
            return _FovInfo; 
        }
        #endregion

        #region function - observable
        private void SetObservable()
        {
            // The null check keeps a repeated call from adding a second subscription.
            if (_EventDisposable == null)
            {
                //recipe가 바뀌었을 경우, 카메라 설정 빈번하게 변경됨
                var observable = VisionEventId.GetRecipeUpdateObservable();
                // The event payload is ignored; every recipe update reruns the whole Init.
                _EventDisposable = observable.Subscribe((_) => Init());
            }
               
        }

        private void RemoveObservable()
        {
            // Clearing the field lets SetObservable subscribe again later and makes a second call
            // do nothing.
            _EventDisposable?.Dispose(); 
            _EventDisposable = null;
        }

        #endregion

        #region funtion - init
        /// <summary>
        /// CameraView의 초기화 함수
        /// </summary>
        private void Init()
        {
            MenuShowCamWindow = menuShowCamWindow; // refresh 되었으니까 다시 받아주기

            // The FOV is looked up again from the current recipe. If the recipe no longer holds
            // it, the view keeps its old FOV, camera and data context.
            var fovInfo = VisionRecipeManager.GetFovInfo(_FovInfo); 
            if (fovInfo == null)
            {
                return; 
            }
            _FovInfo = fovInfo;

            // The data context is rebuilt on every Init, even when the camera is unchanged.
            _FovRecipe = VisionRecipeManager.GetFovRecipe(_FovInfo); 
            SetDataContext();

            // If a recipe update moves this FOV to a different camera id, the device, agent and
            // config are looked up again and the display is reinitialized. With the same id, the
            // display keeps its current camera.
            if (_CamId != (_FovRecipe.CamRecipe.CamId)) //카메라가 바뀌었을 경우
            {
                _CamId = _FovRecipe.CamRecipe.CamId; 
                // Device and config are keyed by the enum name string, and the as casts give null
                // when the entry has another type.
                _CameraDev = VisionEnv.AuroraEnv.DeviceManager[_CamId.ToString()] as CameraBase;
                _CameraAgent = CameraAgentManager.GetCameraAgent(_FovInfo);
                _CamConfig = VisionEnv.AuroraEnv.DeviceManager.GetDeviceConfig(_CamId.ToString()) as CamConfig;
                // Must follow SetDataContext so that the view model Init inside it reaches the
                // newly created view model.
                InitDisplayAndViewModel();
            }

        }

        /// <summary>
        /// Camera View Model 에 Camera 정보 전달
        /// </summary>
        private void InitDisplayAndViewModel()
        {
            // Invoke waits for the UI thread to run the block, so the display is set up when Init
            // returns.
            Application.Current.Dispatcher.Invoke(() => {
                // The old display is disposed before Init is called with the new camera, config
                // and recipe.
                milCameraDisplay.Dispose();
                milCameraDisplay.Init(_CameraDev, _DisplayType, _CamConfig, _FovInfo, _FovRecipe);
                (this.DataContext as CameraViewModel).Init(_FovInfo, milCameraDisplay);
            });
        }

        #endregion
        #region function - outside calling
        /// <summary>
        /// 바텀단 카메라 뷰중에 glass보드가 없는 뷰의 버튼을 숨김
        /// </summary>
        private void SetVisibility()
        {
            // Only non-main display types lose the view switch button and the camera window menu
            // item.
            if(CamCommon.IsMainType(_DisplayType) == false)
            {
                btnSwitchCamView.Visibility = Visibility.Collapsed; 
                menuShowCamWindow.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// 외부참조 : CameraViewManager [UI]
        /// </summary>
        /// <param name="isVisible"></param>
        public void SetButtonBarVisibility(bool isVisible)
        {
            if(isVisible)
            {
                spButtonBar.Visibility = Visibility.Visible;
            }
            else
            {
                spButtonBar.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// 외부참조 : CameraViewManager [UI]
        /// </summary>
        /// <param name="displayName"></param>
        public void SetDisplayName(string displayName)
        {
            // BeginInvoke only queues the update, so callers on any thread return before the text
            // changes.
            Application.Current.Dispatcher.BeginInvoke(new Action( () => {
                tbDisplayName.Text = displayName;
            }));
        }
        private void SetBorders()
        {
            _GridModeBorders = new List<Border>()
            {
                bdGrid_Wide, bdGrid_Narrow,bdGrid_Wide_ErrRotation,bdGrid_Narrow_ErrRotation
            };
            _RulerModeBorders = new List<Border>()
            {
                bdDistanceAndAngle, bdPosition, bdMovePosition, bdCircle
            };
        }
        private void SetDataContext()
        {
            // Runs on the UI thread because Init can be called from the recipe event thread. The
            // previous view model is disposed before it is replaced.
            Application.Current.Dispatcher.Invoke(() => {
                (this.DataContext as CameraViewModel)?.Dispose();
                // The new view model receives the same display instance. Its Init with the FOV is
                // called only by InitDisplayAndViewModel, after a camera change.
                this.DataContext = new CameraViewModel(_FovInfo, _DisplayType, GetDisplay());
            });
        }
        /// <summary>
        /// 외부참조 : CameraViewManager [UI]
        /// </summary>
        /// <returns></returns>
        public CameraDisplay GetDisplay()
        {
            return milCameraDisplay;
        }

        #endregion

        #region event

        #region Grid & Ruler mode
        private void OnGridMode_Wide(object sender, RoutedEventArgs e)
        {
            // Clicking the lit button turns the whole grid group off and clears the guide lines.
            // Clicking any other grid button moves the highlight to it alone and draws its lines.
            if (IsStateOn(bdGrid_Wide))
            {
                SetGridModeStateOff(); 
                milCameraDisplay.ClearGridGuidLine();
            }
            else
            {
                SetGridModeStateOn(bdGrid_Wide);
                milCameraDisplay.SetWideGridGuideLine();
            }
        }

        private void OnGridMode_Narrow(object sender, RoutedEventArgs e)
        {
            if (IsStateOn(bdGrid_Narrow))
            {
                SetGridModeStateOff();
                milCameraDisplay.ClearGridGuidLine();
            }
            else
            {
                SetGridModeStateOn(bdGrid_Narrow);
                milCameraDisplay.SetNarrowGridGuideLine();
            }
        }

        private void OnGridMode_Wide_ErrRotation(object sender, RoutedEventArgs e)
        {
            if (IsStateOn(bdGrid_Wide_ErrRotation))
            {
                SetGridModeStateOff();
                milCameraDisplay.ClearGridGuidLine();
            }
            else
            {
                SetGridModeStateOn(bdGrid_Wide_ErrRotation);
                milCameraDisplay.SetWideGridGuideLine_ErrRotation();

            }
        }

        private void OnGridMode_Narrow_ErrRotation(object sender, RoutedEventArgs e)
        {
            if (IsStateOn(bdGrid_Narrow_ErrRotation))
            {
                SetGridModeStateOff();
                milCameraDisplay.ClearGridGuidLine();
            }
            else
            {
                SetGridModeStateOn(bdGrid_Narrow_ErrRotation);
                milCameraDisplay.SetNarrowGridGuideLine_ErrRotation();
            }
        }

        private void OnRulerMode_DistanceAndAngle(object sender, RoutedEventArgs e)
        {
            // Switching off passes the same mode to RulerModeOff. Switching from one ruler mode to
            // another only calls RulerModeOn for the new mode.
            if (IsStateOn(bdDistanceAndAngle))
            {
                SetRulerModeStateOff();
                milCameraDisplay.RulerModeOff(eDisplayMode.MODE_DistanceAngle);
            }
            else
            {
                SetRulerModeStateOn(bdDistanceAndAngle);
                milCameraDisplay.RulerModeOn(eDisplayMode.MODE_DistanceAngle);
            }
        }

        private void OnRulerMode_Position(object sender, RoutedEventArgs e)
        {
            if (IsStateOn(bdPosition))
            {
                SetRulerModeStateOff();
                milCameraDisplay.RulerModeOff(eDisplayMode.MODE_Position);
            }
            else
            {
                SetRulerModeStateOn(bdPosition);
                milCameraDisplay.RulerModeOn(eDisplayMode.MODE_Position);
            }

        }

        private void OnRulerMode_Circle(object sender, RoutedEventArgs e)
        {
            if (IsStateOn(bdCircle))
            {
                SetRulerModeStateOff();
                milCameraDisplay.RulerModeOff(eDisplayMode.MODE_Circle);
            }
            else
            {
                SetRulerModeStateOn(bdCircle);
                milCameraDisplay.RulerModeOn(eDisplayMode.MODE_Circle);
            }
        }

        private void OnRulerMode_MovePosition(object sender, RoutedEventArgs e)
        {
            if (IsStateOn(bdMovePosition))
            {
                SetRulerModeStateOff();
                milCameraDisplay.RulerModeOff(eDisplayMode.MODE_MovePosition);
            }
            else
            {
                SetRulerModeStateOn(bdMovePosition);
                milCameraDisplay.RulerModeOn(eDisplayMode.MODE_MovePosition);
            }

        }

        private void OnRulerMode_Clear(object sender, RoutedEventArgs e)
        {
            // Clears measurement and pattern tracking graphics but leaves the highlighted ruler
            // button and the display's ruler mode as they were.
            milCameraDisplay.ClearMeasureGraphics(eGraphicToClear.ALL);
            milCameraDisplay.ClearPatternTrackingGraphics(eGraphicToClear.ALL);
        }

        private bool IsStateOn(Border border)
        {
            // Reference comparison: a border counts as on only if its Background is this exact
            // brush object.
            return border.Background == BRUSH_STATE_ON;
        }
        private bool IsStateOff(Border border)
        {
            return border.Background == BRUSH_STATE_OFF;
        }

        private void SetGridModeStateOn(Border curBorder)
        {
            SetStateOn(_GridModeBorders, curBorder);
        }
        private void SetGridModeStateOff()
        {
            SetStateOff(_GridModeBorders);
        }

        private void SetRulerModeStateOn(Border curBorder)
        {
            SetStateOn(_RulerModeBorders, curBorder);
        }
        private void SetRulerModeStateOff()
        {
            SetStateOff(_RulerModeBorders);
        }

        /// <summary>
        /// Example: with bdGrid_Wide lit, SetStateOn(_GridModeBorders, bdGrid_Narrow) first sets
        /// all four grid borders white, then sets bdGrid_Narrow green.
        /// </summary>
        private void SetStateOn(List<Border> borders, Border curBorder)
        {
            foreach (var each in borders)
            {
                each.Background = BRUSH_STATE_OFF;
            }
            curBorder.Background = BRUSH_STATE_ON;
        }
        private void SetStateOff(List<Border> borders)
        {
            foreach (var each in borders)
            {
                each.Background = BRUSH_STATE_OFF;
            }
        }
        #endregion
        #region save & load
        private void OnLoadImage(object sender, RoutedEventArgs e)
        {
            string filePath = GetLoadFilePath();

            // An empty path means the dialog was cancelled or threw.
            if (filePath != string.Empty)
            {
                try
                {
                    // The file is loaded for the board type and slot in the bound camera's
                    // connection config, and the result is cast to MIL_ID.
                    var image = (MIL_ID)_ImageManager.LoadImage(filePath, _CamConfig.CamConnConfig.BoardType, _CamConfig.CamConnConfig.BoardSlotPos);
                    milCameraDisplay.SetImage(image);
                    // Graphics drawn on the previous image are removed after the new image is set;
                    // any exception is logged only.
                    milCameraDisplay.ClearMeasureGraphics(eGraphicToClear.ALL);
                }
                catch (Exception ex)
                {
                    _Logger.E(ex.Message, nameof(OnLoadImage));
                }
            }
        }

        private string GetLoadFilePath()
        {
            try
            {
                System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
                openFileDialog.Multiselect = false;
                openFileDialog.Filter = "Image files (*.png;*.bmp;*.jpeg;*.jpg)|*.png;*.bmp;*.jpeg;*.jpg|All files (*.*)|*.*";
                // Single selection, opening in the image root folder.
                openFileDialog.InitialDirectory = VisionCommon.ImagePathManager.GetRootDirPath(); 

                if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    return openFileDialog.FileName; 
                }
            }
            catch(Exception ex)
            {
                _Logger.FuncE(ex.Message, nameof(GetLoadFilePath)); 
            }
            // Both cancellation and exceptions end here and yield an empty string.
            return ""; 
        }

        private async void OnSaveImage(object sender, RoutedEventArgs e)
        {

            // The image id is read on the UI thread before the dialog opens. The save runs on the
            // thread pool so the UI stays responsive, and any failure is only logged.
            MIL_ID image = milCameraDisplay.GetImage();

            string dirFilePath = GetSaveFilePath(VisionSettingManager.VisionSetting.ImageFormat);
            if (dirFilePath == string.Empty) return;

            await Task.Run(() =>
            {
                try
                {
                    MilEnvironment.SaveImage(dirFilePath, image);
                }
                catch (Exception ex)
                {
                    _Logger.E(ex.Message, nameof(OnSaveImage));
                }
            });
            
        }

        private async void OnSaveOverlay(object sender, RoutedEventArgs e)
        {
            // The overlay defaults to BMP regardless of the configured image format.
            string dirFilePath = GetSaveFilePath(eImageFormat.BMP);
            if (dirFilePath == string.Empty) return;
            await Task.Run(() =>
            {
                // Starts as M_NULL so the finally block has a defined value to free when
                // GetOverlayImage throws.
                MIL_ID overlayImage = MIL.M_NULL;
                try
                {
                    overlayImage = MilEnvironment.GetOverlayImage(milCameraDisplay, null);
                    if(overlayImage != MIL.M_NULL)
                    {
                        MilEnvironment.SaveImage(dirFilePath, overlayImage);
                    }
                }
                catch(Exception ex)
                {
                    _Logger.E(ex.Message, nameof(OnSaveOverlay));
                }
                finally
                {
                    // Runs on every path, including when no overlay image was returned.
                    MilEnvironment.FreeImage(overlayImage); 
                }
            });
        }

        private string GetSaveFilePath(eImageFormat defaultImageFormat)
        {
            try
            {

                System.Windows.Forms.SaveFileDialog fileDlg = new System.Windows.Forms.SaveFileDialog();
                fileDlg.RestoreDirectory = true;
                fileDlg.Filter = "Image files (*.png;*.bmp;*.jpg)|*.png;*.bmp;*.jpg|All files (*.*)|*.*";
                fileDlg.InitialDirectory = VisionCommon.ImagePathManager.GetRootDirPath();
                // Example: eImageFormat.BMP gives the default extension ".bmp".
                fileDlg.DefaultExt = "."+defaultImageFormat.ToString().ToLower();
                // The default name is the timestamp pattern, the subsystem name and the camera id
                // name, joined by underscores.
                fileDlg.FileName = System.DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss") + "_" +
                    _FovInfo.SubSysName + "_" + _FovRecipe.CamRecipe.CamId.ToString();

                if (fileDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // An existing file at the chosen path is deleted before the path is returned,
                    // so the later save writes a new file.
                    if (System.IO.File.Exists(fileDlg.FileName))
                    {
                        System.IO.File.Delete(fileDlg.FileName);
                    }
                    return fileDlg.FileName;
                }
            }
            catch(Exception ex)
            {
                _Logger.FuncE(ex.Message, nameof(GetSaveFilePath)); 
            }
            return ""; 
        }

        #endregion
        /// <summary>
        /// 외부참조 MilUI.Camera [File]
        /// </summary>
        /// <param name="image"></param>
        public void SetImage(MIL_ID image)
        {
            milCameraDisplay.SetImage(image);
        }

        /// <summary>
        /// Delegates to the view model, passing null as the command parameter.
        /// </summary>
        private void OnFitImage(object sender, RoutedEventArgs e)
        {
            (this.DataContext as CameraViewModel).DoFitImage(null);
        }

        private void OnShowCamWindow(object sender, RoutedEventArgs e)
        {
            (this.DataContext as CameraViewModel).DoShowCamWindow(null);
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only hiding is handled; becoming visible again does not restart live.
            bool visible = (bool)e.NewValue;

            if (visible == false)
            {
                // Non-main views stop their camera agent's live when hidden, while main views keep
                // live running.
                if(CamCommon.IsMainType(_DisplayType) == false)
                {
                    _CameraAgent.StopLive(); 
                }
            }

        }

        #endregion

        public void Dispose()
        {
            // The manager entry and the recipe subscription are removed at once, on the calling
            // thread, so no recipe update runs Init again. The UI teardown is queued to run later.
            CameraViewManager.Instance.Remove(_DisplayType, _FovUiPos, _FovInfo);
            RemoveObservable(); 

            Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                // The display is disposed before the view model that was given it, and both
                // references are cleared afterwards.
                milCameraDisplay?.Dispose();
                milCameraDisplay = null;
                (this.DataContext as CameraViewModel)?.Dispose(); 
                this.DataContext = null;
            }));
        }
    }
}
