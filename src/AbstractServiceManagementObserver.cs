/*
 * Gives code a place to run around each operation of the component. For every abstract operation
 * of ServiceManagement there is a Pre and a Post hook that take the same parameters. A subclass
 * overrides only the hooks it needs and is held in ServiceManagement's Observer property. Hooks
 * see only arguments: none receives the operation's return value, the credentials or an exception,
 * and every hook returns void, so none can hand a value back to the operation. OnInit, Dispose,
 * IsRunning, Host, Port, GetInstanceInformation and the other lifecycle members have no hooks.
 */
using System.Collections.Generic;
using TrackIt.Framework.Component;
using TrackIt.Utility.Common;
using TrackIt.Utility.Common.Logging;

namespace TrackIt.Core.ServiceManagement
{
    /// <summary>
    /// Hooks that the Local and Remote wrappers call before (Pre) and after (Post) each operation, with its
    /// arguments. Every hook does nothing unless a subclass overrides it.
    /// </summary>
    public abstract class AbstractServiceManagementObserver
    {
        /// <summary>
        /// The hooks do no checking, so a null or empty assetIds reaches an override exactly as
        /// given. Overrides that walk the list must handle both cases.
        /// </summary>
        public virtual void PreRequestAuditMergeAssets(IList<int> assetIds, bool trackProgress) { }
        public virtual void PostRequestAuditMergeAssets(IList<int> assetIds, bool trackProgress) { }
        /// <summary>
        /// Both hooks of this pair get the requested file names. The Post hook does not get a
        /// report of which files were actually deleted.
        /// </summary>
        public virtual void PreRequestDeleteAuditBaseLines(IList<string> baseLineFilesToDelete) { }
        public virtual void PostRequestDeleteAuditBaseLines(IList<string> baseLineFilesToDelete) { }
        /// <summary>
        /// trackProgress is passed on unchanged. The request id that the operation returns is not
        /// given to PostRequestDiscoverAssets, so an observer cannot link this call by id to later
        /// RequestAssetDiscoveryProgress hooks.
        /// </summary>
        public virtual void PreRequestDiscoverAssets(bool trackProgress) { }
        public virtual void PostRequestDiscoverAssets(bool trackProgress) { }
        public virtual void PreRequestMerge(bool trackProgress) { }
        public virtual void PostRequestMerge(bool trackProgress) { }
        /// <summary>
        /// Parameterless pairs such as the cancel calls and the Is... queries only tell an override
        /// that the call happened.
        /// </summary>
        public virtual void PreCancelMergeRequest() { }
        public virtual void PostCancelMergeRequest() { }
        public virtual void PreCancelReceiveRequest() { }
        public virtual void PostCancelReceiveRequest() { }
        /// <summary>
        /// The bool that IsMAPIStayConnectedEnabled or IsReceiveRunning returns is not available to
        /// the Post hook.
        /// </summary>
        public virtual void PreIsMAPIStayConnectedEnabled() { }
        public virtual void PostIsMAPIStayConnectedEnabled() { }
        public virtual void PreIsReceiveRunning() { }
        public virtual void PostIsReceiveRunning() { }
        /// <summary>
        /// requestId here, and the ids in the progress hooks below, are plain ints that the hooks
        /// do not validate.
        /// </summary>
        public virtual void PreRequestStopProgressTracking(int requestId) { }
        public virtual void PostRequestStopProgressTracking(int requestId) { }
        public virtual void PreRequestStopRequest(int requestId) { }
        public virtual void PostRequestStopRequest(int requestId) { }
        /// <summary>
        /// Each progress pair gets only the id it was asked about, not the RequestProgress object
        /// that was returned.
        /// </summary>
        public virtual void PreRequestAuditProgress(int auditRequestId) { }
        public virtual void PostRequestAuditProgress(int auditRequestId) { }
        public virtual void PreRequestAssetDiscoveryProgress(int assetDiscoveryRequestId) { }
        public virtual void PostRequestAssetDiscoveryProgress(int assetDiscoveryRequestId) { }
        public virtual void PreRequestMergeProgress(int mergeRequestId) { }
        public virtual void PostRequestMergeProgress(int mergeRequestId) { }
        public virtual void PreRequestEmailReceive() { }
        public virtual void PostRequestEmailReceive() { }
        /// <summary>
        /// The all-services hooks carry no names. An observer that needs the affected services has
        /// to find them another way.
        /// </summary>
        public virtual void PreServicesStart() { }
        public virtual void PostServicesStart() { }
        public virtual void PreServicesStop() { }
        public virtual void PostServicesStop() { }
        public virtual void PreServicesRestart() { }
        public virtual void PostServicesRestart() { }
        /// <summary>
        /// Per-service pairs receive the serviceName as the caller passed it, including null or an
        /// unknown name.
        /// </summary>
        public virtual void PreServiceStart(string serviceName) { }
        public virtual void PostServiceStart(string serviceName) { }
        public virtual void PreServiceStop(string serviceName) { }
        public virtual void PostServiceStop(string serviceName) { }
        public virtual void PreServiceRestart(string serviceName) { }
        public virtual void PostServiceRestart(string serviceName) { }
        /// <summary>
        /// Query hooks: the Post side gets at most the service name, never the ServiceInfo, status
        /// or status values that were returned.
        /// </summary>
        public virtual void PreGetServicesInfos() { }
        public virtual void PostGetServicesInfos() { }
        public virtual void PreGetServiceInfo(string serviceName) { }
        public virtual void PostGetServiceInfo(string serviceName) { }
        public virtual void PreGetServicesStatus() { }
        public virtual void PostGetServicesStatus() { }
        public virtual void PreGetServiceStatus(string serviceName) { }
        public virtual void PostGetServiceStatus(string serviceName) { }
        public virtual void PreGetServiceStatusValues(string serviceName) { }
        public virtual void PostGetServiceStatusValues(string serviceName) { }
        /// <summary>
        /// ExecuteMonitoringCycle and BeginMonitoringCycle have separate pairs, so an observer that
        /// wants both kinds of cycle must override both.
        /// </summary>
        public virtual void PreExecuteMonitoringCycle(string monitorServiceName) { }
        public virtual void PostExecuteMonitoringCycle(string monitorServiceName) { }
        public virtual void PreBeginMonitoringCycle(string monitorServiceName) { }
        public virtual void PostBeginMonitoringCycle(string monitorServiceName) { }
        public virtual void PreIsNonBlockingMonitoringCycleExecuting(string monitorServiceName) { }
        public virtual void PostIsNonBlockingMonitoringCycleExecuting(string monitorServiceName) { }
        /// <summary>
        /// configurationParameters is typed object, so an override has to cast or inspect it. The
        /// verification result is not passed to the Post hook.
        /// </summary>
        public virtual void PreVerifyMonitorConfiguration(string monitorServiceName, object configurationParameters) { }
        public virtual void PostVerifyMonitorConfiguration(string monitorServiceName, object configurationParameters) { }
        /// <summary>
        /// The WSCM hooks are overloaded exactly like the WSCM operations. C# matches an override
        /// by its signature, so overriding this parameterless pair does not catch the hostName,
        /// name-list or ServiceInfoDictionary overloads.
        /// </summary>
        public virtual void PreWSCMRestartServices() { }
        public virtual void PostWSCMRestartServices() { }
        public virtual void PreWSCMRestartServices(string hostName) { }
        public virtual void PostWSCMRestartServices(string hostName) { }
        public virtual void PreWSCMRestartServices(IEnumerable<string> windowsServicesNames) { }
        public virtual void PostWSCMRestartServices(IEnumerable<string> windowsServicesNames) { }
        /// <summary>
        /// An observer that wants every restart must override all five Pre and all five Post
        /// overloads of WSCMRestartServices.
        /// </summary>
        public virtual void PreWSCMRestartServices(IEnumerable<string> windowsServicesNames, string hostName) { }
        public virtual void PostWSCMRestartServices(IEnumerable<string> windowsServicesNames, string hostName) { }
        /// <summary>
        /// In this overload a ServiceInfoDictionary takes the place of a name list.
        /// </summary>
        public virtual void PreWSCMRestartServices(ServiceInfoDictionary serviceInfoDictionary) { }
        public virtual void PostWSCMRestartServices(ServiceInfoDictionary serviceInfoDictionary) { }
        /// <summary>
        /// Single-service restart pairs, one without a host name and one with a host name.
        /// </summary>
        public virtual void PreWSCMRestartService(string windowsServiceName) { }
        public virtual void PostWSCMRestartService(string windowsServiceName) { }
        public virtual void PreWSCMRestartService(string windowsServiceName, string hostName) { }
        public virtual void PostWSCMRestartService(string windowsServiceName, string hostName) { }
        /// <summary>
        /// The start overload that also takes hostName is declared further down, after the
        /// multi-service overloads. It still needs its own override.
        /// </summary>
        public virtual void PreWSCMStartService(string windowsServiceName) { }
        public virtual void PostWSCMStartService(string windowsServiceName) { }
        public virtual void PreWSCMStartServices(IEnumerable<string> windowsServicesNames) { }
        public virtual void PostWSCMStartServices(IEnumerable<string> windowsServicesNames) { }
        public virtual void PreWSCMStartServices(IEnumerable<string> windowsServicesNames, string hostName) { }
        public virtual void PostWSCMStartServices(IEnumerable<string> windowsServicesNames, string hostName) { }
        public virtual void PreWSCMStartServices(ServiceInfoDictionary serviceInfoDictionary) { }
        public virtual void PostWSCMStartServices(ServiceInfoDictionary serviceInfoDictionary) { }
        public virtual void PreWSCMStartService(string windowsServiceName, string hostName) { }
        public virtual void PostWSCMStartService(string windowsServiceName, string hostName) { }
        /// <summary>
        /// As with start, the stop overload that also takes hostName is declared after the
        /// multi-service stop overloads.
        /// </summary>
        public virtual void PreWSCMStopService(string windowsServiceName) { }
        public virtual void PostWSCMStopService(string windowsServiceName) { }
        public virtual void PreWSCMStopServices(IEnumerable<string> windowsServicesNames) { }
        public virtual void PostWSCMStopServices(IEnumerable<string> windowsServicesNames) { }
        public virtual void PreWSCMStopServices(IEnumerable<string> windowsServicesNames, string hostName) { }
        public virtual void PostWSCMStopServices(IEnumerable<string> windowsServicesNames, string hostName) { }
        public virtual void PreWSCMStopServices(ServiceInfoDictionary serviceInfoDictionary) { }
        public virtual void PostWSCMStopServices(ServiceInfoDictionary serviceInfoDictionary) { }
        public virtual void PreWSCMStopService(string windowsServiceName, string hostName) { }
        public virtual void PostWSCMStopService(string windowsServiceName, string hostName) { }
        /// <summary>
        /// Status hooks for one service, with or without hostName. The ServiceStatus that was
        /// returned is not passed on.
        /// </summary>
        public virtual void PreWSCMGetServiceStatus(string windowsServiceName) { }
        public virtual void PostWSCMGetServiceStatus(string windowsServiceName) { }
        public virtual void PreWSCMGetServiceStatus(string windowsServiceName, string hostName) { }
        public virtual void PostWSCMGetServiceStatus(string windowsServiceName, string hostName) { }
        /// <summary>
        /// WSCMGetServicesInfo has two string overloads as well as the list overloads. A call made
        /// with one name reaches the string pair, not the IEnumerable pair.
        /// </summary>
        public virtual void PreWSCMGetServicesInfo(IEnumerable<string> windowsServicesNames) { }
        public virtual void PostWSCMGetServicesInfo(IEnumerable<string> windowsServicesNames) { }
        public virtual void PreWSCMGetServicesInfo(IEnumerable<string> windowsServicesNames, string hostName) { }
        public virtual void PostWSCMGetServicesInfo(IEnumerable<string> windowsServicesNames, string hostName) { }
        public virtual void PreWSCMGetServicesInfo(string windowsServicesName) { }
        public virtual void PostWSCMGetServicesInfo(string windowsServicesName) { }
        public virtual void PreWSCMGetServicesInfo(string windowsServiceName, string hostName) { }
        public virtual void PostWSCMGetServicesInfo(string windowsServiceName, string hostName) { }
        /// <summary>
        /// Logging-control hooks: enable, loggingLevel and loggingLevels are passed as given. An
        /// override therefore sees the change that was requested, not the logging state that
        /// results.
        /// </summary>
        public virtual void PreIsFilteredLoggingEnabled() { }
        public virtual void PostIsFilteredLoggingEnabled() { }
        public virtual void PreEnableFilteredLogging(bool enable) { }
        public virtual void PostEnableFilteredLogging(bool enable) { }
        public virtual void PreSetUnfilteredLoggingLevel(LoggingLevel loggingLevel, bool enable) { }
        public virtual void PostSetUnfilteredLoggingLevel(LoggingLevel loggingLevel, bool enable) { }
        public virtual void PreSetServiceLoggingLevel(string serviceName, LoggingLevel loggingLevel, bool enable) { }
        public virtual void PostSetServiceLoggingLevel(string serviceName, LoggingLevel loggingLevel, bool enable) { }
        /// <summary>
        /// loggingLevels is an IEnumerable. An override that enumerates it walks the sequence
        /// before the operation does, which matters if the sequence can be read only once.
        /// </summary>
        public virtual void PreSetServiceLoggingLevels(string serviceName, IEnumerable<LoggingLevel> loggingLevels, bool enable) { }
        public virtual void PostSetServiceLoggingLevels(string serviceName, IEnumerable<LoggingLevel> loggingLevels, bool enable) { }
        public virtual void PreDisableAllServicesLoggingLevels() { }
        public virtual void PostDisableAllServicesLoggingLevels() { }
        public virtual void PreDisableServiceLogging(string serviceName) { }
        public virtual void PostDisableServiceLogging(string serviceName) { }
        /// <summary>
        /// PostGetServiceLog gets the service name but not the ServiceLog that was read.
        /// </summary>
        public virtual void PreGetServiceLog(string serviceName) { }
        public virtual void PostGetServiceLog(string serviceName) { }
        public virtual void PreResetServiceLog(string serviceName) { }
        public virtual void PostResetServiceLog(string serviceName) { }
        /// <summary>
        /// The RemoteConsumer hooks receive the consumer object itself. Register and unregister are
        /// separate pairs.
        /// </summary>
        public virtual void PreRegisterRemoteConsumer(RemoteConsumer remoteConsumer) { }
        public virtual void PostRegisterRemoteConsumer(RemoteConsumer remoteConsumer) { }
        public virtual void PreUnregisterRemoteConsumer(RemoteConsumer remoteConsumer) { }
        public virtual void PostUnregisterRemoteConsumer(RemoteConsumer remoteConsumer) { }
        /// <summary>
        /// The Post hook of the query does not receive the bool it returned.
        /// </summary>
        public virtual void PreEnableRemotePublishing(bool enable) { }
        public virtual void PostEnableRemotePublishing(bool enable) { }
        public virtual void PreIsRemotePublishingEnabled() { }
        public virtual void PostIsRemotePublishingEnabled() { }
    }
}
