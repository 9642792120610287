/*
 * Hosts a MIL display inside a WinForms panel within a WPF control. It shows one camera's image
 * for a FOV and draws guide lines, measuring tools, pattern results, and editable train and find
 * ROIs over it. Init allocates the image buffer, display, graphic context and one static graphic
 * list, then builds the MilGraphics groups, the grid guide line and the display mouse hooks. The
 * drawing methods all pass that shared list. Mouse events go to the active display mode object,
 * which comes either from RulerModeOn or from an event filtered by FOV name and display type. ROI
 * edits reach subscribers or the event publisher through graphic-list hooks, whose delegates and
 * GCHandles stay in fields until unhooked, and Dispose undoes Init only after a successful Init.
 */
using Aurora.Api;
using Aurora.Api.DataType;
using MilCommon;
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using VisionCommon;
using VisionInspector;
using Matrox.MatroxImagingLibrary;
using Rect = System.Windows.Rect;
using System.Windows.Input;
using WpfApp = System.Windows.Application;
using Panel = System.Windows.Forms.Panel;

namespace MilUI
{
    /// <summary>
    /// Interaction logic for CameraDisplay.xaml
    /// </summary>
    public partial class CameraDisplay : UserControl, IMilCameraDisplay, ICameraDisplay, IUpdateRecipe, IDisposable
    {
        /// <summary>
        /// MIL identifiers owned by this control. All four start as M_NULL and are set only on
        /// Init's success path, except that UpdateImageBufferSize can reallocate ImageId;
        /// FreeGraphics frees all four.
        /// </summary>
        MIL_ID DisplayId = MIL.M_NULL;
        MIL_ID ImageId = MIL.M_NULL;
        MIL_ID GraphicContext = MIL.M_NULL;
        /// <summary>
        /// AllocGraphics associates this list with the display, so whatever is drawn into it
        /// appears over the image. Every MilGraphics group, the grid guide line and the measuring
        /// modes share it.
        /// </summary>
        MIL_ID StaticGraphicList = MIL.M_NULL;

        /// <summary>
        /// Graphic labels of the train rectangle and the origin arc inside StaticGraphicList;
        /// M_NULL means that graphic is not drawn. ClearTrainGraphics resets all three.
        /// </summary>
        MIL_ID _trainRoiLabel = MIL.M_NULL;
        MIL_ID _trainOriginLabel = MIL.M_NULL;
        MIL_ID _trainShapeGuide = MIL.M_NULL;

        /// <summary>
        /// Label of the single find rectangle. AddDefaultFindRoi refuses to draw while it is set,
        /// and ClearFindGraphics resets it.
        /// </summary>
        MIL_ID _findRoiLabel = MIL.M_NULL;

        /// <summary>
        /// Labels of the rectangles drawn by AddFindMultiRoi, in drawing order; a repeated caller
        /// number still adds a second label here.
        /// </summary>
        List<MIL_INT> _multiGraphicLabels = new List<MIL_INT>();

        /// <summary>
        /// Rebuilt on each AddFindMultiRoi call; when a caller number appears twice, only the label
        /// of its last rectangle is kept.
        /// </summary>
        Dictionary<int, MIL_INT> _multiRoiLabels = new Dictionary<int, MIL_INT>();

        /// <summary>
        /// Size that RulerModeOn hands to a measuring mode when no image buffer exists yet.
        /// </summary>
        const double DEFAULT_IMAGE_WIDTH = 2500d;
        const double DEFAULT_IMAGE_HEIGHT = 2500d;

        Logger _Logger;

        CamConfig _CamConfig;
        CameraBase _CameraDev;
        FovInfo _FovInfo;
        FovRecipe _FovRecipe;
        PatternRecipe _PatternRecipe;
        VisionCalibrator.Calibrator _Calibrator;
        
        ImageSize _ImageSize;
        eDisplayType _DisplayType;

        /// <summary>
        /// Subscriptions made by SetObservable. RemoveObservable disposes them first in Dispose, so
        /// no mode event is handled while the rest is torn down.
        /// </summary>
        IDisposable _EventDisposable;
        IDisposable _EventOffDisposable;

        /// <summary>
        /// Mode set through RulerModeOn. It is None both when no mode is active and when the active
        /// _displayMode came from a display-mode event.
        /// </summary>
        eDisplayMode _curDisplayMode = eDisplayMode.None;

        /// <summary>
        /// Becomes true only at the end of Init's success path. It turns repeated Init calls into
        /// no-ops and lets Dispose run only after a successful Init.
        /// </summary>
        bool _Initialized = false;

        /// <summary>
        /// Receivers of ROI angle changes, one per pattern; DoRoiChangedAction notifies only the
        /// entry stored under _CurrentPatternInfo.
        /// </summary>
        Dictionary<PatternInfo, IGraEventSubscriber> _GraEventSubscribers = new Dictionary<PatternInfo, IGraEventSubscriber>();

        /// <summary>
        /// Key used by DoRoiChangedAction to index _GraEventSubscribers. Once any subscriber is
        /// stored, it must name a stored key, because the dictionary indexer throws for a missing
        /// key.
        /// </summary>
        PatternInfo _CurrentPatternInfo;

        public void SetCurrentPatternInfo(PatternInfo patternInfo)
        {
            _CurrentPatternInfo = patternInfo;
        }

        public PatternInfo GetCurrentPatternInfo()
        {
            return _CurrentPatternInfo;
        }

        public CameraDisplay()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns 0 on both success and failure; a failure is only logged. A second call after
        /// success returns at once without touching any field.
        /// </summary>
        public int Init(CameraBase cameraDev, eDisplayType displayType, CamConfig camConfig, FovInfo fovInfo, FovRecipe fovRecipe)
        {
            if (_Initialized)
            {
                return 0;
            }

            _Logger = new Logger($"CameraDisplay[{fovRecipe.FovName}]");

            _CameraDev = cameraDev;
            _CamConfig = camConfig;
            _DisplayType = displayType;
            _FovInfo = fovInfo;
            _FovRecipe = fovRecipe;

            // Recipe and calibrator are looked up before the license and camera check, so they are
            // set even when no display is created.
            _PatternRecipe = VisionRecipeManager.GetPatternRecipe(_FovInfo.ToSubSysInfo(), _FovInfo.FovId);
            _Calibrator = VisionCalibrator.CalibratorManager.GetCalibrator(_FovInfo);

           // When this check fails, DisplayId stays M_NULL, which FitImage tests before zooming,
           // and _Initialized stays false.
           if (_CameraDev != null && _CamConfig != null && MilEnvironment.Instance.HasValidLicense())
            {
                // 카메라 이미지 사이즈를 가져와서 그 사이즈에 맞는 이미지를 할당해야 한다.
                // 연결이 안된 카메라의 경우 디스플레이를 하면 안된다.
                _ImageSize = _CameraDev.GetImageSize();
                // The buffer is allocated first because CreateDisplay takes it as the image to
                // show; its size comes from the camera's current image size.
                ImageId = MilEnvironment.GetCompatibleImageBuffer(_ImageSize, _CamConfig.CamConnConfig.BoardType, _CamConfig.CamConnConfig.BoardSlotPos);
                DisplayId = MilEnvironment.Instance.CreateDisplay(this.winFormPanel.Handle, ImageId);

                // 디스플레이 채널에 대한 adaptor id를 얻는다.
                MIL_ID sysId = MilEnvironment.Instance.GetSystem(_CamConfig.CamConnConfig.BoardType, _CamConfig.CamConnConfig.BoardSlotPos);

                // Order matters: AllocGraphics needs DisplayId to associate the list,
                // CreateGraphics needs the list, DrawGuideLines needs _gridGuideLine and
                // _ImageSize, and the hooks come last.
                AllocGraphics(sysId);
                SetObservable();

                CreateGraphics();

                DrawGuideLines();

                SetHookFunc();

                _Initialized = true;
            }
            else
            {
                _Logger.FuncE("Failed to initialize camera display view.");
            }

            return 0;
        }

        private void AllocGraphics(MIL_ID sysId)
        {
            // Context and list are allocated on the MIL system that owns the camera's board, the
            // same system the buffer was made compatible with.
            MIL.MgraAlloc(sysId, ref GraphicContext);
            MIL.MgraAllocList(sysId, MIL.M_DEFAULT, ref StaticGraphicList);

            MIL.MdispControl(DisplayId, 3219, MIL.M_ENABLE);
            MIL.MdispControl(DisplayId, 10557, MIL.M_ENABLE);
            MIL.MdispControl(DisplayId, 10019, MIL.M_ENABLE);
            MIL.MdispControl(DisplayId, 3229, MIL.M_DISABLE);
            MIL.MdispControl(DisplayId, 10567, MIL.M_ENABLE);
            // Associating the list makes the display draw its graphics over the image without
            // altering the image buffer.
            MIL.MdispControl(DisplayId, MIL.M_ASSOCIATED_GRAPHIC_LIST_ID, StaticGraphicList);
        }

        private void SetObservable()
        {
            // A message is handled only when it comes from this FOV's name and its
            // DisplayModeParam names this control's display type, so several displays of one FOV
            // each react only to their own type.
            _EventDisposable = VisionEnv.AuroraEnv.EventObservable
                .AsObservable(DiplayModeEvent.On)
                .Where(x => x.From == _FovRecipe.FovName)
                .Where(x => (x.Param as DisplayModeParam).DisplayType == _DisplayType)
                .Subscribe(msg => OnDisplayMode(msg));

            _EventOffDisposable = VisionEnv.AuroraEnv.EventObservable
                .AsObservable(DiplayModeEvent.Off)
                .Where(x => x.From == _FovRecipe.FovName)
                .Where(x => (x.Param as DisplayModeParam).DisplayType == _DisplayType)
                .Subscribe(msg => OffDisplayMode(msg));
        }

        DisplayMode _displayMode;
        /// <summary>
        /// Uses the mode object carried by the event rather than building one. A mode started by
        /// RulerModeOn is cleared first, and _curDisplayMode stays None afterwards.
        /// </summary>
        public void OnDisplayMode(EventMessage msg)
        {
            _Logger.FuncI();

            if (_curDisplayMode != eDisplayMode.None)
            {
                RulerModeOff(_curDisplayMode);
            }

            _curDisplayMode = eDisplayMode.None;

            _displayMode = (msg.Param as DisplayModeParam).DisplayMode;
        }

        /// <summary>
        /// Clears whichever mode is active, event-supplied or from RulerModeOn, because it acts on
        /// _displayMode regardless of _curDisplayMode.
        /// </summary>
        public void OffDisplayMode(EventMessage msg)
        {
            _Logger.FuncI();

            _curDisplayMode = eDisplayMode.None;

            _displayMode?.Clear();

            _displayMode = null;
        }

        /// <summary>
        /// Four groups share one display and list. The result group receives every Add* result
        /// drawing, the tracking group receives only tracking crosses, and the train and find
        /// groups hold the editable ROIs, so each can be cleared alone.
        /// </summary>
        MilGraphics _patternResultGraphics;
        MilGraphics _patternTrackingGraphics;

        MilGraphics _trainGraphics;
        MilGraphics _findGraphics;
        GridGuideLine _gridGuideLine;

        private void CreateGraphics()
        {
            _patternResultGraphics = new MilGraphics(DisplayId, StaticGraphicList);
            _patternTrackingGraphics = new MilGraphics(DisplayId, StaticGraphicList);

            _trainGraphics = new MilGraphics(DisplayId, StaticGraphicList);
            _findGraphics = new MilGraphics(DisplayId, StaticGraphicList);

            _gridGuideLine = new GridGuideLine(DisplayId, GraphicContext, StaticGraphicList, _FovInfo);
        }

        /// <summary>
        /// Centres the grid on the image, e.g. a 2448×2048 image gives centre (1224, 1024), drawn
        /// in orange with the calibration FOV recipe's ErrRotationX.
        /// </summary>
        public void DrawGuideLines()
        {
            var calFovRecipe = VisionRecipeManager.GetCalFovRecipe(_FovInfo);
            var centerPoint = new ImagePoint(_ImageSize.Width / 2, _ImageSize.Height / 2);
            var color = MIL.M_RGB888(255, 165, 0);
            _gridGuideLine.DrawGuideLines(_ImageSize, centerPoint, 1, color, calFovRecipe.ErrRotationX);
        }

        /// <summary>
        /// GCHandle to this control, passed as user data to the four display hooks; RemoveHookFunc
        /// frees it only after they are unhooked.
        /// </summary>
        GCHandle ThisPtr;

        /// <summary>
        /// Delegates handed to native hooks are kept in fields so the garbage collector does not
        /// collect them while MIL can still call them; they are nulled only after unhooking.
        /// </summary>
        MIL_DISP_HOOK_FUNCTION_PTR MouseLeftDownHookFuncPtr;
        MIL_DISP_HOOK_FUNCTION_PTR MouseMoveHookFuncPtr;
        MIL_DISP_HOOK_FUNCTION_PTR MouseRightDownHookFuncPtr;
        MIL_DISP_HOOK_FUNCTION_PTR MouseWheelHookFuncPtr;

        MIL_GRA_HOOK_FUNCTION_PTR GraphicSelectionModifiedHookFuncPtr;
        MIL_GRA_HOOK_FUNCTION_PTR GraphicSelectionCallbackDelegate;

        private void SetHookFunc()
        {
            ThisPtr = GCHandle.Alloc(this);

            MouseLeftDownHookFuncPtr = MouseLeftDownHookFunc;
            MouseMoveHookFuncPtr = MouseMoveHookFunc;
            MouseRightDownHookFuncPtr = MouseRightDownHookFunc;
            MouseWheelHookFuncPtr = MouseWheelHookFunc;

            // All four hooks receive the same user data pointer; the handlers are instance methods
            // and don't read it.
            MIL.MdispHookFunction(DisplayId, MIL.M_MOUSE_LEFT_BUTTON_DOWN, MouseLeftDownHookFuncPtr, GCHandle.ToIntPtr(ThisPtr));
            MIL.MdispHookFunction(DisplayId, MIL.M_MOUSE_MOVE, MouseMoveHookFuncPtr, GCHandle.ToIntPtr(ThisPtr));
            MIL.MdispHookFunction(DisplayId, MIL.M_MOUSE_RIGHT_BUTTON_DOWN, MouseRightDownHookFuncPtr, GCHandle.ToIntPtr(ThisPtr));
            MIL.MdispHookFunction(DisplayId, MIL.M_MOUSE_WHEEL, MouseWheelHookFuncPtr, GCHandle.ToIntPtr(ThisPtr));
        }

        /// <summary>
        /// Clicks are ignored while no mode is active; the handler always returns 0.
        /// </summary>
        public MIL_INT MouseLeftDownHookFunc(MIL_INT HookType, MIL_ID EventID, IntPtr UserDataPtr)
        {
            if (_displayMode != null)
            {
                _displayMode.MouseLeftDown(EventID);
            }

            return 0;
        }

        /// <summary>
        /// The mode sees the move first, then the status bar shows the cursor position even when no
        /// mode is active.
        /// </summary>
        public MIL_INT MouseMoveHookFunc(MIL_INT HookType, MIL_ID EventID, IntPtr UserDataPtr)
        {
            if (_displayMode != null)
            {
                _displayMode.MouseMove(EventID);
            }

            UpdateCurrentPointToStatusBar(EventID);

            return 0;
        }

        /// <summary>
        /// Forwarded only to an active mode; right clicks do nothing otherwise.
        /// </summary>
        public MIL_INT MouseRightDownHookFunc(MIL_INT HookType, MIL_ID EventID, IntPtr UserDataPtr)
        {
            if (_displayMode != null)
            {
                _displayMode.MouseRightDown(EventID);
            }

            return 0;
        }

        /// <summary>
        /// Not forwarded to the mode; only the zoom and cursor text in the status bar are
        /// refreshed.
        /// </summary>
        public MIL_INT MouseWheelHookFunc(MIL_INT HookType, MIL_ID EventID, IntPtr UserDataPtr)
        {
            UpdateCurrentZoomToStatusBar();
            UpdateCurrentPointToStatusBar(EventID);

            return 0;
        }

        /// <summary>
        /// Hands a graphic selection change to the active mode, if any, and returns 0.
        /// </summary>
        public MIL_INT GraphicSelectionModifiedHookFunc(MIL_INT HookType, MIL_ID EventID, IntPtr UserDataPtr)
        {
            if (_displayMode != null)
            {
                _displayMode.GraphicSelectionModified(EventID);
            }

            return 0;
        }

        /// <summary>
        /// Refits only after the control has loaded and only when a dimension really changed.
        /// </summary>
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (this.IsLoaded && (e.WidthChanged || e.HeightChanged))
            {
                var size = MilEnvironment.GetImageSize(GetImage());
                FitImage(size);
            }
        }

        /// <summary>
        /// Skipped when no buffer exists, as after a failed Init.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            var image = GetImage();

            if (image != MIL.M_NULL)
            {
                var size = MilEnvironment.GetImageSize(GetImage());
                FitImage(size);
            }
        }

        /// <summary>
        /// Clears the buffer shown by the display; the graphics in the list stay.
        /// </summary>
        public void ClearImage()
        {
            MilEnvironment.ClearImage(ImageId);
        }

        /// <summary>
        /// Picks the zoom that fits the whole image in the panel while keeping its aspect ratio.
        /// Without a display or license it does nothing and returns OK; exceptions are logged and
        /// give FAIL.
        /// </summary>
        public int FitImage(ImageSize imageSize)
        {
            try
            {
                // 연결이 안된 카메라의 경우 디스플레이를 하면 안된다.
                if (DisplayId != MIL.M_NULL && MilEnvironment.Instance.HasValidLicense())
                {
                    // A size that MilEnvironment reports as null is replaced by the camera's
                    // current image size.
                    if (MilEnvironment.IsImageSizeNull(imageSize))
                    {
                        imageSize = _CameraDev.GetImageSize();
                    }

                    // The smaller ratio wins, e.g. a panel of 800×600 and an image of 2000×1000
                    // give 0.4 and 0.6, so the zoom becomes 0.4.
                    var wRatio = (double)winFormPanel.Width / (double)imageSize.Width;
                    var hRatio = (double)winFormPanel.Height / (double)imageSize.Height;

                    var scale = Math.Min(wRatio, hRatio);

                    SetAbsImageZoom(scale);
                }
            }
            catch (Exception ex)
            {
                _Logger.FuncE(ex.Message);
                return (int)eCamDisplayErr.FAIL;
            }

            return (int)eCamDisplayErr.OK;
        }

        /// <summary>
        /// image must be a boxed MIL_ID or the cast throws InvalidCastException. The result is
        /// SUCCESS on every path.
        /// </summary>
        public int SetImage(object image)
        {
            var srcImageId = (MIL_ID)image;

            // Passing this control's own buffer skips the copy; otherwise the buffer is first
            // reallocated if its format differs, so the copy always has matching dimensions.
            if (ImageId != srcImageId)
            {
                UpdateImageBufferSize(srcImageId);
                MIL.MbufCopy(srcImageId, ImageId);
            }

            return (int)eSetImageResult.SUCCESS;
        }

        /// <summary>
        /// True once a buffer is allocated, not when an image has been copied into it.
        /// </summary>
        public bool IsSetImage()
        {
            if (ImageId != MIL.M_NULL)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Needs a valid license and a prior Init, since it reads _CamConfig for the board type and
        /// slot.
        /// </summary>
        public void UpdateImageBufferSize(MIL_ID imageId)
        {
            if (false == MilEnvironment.Instance.HasValidLicense()) return;

            if (IsTimeToUpdate(imageId))
            {
                // The old buffer is freed before the new one is allocated, so until SelectDisplay
                // runs the display refers to a freed buffer.
                MilEnvironment.FreeImage(ImageId);
                _ImageSize = MilEnvironment.GetImageSize(imageId);
                ImageId = MilEnvironment.GetCompatibleImageBuffer(_ImageSize, _CamConfig.CamConnConfig.BoardType, _CamConfig.CamConnConfig.BoardSlotPos);

                // Invoke is synchronous, so the caller, whatever its thread, continues only after
                // the display shows the new buffer.
                WpfApp.Current.Dispatcher.Invoke(() =>
                {
                    MilEnvironment.Instance.SelectDisplay(winFormPanel.Handle, ImageId, DisplayId);
                });

                // Refit and grid update use the new size, e.g. after switching from 2448×2048 to
                // 1224×1024 the grid is redrawn for the smaller image.
                FitImage(_ImageSize);

                _gridGuideLine?.Update(_ImageSize);
            }
        }

        /// <summary>
        /// True when no buffer exists or width, height, channel or bit depth differ; e.g. 2448×2048
        /// 8-bit versus 2448×2048 16-bit gives true, while identical formats reuse the buffer.
        /// </summary>
        private bool IsTimeToUpdate(MIL_ID imageId)
        {
            if (ImageId == MIL.M_NULL)
            {
                return true;
            }

            var currentSize = MilEnvironment.GetImageSize(ImageId);
            var newSize = MilEnvironment.GetImageSize(imageId);

            if ((currentSize.Width != newSize.Width || currentSize.Height != newSize.Height || currentSize.Channel != newSize.Channel) ||
                (currentSize.BitDepth != newSize.BitDepth))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the buffer id boxed as object, the same form SetImage casts back.
        /// </summary>
        public object GetImageObject()
        {
            return ImageId;
        }

        public MIL_ID GetImage()
        {
            return ImageId;
        }

        public MIL_ID GetMilDisplayId()
        {
            return DisplayId;
        }

        public MIL_ID GetGraphicContextId()
        {
            return GraphicContext;
        }

        public MIL_ID GetGraphicListId()
        {
            return StaticGraphicList;
        }

        public CamRecipe GetCamRecipe()
        {
            return _FovRecipe.CamRecipe;
        }

        public FovInfo GetDisplayFovInfo()
        {
            return _FovInfo;
        }

        public eDisplayType GetDisplayType()
        {
            return _DisplayType;
        }

        /// <summary>
        /// Replaces an earlier RulerModeOn mode with a new measuring tool and always returns OK.
        /// </summary>
        public int RulerModeOn(eDisplayMode displayMode)
        {
            if (_curDisplayMode != eDisplayMode.None)
            {
                RulerModeOff(_curDisplayMode);
            }

            _curDisplayMode = displayMode;

            // Falls back to 2500×2500 when no buffer exists; otherwise the size is taken from the
            // current buffer, not from _ImageSize.
            ImageSize imgSize = (ImageId != MIL.M_NULL) ? MilEnvironment.GetImageSize(ImageId) : new ImageSize() { Width = (int)DEFAULT_IMAGE_WIDTH, Height = (int)DEFAULT_IMAGE_HEIGHT };

            switch (displayMode)
            {
                // The three drawing measures receive the display, context, list, image size and
                // the pixel size from the FOV's calibration recipe.
                case eDisplayMode.PixelMeasure:
                    _displayMode = new RulerMode(DisplayId, GraphicContext, StaticGraphicList, imgSize, _FovRecipe.CalFovRecipe.PixelSize.Clone() as StaticPoint);
                    break;

                case eDisplayMode.PositionMeasure:
                    _displayMode = new PositionMode(_FovInfo, DisplayId, GraphicContext, StaticGraphicList, imgSize, _FovRecipe.CalFovRecipe.PixelSize.Clone() as StaticPoint);
                    break;

                case eDisplayMode.CircleMeasure:
                    _displayMode = new CircleMode(DisplayId, GraphicContext, StaticGraphicList, imgSize, _FovRecipe.CalFovRecipe.PixelSize.Clone() as StaticPoint);
                    break;

                case eDisplayMode.MovePointMeasure:
                    // MovePointMeasure gets only the FOV info and the image size, no MIL
                    // identifiers.
                    _displayMode = new MovePositionMode(_FovInfo, imgSize);
                    break;
            }

            return (int)RetCode.OK;
        }

        /// <summary>
        /// Ignores its argument and clears whatever mode is active; always returns OK.
        /// </summary>
        public int RulerModeOff(eDisplayMode displayMode)
        {
            _displayMode?.Clear();

            _displayMode = null;
            _curDisplayMode = eDisplayMode.None;

            return (int)RetCode.OK;
        }

        /// <summary>
        /// Each grid variant acts only when a buffer exists and passes the current buffer's size.
        /// </summary>
        public void SetWideGridGuideLine()
        {
            if (ImageId != MIL.M_NULL)
            {
                _gridGuideLine.WideOn(MilEnvironment.GetImageSize(ImageId));
            }
        }

        public void SetNarrowGridGuideLine()
        {
            if (ImageId != MIL.M_NULL)
            {
                _gridGuideLine.NarrowOn(MilEnvironment.GetImageSize(ImageId));
            }
        }

        /// <summary>
        /// The _ErrRotation variants differ only by passing true as the extra argument.
        /// </summary>
        public void SetWideGridGuideLine_ErrRotation()
        {
            if (ImageId != MIL.M_NULL)
            {
                _gridGuideLine.WideOn(MilEnvironment.GetImageSize(ImageId), true);
            }
        }

        public void SetNarrowGridGuideLine_ErrRotation()
        {
            if (ImageId != MIL.M_NULL)
            {
                _gridGuideLine.NarrowOn(MilEnvironment.GetImageSize(ImageId), true);
            }
        }

        /// <summary>
        /// Needs _gridGuideLine, which exists only between a successful Init and Dispose.
        /// </summary>
        public void ClearGridGuidLine()
        {
            _gridGuideLine.Clear();
        }

        /// <summary>
        /// Only records the cross for this FOV, and only when tracking is enabled; drawing happens
        /// in DrawPatternTrackings.
        /// </summary>
        public int SetPatternTracking(Cross newCross)
        {
            if (_PatternRecipe.TrackingParam.Enabled)
            {
                PatternTrackingManager.AddCross(_FovInfo, newCross);
            }
            return (int)RetCode.OK;
        }

        /// <summary>
        /// Always returns OK, before anything is drawn.
        /// </summary>
        public int DrawPatternTrackings(List<Cross> newCrosses)
        {
            // Clearing happens at once, even when tracking is disabled, so disabled tracking
            // leaves the group empty.
            ClearPatternTrackingGraphics();

            if (_PatternRecipe.TrackingParam.Enabled)
            {
                // Drawing is queued on the UI thread, so newCrosses is read later and must not be
                // changed by the caller meanwhile.
                WpfApp.Current.Dispatcher.BeginInvoke((Action)delegate
                {
                    var newColor = ColorConverter.ConvertColor(eColor.New);
                    // Requests one more than the tracking count, e.g. Count 5 asks for 6 crosses;
                    // those equal to a new cross are removed and the rest are drawn in the
                    // eColor.New colour.
                    var crossTrackings = PatternTrackingManager.GetCrosses(_FovInfo, _PatternRecipe.TrackingParam.Count + 1);
                    RemoveDuplicateCross(newCrosses, crossTrackings);
                    DisplayDrawer.AddCrosses(DisplayId, GraphicContext, StaticGraphicList, newColor, _patternTrackingGraphics, crossTrackings);
                });
            }

            return (int)RetCode.OK;
        }

        /// <summary>
        /// Modifies crossTrackings in place and leaves newCrosses unchanged; List.Remove deletes
        /// the first element that equals the new cross.
        /// </summary>
        private void RemoveDuplicateCross(List<Cross> newCrosses, List<Cross> crossTrackings)
        {
            foreach (var newCross in newCrosses)
            {
                for (int i = 0; i < crossTrackings.Count; i++)
                {
                    if (crossTrackings[i].Equals(newCross))
                    {
                        crossTrackings.Remove(newCross);
                    }
                }
            }
        }

        /// <summary>
        /// Returns after logging when the FOV has no reference point recipe. Defaults draw a
        /// length-10 red cross into the result group.
        /// </summary>
        public void DrawRefCross(int length = 10, eColor color = eColor.Red)
        {
            var refPointRecipe = VisionRecipeManager.GetRefPointRecipe(_FovInfo);

            if (refPointRecipe == null)
            {
                _Logger.E("refPointRecipe is null");
                return;
            }

            // Uses _ImageSize, the size of the current buffer as last set by Init or
            // UpdateImageBufferSize.
            var refPos = GetRefPos(_ImageSize);

            var cross = new Cross(refPos, length);
            AddCross(cross, color);
        }

        /// <summary>
        /// Converts the FOV's reference point from calibrated space to image coordinates.
        /// </summary>
        private ImagePoint GetRefPos(ImageSize imageSize)
        {
            // A calibrator is fetched on each call instead of reusing _Calibrator.
            var calibrator = VisionCalibrator.CalibratorManager.GetCalibrator(_FovInfo);
            var refPoint = VisionRecipeManager.GetRefPoint(_FovInfo);
            var transPoint = calibrator.TransformToImagePoint(refPoint, imageSize);
            return new ImagePoint(transPoint.X, transPoint.Y);
        }

        /// <summary>
        /// Every Add* result method draws into _patternResultGraphics, so ClearMeasureGraphics
        /// removes them together; each returns OK.
        /// </summary>
        public int AddPatternEdge(MIL_ID resultContextId, ROI roi)
        {
            DisplayDrawer.AddPatternEdge(DisplayId, resultContextId, GraphicContext, StaticGraphicList, _patternResultGraphics, roi);

            return (int)RetCode.OK;
        }

        /// <summary>
        /// Converts the colour enum with ColorConverter and delegates to the MIL_INT overload.
        /// </summary>
        public int AddCross(Cross cross, eColor color)
        {
            return AddCross(cross, ColorConverter.ConvertColor(color));
        }

        public int AddCross(Cross cross, MIL_INT color)
        {
            DisplayDrawer.AddCross(DisplayId, GraphicContext, StaticGraphicList, color, _patternResultGraphics, cross);
            return (int)RetCode.OK;
        }

        public int AddCrosses(List<Cross> crosses, MIL_INT color)
        {
            DisplayDrawer.AddCrosses(DisplayId, GraphicContext, StaticGraphicList, color, _patternResultGraphics, crosses);
            return (int)RetCode.OK;
        }

        /// <summary>
        /// The line built from two points is drawn non-editable.
        /// </summary>
        public int AddLine(eColor color, ImagePoint p1, ImagePoint p2)
        {
            var line = new Line<ImagePoint>(p1, p2);
            return AddLine(ColorConverter.ConvertColor(color), line, false);
        }

        /// <summary>
        /// isEditable decides whether the user can change the line on the display.
        /// </summary>
        public int AddLine(MIL_INT color, Line<ImagePoint> line, bool isEditable)
        {
            DisplayDrawer.AddLine(GraphicContext, StaticGraphicList, color, _patternResultGraphics, line, isEditable);
            return (int)RetCode.OK;
        }

        public int AddLines(MIL_INT color, List<Line<ImagePoint>> lines)
        {
            DisplayDrawer.AddLines(DisplayId, GraphicContext, StaticGraphicList, color, _patternResultGraphics, lines);

            return (int)RetCode.OK;
        }

        public int AddVectors(MIL_INT color, List<Line<ImagePoint>> lines, bool drawTail)
        {
            DisplayDrawer.AddVectors(DisplayId, GraphicContext, StaticGraphicList, color, _patternResultGraphics, lines, drawTail);

            return (int)RetCode.OK;
        }

        /// <summary>
        /// A null or empty ROI draws nothing.
        /// </summary>
        public void AddRoi(ROI roi, eColor color, bool isRotatable = false)
        {
            if (ROI.IsNullOrEmpty(roi) == false)
            {
                DisplayDrawer.AddRoi(GraphicContext, StaticGraphicList, ColorConverter.ConvertColor(color), _patternResultGraphics, roi, isRotatable);

                // A rotatable ROI is drawn editable, and rotation is switched on for its label.
                if (isRotatable)
                {
                    _patternResultGraphics.SetRotatable(true);
                }
            }
        }

        /// <summary>
        /// Uses a 200×200 square centred on imageCenter with zero angle.
        /// </summary>
        public int AddTrainRoi(ImagePoint imageCenter, bool isRotatable = false)
        {
            var defaultLength = 200;
            return AddTrainRoi(new ROI(imageCenter, defaultLength, defaultLength, new Angle()), isRotatable);
        }

        /// <summary>
        /// Replaces any existing train ROI and returns OK.
        /// </summary>
        public int AddTrainRoi(ROI trainRoi, bool isRotatable = false)
        {
            // The old hook is removed first so its handle is freed; otherwise SetRoiChangedEvent
            // would skip hooking the new rectangle.
            if (HasTrainRoi())
            {
                RemoveRoiChangedEvent(eGraRoiType.TrainRoi);
                _trainGraphics.Remove((MIL_INT)(_trainRoiLabel));
            }

            double color;
            color = 1090453504;

            // Train rectangles use a fixed colour, unlike find rectangles, whose colour is a
            // parameter.
            MIL.MgraColor(GraphicContext, color);

            MIL.MgraRectAngle(GraphicContext, StaticGraphicList, trainRoi.CenterX, trainRoi.CenterY, trainRoi.Width, trainRoi.Height, trainRoi.Angle.Degree, MIL.M_CENTER_AND_DIMENSION);

            // The value read here becomes _trainRoiLabel, which every later call uses as this
            // rectangle's graphic label.
            MIL.MgraInquireList(StaticGraphicList, MIL.M_LIST, MIL.M_DEFAULT, 1520, ref _trainRoiLabel);

            // isRotatable sets the same control value that DoRoiChangedAction reads back; while it
            // is disabled, edits of this rectangle are not forwarded.
            if (isRotatable)
            {
                MIL.MgraControlList(StaticGraphicList, MIL.M_GRAPHIC_LABEL((MIL_INT)_trainRoiLabel), MIL.M_DEFAULT, 52, MIL.M_ENABLE);
            }
            else
            {
                MIL.MgraControlList(StaticGraphicList, MIL.M_GRAPHIC_LABEL((MIL_INT)_trainRoiLabel), MIL.M_DEFAULT, 52, MIL.M_DISABLE);
            }

            // Hooking follows the label read because SetRoiChangedEvent does nothing while the
            // label is M_NULL.
            SetRoiChangedEvent(eGraRoiType.TrainRoi);

            // HasTrainRoi later checks _trainRoiLabel through _trainGraphics.
            _trainGraphics.Add();
            return (int)RetCode.OK;
        }

        /// <summary>
        /// Returns an all-zero ROI when none is drawn. The geometry is read back from the list, so
        /// it includes any edits made on the display.
        /// </summary>
        public ROI GetTrainRoi()
        {
            double ulx = 0, uly = 0, lrx = 0, lry = 0, roiAngle = 0;

            if (_trainRoiLabel == MIL.M_NULL)
            {
                return new ROI(0, 0, 0, 0);
            }

            // The four values are read into the names ulx, uly, lrx and lry and passed to the ROI
            // constructor in that order.
            MIL.MgraInquireList(StaticGraphicList, MIL.M_GRAPHIC_LABEL((MIL_INT)_trainRoiLabel), MIL.M_DEFAULT, 13312, ref ulx);
            MIL.MgraInquireList(StaticGraphicList, MIL.M_GRAPHIC_LABEL((MIL_INT)_trainRoiLabel), MIL.M_DEFAULT, 17408, ref uly);
            MIL.MgraInquireList(StaticGraphicList, MIL.M_GRAPHIC_LABEL((MIL_INT)_trainRoiLabel), MIL.M_DEFAULT, 1212, ref lrx);
            MIL.MgraInquireList(StaticGraphicList, MIL.M_GRAPHIC_LABEL((MIL_INT)_trainRoiLabel), MIL.M_DEFAULT, 1213, ref lry);

            MIL.MgraInquireList(StaticGraphicList, MIL.M_GRAPHIC_LABEL((MIL_INT)_trainRoiLabel), MIL.M_DEFAULT, 2048, ref roiAngle);

            return new ROI(ulx, uly, lrx, lry, Angle.CreateWithDegree(roiAngle));
        }

        /// <summary>
        /// Writes the angle with the same control number that GetTrainRoi reads; does nothing
        /// without a train ROI.
        /// </summary>
        public void UpdateAngleOfTrainRoi(double roiAngle)
        {
            if (HasTrainRoi())
            {
                MIL.MgraControlList(StaticGraphicList, MIL.M_GRAPHIC_LABEL((MIL_INT)_trainRoiLabel), MIL.M_DEFAULT, 2048, roiAngle);
            }
        }

        /// <summary>
        /// False before Init and after Dispose, when _trainGraphics is null.
        /// </summary>
        public bool HasTrainRoi()
        {
            return _trainGraphics != null ? _trainGraphics.HasGraphicLabel((MIL_INT)_trainRoiLabel) : false;
        }

        /// <summary>
        /// Only one origin may exist: Not_Null is returned until ClearTrainGraphics resets the
        /// label.
        /// </summary>
        public int AddTrainOrigin(Cross imageCenter)
        {
            if (_trainOriginLabel != MIL.M_NULL)
            {
                return (int)RetCode.Not_Null;
            }

            // Draws a full circle of radius 25 around the cross origin in whatever colour the
            // context last received, since no colour is set here.
            MIL.MgraArc(GraphicContext, StaticGraphicList, imageCenter.Origin.X, imageCenter.Origin.Y, 25, 25, 0, 360.0);

            MIL.MgraInquireList(StaticGraphicList, MIL.M_LIST, MIL.M_DEFAULT, 1520, ref _trainOriginLabel); // Get last graphic label

            // Two controls are disabled on the origin arc, and no change hook is registered for
            // it.
            MIL.MgraControlList(StaticGraphicList, MIL.M_GRAPHIC_LABEL((MIL_INT)_trainOriginLabel), MIL.M_DEFAULT, 51, MIL.M_DISABLE);
            MIL.MgraControlList(StaticGraphicList, MIL.M_GRAPHIC_LABEL((MIL_INT)_trainOriginLabel), MIL.M_DEFAULT, 1778, MIL.M_DISABLE);

            _trainGraphics.Add();
            return (int)RetCode.OK;
        }

        /// <summary>
        /// Returns a cross at (0, 0) when no origin is drawn; otherwise the centre is read back
        /// from the list.
        /// </summary>
        public Cross GetTrainOrigin()
        {
            if (_trainOriginLabel == MIL.M_NULL)
            {
                return new Cross(new ImagePoint(0, 0));
            }

            double x = 0.0, y = 0.0;

            MIL.MgraInquireList(StaticGraphicList, MIL.M_GRAPHIC_LABEL((MIL_INT)_trainOriginLabel), MIL.M_DEFAULT, 13312, ref x); // Get x of the arc
            MIL.MgraInquireList(StaticGraphicList, MIL.M_GRAPHIC_LABEL((MIL_INT)_trainOriginLabel), MIL.M_DEFAULT, 17408, ref y); // Get y of the arc

            return new Cross(new ImagePoint(x, y));
        }

        /// <summary>
        /// Unlike AddFindRoi, refuses to replace an existing find ROI and returns Not_Null; the
        /// default rectangle comes from RoiUtil for imageSize.
        /// </summary>
        public int AddDefaultFindRoi(ImageSize imageSize, bool isRotatable = false)
        {
            if (_findRoiLabel != MIL.M_NULL)
            {
                return (int)RetCode.Not_Null;
            }

            var defaultFindRoi = RoiUtil.GetDefaultFindRoi(imageSize);

            return AddFindRoi(defaultFindRoi, isRotatable);
        }

        /// <summary>
        /// Follows the same replace pattern as AddTrainRoi, but takes its colour from the parameter
        /// and returns OK.
        /// </summary>
        public int AddFindRoi(ROI findRoi, bool isRotatable = false, eColor color = eColor.FindRoi)
        {
            // Removing the old hook first frees its handle so the new rectangle is hooked again.
            if (HasFindRoi())
            {
                RemoveRoiChangedEvent(eGraRoiType.FindRoi);
                _findGraphics.Remove((MIL_INT)(_findRoiLabel));
            }

            MIL.MgraColor(GraphicContext, (double)ColorConverter.ConvertColor(color));

            MIL.MgraRectAngle(GraphicContext, StaticGraphicList, findRoi.CenterX, findRoi.CenterY, findRoi.Width, findRoi.Height, findRoi.Angle.Degree, MIL.M_CENTER_AND_DIMENSION);

            MIL.MgraInquireList(StaticGraphicList, MIL.M_LIST, MIL.M_DEFAULT, 1520, ref _findRoiLabel);

            if (isRotatable)
            {
                MIL.MgraControlList(StaticGraphicList, MIL.M_GRAPHIC_LABEL((MIL_INT)_findRoiLabel), MIL.M_DEFAULT, 52, MIL.M_ENABLE);
            }
            else
            {
                MIL.MgraControlList(StaticGraphicList, MIL.M_GRAPHIC_LABEL((MIL_INT)_findRoiLabel), MIL.M_DEFAULT, 52, MIL.M_DISABLE);
            }

            // Here the group is updated before hooking; the hook still follows the label read, as
            // SetRoiChangedEvent requires.
            _findGraphics.Add();

            SetRoiChangedEvent(eGraRoiType.FindRoi);

            return (int)RetCode.OK;
        }
        /// <summary>
        /// Each tuple pairs a caller number with an ROI; the result is OK.
        /// </summary>
        public int AddFindMultiRoi(List<(int, ROI)> findRois, out Dictionary<int, MIL_INT> roiLabels, bool isRotatable = false, eColor color = eColor.FindRoi)
        {
            // Calling this again replaces the previous multi-ROI set, even an empty one. Its
            // rectangles are deleted by their labels and its hooks dropped before the labels are
            // cleared.
            if (_multiGraphicLabelsHandle.IsAllocated)
            {
                RemoveMultiRoiChangedEvent();

                _multiGraphicLabels.Clear();
            }
            
            // Hooks are registered before any rectangle is drawn, so an empty findRois still
            // leaves both hooks active and returns an empty dictionary.
            SetMultiRoiChangedEvent();
            _multiRoiLabels = new Dictionary<int, MIL_INT>();

            foreach (var findRoi in findRois)
            {
                // Each rectangle gets its own label, read right after drawing it.
                MIL_INT label = (MIL_INT)MIL.M_NULL;
                MIL.MgraColor(GraphicContext, (double)ColorConverter.ConvertColor(color));

                MIL.MgraRectAngle(GraphicContext, StaticGraphicList,
                                    findRoi.Item2.CenterX, findRoi.Item2.CenterY, findRoi.Item2.Width, findRoi.Item2.Height,
                                    findRoi.Item2.Angle.Degree, MIL.M_CENTER_AND_DIMENSION);

                MIL.MgraInquireList(StaticGraphicList, MIL.M_LIST, MIL.M_DEFAULT, 1520, ref label);

                if (isRotatable)
                {
                    MIL.MgraControlList(StaticGraphicList, MIL.M_GRAPHIC_LABEL(label), MIL.M_DEFAULT, 52, MIL.M_ENABLE);
                }
                else
                {
                    MIL.MgraControlList(StaticGraphicList, MIL.M_GRAPHIC_LABEL(label), MIL.M_DEFAULT, 52, MIL.M_DISABLE);
                }

                _multiGraphicLabels.Add(label);

                // A repeated number overwrites the earlier label here while _multiGraphicLabels
                // keeps both, e.g. [(3, A), (3, B)] maps 3 to B's label only.
                _multiRoiLabels[findRoi.Item1] = label;
            }

            // The caller gets a copy, so changing it does not affect the lookup in
            // OnGraphicSelectionCallback.
            roiLabels = new Dictionary<int, MIL_INT>(_multiRoiLabels);

            return (int)RetCode.OK;
        }

        /// <summary>
        /// Returns a default ROI when no find ROI is drawn; otherwise the live geometry, including
        /// edits.
        /// </summary>
        public ROI GetFindRoi()
        {
            double ulx = 0, uly = 0, lrx = 0, lry = 0, roiAngle = 0;

            if (!HasFindRoi())
            {
                return new ROI();
            }

            MIL.MgraInquireList(StaticGraphicList, MIL.M_GRAPHIC_LABEL((MIL_INT)_findRoiLabel), MIL.M_DEFAULT, 13312, ref ulx);
            MIL.MgraInquireList(StaticGraphicList, MIL.M_GRAPHIC_LABEL((MIL_INT)_findRoiLabel), MIL.M_DEFAULT, 17408, ref uly);
            MIL.MgraInquireList(StaticGraphicList, MIL.M_GRAPHIC_LABEL((MIL_INT)_findRoiLabel), MIL.M_DEFAULT, 1212, ref lrx);
            MIL.MgraInquireList(StaticGraphicList, MIL.M_GRAPHIC_LABEL((MIL_INT)_findRoiLabel), MIL.M_DEFAULT, 1213, ref lry);

            MIL.MgraInquireList(StaticGraphicList, MIL.M_GRAPHIC_LABEL((MIL_INT)_findRoiLabel), MIL.M_DEFAULT, 2048, ref roiAngle);

            return new ROI(ulx, uly, lrx, lry, Angle.CreateWithDegree(roiAngle));
        }

        /// <summary>
        /// Reads any labelled rectangle without checking that it exists; meant for labels such as
        /// those returned by AddFindMultiRoi.
        /// </summary>
        public ROI GetFindRoi(MIL_ID roiLabel)
        {
            double ulx = 0, uly = 0, lrx = 0, lry = 0, roiAngle = 0;

            MIL.MgraInquireList(StaticGraphicList, MIL.M_GRAPHIC_LABEL((MIL_INT)roiLabel), MIL.M_DEFAULT, 13312, ref ulx);
            MIL.MgraInquireList(StaticGraphicList, MIL.M_GRAPHIC_LABEL((MIL_INT)roiLabel), MIL.M_DEFAULT, 17408, ref uly);
            MIL.MgraInquireList(StaticGraphicList, MIL.M_GRAPHIC_LABEL((MIL_INT)roiLabel), MIL.M_DEFAULT, 1212, ref lrx);
            MIL.MgraInquireList(StaticGraphicList, MIL.M_GRAPHIC_LABEL((MIL_INT)roiLabel), MIL.M_DEFAULT, 1213, ref lry);

            MIL.MgraInquireList(StaticGraphicList, MIL.M_GRAPHIC_LABEL((MIL_INT)roiLabel), MIL.M_DEFAULT, 2048, ref roiAngle);

            return new ROI(ulx, uly, lrx, lry, Angle.CreateWithDegree(roiAngle));
        }

        /// <summary>
        /// Same read as the MIL_ID overload, taking the label as MIL_INT directly.
        /// </summary>
        public ROI GetFindRoi(MIL_INT roiLabel)
        {
            double ulx = 0, uly = 0, lrx = 0, lry = 0, roiAngle = 0;

            MIL.MgraInquireList(StaticGraphicList, MIL.M_GRAPHIC_LABEL(roiLabel), MIL.M_DEFAULT, 13312, ref ulx);
            MIL.MgraInquireList(StaticGraphicList, MIL.M_GRAPHIC_LABEL(roiLabel), MIL.M_DEFAULT, 17408, ref uly);
            MIL.MgraInquireList(StaticGraphicList, MIL.M_GRAPHIC_LABEL(roiLabel), MIL.M_DEFAULT, 1212, ref lrx);
            MIL.MgraInquireList(StaticGraphicList, MIL.M_GRAPHIC_LABEL(roiLabel), MIL.M_DEFAULT, 1213, ref lry);

            MIL.MgraInquireList(StaticGraphicList, MIL.M_GRAPHIC_LABEL(roiLabel), MIL.M_DEFAULT, 2048, ref roiAngle);

            return new ROI(ulx, uly, lrx, lry, Angle.CreateWithDegree(roiAngle));
        }

        /// <summary>
        /// Writes the angle with the same control number GetFindRoi reads; does nothing without a
        /// find ROI.
        /// </summary>
        public void UpdateAngleOfFindRoi(double roiAngle)
        {
            if (HasFindRoi())
            {
                MIL.MgraControlList(StaticGraphicList, MIL.M_GRAPHIC_LABEL((MIL_INT)_findRoiLabel), MIL.M_DEFAULT, 2048, roiAngle);
            }
        }

        /// <summary>
        /// False before Init and after Dispose, when _findGraphics is null.
        /// </summary>
        public bool HasFindRoi()
        {
            return _findGraphics != null ? _findGraphics.HasGraphicLabel((MIL_INT)_findRoiLabel) : false;
        }

        /// <summary>
        /// Draws each ROI in turn; an empty list draws nothing, and the result is always OK.
        /// </summary>
        public int AddPatternResultFindRoi(MIL_INT color, List<ROI> findRois)
        {
            foreach (var findRoi in findRois)
            {
                AddPatternResultFindRoi(color, findRoi);
            }

            return (int)RetCode.OK;
        }

        /// <summary>
        /// A null or empty ROI is drawn as the default find ROI for the current buffer size, so a
        /// result always shows a search area; both branches draw non-editable.
        /// </summary>
        public int AddPatternResultFindRoi(MIL_INT color, ROI findRoi)
        {
            if (ROI.IsNullOrEmpty(findRoi))
            {
                var imageSize = MilEnvironment.GetImageSize(GetImage());
                var defaultFindRoi = RoiUtil.GetDefaultFindRoi(imageSize);
                DisplayDrawer.AddRoi(GraphicContext, StaticGraphicList, color, _patternResultGraphics, defaultFindRoi, false);
            }
            else
            {
                DisplayDrawer.AddRoi(GraphicContext, StaticGraphicList, color, _patternResultGraphics, findRoi, false);
            }

            return (int)RetCode.OK;
        }

        public int AddPatternResultDots(MIL_INT color, List<ImagePoint> dots)
        {
            DisplayDrawer.AddPatternResultDots(DisplayId, GraphicContext, StaticGraphicList, color, _patternResultGraphics, dots);

            return (int)RetCode.OK;
        }

        /// <summary>
        /// Converts the colour enum and delegates to the object overload.
        /// </summary>
        public int AddTextList(eColor color, ImagePoint p, List<string> msgs)
        {
            return AddTextList(ColorConverter.ConvertColor(color), p, msgs);
        }

        /// <summary>
        /// color must be a boxed MIL_INT or the unboxing cast throws. The current buffer size goes
        /// to the drawer along with the start point.
        /// </summary>
        public int AddTextList(object color, ImagePoint p, List<string> msgs)
        {
            var imageSize = MilEnvironment.GetImageSize(ImageId);
            DisplayDrawer.AddTextList(DisplayId, GraphicContext, StaticGraphicList, (MIL_INT)color, _patternResultGraphics, imageSize, p, msgs);

            return (int)RetCode.OK;
        }

        /// <summary>
        /// Same as the overload above, with lineInterval passed through to the drawer.
        /// </summary>
        public int AddTextList(object color, ImagePoint p, List<string> msgs, int lineInterval)
        {
            var imageSize = MilEnvironment.GetImageSize(ImageId);
            DisplayDrawer.AddTextList(DisplayId, GraphicContext, StaticGraphicList, (MIL_INT)color, _patternResultGraphics, imageSize, p, msgs, lineInterval);
            
            return (int)RetCode.OK;
        }

        /// <summary>
        /// Each line takes its colour from its ColorText entry, so no single colour is passed.
        /// </summary>
        public int AddColorTextList(ImagePoint p, List<ColorText> colorTextList)
        {
            var imageSize = MilEnvironment.GetImageSize(ImageId);
            DisplayDrawer.AddColorTextList(DisplayId, GraphicContext, StaticGraphicList, _patternResultGraphics, imageSize, p, colorTextList);
            return (int)RetCode.OK;
        }

        public int AddColorTextList(ImagePoint p, List<ColorText> colorTextList, int lineInterval)
        {
            var imageSize = MilEnvironment.GetImageSize(ImageId);
            DisplayDrawer.AddColorTextList(DisplayId, GraphicContext, StaticGraphicList, _patternResultGraphics, imageSize, p, colorTextList, lineInterval);
            return (int)RetCode.OK;
        }

        /// <summary>
        /// Clears the groups and resets the labels first, then removes the multi-ROI hooks, and
        /// finally, with a license, clears everything left in the shared list.
        /// </summary>
        public int ClearAllGraphics()
        {
            ClearMeasureGraphics();
            ClearTrainGraphics();
            ClearFindGraphics();
            RemoveMultiRoiChangedEvent();

            if (MilEnvironment.Instance.HasValidLicense())
            {
                // MgraClear empties the whole list, including graphics that belong to no group.
                MIL.MgraClear(GraphicContext, StaticGraphicList);
            }

            return (int)RetCode.OK;
        }

        /// <summary>
        /// Removes the active mode's graphics and the result group; the mode itself stays active.
        /// </summary>
        public int ClearMeasureGraphics(eGraphicToClear graphicToClear = eGraphicToClear.All)
        {
            _displayMode?.Clear();

            _patternResultGraphics?.Clear();

            return (int)RetCode.OK;
        }

        /// <summary>
        /// With the labels reset, HasTrainRoi and GetTrainRoi report no ROI, and AddTrainOrigin may
        /// draw again.
        /// </summary>
        public int ClearTrainGraphics(eGraphicToClear graphicToClear = eGraphicToClear.All)
        {
            _trainGraphics?.Clear();

            // 현재 그려진 graphic에 대한 label을 nullify한다.
            _trainRoiLabel = MIL.M_NULL;
            _trainOriginLabel = MIL.M_NULL;
            _trainShapeGuide = MIL.M_NULL;

            return (int)RetCode.OK;
        }

        /// <summary>
        /// With the label reset, AddDefaultFindRoi may draw again and GetFindRoi returns a default
        /// ROI.
        /// </summary>
        public int ClearFindGraphics(eGraphicToClear graphicToClear = eGraphicToClear.All)
        {
            _findGraphics?.Clear();

            // 현재 그려진 graphic에 대한 label을 nullify한다.
            _findRoiLabel = MIL.M_NULL;

            return (int)RetCode.OK;
        }

        /// <summary>
        /// Only the drawn crosses go; the history kept by PatternTrackingManager stays.
        /// </summary>
        public int ClearPatternTrackingGraphics(eGraphicToClear graphicToClear = eGraphicToClear.All)
        {
            _patternTrackingGraphics?.Clear();

            return (int)RetCode.OK;
        }

        /// <summary>
        /// Looks up this control's UI position from the FOV recipe and lets CameraViewManager set
        /// visibilities for the FOV and display type.
        /// </summary>
        public void SetVisibility()
        {
            var pos = VisionRecipeManager.GetFovUiPos(_FovRecipe, _DisplayType);
            CameraViewManager.Instance.SetVisibilities(_FovInfo, pos, _DisplayType);
        }

        /// <summary>
        /// Double click refits the whole image into the panel.
        /// </summary>
        private void winFormPanel_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            var size = MilEnvironment.GetImageSize(GetImage());
            FitImage(size);
        }

        /// <summary>
        /// Recipes are reloaded each time the control becomes visible, not when it hides.
        /// </summary>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            bool isVisible = (bool)e.NewValue;

            if (isVisible)
            {
                RefreshVisionRecipes();
            }
        }

        /// <summary>
        /// Nothing happens before Init has set _FovInfo; _Calibrator is not reloaded here.
        /// </summary>
        public void RefreshVisionRecipes()
        {
            if (_FovInfo != null)
            {
                _FovRecipe = VisionRecipeManager.GetFovRecipe(_FovInfo);
                _PatternRecipe = VisionRecipeManager.GetPatternRecipe(_FovInfo.ToSubSysInfo(), _FovInfo.FovId);
            }
        }

        public void UpdateRecipeFromFile()
        {
        }

        public void UpdateRecipeFromUI()
        {
        }

        /// <summary>
        /// Shows the image zoom relative to the fit-to-display zoom, then the absolute zoom.
        /// </summary>
        private void UpdateCurrentZoomToStatusBar()
        {
            var imgZoom = GetImageZoom();
            var displayZoom = GetDisplayZoom();

            // E.g. an image zoom of 0.8 and a display zoom of 0.4 give "Zoom (X2.00, 0.80)".
            curZoom.Text = $"Zoom (X{imgZoom / displayZoom:F2}, {imgZoom:F2})";
        }

        /// <summary>
        /// Zero or negative values are ignored.
        /// </summary>
        public void SetAbsImageZoom(double zoom)
        {
            if (zoom > 0)
            {
                MIL.MdispZoom(DisplayId, zoom, zoom);

                // The zoom applies at once, while the status text update is queued to the UI
                // thread.
                WpfApp.Current.Dispatcher.BeginInvoke((Action)delegate
                {
                    UpdateCurrentZoomToStatusBar();
                });
            }
        }

        /// <summary>
        /// Adds relZoom to the rounded current zoom, e.g. 0.25 + 0.1 gives 0.35, while 0.25 − 0.5
        /// gives −0.25, which SetAbsImageZoom ignores.
        /// </summary>
        public void SetRelativeImageZoom(double relZoom)
        {
            SetAbsImageZoom(GetImageZoom() + relZoom);
        }

        /// <summary>
        /// Reads the X and Y zoom factors and returns the smaller one rounded to two decimals, e.g.
        /// 0.4 and 0.456 give 0.4.
        /// </summary>
        public double GetImageZoom()
        {
            double xZoom = 0.0;
            double yZoom = 0.0;

            MIL.MdispInquire(DisplayId, 6605, ref xZoom);
            MIL.MdispInquire(DisplayId, 6606, ref yZoom);

            return Math.Round(Math.Min(xZoom, yZoom), 2);
        }

        /// <summary>
        /// Divides the display size by _ImageSize, e.g. a display of 1000×800 and an image of
        /// 2000×2000 give 0.5 and 0.4, so 0.4.
        /// </summary>
        public double GetDisplayZoom()
        {
            MIL_INT displaySizeX = 0;
            MIL_INT displaySizeY = 0;

            MIL.MdispInquire(DisplayId, MIL.M_SIZE_X, ref displaySizeX);
            MIL.MdispInquire(DisplayId, MIL.M_SIZE_Y, ref displaySizeY);

            var xZoom = (double)displaySizeX / (double)_ImageSize.Width;
            var yZoom = (double)displaySizeY / (double)_ImageSize.Height;

            return Math.Round(Math.Min(xZoom, yZoom), 2);
        }

        /// <summary>
        /// The event's cursor position, read into x and y, is shown as an image point.
        /// </summary>
        private void UpdateCurrentPointToStatusBar(MIL_ID EventID)
        {
            double x = 0, y = 0;

            MIL.MdispGetHookInfo(EventID, 4, ref x);
            MIL.MdispGetHookInfo(EventID, 5, ref y);

            var imagePoint = new ImagePoint(x, y);
            curImagePoint.Text = imagePoint.ToString();

            // The calibrated position appears only when a calibrator was found at Init; it is
            // converted using _ImageSize.
            if (_Calibrator != null)
            {
                var staticPoint = _Calibrator.TransformToCalibratedSpace(new ImagePoint(x, y), _ImageSize);
                curStaticPoint.Text = staticPoint.ToString();
            }
        }

        /// <summary>
        /// Does nothing unless Init succeeded; afterwards _Initialized is false, so Init may run
        /// again.
        /// </summary>
        public void Dispose()
        {
            if (!_Initialized) return;

            // Events are stopped first so no mode change arrives during teardown.
            RemoveObservable();

            if (MilEnvironment.Instance.HasValidLicense())
            {
                // Hooks are removed before the graphics and the list are freed, because the hooks
                // are registered on that list and display.
                RemoveHookFunc();

                RemoveGraphics();

                FreeGraphics();
            }

            // Subscribers are dropped even without a license.
            ClearGraEventSubscribers();

            _Initialized = false;
        }

        /// <summary>
        /// A second call for the same pattern replaces the entry. A viewModel that isn't an
        /// IGraEventSubscriber is stored as null, which DoRoiChangedAction skips.
        /// </summary>
        public void SetGraEventSubscriber(PatternInfo patternInfo, object viewModel)
        {
            _GraEventSubscribers[patternInfo] = viewModel as IGraEventSubscriber;
        }

        private void ClearGraEventSubscribers()
        {
            _GraEventSubscribers.Clear();
        }

        /// <summary>
        /// Must not be called while _multiGraphicLabelsHandle is still allocated, since the old
        /// handle and delegates would be lost unhooked; AddFindMultiRoi removes them first.
        /// </summary>
        private void SetMultiRoiChangedEvent()
        {
            _multiGraphicLabels = new List<MIL_INT>();
            // The label list is held by a GCHandle, so the selection callback can recover it
            // from UserDataPtr. The list is recreated here, so the handle always refers to the
            // list that AddFindMultiRoi fills next.
            _multiGraphicLabelsHandle = GCHandle.Alloc(_multiGraphicLabels);

            GraphicSelectionCallbackDelegate = OnGraphicSelectionCallback;
            _OnMultiRoiChangedFuncPtr = OnFindRoiChanged;

            // Both hooks share one handle and are unhooked in RemoveMultiRoiChangedEvent with the
            // same delegates and handle.
            MIL.MgraHookFunction(StaticGraphicList, 1526, GraphicSelectionCallbackDelegate, GCHandle.ToIntPtr(_multiGraphicLabelsHandle));
            MIL.MgraHookFunction(StaticGraphicList, 1528, _OnMultiRoiChangedFuncPtr, GCHandle.ToIntPtr(_multiGraphicLabelsHandle));
        }

        /// <summary>
        /// Hooks at most once per type: an allocated handle or an M_NULL label makes it do nothing.
        /// The handle boxes the label, but the handlers read the current label field and use the
        /// user data only as a non-zero check.
        /// </summary>
        private void SetRoiChangedEvent(eGraRoiType graRoiType)
        {
            if (graRoiType == eGraRoiType.TrainRoi)
            {
                if (_TrainRoiChangedDataHandle.IsAllocated == false)
                {
                    if (_trainRoiLabel != MIL.M_NULL)
                    {
                        _TrainRoiChangedDataHandle = GCHandle.Alloc(_trainRoiLabel);
                        _OnTrainRoiChangedFuncPtr = OnTrainRoiChanged;

                        MIL.MgraHookFunction(StaticGraphicList, 1528, _OnTrainRoiChangedFuncPtr, GCHandle.ToIntPtr(_TrainRoiChangedDataHandle));
                    }
                }
            }
            else
            {
                if (_FindRoiChangedDataHandle.IsAllocated == false)
                {
                    if (_findRoiLabel != MIL.M_NULL)
                    {
                        _FindRoiChangedDataHandle = GCHandle.Alloc(_findRoiLabel);
                        _OnFindRoiChangedFuncPtr = OnFindRoiChanged;

                        MIL.MgraHookFunction(StaticGraphicList, 1528, _OnFindRoiChangedFuncPtr, GCHandle.ToIntPtr(_FindRoiChangedDataHandle));
                    }
                }
            }
        }

        /// <summary>
        /// Whether each handle is allocated records whether that type's change hook is active.
        /// </summary>
        GCHandle _TrainRoiChangedDataHandle;
        GCHandle _FindRoiChangedDataHandle;

        /// <summary>
        /// Delegates for the change hooks, kept alive in fields while MIL holds them.
        /// </summary>
        MIL_GRA_HOOK_FUNCTION_PTR _OnTrainRoiChangedFuncPtr;
        MIL_GRA_HOOK_FUNCTION_PTR _OnFindRoiChangedFuncPtr;
        MIL_GRA_HOOK_FUNCTION_PTR _OnMultiRoiChangedFuncPtr;

        /// <summary>
        /// Pins the current _multiGraphicLabels list for the selection callback.
        /// </summary>
        GCHandle _multiGraphicLabelsHandle;

        /// <summary>
        /// Does nothing when that type has no active hook.
        /// </summary>
        private void RemoveRoiChangedEvent(eGraRoiType graRoiType)
        {
            if (graRoiType == eGraRoiType.TrainRoi)
            {
                if (_TrainRoiChangedDataHandle.IsAllocated)
                {
                    MIL.MgraHookFunction(StaticGraphicList, 1528 + MIL.M_UNHOOK, _OnTrainRoiChangedFuncPtr, GCHandle.ToIntPtr(_TrainRoiChangedDataHandle));

                    // The delegate is dropped and the handle freed only after unhooking, so MIL
                    // holds neither afterwards.
                    _OnTrainRoiChangedFuncPtr = null;

                    _TrainRoiChangedDataHandle.Free();
                }
            }
            else
            {
                if (_FindRoiChangedDataHandle.IsAllocated)
                {
                    MIL.MgraHookFunction(StaticGraphicList, 1528 + MIL.M_UNHOOK, _OnFindRoiChangedFuncPtr, GCHandle.ToIntPtr(_FindRoiChangedDataHandle));

                    _OnFindRoiChangedFuncPtr = null;

                    _FindRoiChangedDataHandle.Free();
                }
            }
        }

        /// <summary>
        /// Also called from ClearAllGraphics and RemoveHookFunc; the multi rectangles are removed
        /// even when no hooks were registered.
        /// </summary>
        public void RemoveMultiRoiChangedEvent()
        {
            if (_multiGraphicLabelsHandle.IsAllocated)
            {
                MIL.MgraHookFunction(StaticGraphicList, 1526 + MIL.M_UNHOOK, GraphicSelectionCallbackDelegate, GCHandle.ToIntPtr(_multiGraphicLabelsHandle));
                MIL.MgraHookFunction(StaticGraphicList, 1528 + MIL.M_UNHOOK, _OnMultiRoiChangedFuncPtr, GCHandle.ToIntPtr(_multiGraphicLabelsHandle));

                GraphicSelectionCallbackDelegate = null;
                _OnMultiRoiChangedFuncPtr = null;

                _multiGraphicLabelsHandle.Free();
            }

            // Removes the multi rectangles from the find group by their labels.
            _findGraphics?.Clear(_multiGraphicLabels);
        }

        /// <summary>
        /// Passes the current train label, so edits are checked against the rectangle drawn now.
        /// </summary>
        private MIL_INT OnTrainRoiChanged(MIL_INT HookType, MIL_ID EventId, IntPtr UserDataPtr)
        {
            return DoRoiChangedAction(eGraRoiType.TrainRoi, _trainRoiLabel, EventId, UserDataPtr);
        }

        /// <summary>
        /// Passes the current find label; the multi-ROI change hook also lands here.
        /// </summary>
        private MIL_INT OnFindRoiChanged(MIL_INT HookType, MIL_ID EventId, IntPtr UserDataPtr)
        {
            return DoRoiChangedAction(eGraRoiType.FindRoi, _findRoiLabel, EventId, UserDataPtr);
        }

        /// <summary>
        /// Always returns M_NULL. It forwards the ROI's angle only when every check passes.
        /// </summary>
        private MIL_INT DoRoiChangedAction(eGraRoiType graRoiType, MIL_ID label, MIL_ID EventId, IntPtr UserDataPtr)
        {
            // Nothing is drawn for this type, so there is nothing to report.
            if (label == MIL.M_NULL)
            {
                return MIL.M_NULL;
            }

            MIL_INT rotatable = MIL.M_NULL;
            // The control set from isRotatable when the rectangle was drawn; while it is disabled,
            // edits are ignored.
            MIL.MgraInquireList(StaticGraphicList, MIL.M_GRAPHIC_LABEL((MIL_INT)label), MIL.M_DEFAULT, 52, ref rotatable);

            if (rotatable == MIL.M_DISABLE)
            {
                return MIL.M_NULL;
            }

            var nullPtr = IntPtr.Zero;

            if (!nullPtr.Equals(UserDataPtr))
            {
                MIL_INT state = 0;
                // Two event state values end the handler without forwarding anything.
                MIL.MgraGetHookInfo(EventId, 1746, ref state);

                if (state == 1749 ||
                    state == 1748)
                {
                    return MIL.M_NULL;
                }

                MIL_INT labelId = 0;
                // Several handlers share this hook type, so every edit fires all of them;
                // comparing labels keeps each handler to its own rectangle.
                MIL.MgraGetHookInfo(EventId, 1758, ref labelId);

                if (labelId == label)
                {
                    double roiAngle = 0.0;
                    MIL.MgraInquireList(StaticGraphicList, MIL.M_GRAPHIC_LABEL((MIL_INT)(label)), MIL.M_DEFAULT, 2048, ref roiAngle);

                    // Only the subscriber for _CurrentPatternInfo is told the new angle, together
                    // with the ROI type.
                    if (_GraEventSubscribers?.Count > 0)
                    {
                        _GraEventSubscribers[_CurrentPatternInfo]?.UpdateAngleOfRoi(graRoiType, roiAngle);
                    }
                }
            }

            return MIL.M_NULL;
        }

        /// <summary>
        /// Acts only on the selection hook type; every other type returns 0.
        /// </summary>
        private MIL_INT OnGraphicSelectionCallback(MIL_INT HookType, MIL_ID EventId, IntPtr UserDataPtr)
        {
            if (HookType == 1526)
            {
                // The user data is the handle from SetMultiRoiChangedEvent, so Target is the list
                // AddFindMultiRoi filled.
                GCHandle hList = GCHandle.FromIntPtr(UserDataPtr);
                List<MIL_INT> labelList = (List<MIL_INT>)hList.Target;

                MIL_ID listId = MIL.M_NULL;
                // The list is taken from the event rather than from StaticGraphicList.
                MIL.MgraGetHookInfo(EventId, 1755, ref listId);

                // Labels are checked in drawing order, and a label that sets the queried value to
                // 1 ends the search.
                if (labelList == null) return 0;

                foreach (var label in labelList)
                {
                    MIL_INT result = 0;
                    MIL.MgraInquireList(listId, MIL.M_GRAPHIC_LABEL(label), MIL.M_DEFAULT, 75, ref result);

                    if (result == 1)
                    {
                        // _multiRoiLabels maps the caller's ROI number to its graphic label. The
                        // reverse lookup publishes that number. Only the first selected label is
                        // reported per callback, and 1 is returned once it has been published.
                        foreach (var item in _multiRoiLabels)
                        {
                            if (item.Value == label)
                            {
                                VisionEnv.AuroraEnv.EventPublisher.Publish(new EventMessage("RoiCLick", VisionEventId.PATTERN_EDITTING, item.Key));
                                return 1;
                            }
                        }
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Graphic-list hooks go first, then the display hooks.
        /// </summary>
        private void RemoveHookFunc()
        {
            RemoveRoiChangedEvent(eGraRoiType.TrainRoi);
            RemoveRoiChangedEvent(eGraRoiType.FindRoi);
            RemoveMultiRoiChangedEvent();

            // Each unhook passes the same delegate and user data that SetHookFunc registered.
            MIL.MdispHookFunction(DisplayId, MIL.M_MOUSE_LEFT_BUTTON_DOWN + MIL.M_UNHOOK, MouseLeftDownHookFuncPtr, GCHandle.ToIntPtr(ThisPtr));
            MIL.MdispHookFunction(DisplayId, MIL.M_MOUSE_MOVE + MIL.M_UNHOOK, MouseMoveHookFuncPtr, GCHandle.ToIntPtr(ThisPtr));
            MIL.MdispHookFunction(DisplayId, MIL.M_MOUSE_RIGHT_BUTTON_DOWN + MIL.M_UNHOOK, MouseRightDownHookFuncPtr, GCHandle.ToIntPtr(ThisPtr));
            MIL.MdispHookFunction(DisplayId, MIL.M_MOUSE_WHEEL + MIL.M_UNHOOK, MouseWheelHookFuncPtr, GCHandle.ToIntPtr(ThisPtr));

            // Freed only after all four display hooks are removed, since they all received this
            // pointer.
            ThisPtr.Free();

            MouseLeftDownHookFuncPtr = null;
            MouseMoveHookFuncPtr = null;
            MouseRightDownHookFuncPtr = null;
            GraphicSelectionModifiedHookFuncPtr = null;
        }

        /// <summary>
        /// Drops only the managed wrappers; their native graphics go when FreeGraphics frees the
        /// list.
        /// </summary>
        private void RemoveGraphics()
        {
            _patternResultGraphics = null;

            _trainGraphics = null;

            _findGraphics = null;

            _gridGuideLine = null;
        }

        /// <summary>
        /// Safe to call twice, since the fields are nulled after disposal.
        /// </summary>
        private void RemoveObservable()
        {
            _EventDisposable?.Dispose();
            _EventDisposable = null;
            _EventOffDisposable?.Dispose();
            _EventOffDisposable = null;
        }

        /// <summary>
        /// The image buffer, context and list are freed before the display that shows them.
        /// </summary>
        private void FreeGraphics()
        {
            MIL.MbufFree(ImageId);
            MIL.MgraFree(GraphicContext);
            MIL.MgraFree(StaticGraphicList);
            MIL.MdispFree(DisplayId);
        }
    }
}
