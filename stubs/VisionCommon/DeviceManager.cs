// Stand-in for the host platform's device manager (VisionCommon): devices and their configs by name; cameras come from CamConfig.xml under the root folder.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Aurora.Api;

namespace VisionCommon
{
    /// <summary>
    /// Loads on first use. Adding or loading a camera publishes AURORA_SYS_DEVICE_ACTIVATED with
    /// the camera's name as From.
    /// </summary>
    public class DeviceManager
    {
        public const string DEVICE_ACTIVATED = "AURORA_SYS_DEVICE_ACTIVATED";

        private readonly object _lock = new object();
        private readonly Dictionary<string, object> _devices = new Dictionary<string, object>();
        private readonly Dictionary<string, object> _configs = new Dictionary<string, object>();
        private bool _loaded;

        private static string FilePath => string.IsNullOrEmpty(VisionSettingManager.VisionSetting.RootDirPath)
            ? null : Path.Combine(VisionSettingManager.VisionSetting.RootDirPath, "CamConfig.xml");

        /// <summary>The device, or null for an unknown name.</summary>
        public object this[string name]
        {
            get
            {
                lock (_lock)
                {
                    EnsureLoaded();
                    return _devices.TryGetValue(name, out var device) ? device : null;
                }
            }
        }

        public object GetDeviceConfig(string name)
        {
            lock (_lock)
            {
                EnsureLoaded();
                return _configs.TryGetValue(name, out var config) ? config : null;
            }
        }

        /// <summary>Adds (or replaces) a camera device built on the config.</summary>
        public CameraBase AddCamera(CamConfig config)
        {
            var camera = new CameraBase(config);
            lock (_lock)
            {
                EnsureLoaded();
                _devices[config.Name] = camera;
                _configs[config.Name] = config;
            }
            VisionEnv.AuroraEnv.EventPublisher.Publish(new EventMessage(config.Name, DEVICE_ACTIVATED, camera));
            return camera;
        }

        /// <summary>Writes every camera config to CamConfig.xml; without a root folder nothing is written.</summary>
        public void Save()
        {
            lock (_lock)
            {
                var path = FilePath;
                if (path != null)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    new XElement("CamConfigs", _configs.Values.OfType<CamConfig>().Select(c => c.ToXml())).Save(path);
                }
            }
        }

        private void EnsureLoaded()
        {
            if (_loaded)
            {
                return;
            }
            _loaded = true;
            var path = FilePath;
            if (path != null && File.Exists(path))
            {
                foreach (var e in XDocument.Load(path).Root.Elements("CamConfig"))
                {
                    var config = CamConfig.FromXml(e);
                    _devices[config.Name] = new CameraBase(config);
                    _configs[config.Name] = config;
                }
            }
        }
    }
}
