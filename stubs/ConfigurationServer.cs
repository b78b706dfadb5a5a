// Stand-in for the Configuration server, the hosted service "Configuration" that ServicesManager
// starts first: the settings file is the configuration it serves. In server mode Start parks until Stop.
using System;
using System.Threading;
using TrackIt.Framework.Component;
using TrackIt.Utility.Common;
using TrackIt.Utility.Common.Logging;

namespace TrackIt.Core.Configuration
{
    /// <summary>
    /// The hosted service "Configuration".
    /// </summary>
    public class ConfigurationServer : IRemoteServer
    {
        private readonly object _lock = new object();
        private readonly ManualResetEvent _stopEvent = new ManualResetEvent(false);
        private Thread _parkedThread;
        private bool _isRunning;

        public string ServiceName
        {
            get { return "Configuration"; }
        }

        public bool EnableServerMode { get; set; }

        public bool IsRunning
        {
            get
            {
                lock (_lock)
                {
                    return _isRunning;
                }
            }
        }

        public string ImplementationAssemblyName
        {
            get { return SystemUtility.GetAssemblyName(this); }
        }

        /// <summary>
        /// Describes the service; its Uri is the settings file.
        /// </summary>
        public InstanceInformation GetInstanceInformation()
        {
            Type type = GetType();
            return new InstanceInformation("Local", ServiceName, "Configuration", new Uri(RampComponentConfiguration.SettingsFilePath).AbsoluteUri,
                SystemUtility.GetHostName(), "N/A", ServiceName, type.FullName + ", " + type.Assembly.GetName().Name, "Local",
                SystemUtility.GetAssemblyVersionAsString(this));
        }

        public void Reinitialize(object initData)
        {
        }

        /// <summary>
        /// Starts serving; in server mode returns only after Stop.
        /// </summary>
        public void Start()
        {
            lock (_lock)
            {
                if (_isRunning)
                {
                    return;
                }
                _stopEvent.Reset();
                _isRunning = true;
                if (EnableServerMode)
                {
                    _parkedThread = Thread.CurrentThread;
                }
            }
            ConfigurationLog.Info("Configuration service started; serving " + RampComponentConfiguration.SettingsFilePath);

            if (EnableServerMode)
            {
                _stopEvent.WaitOne();
            }
        }

        /// <summary>
        /// Stops serving and lets a parked Start return.
        /// </summary>
        public void Stop()
        {
            Thread parkedThread;
            lock (_lock)
            {
                if (!_isRunning)
                {
                    return;
                }
                _isRunning = false;
                parkedThread = _parkedThread;
                _parkedThread = null;
                _stopEvent.Set();
            }
            if (parkedThread != null && parkedThread != Thread.CurrentThread)
            {
                parkedThread.Join(5000);
            }
            ConfigurationLog.Info("Configuration service stopped.");
        }
    }
}
