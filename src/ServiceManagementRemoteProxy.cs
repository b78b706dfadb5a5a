/*
 * Serves remote callers of the service-management component. Nearly every operation obtains a
 * ServiceManagement from ServiceManagementFactory with the caller's SecurityCredentials, forwards
 * the same arguments to the method of the same name, and disposes it in a using block before
 * returning the captured result. The static IsEnabled switch, set and cleared by
 * ServiceManagementServer.Start and Stop, decides whether an instance can be constructed at all. A
 * lazily created RemotingHelper backs Host and Port and supplies the endpoint values that
 * GetInstanceInformation caches. OnDispose drops both cached objects; the other lifecycle hooks do
 * nothing.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;

using TrackIt.Core.Credential;
using TrackIt.Framework.Component;
using TrackIt.Framework.ErrorHandling;
using TrackIt.Utility.Common;
using TrackIt.Utility.Common.Logging;
using System.Diagnostics;

namespace TrackIt.Core.ServiceManagement.ServiceManagementImpl
{
    /// <summary>
    /// Integrated Service Manager Remote Proxy
    /// </summary>
    [DebuggerNonUserCode]
    internal sealed class ServiceManagementRemoteProxy : MarshalByRefObject, IServiceManagementSecureDelegator, IDisposable
    {
        /// <summary>
        /// Static, so one switch covers every proxy in the process; it stays false until the
        /// server's Start sets it and is reset by Stop.
        /// </summary>
        private static bool _isEnabled = false;
        /// <summary>
        /// Created on first read of the RemotingHelper property and set back to null by OnDispose.
        /// </summary>
        private RemotingHelper _remotingHelper;
        /// <summary>
        /// Filled by the first GetInstanceInformation call on this instance and reused until
        /// OnDispose clears it.
        /// </summary>
        private InstanceInformation _instanceInfo;

        /// <summary>
        /// Read only in the constructor, so switching it off blocks new proxies but leaves an
        /// already constructed one working.
        /// </summary>
        public static bool IsEnabled
        {
            get
            {
                return _isEnabled;
            }
            set
            {
                _isEnabled = value;
            }
        }

        /// <summary>
        /// The first read creates the helper; Host, Port, the constructor and
        /// GetInstanceInformation then share that one helper within this proxy.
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
        /// Pure pass-through to the helper; reading or writing it creates the helper if none exists
        /// yet.
        /// </summary>
        public string Host
        {
            get
            {
                return RemotingHelper.RemotingHost;
            }
            set
            {
                RemotingHelper.RemotingHost = value;
            }
        }

        /// <summary>
        /// The same helper value is also written as text into GetInstanceInformation's port field.
        /// </summary>
        public int Port
        {
            get
            {
                return RemotingHelper.RemotingPort;
            }
            set
            {
                RemotingHelper.RemotingPort = value;
            }
        }
        /// <summary>
        /// Constructor
        /// </summary>
        public ServiceManagementRemoteProxy()
        {
            // Construction fails unless the server has enabled proxies. The SocketException is
            // built from RemotingHelper.RemotingPort, which also creates this instance's helper.
            if (!IsEnabled)
            {
                throw new SocketException(RemotingHelper.RemotingPort);
            }
        }
        /// <summary>
        /// Get instance info for this TrackIt Service
        /// </summary>
        public InstanceInformation GetInstanceInformation()
        {
            // Built only on the first call. Under the SingleCall registration in
            // ServiceManagementServer.Start, each remote call gets a fresh proxy, so the cache
            // lasts no longer than that call.
            if (_instanceInfo == null)
            {
                // Only the implementation class name and assembly version come from the factory's
                // instance information; the other fields describe this proxy's own remoting
                // endpoint.
                InstanceInformation serviceInstanceInformation = ServiceManagementFactory.GetInstanceInformation();
                // Context is fixed to "N/A", the instance type to Registered and the host to this
                // machine's name. The port is stored as text, so for example 8080 becomes "8080".
                _instanceInfo = new InstanceInformation(
                        "N/A",                                 // context
                        "ServiceManagement",                   // service name
                        "Service",                             // component type
                        RemotingHelper.GetLocalURI(),          // local URI
                        Environment.MachineName,                            // host
                        RemotingHelper.RemotingPort.ToString(),// port
                        RemotingHelper.RemotingRegistrationName, // uniqueObjectPath
                        serviceInstanceInformation.ImplementationClassName, // class
                        ComponentInstanceType.Registered.ToString(), // instance type
                        serviceInstanceInformation.ImplementationAssemblyVersion); // version
            }
            return _instanceInfo;
        }

        #region IServiceManagementRemoteProxy Members
        /// <summary>
        /// Passes null credentials, unlike the forwarding methods below. The value is returned from
        /// inside the using block, which still disposes the ServiceManagement afterwards.
        /// </summary>
        public bool IsRunning
        {
            get
            {
                using (ServiceManagement serviceManagement = ServiceManagementFactory.GetInstance((SecurityCredentials)null))
                {
                    return serviceManagement.IsRunning;
                }
            }
        }

        /// <summary>
        /// Every forwarding method below disposes its ServiceManagement through using, whether the
        /// service call returns or throws. Here the initial 0 is always overwritten on success; on
        /// failure the exception propagates instead of 0 being returned.
        /// </summary>
        public int RequestAuditMergeAssets(SecurityCredentials credentials, IList<int> assetIds, bool trackProgress)
        {
            int requestId = 0;

            using (ServiceManagement serviceManagement = ServiceManagementFactory.GetInstance(credentials))
            {
                requestId = serviceManagement.RequestAuditMergeAssets(assetIds, trackProgress);
            }

            return requestId;
        }

        /// <summary>
        /// The list of baseline files is forwarded exactly as given, null or empty included; no
        /// checks happen in the proxy.
        /// </summary>
        public RequestProgress RequestDeleteAuditBaseLines(SecurityCredentials credentials, IList<string> baseLineFilesToDelete)
        {
            RequestProgress progress;

            using (ServiceManagement serviceManagement = ServiceManagementFactory.GetInstance(credentials))
            {
                progress = serviceManagement.RequestDeleteAuditBaseLines(baseLineFilesToDelete);
            }
            return progress;
        }

        /// <summary>
        /// trackProgress is forwarded unchanged. The request id comes back from the service and is
        /// returned only after the ServiceManagement has been disposed.
        /// </summary>
        public int RequestDiscoverAssets(SecurityCredentials credentials, bool trackProgress)
        {
            int requestId = 0;
            using (ServiceManagement serviceManagement = ServiceManagementFactory.GetInstance(credentials))
            {
                requestId = serviceManagement.RequestDiscoverAssets(trackProgress);
            }

            return requestId;
        }
        /// <summary>
        /// Same shape as RequestDiscoverAssets: the id is copied out inside the using block, and
        /// the initial 0 survives only if no assignment happens.
        /// </summary>
        public int RequestMerge(SecurityCredentials credentials, bool trackProgress)
        {
            int requestId = 0;
            using (ServiceManagement serviceManagement = ServiceManagementFactory.GetInstance(credentials))
            {
                requestId = serviceManagement.RequestMerge(trackProgress);
            }

            return requestId;
        }

        /// <summary>
        /// Returns nothing. An exception from the service still reaches the caller, after disposal
        /// has run.
        /// </summary>
        public void CancelMergeRequest(SecurityCredentials credentials)
        {
            using (ServiceManagement serviceManagement = ServiceManagementFactory.GetInstance(credentials))
            {
                serviceManagement.CancelMergeRequest();
            }
        }

        /// <summary>
        /// Same pattern as CancelMergeRequest, forwarding to the service's CancelReceiveRequest.
        /// </summary>
        public void CancelReceiveRequest(SecurityCredentials credentials)
        {
            using (ServiceManagement serviceManagement = ServiceManagementFactory.GetInstance(credentials))
            {
                serviceManagement.CancelReceiveRequest();
            }
        }

        /// <summary>
        /// The flag is copied into a local so the value is still available after the
        /// ServiceManagement is disposed.
        /// </summary>
        public bool IsMAPIStayConnectedEnabled(SecurityCredentials credentials)
        {
            bool isMAPIStayConnectedEnabled;
            using (ServiceManagement serviceManagement = ServiceManagementFactory.GetInstance(credentials))
            {
                isMAPIStayConnectedEnabled = serviceManagement.IsMAPIStayConnectedEnabled();
            }

            return isMAPIStayConnectedEnabled;
        }

        /// <summary>
        /// Uses the caller's credentials, whereas the IsRunning property passes null.
        /// </summary>
        public bool IsReceiveRunning(SecurityCredentials credentials)
        {
            bool isRunning;
            using (ServiceManagement serviceManagement = ServiceManagementFactory.GetInstance(credentials))
            {
                isRunning = serviceManagement.IsReceiveRunning();
            }

            return isRunning;
        }
        /// <summary>
        /// The id is forwarded without checks. The proxy keeps no record of issued ids, so any int,
        /// including 0, reaches the service.
        /// </summary>
        public void RequestStopProgressTracking(SecurityCredentials credentials, int requestId)
        {
            using (ServiceManagement serviceManagement = ServiceManagementFactory.GetInstance(credentials))
            {
                serviceManagement.RequestStopProgressTracking(requestId);
            }
        }
        /// <summary>
        /// Like RequestStopProgressTracking, this forwards only the id; the two differ solely in
        /// which service method they call.
        /// </summary>
        public void RequestStopRequest(SecurityCredentials credentials, int requestId)
        {
            using (ServiceManagement serviceManagement = ServiceManagementFactory.GetInstance(credentials))
            {
                serviceManagement.RequestStopRequest(requestId);
            }
        }

        /// <summary>
        /// Each progress query opens and disposes its own ServiceManagement, so repeated polling
        /// repeats the factory call each time.
        /// </summary>
        public AuditRequestProgress RequestAuditProgress(SecurityCredentials credentials, int auditRequestId)
        {
            AuditRequestProgress auditRequestProgress;
            using (ServiceManagement serviceManagement = ServiceManagementFactory.GetInstance(credentials))
            {
                auditRequestProgress = serviceManagement.RequestAuditProgress(auditRequestId);
            }
            return auditRequestProgress;
        }
        /// <summary>
        /// Same per-call pattern as RequestAuditProgress, with the asset discovery request id.
        /// </summary>
        public AssetDiscoveryRequestProgress RequestAssetDiscoveryProgress(SecurityCredentials credentials, int assetDiscoveryRequestId)
        {
            AssetDiscoveryRequestProgress requestProgress;
            using (ServiceManagement serviceManagement = ServiceManagementFactory.GetInstance(credentials))
            {
                requestProgress = serviceManagement.RequestAssetDiscoveryProgress(assetDiscoveryRequestId);
            }
            return requestProgress;
        }
        /// <summary>
        /// Same per-call pattern, returning the service's MergeRequestProgress unchanged.
        /// </summary>
        public MergeRequestProgress RequestMergeProgress(SecurityCredentials credentials, int mergeRequestId)
        {
            MergeRequestProgress requestProgress;
            using (ServiceManagement serviceManagement = ServiceManagementFactory.GetInstance(credentials))
            {
                requestProgress = serviceManagement.RequestMergeProgress(mergeRequestId);
            }

            return requestProgress;
        }

        /// <summary>
        /// Takes only credentials and returns the id assigned by the service.
        /// </summary>
        public int RequestEmailReceive(SecurityCredentials credentials)
        {
            int requestId;
            using (ServiceManagement serviceManagement = ServiceManagementFactory.GetInstance(credentials))
            {
                requestId = serviceManagement.RequestEmailReceive();
            }
            return requestId;
        }

        #region Service Management

        /// <summary>
        /// The service-wide start, stop and restart operations each return the service's
        /// ServiceInfoDictionary as is.
        /// </summary>
        public ServiceInfoDictionary ServicesStart(SecurityCredentials credentials)
        {
            ServiceInfoDictionary results;
            using (ServiceManagement serviceManagement = ServiceManagementFactory.GetInstance(credentials))
            {
                results = serviceManagement.ServicesStart();
            }

            return results;
        }

        /// <summary>
        /// Same shape as ServicesStart, forwarding to ServicesStop.
        /// </summary>
        public ServiceInfoDictionary ServicesStop(SecurityCredentials credentials)
        {
            ServiceInfoDictionary results;
            using (ServiceManagement serviceManagement = ServiceManagementFactory.GetInstance(credentials))
            {
                results = serviceManagement.ServicesStop();
            }

            return results;
        }

        /// <summary>
        /// Same shape as ServicesStart, forwarding to ServicesRestart.
        /// </summary>
        public ServiceInfoDictionary ServicesRestart(SecurityCredentials credentials)
        {
            ServiceInfoDictionary results;
            using (ServiceManagement serviceManagement = ServiceManagementFactory.GetInstance(credentials))
            {
                results = serviceManagement.ServicesRestart();
            }

            return results;
        }

        /// <summary>
        /// The single-service variants take a service name and return one ServiceStatus; the name
        /// is not checked in the proxy.
        /// </summary>
        public ServiceStatus ServiceStart(SecurityCredentials credentials, string serviceName)
        {
            ServiceStatus results;
            using (ServiceManagement serviceManagement = ServiceManagementFactory.GetInstance(credentials))
            {
                results = serviceManagement.ServiceStart(serviceName);
            }

            return results;
        }

        /// <summary>
        /// Single-service stop; the name goes to the service unchanged.
        /// </summary>
        public ServiceStatus ServiceStop(SecurityCredentials credentials, string serviceName)
        {
            ServiceStatus results;
            using (ServiceManagement serviceManagement = ServiceManagementFactory.GetInstance(credentials))
            {
                results = serviceManagement.ServiceStop(serviceName);
            }

            return results;
        }

        /// <summary>
        /// Single-service restart; the name goes to the service unchanged.
        /// </summary>
        public ServiceStatus ServiceRestart(SecurityCredentials credentials, string serviceName)
        {
            ServiceStatus results;
            using (ServiceManagement serviceManagement = ServiceManagementFactory.GetInstance(credentials))
            {
                results = serviceManagement.ServiceRestart(serviceName);
            }

            return results;
        }

        /// <summary>
        /// Returns the dictionary for all services, whereas GetServiceInfo below returns one entry
        /// by name.
        /// </summary>
        public ServiceInfoDictionary GetServicesInfos(SecurityCredentials credentials)
        {
            ServiceInfoDictionary results;
            using (ServiceManagement serviceManagement = ServiceManagementFactory.GetInstance(credentials))
            {
                results = serviceManagement.GetServicesInfos();
            }

            return results;
        }

        /// <summary>
        /// A single-name lookup; how an unknown name is handled is left to the service.
        /// </summary>
        public ServiceInfo GetServiceInfo(SecurityCredentials credentials, string serviceName)
        {
            ServiceInfo results;
            using (ServiceManagement serviceManagement = ServiceManagementFactory.GetInstance(credentials))
            {
                results = serviceManagement.GetServiceInfo(serviceName);
            }

            return results;
        }

        /// <summary>
        /// Returns statuses for all services in one dictionary, the bulk counterpart of
        /// GetServiceStatus.
        /// </summary>
        public ServiceStatusDictionary GetServicesStatus(SecurityCredentials credentials)
        {
            ServiceStatusDictionary results;
            using (ServiceManagement serviceManagement = ServiceManagementFactory.GetInstance(credentials))
            {
                results = serviceManagement.GetServicesStatus();
            }

            return results;
        }

        /// <summary>
        /// Single-name status query forwarded unchanged.
        /// </summary>
        public ServiceStatus GetServiceStatus(SecurityCredentials credentials, string serviceName)
        {
            ServiceStatus results;
            using (ServiceManagement serviceManagement = ServiceManagementFactory.GetInstance(credentials))
            {
                results = serviceManagement.GetServiceStatus(serviceName);
            }

            return results;
        }

        /// <summary>
        /// Returns the service's StatusValueCollection for the named service.
        /// </summary>
        public StatusValueCollection GetServiceStatusValues(SecurityCredentials credentials, string serviceName)
        {
            StatusValueCollection results;
            using (ServiceManagement serviceManagement = ServiceManagementFactory.GetInstance(credentials))
            {
                results = serviceManagement.GetServiceStatusValues(serviceName);
            }

            return results;
        }

        /// <summary>
        /// The monitor service name is forwarded unchanged, and the end status comes back from the
        /// service.
        /// </summary>
        public MonitorCycleEndStatus ExecuteMonitoringCycle(SecurityCredentials credentials, string monitorServiceName)
        {
            MonitorCycleEndStatus results;
            using (ServiceManagement serviceManagement = ServiceManagementFactory.GetInstance(credentials))
            {
                results = serviceManagement.ExecuteMonitoringCycle(monitorServiceName);
            }
            return results;
        }

        /// <summary>
        /// Separate forward to BeginMonitoringCycle; the proxy keeps no state linking it to later
        /// cycle calls.
        /// </summary>
        public MonitorCycleBeginStatus BeginMonitoringCycle(SecurityCredentials credentials, string monitorServiceName)
        {
            MonitorCycleBeginStatus results;
            using (ServiceManagement serviceManagement = ServiceManagementFactory.GetInstance(credentials))
            {
                results = serviceManagement.BeginMonitoringCycle(monitorServiceName);
            }
            return results;
        }

        /// <summary>
        /// Each check obtains a new ServiceManagement, so any cycle state lives in the service, not
        /// in this proxy.
        /// </summary>
        public bool IsNonBlockingMonitoringCycleExecuting(SecurityCredentials credentials, string monitorServiceName)
        {
            bool results;
            using (ServiceManagement serviceManagement = ServiceManagementFactory.GetInstance(credentials))
            {
                results = serviceManagement.IsNonBlockingMonitoringCycleExecuting(monitorServiceName);
            }

            return results;
        }

        /// <summary>
        /// Parameters and result are both typed object, so whatever the service returns goes back
        /// to the caller unchanged.
        /// </summary>
        public object VerifyMonitorConfiguration(SecurityCredentials credentials, string monitorServiceName, object configurationParameters)
        {
            object results;
            using (ServiceManagement serviceManagement = ServiceManagementFactory.GetInstance(credentials))
            {
                results = serviceManagement.VerifyMonitorConfiguration(monitorServiceName, configurationParameters);
            }

            return results;
        }

        #endregion

        #region Windows Service Control Manager
        /// <summary>
        /// The WSCM overloads come in pairs that differ only by a trailing hostName. The proxy
        /// forwards whichever overload was called and leaves host selection to the service.
        /// </summary>
        public ServiceInfoDictionary WSCMRestartServices(SecurityCredentials credentials)
        {
            ServiceInfoDictionary results;
            using (ServiceManagement serviceManagement = ServiceManagementFactory.GetInstance(credentials))
            {
                results = serviceManagement.WSCMRestartServices();
            }

            return results;
        }

        /// <summary>
        /// Host-qualified variant of the overload above.
        /// </summary>
        public ServiceInfoDictionary WSCMRestartServices(SecurityCredentials credentials, string hostName)
        {
            ServiceInfoDictionary results;
            using (ServiceManagement serviceManagement = ServiceManagementFactory.GetInstance(credentials))
            {
                results = serviceManagement.WSCMRestartServices(hostName);
            }

            return results;
        }

        /// <summary>
        /// Restarts the services named in the sequence; the sequence is passed on without being
        /// enumerated here.
        /// </summary>
        public ServiceInfoDictionary WSCMRestartServices(SecurityCredentials credentials, IEnumerable<string> windowsServicesNames)
        {
            ServiceInfoDictionary results;
            using (ServiceManagement serviceManagement = ServiceManagementFactory.GetInstance(credentials))
            {
                results = serviceManagement.WSCMRestartServices(windowsServicesNames);
            }

            return results;
        }

        /// <summary>
        /// Same as the sequence overload, with an added host name.
        /// </summary>
        public ServiceInfoDictionary WSCMRestartServices(SecurityCredentials credentials, IEnumerable<string> windowsServicesNames, string hostName)
        {
            ServiceInfoDictionary results;
            using (ServiceManagement serviceManagement = ServiceManagementFactory.GetInstance(credentials))
            {
                results = serviceManagement.WSCMRestartServices(windowsServicesNames, hostName);
            }

            return results;
        }

        /// <summary>
        /// Accepts a ServiceInfoDictionary, the type the other WSCM overloads return, and forwards
        /// it unchanged.
        /// </summary>
        public ServiceInfoDictionary WSCMRestartServices(SecurityCredentials credentials, ServiceInfoDictionary serviceInfoDictionary)
        {
            ServiceInfoDictionary results;
            using (ServiceManagement serviceManagement = ServiceManagementFactory.GetInstance(credentials))
            {
                results = serviceManagement.WSCMRestartServices(serviceInfoDictionary);
            }

            return results;
        }

        /// <summary>
        /// Single Windows service restart, returning one ServiceStatus.
        /// </summary>
        public ServiceStatus WSCMRestartService(SecurityCredentials credentials, string windowsServiceName)
        {
            ServiceStatus results;
            using (ServiceManagement serviceManagement = ServiceManagementFactory.GetInstance(credentials))
            {
                results = serviceManagement.WSCMRestartService(windowsServiceName);
            }

            return results;
        }

        /// <summary>
        /// Host-qualified variant of the single-service restart.
        /// </summary>
        public ServiceStatus WSCMRestartService(SecurityCredentials credentials, string windowsServiceName, string hostName)
        {
            ServiceStatus results;
            using (ServiceManagement serviceManagement = ServiceManagementFactory.GetInstance(credentials))
            {
                results = serviceManagement.WSCMRestartService(windowsServiceName, hostName);
            }

            return results;
        }

        /// <summary>
        /// Single Windows service start; the name is not checked here.
        /// </summary>
        public ServiceStatus WSCMStartService(SecurityCredentials credentials, string windowsServiceName)
        {
            ServiceStatus results;
            using (ServiceManagement serviceManagement = ServiceManagementFactory.GetInstance(credentials))
            {
                results = serviceManagement.WSCMStartService(windowsServiceName);
            }

            return results;
        }

        /// <summary>
        /// Start for a sequence of names, returning a dictionary of results.
        /// </summary>
        public ServiceInfoDictionary WSCMStartServices(SecurityCredentials credentials, IEnumerable<string> windowsServicesNames)
        {
            ServiceInfoDictionary results;
            using (ServiceManagement serviceManagement = ServiceManagementFactory.GetInstance(credentials))
            {
                results = serviceManagement.WSCMStartServices(windowsServicesNames);
            }

            return results;
        }

        /// <summary>
        /// Sequence start with a host name.
        /// </summary>
        public ServiceInfoDictionary WSCMStartServices(SecurityCredentials credentials, IEnumerable<string> windowsServicesNames, string hostName)
        {
            ServiceInfoDictionary results;
            using (ServiceManagement serviceManagement = ServiceManagementFactory.GetInstance(credentials))
            {
                results = serviceManagement.WSCMStartServices(windowsServicesNames, hostName);
            }

            return results;
        }

        /// <summary>
        /// Start driven by a ServiceInfoDictionary forwarded unchanged.
        /// </summary>
        public ServiceInfoDictionary WSCMStartServices(SecurityCredentials credentials, ServiceInfoDictionary serviceInfoDictionary)
        {
            ServiceInfoDictionary results;
            using (ServiceManagement serviceManagement = ServiceManagementFactory.GetInstance(credentials))
            {
                results = serviceManagement.WSCMStartServices(serviceInfoDictionary);
            }

            return results;
        }

        /// <summary>
        /// Host-qualified single-service start.
        /// </summary>
        public ServiceStatus WSCMStartService(SecurityCredentials credentials, string windowsServiceName, string hostName)
        {
            ServiceStatus results;
            using (ServiceManagement serviceManagement = ServiceManagementFactory.GetInstance(credentials))
            {
                results = serviceManagement.WSCMStartService(windowsServiceName, hostName);
            }

            return results;
        }

        /// <summary>
        /// Single Windows service stop.
        /// </summary>
        public ServiceStatus WSCMStopService(SecurityCredentials credentials, string windowsServiceName)
        {
            ServiceStatus results;
            using (ServiceManagement serviceManagement = ServiceManagementFactory.GetInstance(credentials))
            {
                results = serviceManagement.WSCMStopService(windowsServiceName);
            }

            return results;
        }

        /// <summary>
        /// Stop for a sequence of names.
        /// </summary>
        public ServiceInfoDictionary WSCMStopServices(SecurityCredentials credentials, IEnumerable<string> windowsServicesNames)
        {
            ServiceInfoDictionary results;
            using (ServiceManagement serviceManagement = ServiceManagementFactory.GetInstance(credentials))
            {
                results = serviceManagement.WSCMStopServices(windowsServicesNames);
            }

            return results;
        }

        /// <summary>
        /// Sequence stop with a host name.
        /// </summary>
        public ServiceInfoDictionary WSCMStopServices(SecurityCredentials credentials, IEnumerable<string> windowsServicesNames, string hostName)
        {
            ServiceInfoDictionary results;
            using (ServiceManagement serviceManagement = ServiceManagementFactory.GetInstance(credentials))
            {
                results = serviceManagement.WSCMStopServices(windowsServicesNames, hostName);
            }

            return results;
        }

        /// <summary>
        /// Stop driven by a ServiceInfoDictionary.
        /// </summary>
        public ServiceInfoDictionary WSCMStopServices(SecurityCredentials credentials, ServiceInfoDictionary serviceInfoDictionary)
        {
            ServiceInfoDictionary results;
            using (ServiceManagement serviceManagement = ServiceManagementFactory.GetInstance(credentials))
            {
                results = serviceManagement.WSCMStopServices(serviceInfoDictionary);
            }

            return results;
        }

        /// <summary>
        /// Host-qualified single-service stop.
        /// </summary>
        public ServiceStatus WSCMStopService(SecurityCredentials credentials, string windowsServiceName, string hostName)
        {
            ServiceStatus results;
            using (ServiceManagement serviceManagement = ServiceManagementFactory.GetInstance(credentials))
            {
                results = serviceManagement.WSCMStopService(windowsServiceName, hostName);
            }

            return results;
        }

        /// <summary>
        /// Status query for one Windows service.
        /// </summary>
        public ServiceStatus WSCMGetServiceStatus(SecurityCredentials credentials, string windowsServiceName)
        {
            ServiceStatus results;
            using (ServiceManagement serviceManagement = ServiceManagementFactory.GetInstance(credentials))
            {
                results = serviceManagement.WSCMGetServiceStatus(windowsServiceName);
            }

            return results;
        }

        /// <summary>
        /// Host-qualified status query.
        /// </summary>
        public ServiceStatus WSCMGetServiceStatus(SecurityCredentials credentials, string windowsServiceName, string hostName)
        {
            ServiceStatus results;
            using (ServiceManagement serviceManagement = ServiceManagementFactory.GetInstance(credentials))
            {
                results = serviceManagement.WSCMGetServiceStatus(windowsServiceName, hostName);
            }

            return results;
        }

        /// <summary>
        /// Info query for a sequence of names, returned as a dictionary.
        /// </summary>
        public ServiceInfoDictionary WSCMGetServicesInfo(SecurityCredentials credentials, IEnumerable<string> windowsServicesNames)
        {
            ServiceInfoDictionary results;
            using (ServiceManagement serviceManagement = ServiceManagementFactory.GetInstance(credentials))
            {
                results = serviceManagement.WSCMGetServicesInfo(windowsServicesNames);
            }

            return results;
        }

        /// <summary>
        /// Sequence info query with a host name.
        /// </summary>
        public ServiceInfoDictionary WSCMGetServicesInfo(SecurityCredentials credentials, IEnumerable<string> windowsServicesNames, string hostName)
        {
            ServiceInfoDictionary results;
            using (ServiceManagement serviceManagement = ServiceManagementFactory.GetInstance(credentials))
            {
                results = serviceManagement.WSCMGetServicesInfo(windowsServicesNames, hostName);
            }

            return results;
        }

        /// <summary>
        /// Takes a single name yet returns a dictionary, matching the service method it forwards
        /// to.
        /// </summary>
        public ServiceInfoDictionary WSCMGetServicesInfo(SecurityCredentials credentials, string windowsServicesName)
        {
            ServiceInfoDictionary results;
            using (ServiceManagement serviceManagement = ServiceManagementFactory.GetInstance(credentials))
            {
                results = serviceManagement.WSCMGetServicesInfo(windowsServicesName);
            }

            return results;
        }

        /// <summary>
        /// Host-qualified single-name info query.
        /// </summary>
        public ServiceInfoDictionary WSCMGetServicesInfo(SecurityCredentials credentials, string windowsServiceName, string hostName)
        {
            ServiceInfoDictionary results;
            using (ServiceManagement serviceManagement = ServiceManagementFactory.GetInstance(credentials))
            {
                results = serviceManagement.WSCMGetServicesInfo(windowsServiceName, hostName);
            }

            return results;
        }
        #endregion Windows Service Control Manager

        #region Service Logging
        /// <summary>
        /// The logging operations follow the same pattern: open a ServiceManagement with the
        /// caller's credentials, forward, dispose.
        /// </summary>
        public bool IsFilteredLoggingEnabled(SecurityCredentials credentials)
        {
            bool results;
            using (ServiceManagement serviceManagement = ServiceManagementFactory.GetInstance(credentials))
            {
                results = serviceManagement.IsFilteredLoggingEnabled();
            }

            return results;
        }
        /// <summary>
        /// Passes the enable flag through; false is forwarded just like true.
        /// </summary>
        public void EnableFilteredLogging(SecurityCredentials credentials, bool enable)
        {
            using (ServiceManagement serviceManagement = ServiceManagementFactory.GetInstance(credentials))
            {
                serviceManagement.EnableFilteredLogging(enable);
            }
        }
        /// <summary>
        /// Both the level and the enable flag are forwarded unchanged.
        /// </summary>
        public void SetUnfilteredLoggingLevel(SecurityCredentials credentials, LoggingLevel loggingLevel, bool enable)
        {
            using (ServiceManagement serviceManagement = ServiceManagementFactory.GetInstance(credentials))
            {
                serviceManagement.SetUnfilteredLoggingLevel(loggingLevel, enable);
            }
        }
        /// <summary>
        /// Per-service form of SetUnfilteredLoggingLevel, adding the service name.
        /// </summary>
        public void SetServiceLoggingLevel(SecurityCredentials credentials, string serviceName, LoggingLevel loggingLevel, bool enable)
        {
            using (ServiceManagement serviceManagement = ServiceManagementFactory.GetInstance(credentials))
            {
                serviceManagement.SetServiceLoggingLevel(serviceName, loggingLevel, enable);
            }
        }
        /// <summary>
        /// The whole sequence of levels goes to the service in one call instead of one call per
        /// level.
        /// </summary>
        public void SetServiceLoggingLevels(SecurityCredentials credentials, string serviceName, IEnumerable<LoggingLevel> loggingLevels, bool enable)
        {
            using (ServiceManagement serviceManagement = ServiceManagementFactory.GetInstance(credentials))
            {
                serviceManagement.SetServiceLoggingLevels(serviceName, loggingLevels, enable);
            }
        }
        /// <summary>
        /// Takes only credentials; no service name or level is involved.
        /// </summary>
        public void DisableAllServicesLoggingLevels(SecurityCredentials credentials)
        {
            using (ServiceManagement serviceManagement = ServiceManagementFactory.GetInstance(credentials))
            {
                serviceManagement.DisableAllServicesLoggingLevels();
            }
        }
        /// <summary>
        /// Single-service counterpart of DisableAllServicesLoggingLevels.
        /// </summary>
        public void DisableServiceLogging(SecurityCredentials credentials, string serviceName)
        {
            using (ServiceManagement serviceManagement = ServiceManagementFactory.GetInstance(credentials))
            {
                serviceManagement.DisableServiceLogging(serviceName);
            }
        }
        /// <summary>
        /// The log object is copied out inside the using block and returned after disposal.
        /// </summary>
        public ServiceLog GetServiceLog(SecurityCredentials credentials, string serviceName)
        {
            ServiceLog serviceLog;
            using (ServiceManagement serviceManagement = ServiceManagementFactory.GetInstance(credentials))
            {
                serviceLog = serviceManagement.GetServiceLog(serviceName);
            }

            return serviceLog;
        }
        /// <summary>
        /// Returns nothing; any error surfaces as an exception from the service.
        /// </summary>
        public void ResetServiceLog(SecurityCredentials credentials, string serviceName)
        {
            using (ServiceManagement serviceManagement = ServiceManagementFactory.GetInstance(credentials))
            {
                serviceManagement.ResetServiceLog(serviceName);
            }
        }
        /// <summary>
        /// The consumer object is forwarded unchanged; the proxy keeps no list of registrations.
        /// </summary>
        public void RegisterRemoteConsumer(SecurityCredentials credentials, RemoteConsumer remoteConsumer)
        {
            using (ServiceManagement serviceManagement = ServiceManagementFactory.GetInstance(credentials))
            {
                serviceManagement.RegisterRemoteConsumer(remoteConsumer);
            }
        }
        /// <summary>
        /// Mirror of RegisterRemoteConsumer, forwarding the same kind of consumer object.
        /// </summary>
        public void UnregisterRemoteConsumer(SecurityCredentials credentials, RemoteConsumer remoteConsumer)
        {
            using (ServiceManagement serviceManagement = ServiceManagementFactory.GetInstance(credentials))
            {
                serviceManagement.UnregisterRemoteConsumer(remoteConsumer);
            }
        }
        /// <summary>
        /// Passes the enable flag through to the service.
        /// </summary>
        public void EnableRemotePublishing(SecurityCredentials credentials, bool enable)
        {
            using (ServiceManagement serviceManagement = ServiceManagementFactory.GetInstance(credentials))
            {
                serviceManagement.EnableRemotePublishing(enable);
            }
        }
        /// <summary>
        /// Reads the flag with the caller's credentials and returns it after disposal.
        /// </summary>
        public bool IsRemotePublishingEnabled(SecurityCredentials credentials)
        {
            bool results;
            using (ServiceManagement serviceManagement = ServiceManagementFactory.GetInstance(credentials))
            {
                results = serviceManagement.IsRemotePublishingEnabled();
            }

            return results;
        }
        #endregion Service Logging

        #endregion

        #region IInitializableObject Members

        /// <summary>
        /// Dispose only calls OnDispose. Repeated calls are harmless because OnDispose just sets
        /// two fields to null.
        /// </summary>
        public void Dispose()
        {
            OnDispose();
        }

        /// <summary>
        /// OnInit, OnReinit, OnRegister and OnRelease have empty bodies in this proxy.
        /// </summary>
        public void OnInit(object initData)
        {
        }

        public void OnReinit(object initData)
        {
        }

        public void OnRegister()
        {
        }
        /// <summary>
        /// Only the two cached fields are affected; the static IsEnabled switch is left alone.
        /// </summary>
        public void OnDispose()
        {
            // After this, the next GetInstanceInformation rebuilds the info and the next Host or
            // Port access creates a new helper.
            _instanceInfo = null;
            _remotingHelper = null;
        }

        public void OnRelease()
        {
        }
        #endregion
    }
}
