/*
 * Lists the same operations as ServiceManagement, each with a SecurityCredentials argument placed
 * before its own parameters and with the same return type. The lifecycle and instance members at
 * the end take no credentials. Because one implementation serves it over remoting, every argument
 * and result must cross a process boundary. RequestProgress and its subclasses are marked
 * Serializable.
 */
using System.Collections.Generic;
using TrackIt.Core.Credential;
using TrackIt.Framework.Component;
using TrackIt.Utility.Common;
using TrackIt.Utility.Common.Logging;

namespace TrackIt.Core.ServiceManagement
{
    /// <summary>
    /// What an interceptor delegates to: each operation with the caller's credentials first, and the lifecycle
    /// calls. ServiceManagementSecure serves it in the server process, ServiceManagementRemoteProxy over remoting.
    /// </summary>
    public interface IServiceManagementSecureDelegator
    {
        /// <summary>
        /// RequestAuditMergeAssets, RequestDiscoverAssets, RequestMerge and RequestEmailReceive
        /// return an int. The stop and progress calls below take an int id, and credentials always
        /// come first.
        /// </summary>
        int RequestAuditMergeAssets(SecurityCredentials credentials, IList<int> assetIds, bool trackProgress);
        /// <summary>
        /// Unlike the other requests, this one returns a RequestProgress directly instead of an id.
        /// No progress call exists to poll it later.
        /// </summary>
        RequestProgress RequestDeleteAuditBaseLines(SecurityCredentials credentials, IList<string> baseLineFilesToDelete);
        int RequestDiscoverAssets(SecurityCredentials credentials, bool trackProgress);
        int RequestMerge(SecurityCredentials credentials, bool trackProgress);
        void CancelMergeRequest(SecurityCredentials credentials);
        void CancelReceiveRequest(SecurityCredentials credentials);
        bool IsMAPIStayConnectedEnabled(SecurityCredentials credentials);
        bool IsReceiveRunning(SecurityCredentials credentials);
        /// <summary>
        /// Both take the id as a bare int. The signature does not catch an id that came from a
        /// different kind of request.
        /// </summary>
        void RequestStopProgressTracking(SecurityCredentials credentials, int requestId);
        void RequestStopRequest(SecurityCredentials credentials, int requestId);
        /// <summary>
        /// Each progress call returns its own RequestProgress subclass. MergeRequestProgress adds
        /// the number of files left, the log file and the file being merged; the other two
        /// subclasses add nothing.
        /// </summary>
        AuditRequestProgress RequestAuditProgress(SecurityCredentials credentials, int auditRequestId);
        AssetDiscoveryRequestProgress RequestAssetDiscoveryProgress(SecurityCredentials credentials, int assetDiscoveryRequestId);
        MergeRequestProgress RequestMergeProgress(SecurityCredentials credentials, int mergeRequestId);
        int RequestEmailReceive(SecurityCredentials credentials);
        /// <summary>
        /// Bulk service calls return a ServiceInfoDictionary; single-service calls return a
        /// ServiceStatus.
        /// </summary>
        ServiceInfoDictionary ServicesStart(SecurityCredentials credentials);
        ServiceInfoDictionary ServicesStop(SecurityCredentials credentials);
        ServiceInfoDictionary ServicesRestart(SecurityCredentials credentials);
        ServiceStatus ServiceStart(SecurityCredentials credentials, string serviceName);
        ServiceStatus ServiceStop(SecurityCredentials credentials, string serviceName);
        ServiceStatus ServiceRestart(SecurityCredentials credentials, string serviceName);
        ServiceInfoDictionary GetServicesInfos(SecurityCredentials credentials);
        ServiceInfo GetServiceInfo(SecurityCredentials credentials, string serviceName);
        ServiceStatusDictionary GetServicesStatus(SecurityCredentials credentials);
        ServiceStatus GetServiceStatus(SecurityCredentials credentials, string serviceName);
        StatusValueCollection GetServiceStatusValues(SecurityCredentials credentials, string serviceName);
        /// <summary>
        /// ExecuteMonitoringCycle returns an end status and BeginMonitoringCycle a begin status.
        /// IsNonBlockingMonitoringCycleExecuting reports a bool for the named monitor.
        /// </summary>
        MonitorCycleEndStatus ExecuteMonitoringCycle(SecurityCredentials credentials, string monitorServiceName);
        MonitorCycleBeginStatus BeginMonitoringCycle(SecurityCredentials credentials, string monitorServiceName);
        bool IsNonBlockingMonitoringCycleExecuting(SecurityCredentials credentials, string monitorServiceName);
        /// <summary>
        /// Both configurationParameters and the result are typed object. Over remoting, each must
        /// be serializable or remotable for the call to succeed.
        /// </summary>
        object VerifyMonitorConfiguration(SecurityCredentials credentials, string monitorServiceName, object configurationParameters);
        /// <summary>
        /// Overload resolution uses the parameters that follow credentials, so a single name and a
        /// list of names go to different members.
        /// </summary>
        ServiceInfoDictionary WSCMRestartServices(SecurityCredentials credentials);
        ServiceInfoDictionary WSCMRestartServices(SecurityCredentials credentials, string hostName);
        ServiceInfoDictionary WSCMRestartServices(SecurityCredentials credentials, IEnumerable<string> windowsServicesNames);
        ServiceInfoDictionary WSCMRestartServices(SecurityCredentials credentials, IEnumerable<string> windowsServicesNames, string hostName);
        ServiceInfoDictionary WSCMRestartServices(SecurityCredentials credentials, ServiceInfoDictionary serviceInfoDictionary);
        ServiceStatus WSCMRestartService(SecurityCredentials credentials, string windowsServiceName);
        ServiceStatus WSCMRestartService(SecurityCredentials credentials, string windowsServiceName, string hostName);
        ServiceStatus WSCMStartService(SecurityCredentials credentials, string windowsServiceName);
        ServiceInfoDictionary WSCMStartServices(SecurityCredentials credentials, IEnumerable<string> windowsServicesNames);
        ServiceInfoDictionary WSCMStartServices(SecurityCredentials credentials, IEnumerable<string> windowsServicesNames, string hostName);
        ServiceInfoDictionary WSCMStartServices(SecurityCredentials credentials, ServiceInfoDictionary serviceInfoDictionary);
        ServiceStatus WSCMStartService(SecurityCredentials credentials, string windowsServiceName, string hostName);
        ServiceStatus WSCMStopService(SecurityCredentials credentials, string windowsServiceName);
        ServiceInfoDictionary WSCMStopServices(SecurityCredentials credentials, IEnumerable<string> windowsServicesNames);
        ServiceInfoDictionary WSCMStopServices(SecurityCredentials credentials, IEnumerable<string> windowsServicesNames, string hostName);
        ServiceInfoDictionary WSCMStopServices(SecurityCredentials credentials, ServiceInfoDictionary serviceInfoDictionary);
        ServiceStatus WSCMStopService(SecurityCredentials credentials, string windowsServiceName, string hostName);
        ServiceStatus WSCMGetServiceStatus(SecurityCredentials credentials, string windowsServiceName);
        ServiceStatus WSCMGetServiceStatus(SecurityCredentials credentials, string windowsServiceName, string hostName);
        ServiceInfoDictionary WSCMGetServicesInfo(SecurityCredentials credentials, IEnumerable<string> windowsServicesNames);
        ServiceInfoDictionary WSCMGetServicesInfo(SecurityCredentials credentials, IEnumerable<string> windowsServicesNames, string hostName);
        ServiceInfoDictionary WSCMGetServicesInfo(SecurityCredentials credentials, string windowsServicesName);
        ServiceInfoDictionary WSCMGetServicesInfo(SecurityCredentials credentials, string windowsServiceName, string hostName);
        /// <summary>
        /// Every logging member returns void except IsFilteredLoggingEnabled and GetServiceLog.
        /// </summary>
        bool IsFilteredLoggingEnabled(SecurityCredentials credentials);
        void EnableFilteredLogging(SecurityCredentials credentials, bool enable);
        void SetUnfilteredLoggingLevel(SecurityCredentials credentials, LoggingLevel loggingLevel, bool enable);
        void SetServiceLoggingLevel(SecurityCredentials credentials, string serviceName, LoggingLevel loggingLevel, bool enable);
        void SetServiceLoggingLevels(SecurityCredentials credentials, string serviceName, IEnumerable<LoggingLevel> loggingLevels, bool enable);
        void DisableAllServicesLoggingLevels(SecurityCredentials credentials);
        void DisableServiceLogging(SecurityCredentials credentials, string serviceName);
        ServiceLog GetServiceLog(SecurityCredentials credentials, string serviceName);
        void ResetServiceLog(SecurityCredentials credentials, string serviceName);
        /// <summary>
        /// Over remoting, remoteConsumer is marshaled like any other argument.
        /// </summary>
        void RegisterRemoteConsumer(SecurityCredentials credentials, RemoteConsumer remoteConsumer);
        void UnregisterRemoteConsumer(SecurityCredentials credentials, RemoteConsumer remoteConsumer);
        void EnableRemotePublishing(SecurityCredentials credentials, bool enable);
        bool IsRemotePublishingEnabled(SecurityCredentials credentials);
        /// <summary>
        /// Unlike every operation above, these members take no credentials. Host and Port can be
        /// set through the interface.
        /// </summary>
        InstanceInformation GetInstanceInformation();
        bool IsRunning { get; }
        string Host { get; set; }
        int Port { get; set; }
        /// <summary>
        /// These five lifecycle members have the same names and signatures as ServiceManagement's
        /// abstract ones. initData is an untyped object.
        /// </summary>
        void OnInit(object initData);
        void OnReinit(object initData);
        void OnRegister();
        void OnDispose();
        void OnRelease();
    }
}
