/*
 * Implements the service-management contract in-process by handing each call to a collaborator.
 * Service lifecycle, monitoring and logging calls go to a ServicesManager that only exists after
 * OnInit. Plug-in requests go to a PlugInRequestManager that is created only when the plug-in
 * monitor service is defined and the license is present and unexpired. Windows service control
 * calls go to WindowsServiceControlManager, and remote log consumers go to Log. Per-thread client
 * credentials live in a lock-guarded map keyed by thread id, and most plug-in requests read the
 * calling thread's entry. Component credentials are authenticated once and then cached.
 */
#region Using Directives

using System;


using TrackIt.Core.DataAccess;
using TrackIt.Core.Credential;
using TrackIt.Core.Security;



using TrackIt.Framework.Component;
using TrackIt.Framework.ErrorHandling;



using TrackIt.Utility.Common.Logging;
using TrackIt.Utility.Common;
using TrackIt.Utility.Encryption;
using System.Collections.Generic;

#endregion

namespace TrackIt.Core.ServiceManagement.ServiceManagementImpl
{
    /// <summary>
    /// Host, Port, IsRunning, GetInstanceInformation and Dispose do not delegate; they return fixed
    /// values or throw NotSupportedException.
    /// </summary>
    internal sealed class ServiceManagementImpl : ServiceManagement , IServiceImpl , IFrameworkComponent
    {
      

        #region IService Members

        /// <summary>
        /// Initializes the services manager once; OnReinit clears the flag to do it again.
        /// </summary>
        public override void OnInit ( object initData )
        {
            // Guard so a second OnInit does not build another ServicesManager and start the
            // configured services again; OnReinit clears the flag to force a rebuild.
            if ( !_isInitialized )
            {
                InitializeServicesManager ( );
                // Set only after InitializeServicesManager returns, so if initialization throws
                // the flag stays false and the next OnInit call retries from scratch.
                _isInitialized = true;
            }
        }

        /// <summary>
        /// Logs, clears the flag and calls OnInit, which assigns a brand-new ServicesManager,
        /// reruns the plug-in support check and starts the services again.
        /// </summary>
        public override void OnReinit ( object initData )
        {
            Log.InfoForce ( ServiceLoggingCategory , "Reinitializing ServiceManagement Service..." );
            _isInitialized = false;
            OnInit ( initData );
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Only stored and returned here; nothing in this class reads the observer.
        /// </summary>
        public override AbstractServiceManagementObserver Observer
        {
            get
            {
                return _observer;
            }
            set
            {
                _observer = value;
            }
        }

        public override string Host
        {
            get
            {
                // Fixed text, because this implementation has no host of its own to report.
                return "N/A";
            }
            set
            {
                // This property cannot be set using the Local implementation.
            }
        }

        public override int Port
        {
            get
            {
                // -1 is returned as the no-port value, and any value assigned through the setter
                // is discarded.
                return -1;
            }
            set
            {
                // This property cannot be set using the Local implementation.
            }
        }

        public override bool IsRunning
        {
            get
            {
                // Always throws, so callers cannot query the running state through this
                // implementation.
                throw new NotSupportedException ( "Method should be accessed in Local implementation." );
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Returns the cached credentials when present. On the first call it builds the component
        /// name, authenticates through a Security instance that the using block disposes right
        /// afterwards, and keeps the result for the lifetime of this object. If Authenticate
        /// throws, the cache stays null and the next call tries again.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        internal SecurityCredentials GetComponentCredentials ( )
        {
            // Check to see if we've already get component's credentials.
            // If not , we'll generate and ask for it.
            if ( _generatedComponentCredentials != null )
            {
                return _generatedComponentCredentials;
            }
            // The name and password are rebuilt on every cache miss; see CreateComponentName.
            ComponentName componentName = CreateComponentName ( );
            // There is no cached credentials , so we need to securely log on
            // to the Security component to obtain the credentials.
            using ( Security.Security security = SecurityFactory.GetInstance ( ) )
            {
                _generatedComponentCredentials = security.Authenticate ( componentName );
            }
            return _generatedComponentCredentials;
        }

        /// <summary>
        /// Looks up the credentials stored for the current thread id under ContextMapLock. Each
        /// plug-in request that passes credentials calls this, so such a request fails here unless
        /// the same thread called SetClientCredentialsInContext first.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        internal SecurityCredentials GetClientCredentialsFromContext ( )
        {
            SecurityCredentials credentials;
            lock ( ContextMapLock )
            {
                // Get current thread owner id
                int ownerID = SystemUtility.CurrentThreadId;

                // See if we have stored credentials for the thread , if so then return them.
                if ( ThreadingContextMap.ContainsKey ( ownerID ) )
                {
                    credentials = ThreadingContextMap[ ownerID ];
                }
                else
                {
                    // An absent entry is an error rather than a null result, and the enum value is
                    // cast to ErrorCode for the exception.
                    throw new CredentialsNotInContextException ( ( ErrorCode ) CredentialsErrorCode.NoCredentialsInContext );
                }
            }
            return credentials;
        }

        /// <summary>
        /// Stores the credentials for the current thread, replacing any earlier entry. The indexer
        /// assignment alone would overwrite an existing key, so the net effect is always an
        /// overwrite. For example, thread 12 setting A and then B leaves only B.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        internal void SetClientCredentialsInContext ( SecurityCredentials credentials )
        {
            // Same lock as the read and remove methods, because Dictionary is not safe for
            // concurrent writers.
            lock ( ContextMapLock )
            {
                // Get current thread owner id
                int ownerID = SystemUtility.CurrentThreadId;
                // Check to see if credentials was previously set. if so , then remove them.
                if ( ThreadingContextMap.ContainsKey ( ownerID ) )
                {
                    ThreadingContextMap.Remove ( ownerID );
                }
                // Store the client's credentials.
                ThreadingContextMap [ ownerID ] = credentials;
            }
        }

        /// <summary>
        /// Drops the current thread's entry, and does nothing when there is none. Pair it with
        /// SetClientCredentialsInContext on the same thread, because the entry is keyed by thread
        /// id, not by request.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        internal void RemoveClientCredentialsFromContext ( )
        {
            lock ( ContextMapLock )
            {
                // Get current thread owner id
                int ownerID = SystemUtility.CurrentThreadId;
                // Check to see if credentials was previously set. if so , then remove them.
                if ( ThreadingContextMap.ContainsKey ( ownerID ) )
                {
                    ThreadingContextMap.Remove ( ownerID );
                }
            }
        }

        /// <summary>
        /// Uses the fixed name "ServiceManagement" with a password derived from that name by
        /// ComponentEncryption, and returns both as the identity sent to Security.Authenticate.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        private ComponentName CreateComponentName ( )
        {
            string componentName = "ServiceManagement";
            string componentPassword = ComponentEncryption.CreateComponentPassword ( componentName );
            return new ComponentName ( componentName , componentPassword );
        }

        #endregion

        #region Private Fields

        /// <summary>
        /// Maps thread id to client credentials; every read and write happens inside a lock on
        /// ContextMapLock.
        /// </summary>
        private Dictionary<int , SecurityCredentials> ThreadingContextMap = new Dictionary<int , SecurityCredentials> ( );
        private Object ContextMapLock = new object ( );
        /// <summary>
        /// Stays null unless InitializePlugInsRequestsSupport met all its conditions; the
        /// PlugInRequestManager property turns null into an exception.
        /// </summary>
        private PlugInRequestManager _plugInRequestManager;
        /// <summary>
        /// Null until OnInit runs; every ServicesManager delegate and OnRelease depend on it.
        /// </summary>
        private ServicesManager _servicesManager;
        private bool _isInitialized;

        #endregion
        /// <summary>
        /// Written only through the internal setter of CreationStrategyType.
        /// </summary>
        private InstanceCreationStrategyType _creationStrategyType;
        private AbstractServiceManagementObserver _observer;
        /// <summary>
        /// Cache for GetComponentCredentials; null means not yet authenticated.
        /// </summary>
        private SecurityCredentials _generatedComponentCredentials;
        /// <summary>
        /// Initializes the services manager.
        /// </summary>
        private void InitializeServicesManager ( )
        {
            // The order matters. Initialize must run before the plug-in check, which reads
            // IsServiceDefined and LicenseInfo. The services are started last, after plug-in
            // support has been decided.
            ServicesManager = new ServicesManager ( );
            ServicesManager.Initialize ( );
            InitializePlugInsRequestsSupport ( );
            // Starts all configured services.
            ServicesManager.ServicesStart ( );
        }

        /// <summary>
        /// Enables plug-in request support only when all three conditions hold. The &amp;&amp;
        /// short-circuit means IsLicenseExpired is never called when LicenseInfo is null. When a
        /// condition fails, no manager is created, and on a first initialization
        /// _plugInRequestManager remains null.
        /// </summary>
        private void InitializePlugInsRequestsSupport ( )
        {
            string logHeader = "*** Support for plug-in requests is";
            string status = "disabled";
            if (
                    ServicesManager.IsServiceDefined ( ServicesNames.PlugInRequestMonitor ) &&
                    ServicesManager.LicenseInfo != null &&
                    !ServicesManager.LicenseInfo.IsLicenseExpired ( )
                )
            {
                // Created and initialized before the status is switched to "enabled", so an
                // exception from Initialize leaves the logged status unwritten.
                _plugInRequestManager = new PlugInRequestManager ( );
                _plugInRequestManager.Initialize ( );
                status = "enabled";
            }

            // Logged whatever the outcome, producing "*** Support for plug-in requests is enabled"
            // or "*** Support for plug-in requests is disabled".
            Log.WarnForce ( ServiceLoggingCategory , string.Format ( "{0} {1}" , logHeader , status ) );
        }		

        #region Public Methods

        /// <summary>
        /// Intentionally empty; registration needs no work in this implementation.
        /// </summary>
        public override void OnRegister ( )
        {
        }

        /// <summary>
        /// Intentionally empty; OnRelease holds the cleanup, while Dispose below throws.
        /// </summary>
        public override void OnDispose ( )
        {
        }

        /// <summary>
        /// Shuts down the managed services first, then cleans up database connections through a
        /// DataAccess instance that the using block disposes. This requires OnInit to have run,
        /// because ServicesManager is null before then.
        /// </summary>
        public override void OnRelease ( )
        {
            ServicesManager.ShutDown (  );
            // Clean up the database connections
            using ( TrackIt.Core.DataAccess.DataAccess dataAccess = DataAccessFactory.GetInstance ( ) )
            {
                dataAccess.CleanupDatabaseConnections ( );
            }
        }

        public override InstanceInformation GetInstanceInformation ( )
        {
            // Not supported here; always throws.
            throw new NotSupportedException ( "Method should be accessed in Local implementation." );
        }

        public override void Dispose ( )
        {
            // Throws instead of releasing anything, so use OnRelease to shut this component down.
            throw new NotSupportedException ( "Method should be accessed in Local implementation." );
        }

        #endregion

        /// <summary>
        /// Throws ServiceManagementException with ComponentInitializationError when plug-in support
        /// was not enabled. In each Request method below, this property is evaluated before the
        /// GetClientCredentialsFromContext argument, so a disabled manager reports that error
        /// before any missing-credentials error.
        /// </summary>
        private PlugInRequestManager PlugInRequestManager
        {
            get
            {
                if ( _plugInRequestManager == null )
                {
                    throw new ServiceManagementException ( ErrorCode.ComponentInitializationError , "Support for plug-ins requests is not enabled on this Service Management instance." );
                }
                return _plugInRequestManager;
            }
            set
            {
                _plugInRequestManager = value;
            }
        }

        #region Public Methods

        /// <summary>
        /// Passes the asset ids and tracking flag straight through, along with the calling thread's
        /// context credentials; the returned int comes from the plug-in manager.
        /// </summary>
        public override int RequestAuditMergeAssets ( IList<int> assetIds , bool trackProgress )
        {
            return PlugInRequestManager.AuditMergeAssets ( assetIds , trackProgress , GetClientCredentialsFromContext ( ) );
        }

        /// <summary>
        /// Unlike most requests here, this one does not read the thread's credentials.
        /// </summary>
        public override RequestProgress RequestDeleteAuditBaseLines ( IList<string> baseLineFilesToDelete )
        {
            return PlugInRequestManager.DeleteAuditBaseLines ( baseLineFilesToDelete );
        }

        /// <summary>
        /// Needs both plug-in support and credentials stored for the calling thread.
        /// </summary>
        public override int RequestDiscoverAssets ( bool trackProgress )
        {
            return PlugInRequestManager.DiscoverAssets ( trackProgress , GetClientCredentialsFromContext ( ) );
        }

        public override int RequestMerge ( bool trackProgress )
        {
            return PlugInRequestManager.Merge ( trackProgress , GetClientCredentialsFromContext ( ) );
        }

        /// <summary>
        /// The cancel and query calls below pass no credentials, so they only require plug-in
        /// support to be enabled.
        /// </summary>
        public override void CancelMergeRequest ( )
        {
            PlugInRequestManager.CancelMerge ( );
        }

        public override void CancelReceiveRequest ( )
        {
            PlugInRequestManager.CancelReceive ( );
        }

        public override bool IsMAPIStayConnectedEnabled ( )
        {
            return PlugInRequestManager.IsMAPIStayConnectedEnabled ( );
        }

        public override bool IsReceiveRunning ( )
        {
            return PlugInRequestManager.IsReceiveRunning ( );
        }

        /// <summary>
        /// The request id is passed through with the calling thread's credentials.
        /// </summary>
        public override void RequestStopProgressTracking ( int requestId )
        {
            PlugInRequestManager.StopProgressTracking ( requestId , GetClientCredentialsFromContext ( ) );
        }

        /// <summary>
        /// Same pattern as StopProgressTracking: the request id plus the calling thread's
        /// credentials.
        /// </summary>
        public override void RequestStopRequest ( int requestId )
        {
            PlugInRequestManager.StopRequest ( requestId , GetClientCredentialsFromContext ( ) );
        }

        /// <summary>
        /// The three progress queries each pass the request id and the caller's credentials,
        /// returning a progress type specific to audit, discovery or merge.
        /// </summary>
        public override AuditRequestProgress RequestAuditProgress ( int auditRequestId )
        {
            return PlugInRequestManager.GetAuditProgress ( auditRequestId , GetClientCredentialsFromContext ( ) );
        }

        public override AssetDiscoveryRequestProgress RequestAssetDiscoveryProgress ( int assetDiscoveryRequestId )
        {
            return PlugInRequestManager.GetAssetDiscoveryProgress ( assetDiscoveryRequestId , GetClientCredentialsFromContext ( ) );
        }

        public override MergeRequestProgress RequestMergeProgress ( int mergeRequestId )
        {
            return PlugInRequestManager.GetMergeRequestProgress ( mergeRequestId , GetClientCredentialsFromContext ( ) );
        }

        public override int RequestEmailReceive ( )
        {
            // The email receive request carries only the caller's credentials.
            return PlugInRequestManager.Receive ( GetClientCredentialsFromContext ( ) );
        }

        #endregion

        /// <summary>
        /// Private accessor for the manager that OnInit builds; it is null before initialization.
        /// </summary>
        private ServicesManager ServicesManager
        {
            get
            {
                return _servicesManager;
            }
            set
            {
                _servicesManager = value;
            }
        }

        /// <summary>
        /// May be used to call individually.
        /// </summary>
        public override ServiceInfoDictionary ServicesStart ( )
        {
            // Can be called after initialization has already started the services in
            // InitializeServicesManager; the result is whatever ServicesManager.ServicesStart
            // returns.
            return ServicesManager.ServicesStart ( );
        }

        /// <summary>
        /// May be used to call individually.
        /// </summary>
        public override ServiceInfoDictionary ServicesStop ( )
        {
            return ServicesManager.ServicesStop ( );
        }

        /// <summary>
        /// May be used to call individually.
        /// </summary>
        public override ServiceInfoDictionary ServicesRestart ( )
        {
            return ServicesManager.ServicesRestart ( );
        }

        /// <summary>
        /// May be used to call individually.
        /// </summary>
        public override ServiceStatus ServiceStart ( string serviceName )
        {
            // The single-service calls below pass the service name through unchanged; handling of
            // unknown names is up to ServicesManager.
            return ServicesManager.ServiceStart ( serviceName );
        }

        /// <summary>
        /// May be used to call individually.
        /// </summary>
        public override ServiceStatus ServiceStop ( string serviceName )
        {
            return ServicesManager.ServiceStop ( serviceName );
        }

        /// <summary>
        /// May be used to call individually.
        /// </summary>
        public override ServiceStatus ServiceRestart ( string serviceName )
        {
            return ServicesManager.ServiceRestart ( serviceName );
        }

        /// <summary>
        /// May be used to call individually.
        /// </summary>
        public override ServiceInfoDictionary GetServicesInfos ( )
        {
            return ServicesManager.GetServicesInfos ( );
        }
        /// <summary>
        /// May be used to call individually.
        /// </summary>
        public override ServiceInfo GetServiceInfo ( string serviceName )
        {
            return ServicesManager.GetServiceInfo ( serviceName );
        }
        /// <summary>
        /// May be used to call individually.
        /// </summary>
        public override ServiceStatusDictionary GetServicesStatus ( )
        {
            return ServicesManager.GetServicesStatus ( );
        }

        /// <summary>
        /// May be used to call individually.
        /// </summary>
        public override ServiceStatus GetServiceStatus ( string serviceName )
        {
            return ServicesManager.GetServiceStatus ( serviceName );
        }

        /// <summary>
        /// May be used to call individually.
        /// </summary>
        public override StatusValueCollection GetServiceStatusValues ( string serviceName )
        {
            return ServicesManager.GetServiceStatusValues ( serviceName );
        }

        /// <summary>
        /// May be used to call individually.
        /// </summary>
        public override MonitorCycleEndStatus ExecuteMonitoringCycle ( string monitorServiceName )
        {
            // The monitoring calls forward the monitor service name, and for verification the
            // configuration object, without inspecting them.
            return ServicesManager.ExecuteMonitoringCycle ( monitorServiceName );
        }
        /// <summary>
        /// May be used to call individually.
        /// </summary>
        public override MonitorCycleBeginStatus BeginMonitoringCycle ( string monitorServiceName )
        {
            return ServicesManager.BeginMonitoringCycle ( monitorServiceName );
        }

        /// <summary>
        /// May be used to call individually.
        /// </summary>
        public override bool IsNonBlockingMonitoringCycleExecuting ( string monitorServiceName )
        {
            return ServicesManager.IsNonBlockingMonitoringCycleExecuting ( monitorServiceName );
        }

        /// <summary>
        /// May be used to call individually.
        /// </summary>
        public override Object VerifyMonitorConfiguration ( string monitorServiceName , Object configurationParameters )
        {
            // Both the configuration parameters and the result are untyped objects, passed through
            // as-is.
            return ServicesManager.VerifyMonitorConfiguration ( monitorServiceName , configurationParameters );
        }

        /// <summary>
        /// The logging controls below all go to ServicesManager, so they also require OnInit to
        /// have run.
        /// </summary>
        public override bool IsFilteredLoggingEnabled ( )
        {
            return ServicesManager.IsFilteredLoggingEnabled ( );
        }

        public override void SetUnfilteredLoggingLevel ( LoggingLevel loggingLevel , bool enable )
        {
            ServicesManager.SetUnfilteredLoggingLevel ( loggingLevel , enable );
        }

        public override void EnableFilteredLogging ( bool enable )
        {
            ServicesManager.EnableFilteredLogging ( enable );
        }

        public override void SetServiceLoggingLevel ( string serviceName , LoggingLevel loggingLevel , bool enable )
        {
            ServicesManager.SetServiceLoggingLevel ( serviceName , loggingLevel , enable );
        }

        public override void SetServiceLoggingLevels ( string serviceName , IEnumerable<LoggingLevel> loggingLevels , bool enable )
        {
            ServicesManager.SetServiceLoggingLevels ( serviceName , loggingLevels , enable );
        }

        public override void DisableServiceLogging ( string serviceName )
        {
            ServicesManager.DisableServiceLogging ( serviceName );
        }

        public override void DisableAllServicesLoggingLevels ( )
        {
            ServicesManager.DisableAllServicesLoggingLevels ( );
        }

        /// <summary>
        /// Fully qualified return type, to refer to the ServiceLog type in the Logging namespace.
        /// </summary>
        public override TrackIt.Utility.Common.Logging.ServiceLog GetServiceLog ( string serviceName )
        {
            return ServicesManager.GetServiceLog ( serviceName );
        }

        /// <summary>
        /// May be used to call individually.
        /// </summary>
        public override void ResetServiceLog ( string serviceName )
        {
            // Clears the named service's log through ServicesManager.
            ServicesManager.ResetServiceLog ( serviceName );
        }

        #region Public Methods - WindowsServiceControlManager

        /// <summary>
        /// The WSCM methods go to WindowsServiceControlManager and use neither ServicesManager nor
        /// the plug-in manager. Overloads without hostName pass no host at all, and the others
        /// forward the given host name.
        /// </summary>
        public override ServiceInfoDictionary WSCMRestartServices ( )
        {
            return WindowsServiceControlManager.RestartServices ( );
        }

        public override ServiceInfoDictionary WSCMRestartServices ( string hostName )
        {
            return WindowsServiceControlManager.RestartServices ( hostName );
        }

        public override ServiceInfoDictionary WSCMRestartServices ( IEnumerable<string> windowsServicesNames )
        {
            return WindowsServiceControlManager.RestartServices ( windowsServicesNames );
        }

        public override ServiceInfoDictionary WSCMRestartServices ( IEnumerable<string> windowsServicesNames , string hostName )
        {
            return WindowsServiceControlManager.RestartServices ( windowsServicesNames , hostName );
        }

        /// <summary>
        /// The dictionary overloads forward a ServiceInfoDictionary, the same type the service
        /// queries return.
        /// </summary>
        public override ServiceInfoDictionary WSCMRestartServices ( ServiceInfoDictionary serviceInfoDictionary )
        {
            return WindowsServiceControlManager.RestartServices ( serviceInfoDictionary );
        }

        public override ServiceStatus WSCMRestartService ( string windowsServiceName )
        {
            return WindowsServiceControlManager.RestartService ( windowsServiceName );
        }

        public override ServiceStatus WSCMRestartService ( string windowsServiceName , string hostName )
        {
            return WindowsServiceControlManager.RestartService ( windowsServiceName , hostName );
        }

        public override ServiceStatus WSCMStartService ( string windowsServiceName )
        {
            return WindowsServiceControlManager.StartService ( windowsServiceName );
        }

        public override ServiceInfoDictionary WSCMStartServices ( IEnumerable<string> windowsServicesNames )
        {
            return WindowsServiceControlManager.StartServices ( windowsServicesNames );
        }

        public override ServiceInfoDictionary WSCMStartServices ( IEnumerable<string> windowsServicesNames , string hostName )
        {
            return WindowsServiceControlManager.StartServices ( windowsServicesNames , hostName );
        }

        public override ServiceInfoDictionary WSCMStartServices ( ServiceInfoDictionary serviceInfoDictionary )
        {
            return WindowsServiceControlManager.StartServices ( serviceInfoDictionary );
        }

        public override ServiceStatus WSCMStartService ( string windowsServiceName , string hostName )
        {
            return WindowsServiceControlManager.StartService ( windowsServiceName , hostName );
        }

        public override ServiceStatus WSCMStopService ( string windowsServiceName )
        {
            return WindowsServiceControlManager.StopService ( windowsServiceName );
        }

        public override ServiceInfoDictionary WSCMStopServices ( IEnumerable<string> windowsServicesNames )
        {
            return WindowsServiceControlManager.StopServices ( windowsServicesNames );
        }

        public override ServiceInfoDictionary WSCMStopServices ( IEnumerable<string> windowsServicesNames , string hostName )
        {
            return WindowsServiceControlManager.StopServices ( windowsServicesNames , hostName );
        }

        public override ServiceInfoDictionary WSCMStopServices ( ServiceInfoDictionary serviceInfoDictionary )
        {
            return WindowsServiceControlManager.StopServices ( serviceInfoDictionary );
        }

        public override ServiceStatus WSCMStopService ( string windowsServiceName , string hostName )
        {
            return WindowsServiceControlManager.StopService ( windowsServiceName , hostName );
        }

        /// <summary>
        /// The status queries mirror the start and stop overloads: by name, optionally with a host
        /// name.
        /// </summary>
        public override ServiceStatus WSCMGetServiceStatus ( string windowsServiceName )
        {
            return WindowsServiceControlManager.GetServiceStatus ( windowsServiceName );
        }

        public override ServiceStatus WSCMGetServiceStatus ( string windowsServiceName , string hostName )
        {
            return WindowsServiceControlManager.GetServiceStatus ( windowsServiceName , hostName );
        }

        public override ServiceInfoDictionary WSCMGetServicesInfo ( IEnumerable<string> windowsServicesNames )
        {
            return WindowsServiceControlManager.GetServicesInfo ( windowsServicesNames );
        }

        public override ServiceInfoDictionary WSCMGetServicesInfo ( IEnumerable<string> windowsServicesNames , string hostName )
        {
            return WindowsServiceControlManager.GetServicesInfo ( windowsServicesNames , hostName );
        }

        /// <summary>
        /// The single-name GetServicesInfo overloads still return a dictionary, as
        /// ServicesManager's multi-service queries do.
        /// </summary>
        public override ServiceInfoDictionary WSCMGetServicesInfo ( string windowsServicesName )
        {
            return WindowsServiceControlManager.GetServicesInfo ( windowsServicesName );
        }

        public override ServiceInfoDictionary WSCMGetServicesInfo ( string windowsServiceName , string hostName )
        {
            return WindowsServiceControlManager.GetServicesInfo ( windowsServiceName , hostName );
        }

        #endregion

        /// <summary>
        /// Remote log consumers are handled by Log directly, independently of ServicesManager and
        /// initialization.
        /// </summary>
        public override void RegisterRemoteConsumer ( RemoteConsumer remoteConsumer )
        {
            Log.RegisterRemoteConsumer ( remoteConsumer );
        }

        public override void UnregisterRemoteConsumer ( RemoteConsumer remoteConsumer )
        {
            Log.UnregisterRemoteConsumer ( remoteConsumer );
        }

        public override void EnableRemotePublishing ( bool enable )
        {
            Log.EnableRemotePublishing ( enable );
        }

        /// <summary>
        /// Reports Log's publishing flag, which EnableRemotePublishing sets.
        /// </summary>
        public override bool IsRemotePublishingEnabled ( )
        {
            return Log.IsRemotePublishingEnabled;
        }

        /// <summary>
        /// Readable by anyone but settable only inside the assembly; nothing else in this class
        /// reads it.
        /// </summary>
        public InstanceCreationStrategyType CreationStrategyType
        {
            get { return _creationStrategyType; }
            internal set { _creationStrategyType = value; }
        }
    }
}
