/*
 * Declares the abstract shape that the component's implementations share: the observer, the
 * lifecycle members and every operation, none of which takes credentials. The nested static
 * ConfigurationManager loads the deployment settings and the plug-in request monitor's settings on
 * first access, then keeps both in static fields.
 */
using System;
using System.Collections.Generic;
using TrackIt.Core.Configuration;
using TrackIt.Framework.Component;
using TrackIt.Utility.Common;
using TrackIt.Utility.Common.Logging;

namespace TrackIt.Core.ServiceManagement
{
    /// <summary>
    /// The ServiceManagement component: every operation the Local and Remote wrappers, the interceptor and the
    /// implementation offer, and the component's settings.
    /// </summary>
    public abstract class ServiceManagement : IDisposable
    {
        /// <summary>
        /// Category of every entry the component logs.
        /// </summary>
        public static LoggingCategory ServiceLoggingCategory = new LoggingCategory("ServiceManagement");

        /// <summary>
        /// The Observer can be set, so an AbstractServiceManagementObserver can be attached whose
        /// Pre/Post hooks mirror the operations below.
        /// </summary>
        public abstract AbstractServiceManagementObserver Observer { get; set; }
        public abstract string Host { get; set; }
        public abstract int Port { get; set; }
        /// <summary>
        /// IsRunning is read-only, while Host and Port can be set.
        /// </summary>
        public abstract bool IsRunning { get; }
        public abstract InstanceInformation GetInstanceInformation();
        /// <summary>
        /// Dispose is abstract alongside OnDispose and OnRelease, so what each one releases is left
        /// to the subclass.
        /// </summary>
        public abstract void Dispose();
        /// <summary>
        /// These lifecycle members have the same signatures on IServiceManagementSecureDelegator.
        /// </summary>
        public abstract void OnInit(object initData);
        public abstract void OnReinit(object initData);
        public abstract void OnRegister();
        public abstract void OnDispose();
        public abstract void OnRelease();

        /// <summary>
        /// Each operation here has a twin on IServiceManagementSecureDelegator with
        /// SecurityCredentials first and the same return type. Each also has a Pre/Post hook pair
        /// on the observer.
        /// </summary>
        public abstract int RequestAuditMergeAssets(IList<int> assetIds, bool trackProgress);
        /// <summary>
        /// Returns a RequestProgress directly rather than a request id.
        /// </summary>
        public abstract RequestProgress RequestDeleteAuditBaseLines(IList<string> baseLineFilesToDelete);
        public abstract int RequestDiscoverAssets(bool trackProgress);
        public abstract int RequestMerge(bool trackProgress);
        public abstract void CancelMergeRequest();
        public abstract void CancelReceiveRequest();
        public abstract bool IsMAPIStayConnectedEnabled();
        public abstract bool IsReceiveRunning();
        /// <summary>
        /// requestId is a plain int, and the signature does not tie it to the kind of request that
        /// produced it.
        /// </summary>
        public abstract void RequestStopProgressTracking(int requestId);
        public abstract void RequestStopRequest(int requestId);
        /// <summary>
        /// The progress calls return typed subclasses, and only MergeRequestProgress carries extra
        /// fields.
        /// </summary>
        public abstract AuditRequestProgress RequestAuditProgress(int auditRequestId);
        public abstract AssetDiscoveryRequestProgress RequestAssetDiscoveryProgress(int assetDiscoveryRequestId);
        public abstract MergeRequestProgress RequestMergeProgress(int mergeRequestId);
        public abstract int RequestEmailReceive();
        /// <summary>
        /// The all-services calls return a dictionary; the per-service calls below return one
        /// ServiceStatus.
        /// </summary>
        public abstract ServiceInfoDictionary ServicesStart();
        public abstract ServiceInfoDictionary ServicesStop();
        public abstract ServiceInfoDictionary ServicesRestart();
        public abstract ServiceStatus ServiceStart(string serviceName);
        public abstract ServiceStatus ServiceStop(string serviceName);
        public abstract ServiceStatus ServiceRestart(string serviceName);
        public abstract ServiceInfoDictionary GetServicesInfos();
        public abstract ServiceInfo GetServiceInfo(string serviceName);
        public abstract ServiceStatusDictionary GetServicesStatus();
        public abstract ServiceStatus GetServiceStatus(string serviceName);
        public abstract StatusValueCollection GetServiceStatusValues(string serviceName);
        /// <summary>
        /// The two monitoring-cycle calls return different status types for the named monitor
        /// service.
        /// </summary>
        public abstract MonitorCycleEndStatus ExecuteMonitoringCycle(string monitorServiceName);
        public abstract MonitorCycleBeginStatus BeginMonitoringCycle(string monitorServiceName);
        public abstract bool IsNonBlockingMonitoringCycleExecuting(string monitorServiceName);
        public abstract object VerifyMonitorConfiguration(string monitorServiceName, object configurationParameters);
        /// <summary>
        /// There are five WSCMRestartServices overloads: no arguments, a host, a list of names,
        /// names plus a host, or a ServiceInfoDictionary.
        /// </summary>
        public abstract ServiceInfoDictionary WSCMRestartServices();
        public abstract ServiceInfoDictionary WSCMRestartServices(string hostName);
        public abstract ServiceInfoDictionary WSCMRestartServices(IEnumerable<string> windowsServicesNames);
        public abstract ServiceInfoDictionary WSCMRestartServices(IEnumerable<string> windowsServicesNames, string hostName);
        public abstract ServiceInfoDictionary WSCMRestartServices(ServiceInfoDictionary serviceInfoDictionary);
        public abstract ServiceStatus WSCMRestartService(string windowsServiceName);
        public abstract ServiceStatus WSCMRestartService(string windowsServiceName, string hostName);
        public abstract ServiceStatus WSCMStartService(string windowsServiceName);
        public abstract ServiceInfoDictionary WSCMStartServices(IEnumerable<string> windowsServicesNames);
        public abstract ServiceInfoDictionary WSCMStartServices(IEnumerable<string> windowsServicesNames, string hostName);
        public abstract ServiceInfoDictionary WSCMStartServices(ServiceInfoDictionary serviceInfoDictionary);
        public abstract ServiceStatus WSCMStartService(string windowsServiceName, string hostName);
        public abstract ServiceStatus WSCMStopService(string windowsServiceName);
        public abstract ServiceInfoDictionary WSCMStopServices(IEnumerable<string> windowsServicesNames);
        public abstract ServiceInfoDictionary WSCMStopServices(IEnumerable<string> windowsServicesNames, string hostName);
        public abstract ServiceInfoDictionary WSCMStopServices(ServiceInfoDictionary serviceInfoDictionary);
        public abstract ServiceStatus WSCMStopService(string windowsServiceName, string hostName);
        public abstract ServiceStatus WSCMGetServiceStatus(string windowsServiceName);
        public abstract ServiceStatus WSCMGetServiceStatus(string windowsServiceName, string hostName);
        public abstract ServiceInfoDictionary WSCMGetServicesInfo(IEnumerable<string> windowsServicesNames);
        public abstract ServiceInfoDictionary WSCMGetServicesInfo(IEnumerable<string> windowsServicesNames, string hostName);
        /// <summary>
        /// Both string overloads of WSCMGetServicesInfo return a dictionary, even for a single
        /// service name.
        /// </summary>
        public abstract ServiceInfoDictionary WSCMGetServicesInfo(string windowsServicesName);
        public abstract ServiceInfoDictionary WSCMGetServicesInfo(string windowsServiceName, string hostName);
        /// <summary>
        /// The logging calls change or read logging state per service or across all services.
        /// </summary>
        public abstract bool IsFilteredLoggingEnabled();
        public abstract void EnableFilteredLogging(bool enable);
        public abstract void SetUnfilteredLoggingLevel(LoggingLevel loggingLevel, bool enable);
        public abstract void SetServiceLoggingLevel(string serviceName, LoggingLevel loggingLevel, bool enable);
        public abstract void SetServiceLoggingLevels(string serviceName, IEnumerable<LoggingLevel> loggingLevels, bool enable);
        public abstract void DisableAllServicesLoggingLevels();
        public abstract void DisableServiceLogging(string serviceName);
        public abstract ServiceLog GetServiceLog(string serviceName);
        public abstract void ResetServiceLog(string serviceName);
        /// <summary>
        /// Remote consumers and publishing form their own group at the end.
        /// </summary>
        public abstract void RegisterRemoteConsumer(RemoteConsumer remoteConsumer);
        public abstract void UnregisterRemoteConsumer(RemoteConsumer remoteConsumer);
        public abstract void EnableRemotePublishing(bool enable);
        public abstract bool IsRemotePublishingEnabled();

        /// <summary>
        /// The component's settings: its deployment and the plug-in request monitor's, read once from the settings file.
        /// </summary>
        public static class ConfigurationManager
        {
            /// <summary>
            /// Both caches start null and are filled on the first read of their getter.
            /// </summary>
            private static ComponentDeploymentSpec _deploymentSpec;
            private static PlugInRequestMonitorConfiguration _plugInRequestMonitorConfiguration;

            public static ComponentDeploymentSpec DeploymentSpec
            {
                get
                {
                    if (_deploymentSpec == null)
                    {
                        // The configuration is looked up by this class's namespace,
                        // TrackIt.Core.ServiceManagement, and the spec is built from its
                        // deployment subsection.
                        ConfigurationSection deployment = RampComponentConfiguration.GetComponentConfiguration(typeof(ServiceManagement).Namespace).GetSubsection("deployment");
                        ComponentDeploymentSpec spec = new ComponentDeploymentSpec();
                        // Enum.Parse is case-sensitive here and throws ArgumentException for a
                        // name that is not in the enum. The same holds for
                        // InstanceCreationStrategy.
                        spec.InstanceType = (ComponentInstanceType)Enum.Parse(typeof(ComponentInstanceType), deployment.GetParameter("InstanceType").Value);
                        spec.ImplementationClass = deployment.GetParameter("ImplementationClass").Value;
                        spec.InterceptorClass = deployment.GetParameter("InterceptorClass").Value;
                        spec.InstanceCreationStrategy = (InstanceCreationStrategyType)Enum.Parse(typeof(InstanceCreationStrategyType), deployment.GetParameter("InstanceCreationStrategy").Value);
                        spec.RemotingChannel = deployment.GetParameter("RemotingChannel").Value;
                        spec.RemotingHost = deployment.GetParameter("RemotingHost").Value;
                        // int.Parse throws on a port value that is not numeric.
                        spec.RemotingPort = int.Parse(deployment.GetParameter("RemotingPort").Value);
                        spec.RemotingName = deployment.GetParameter("RemotingName").Value;
                        // The spec is assigned only after every parameter has parsed. If any read
                        // fails, the cache stays null and the next access starts over.
                        _deploymentSpec = spec;
                    }
                    return _deploymentSpec;
                }
            }

            public static PlugInRequestMonitorConfiguration PlugInRequestMonitorConfiguration
            {
                get
                {
                    if (_plugInRequestMonitorConfiguration == null)
                    {
                        // Looks the section up by the PlugInRequestMonitor service name, not by
                        // namespace. Wrapping the section parses nothing, so a bad value stays
                        // cached inside the wrapper and fails on every read of that property.
                        _plugInRequestMonitorConfiguration = new PlugInRequestMonitorConfiguration(RampComponentConfiguration.GetComponentConfiguration(ServicesNames.PlugInRequestMonitor));
                    }
                    return _plugInRequestMonitorConfiguration;
                }
            }
        }
    }
}
