// Stand-in for the host platform's environment (VisionCommon): devices, the event bus and the sequence runner's lookup.
namespace VisionCommon
{
    public class AuroraEnv
    {
        private readonly EventBus _eventBus = new EventBus();

        public DeviceManager DeviceManager { get; } = new DeviceManager();

        /// <summary>Subscribing side of the event bus.</summary>
        public EventBus EventObservable => _eventBus;

        /// <summary>Publishing side of the same bus.</summary>
        public EventBus EventPublisher => _eventBus;

        public SequenceEntry SequenceEntry { get; } = new SequenceEntry();
    }
}
