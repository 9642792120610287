/*
 * Backs one camera view for one FOV. Init resolves the FOV's recipe, camera agent and device
 * config through the managers, then keeps its own clone of the agent's image buffer. A
 * subscription rebuilds that clone whenever a device-activated or buffer-update event names this
 * FOV's camera. The bound commands grab into the clone, start and stop live view, search the FOV's
 * mark, and cycle which FOV fills this view's screen slot. _GrabImage is shared by the event
 * thread, DoGrab and Dispose, so each of them touches it only under _GrabImageLock. Dispose must
 * be called to end the subscription and free the clone.
 */
using Aurora.Api;
using Aurora.Api.DataType;
using Aurora.Api.Utilities;
using Aurora.View;
using Matrox.MatroxImagingLibrary;
using MilCommon;
using System;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using VisionCommon;
using VisionCommon.Devices;
using VisionCommonUI;
using VisionSequence.Pattern;

namespace MilUI
{
    public class CameraViewModel : INotifyPropertyChanged, IDisposable
    {
        private string mDisplayName;
        public event PropertyChangedEventHandler PropertyChanged;

        public string DisplayName
        {
            get { return this.mDisplayName; }
            set
            {
                this.mDisplayName = value;
                this.OnPropertyChanged("DisplayName");
            }
        }

        public bool IsCollapsed
        {
            get => _isCollapsed;
            set
            {
                _isCollapsed = value;
                OnPropertyChanged("IsCollapsed");
            }
        }
        public ICommand ButtonCommandExpand { get; set; }
        public ICommand ButtonCommandCollapse { get; set; }
        public ICommand ButtonCommandSetCamDevice { get; set; }
        public ICommand ButtonCommandSetLight { get; set; }
        public ICommand ButtonCommandGrab { get; set; }
        public ICommand ButtonCommandStartLive { get; set; }
        public ICommand ButtonCommandStopLive { get; set; }
        public ICommand ButtonCommandFindMark { get; set; }
        public ICommand ButtonCommandSwitchCamView { get; set; }
        private Aurora.Api.Logger _Logger;
        private CameraAgentBase _CameraAgent;
        private CamConfig _CamConfig;
        private eDisplayType _DisplayType;
        /// <summary>
        /// Holds M_NULL until InitGrabImageBuffer assigns a clone, and again after Dispose or a
        /// failed rebuild.
        /// </summary>
        private MIL_ID _GrabImage = MIL.M_NULL;
        /// <summary>
        /// Guards _GrabImage: a device event may rebuild it on another thread while a grab uses it.
        /// </summary>
        private readonly object _GrabImageLock = new object();
        private CameraDisplay _MilCameraDisplay;
        private bool _isCollapsed = false;
        private FovInfo _FovInfo;
        private FovRecipe _FovRecipe;

        public CameraViewModel(FovInfo fovInfo
            , eDisplayType displayType
            , CameraDisplay milCameraDisplay)
        {
            // Only DoFindMark, DoSwitchCamView and DoShowCamWindow read the display type.
            _DisplayType = displayType;

            // Init has to run first. SetObservable's filter reads _FovRecipe, and
            // InitGrabImageBuffer at the end of Init needs _CameraAgent and _Logger.
            Init(fovInfo, milCameraDisplay);
            SetDisplayName(fovInfo);
            SetObservable();
            SetButtonCommands();
        }

        public void Init(FovInfo fovInfo,
            CameraDisplay milCameraDisplay)
        {
            _MilCameraDisplay = milCameraDisplay;
            // The commands use the FOV info returned by the manager here, not the argument passed
            // in.
            _FovInfo = VisionRecipeManager.GetFovInfo(fovInfo);
            _FovRecipe = VisionRecipeManager.GetFovRecipe(fovInfo);
            // The logger name reads _FovRecipe.FovName, so a null recipe throws at this point.
            _Logger = new Aurora.Api.Logger($"CameraViewModel[{_FovRecipe.FovName}]");
            _CameraAgent = CameraAgentManager.GetCameraAgent(fovInfo);
            var camId = _FovRecipe.CamRecipe.CamId;
            // The device config is looked up by the camera id's string form. The "as" cast leaves
            // null if that config is not a CamConfig.
            _CamConfig = VisionEnv.AuroraEnv.DeviceManager.GetDeviceConfig(camId.ToString()) as CamConfig;

            // Comes last because the rebuild uses _CameraAgent and reports failures through
            // _Logger.
            InitGrabImageBuffer();
        }

        public void SetDisplayName(FovInfo fovInfo)
        {
            var recipe = VisionRecipeManager.GetFovRecipe(fovInfo);
            // The name is built from the subsystem name and the recipe's FovName.
            DisplayName = VisionRecipeManager.GetDisplayName(fovInfo.SubSysName, recipe.FovName);
        }

        private IDisposable _EventDisposable;
        private void SetObservable()
        {
            // The null check keeps a repeated call from adding a second subscription.
            if (_EventDisposable == null)
            {
                // Merges the two event streams and keeps only events whose From equals this FOV's
                // camera id as a string. If _FovRecipe is null, the "?." makes the comparison
                // value null.
                _EventDisposable = VisionEnv.AuroraEnv.EventObservable.AsObservable("AURORA_SYS_DEVICE_ACTIVATED")
                    .Merge(VisionEnv.AuroraEnv.EventObservable.AsObservable(VisionEventId.CAMERA_UPDATE_GRAB_IMAGE_BUFFER))
                    .Where(x => x.From == _FovRecipe?.CamRecipe.CamId.ToString())
                    .Subscribe(x =>
                    {
                        // Runs on whatever thread publishes the event, not necessarily the UI
                        // thread, so the rebuild waits for a grab that uses the buffer.
                        InitGrabImageBuffer();
                    });
            }
        }
        /// <summary>
        /// Replaces the grab buffer with a fresh clone of the camera agent's buffer. Failures are
        /// only logged; _GrabImage is then M_NULL, never a buffer that was already freed.
        /// </summary>
        private void InitGrabImageBuffer()
        {
            // Free
            try
            {
                // Holding one lock across both the free and the clone keeps DoGrab from ever
                // seeing the buffer between the two steps.
                lock (_GrabImageLock)
                {
                    MilEnvironment.FreeImage(_GrabImage);
                    _GrabImage = MIL.M_NULL;
                    _GrabImage = (MIL_ID)_CameraAgent.CloneImageBuffer();
                }
            }
            catch (Exception ex)
            {
                // Only the message is logged. Because the exception is swallowed, it never leaves
                // the event subscriber's callback.
                _Logger.FuncE(ex.Message, nameof(InitGrabImageBuffer));
            }
        }

        private void SetButtonCommands()
        {
            // Each command wraps the matching Do method. DoFitImage and DoShowCamWindow are public
            // but get no command here.
            this.ButtonCommandExpand = new DelegateCommand(DoExpand);
            this.ButtonCommandCollapse = new DelegateCommand(DoCollapse);
            this.ButtonCommandSetCamDevice = new DelegateCommand(DoSetCamDevice);
            this.ButtonCommandSetLight = new DelegateCommand(DoSetLight);
            this.ButtonCommandGrab = new DelegateCommand(DoGrab);
            this.ButtonCommandStartLive = new DelegateCommand(DoStartLive);
            this.ButtonCommandStopLive = new DelegateCommand(DoStopLive);
            this.ButtonCommandFindMark = new DelegateCommand(DoFindMark); 
            this.ButtonCommandSwitchCamView = new DelegateCommand(DoSwitchCamView);
        }

        public void DoExpand(object o)
        {
            // The setter raises PropertyChanged on every set, even when the value does not change.
            IsCollapsed = false;
        }
        public void DoCollapse(object o)
        {
            IsCollapsed = true;
        }

        public void DoSetCamDevice(object o)
        {
            // Does nothing when no settings window instance exists.
            CamDeviceSettingWindow.Instance?.Show(_FovInfo, _MilCameraDisplay);
        }

        public void DoSetLight(object o)
        {
            CameraLightWindowManager.ShowLightSettingWindow(_FovInfo);
        }

        public void DoGrab(object o)
        {
            // The lock is held for the whole grab, so a buffer rebuild or Dispose waits until
            // GrabSync returns.
            lock (_GrabImageLock)
            {
                // GrabSync takes a ref object, so the id is boxed and then written back. The cast
                // requires the agent to leave a MIL_ID in it.
                object grabImage = _GrabImage;
                _CameraAgent.GrabSync(_MilCameraDisplay, ref grabImage);
                _GrabImage = (MIL_ID)grabImage;
            }
        }

        /// <summary>
        /// async void so the command can be fired and forgotten while live start runs off the UI
        /// thread; an exception from it is logged here.
        /// </summary>
        public async void DoStartLive(object o)
        {
            try
            {
                // Task.Run keeps StartLive off the calling thread. The await brings any exception
                // back into this try block, where it is logged.
                await Task.Run(() =>
                {
                    _CameraAgent.StartLive(_MilCameraDisplay);
                });
            }
            catch (Exception ex)
            {
                _Logger.FuncE(ex.Message, nameof(DoStartLive));
            }
        }

        public async void DoStopLive(object o)
        {
            try
            {
                // Same pattern as DoStartLive. A throw left uncaught in an async void method would
                // be raised on the synchronization context, so it is caught and logged here
                // instead.
                await Task.Run(() =>
                {
                    _CameraAgent.StopLive();
                });
            }
            catch (Exception ex)
            {
                _Logger.FuncE(ex.Message, nameof(DoStopLive));
            }
        }

        /// <summary>
        /// Grabs and searches the FOV's mark, its first pattern, through the FOV's manual grab &amp;
        /// find sequence. Nothing runs without a registered mark or while the sequence is busy.
        /// </summary>
        public void DoFindMark(object o)
        {
            // The mark is the pattern at index (0, 0) under the FOV's recipe name. The agent
            // returned for the subsystem is used without a null check.
            PatternInfo markInfo = FovPatternAgentManager.GetAgent(_FovInfo.ToSubSysInfo())
                .GetPatternInfo(new FovPatternIndex(_FovInfo, _FovRecipe.FovName, 0, 0));
            ISequence seq = ManualGrabFindSeqManager.GetSeq(_FovInfo);
            // When no mark is registered, no sequence exists, or the sequence has left the Init
            // state, the click does nothing and shows no message.
            if (markInfo != null && seq != null && seq.RunState == SequenceRunState.Init)
            {
                // Earlier grab and find results for the subsystem are cleared before the sequence
                // starts.
                GrabFindSeqUtil.Clear(_FovInfo.ToSubSysInfo());
                seq.Start(new GrabFindProcSeqParams(_FovInfo, markInfo, _DisplayType, eSeqMode.Normal));
            }
        }

        public void DoSwitchCamView(object o)
        {
            FovInfo nextFovInfo = null;
            
            // nextFovInfo stays null when the current FOV is not found among the FOVs sharing its
            // slot, or when the lookup throws.
            SetNextVisionRecipes(ref nextFovInfo);

            if(nextFovInfo == null)
            {
                return;
            }

            // A null recipe for the next FOV leaves every view as it is.
            var recipe = VisionRecipeManager.GetFovRecipe(nextFovInfo);
            
            if(recipe != null)
            {
                var uiPos = VisionRecipeManager.GetFovUiPos(recipe, _DisplayType);
                // 이동시킬 Cam View의 Recipe를 찾아서 자리 바꾸기
                CameraViewManager.Instance.SetVisibilities(nextFovInfo, uiPos, _DisplayType);
            }
        }

        /// <summary>
        /// Finds this FOV among the FOVs that share its UI position for the display type and
        /// returns the one after it, wrapping at the end. For example, with the list [A, B, C] and
        /// current FOV C at i = 2, next becomes 3, which equals Count, so it resets to 0 and A is
        /// chosen. In a one-element list the FOV picks itself.
        /// </summary>
        private void SetNextVisionRecipes(ref FovInfo nextFovInfo)
        {
            try
            {
                var recipe = VisionRecipeManager.GetFovRecipe(_FovInfo);
                var pos = VisionRecipeManager.GetFovUiPos(recipe, _DisplayType);
                var fovInfos = CameraViewManager.Instance.GetSameUiPosFovInfos(_DisplayType, pos);
            
                for (int i = 0; i < fovInfos.Count; i++)
                {
                    // Matching uses Equals, and the first match in list order wins.
                    if (_FovInfo.Equals(fovInfos[i]))
                    {
                        int next = i + 1;
                    
                        if (next == fovInfos.Count)
                        {
                            next = 0;
                        }

                        nextFovInfo = fovInfos[next];
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                _Logger.FuncE(ex.Message, nameof(SetNextVisionRecipes));
            }            
        }

        public void DoFitImage(object o)
        {
            // Fits the display to the size of the image it currently shows, which need not be
            // _GrabImage.
            var imageSize = MilEnvironment.GetImageSize(_MilCameraDisplay.GetImage());
            _MilCameraDisplay.FitImage(imageSize);
        }

        public void DoShowCamWindow(object o)
        {
            var param = new FovCameraViewWindowParam();
            param.fovInfo = _FovInfo;
            param.displayType = _DisplayType;

            // The event is keyed by the FOV and carries the FOV and display type for whichever
            // subscriber handles SHOW_FOV_CAMERA_VIEW_WINDOW.
            VisionEnv.AuroraEnv.EventPublisher.Publish(new EventMessage(_FovInfo.GetKey(),
                VisionEventId.SHOW_FOV_CAMERA_VIEW_WINDOW, param));
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Null or empty names are dropped. CallerMemberName fills the name when none is given,
            // while both setters here pass explicit strings.
            if (string.IsNullOrEmpty(propertyName))
                return;

            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Releases the event subscription and frees the grab buffer.
        /// </summary>
        public void Dispose()
        {
            // The subscription is removed first, so later events no longer trigger a rebuild.
            RemoveObservable();
            lock (_GrabImageLock)
            {
                MilEnvironment.FreeImage(_GrabImage);
                _GrabImage = MIL.M_NULL;
            }
        }
        private void RemoveObservable()
        {
            // Set to null so that a second Dispose does not dispose it again.
            _EventDisposable?.Dispose();
            _EventDisposable = null;
        }
    }
}
