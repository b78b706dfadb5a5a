/*
 * Hosts the service-management component over .NET Remoting. Start checks the configured port,
 * writes log entries and enables ServiceManagementRemoteProxy. It then registers that proxy as a
 * SingleCall well-known type, calls OnRegister on a ServiceManagement and marks the server
 * running; in server mode it then parks the calling thread. Stop releases the service, disables
 * the proxy and clears the helper's server channel. If Start is parked, Stop aborts that thread
 * and Start's ThreadAbortException handler cleans up. Reinitialize forwards new init data to the
 * service.
 */
using System;
using System.Linq;
using System.Diagnostics;
using System.Threading;

using TrackIt.Core.Configuration;
using TrackIt.Core.ServiceManagement;
using TrackIt.Framework.Component;
using TrackIt.Utility.Common;
using TrackIt.Utility.Common.Logging;
using TrackIt.Framework.ErrorHandling;
using TrackIt.Core.Credential;

namespace TrackIt.Core.ServiceManagement.ServiceManagementImpl
{
    [DebuggerNonUserCode]
    public sealed class ServiceManagementServer : IRemoteServer
    {
        /// <summary>
        /// The thread that called Start. Stop aborts it only when server mode is on.
        /// </summary>
        private Thread _runningThread;
        private System.Runtime.Remoting.Channels.IChannel _remotingChannel;
		private bool _enableServerMode;
		private bool _isRunning;
        
        private RemotingHelper _remotingHelper;
        /// <summary>
        /// Created on first use; Start and Stop on the same server object share this helper.
        /// </summary>
        private RemotingHelper RemotingHelper
        {
            get
            {
                if (_remotingHelper == null)
                {
                    _remotingHelper = new RemotingHelper();
                }
                return _remotingHelper;
            }
        }
		/// <summary>
		/// Reinitializes the Item 
		/// </summary>
		public void Reinitialize(object initData)
		{
            // Passes null credentials, as Start and Stop do.
            using (ServiceManagement serviceManagement = ServiceManagementFactory.GetInstance((SecurityCredentials)null))
            {
                serviceManagement.OnReinit(initData);
            }
		}

		public bool EnableServerMode
		{
			get
			{
				return _enableServerMode;
			}
			set
			{
				_enableServerMode = value;
			}
		}

		public bool IsRunning
		{
			get
			{
				return _isRunning;
			}
			private set
			{
				_isRunning = value;
			}
		}
        #region IRemoteServer Members

        /// <summary>
        /// Returns the Service Name of the local service implementation
        /// </summary>
        public string ServiceName
        {
            get
            {
                return "ServiceManagement";
            }
        }

        /// <summary>
        /// Provides access to the instance information directly from the local service implementation
        /// </summary>
        public InstanceInformation GetInstanceInformation()
        {
            return ServiceManagementFactory.GetInstanceInformation();
        }

        /// <summary>
        /// Service implementation assembly must conform to this naming convention namespace.servicename.impl
        /// </summary>
        public string ImplementationAssemblyName
        {
            get
            {
                return "TrackIt.Core.ServiceManagement.ServiceManagementImpl.dll";
            }
        }
        /// <summary>
        /// Starts the current service by registering the remote object.
        /// This method should never exit the current thread if in server mode.
        /// </summary>
        public void Start()
        {
            int port = 0;
            string uniqueObjectPath = "N/A";
            string serverURI = "N/A";

            // Recorded before anything can fail, so Stop can find the thread once it is parked in
            // Join.
            _runningThread = Thread.CurrentThread;

            try
            {
                serverURI = RemotingHelper.GetRemoteURI();
                uniqueObjectPath = RemotingHelper.RemotingRegistrationName;
                port = RemotingHelper.RemotingPort;
                
                // A port of 0 or less, such as -1, throws here. The general handler below then
                // logs the error and exits the process.
                if (port <= 0)
                {
                    throw new ServiceManagementException(ErrorCode.InvalidConfigurationValue, "Port Number = " + port);
                }

                #region Logging
                string message = string.Format("*** Starting {0} Service with URI = {1}", ServiceName, serverURI);
                ConfigurationLog.Info(message);

                // The configuration instance is only used to read its URI for the log line and is
                // disposed right after.
                using (TrackIt.Core.Configuration.Configuration configuration = ConfigurationFactory.GetInstance())
                {
                    string consumerURI = configuration.GetInstanceInformation().Uri;
                    Log.InfoForce(ServiceManagement.ServiceLoggingCategory, string.Format("{0} accessing Configuration Service at {1}", message, consumerURI));
                }
                #endregion
                // Must precede registration; otherwise the first remote call would hit the proxy
                // constructor's SocketException.
                ServiceManagementRemoteProxy.IsEnabled = true;

                // SingleCall mode makes the remoting layer create a new proxy for each incoming
                // call.
                System.Runtime.Remoting.RemotingConfiguration.RegisterWellKnownServiceType(typeof(ServiceManagementRemoteProxy), uniqueObjectPath, System.Runtime.Remoting.WellKnownObjectMode.SingleCall);

                _remotingChannel = RemotingHelper.RemotingServerChannel;

                using (ServiceManagement serviceManagement = ServiceManagementFactory.GetInstance((SecurityCredentials)null))
                {
                    serviceManagement.OnRegister();
                }

                message = string.Format("*** Successfully started {0} Service", ServiceName);
                ConfigurationLog.Info(message);

                IsRunning = true;

				if (EnableServerMode)
				{
					// A thread joining itself blocks until it ends, so Start does not return until
					// Stop aborts it.
					_runningThread.Join();
				}
            }
            catch (ThreadAbortException)
            {
                // Reached when Stop aborts the parked thread. The runtime re-raises
                // ThreadAbortException when this block ends, so the thread still terminates.
                IsRunning = false;
                _runningThread = null;
                RemotingHelper.RemotingServerChannel = null;
                ConfigurationLog.Info("*** WARNING! Exiting ServiceManagement server loop!");
            }
            catch (Exception ex)
            {
                IsRunning = false;
                RemotingHelper.RemotingServerChannel = null;
                string errorMessage = string.Format("Could not start {0} Service with URI = {1}", ServiceName, serverURI);
                ConfigurationLog.Error(ex, errorMessage);
                // Any other failure during startup, including the port check, ends the whole
                // process with exit code -1.
                Environment.Exit(-1);
            }
        }
        public void Stop()
        {
            // Cleared first, so IsRunning already reads false while the rest of shutdown runs.
            IsRunning = false;
            // Failures while releasing are swallowed so the proxy switch-off, log entries, channel
            // reset and thread abort below still run.
            try
            {
                using (ServiceManagement serviceManagement = ServiceManagementFactory.GetInstance((SecurityCredentials)null))
                {
                    serviceManagement.OnRelease();
                }
            }
            catch { }
            // From here on, constructing a proxy throws, so new remote calls fail; proxies already
            // constructed are unaffected.
            ServiceManagementRemoteProxy.IsEnabled = false;

            string message = string.Format("*** Stopped {0} Service.", ServiceName);
            ConfigurationLog.Info(message);
            Log.InfoForce(TrackIt.Core.ServiceManagement.ServiceManagement.ServiceLoggingCategory, message);
            // The helper's channel is cleared here as well as in both of Start's failure handlers.
            RemotingHelper.RemotingServerChannel = null;

            // Only a start thread parked in server mode is aborted; outside server mode Start has
            // returned and its thread, perhaps this caller, goes on. The null check also covers
            // Start never having run.
            if (EnableServerMode && _runningThread != null && _runningThread.IsAlive)
            {
                _runningThread.Abort();
                _runningThread = null;
            }
        }
        #endregion
    }
}
