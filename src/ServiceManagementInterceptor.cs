using System.Collections.Generic;
using TrackIt.Core.Credential;
using TrackIt.Framework.Component;
using TrackIt.Utility.Common;
using TrackIt.Utility.Common.Logging;

namespace TrackIt.Core.ServiceManagement
{
    /// <summary>
    /// Default interceptor: passes every operation to its SecureDelegator with the credentials received in OnInit.
    /// A custom interceptor named in the deployment settings derives from this class.
    /// </summary>
    public class ServiceManagementInterceptor : ServiceManagement
    {
        private SecurityCredentials _credentials;
        private IServiceManagementSecureDelegator _secureDelegator;
        private AbstractServiceManagementObserver _observer;

        public IServiceManagementSecureDelegator SecureDelegator
        {
            get { return _secureDelegator; }
            set { _secureDelegator = value; }
        }

        public override AbstractServiceManagementObserver Observer
        {
            get { return _observer; }
            set { _observer = value; }
        }

        public override string Host
        {
            get { return SecureDelegator.Host; }
            set { SecureDelegator.Host = value; }
        }

        public override int Port
        {
            get { return SecureDelegator.Port; }
            set { SecureDelegator.Port = value; }
        }

        public override bool IsRunning
        {
            get { return SecureDelegator.IsRunning; }
        }

        public override InstanceInformation GetInstanceInformation()
        {
            return SecureDelegator.GetInstanceInformation();
        }

        public override void Dispose()
        {
            OnDispose();
        }

        /// <summary>
        /// Keeps the caller's credentials (SecurityCredentials or null) for every delegated operation.
        /// </summary>
        public override void OnInit(object initData)
        {
            _credentials = (SecurityCredentials)initData;
        }

        public override void OnReinit(object initData)
        {
            SecureDelegator.OnReinit(initData);
        }

        public override void OnRegister()
        {
            SecureDelegator.OnRegister();
        }

        public override void OnDispose()
        {
            if (SecureDelegator != null)
            {
                SecureDelegator.OnDispose();
            }
        }

        public override void OnRelease()
        {
            SecureDelegator.OnRelease();
        }

        public override int RequestAuditMergeAssets(IList<int> assetIds, bool trackProgress)
        {
            return SecureDelegator.RequestAuditMergeAssets(_credentials, assetIds, trackProgress);
        }

        public override RequestProgress RequestDeleteAuditBaseLines(IList<string> baseLineFilesToDelete)
        {
            return SecureDelegator.RequestDeleteAuditBaseLines(_credentials, baseLineFilesToDelete);
        }

        public override int RequestDiscoverAssets(bool trackProgress)
        {
            return SecureDelegator.RequestDiscoverAssets(_credentials, trackProgress);
        }

        public override int RequestMerge(bool trackProgress)
        {
            return SecureDelegator.RequestMerge(_credentials, trackProgress);
        }

        public override void CancelMergeRequest()
        {
            SecureDelegator.CancelMergeRequest(_credentials);
        }

        public override void CancelReceiveRequest()
        {
            SecureDelegator.CancelReceiveRequest(_credentials);
        }

        public override bool IsMAPIStayConnectedEnabled()
        {
            return SecureDelegator.IsMAPIStayConnectedEnabled(_credentials);
        }

        public override bool IsReceiveRunning()
        {
            return SecureDelegator.IsReceiveRunning(_credentials);
        }

        public override void RequestStopProgressTracking(int requestId)
        {
            SecureDelegator.RequestStopProgressTracking(_credentials, requestId);
        }

        public override void RequestStopRequest(int requestId)
        {
            SecureDelegator.RequestStopRequest(_credentials, requestId);
        }

        public override AuditRequestProgress RequestAuditProgress(int auditRequestId)
        {
            return SecureDelegator.RequestAuditProgress(_credentials, auditRequestId);
        }

        public override AssetDiscoveryRequestProgress RequestAssetDiscoveryProgress(int assetDiscoveryRequestId)
        {
            return SecureDelegator.RequestAssetDiscoveryProgress(_credentials, assetDiscoveryRequestId);
        }

        public override MergeRequestProgress RequestMergeProgress(int mergeRequestId)
        {
            return SecureDelegator.RequestMergeProgress(_credentials, mergeRequestId);
        }

        public override int RequestEmailReceive()
        {
            return SecureDelegator.RequestEmailReceive(_credentials);
        }

        public override ServiceInfoDictionary ServicesStart()
        {
            return SecureDelegator.ServicesStart(_credentials);
        }

        public override ServiceInfoDictionary ServicesStop()
        {
            return SecureDelegator.ServicesStop(_credentials);
        }

        public override ServiceInfoDictionary ServicesRestart()
        {
            return SecureDelegator.ServicesRestart(_credentials);
        }

        public override ServiceStatus ServiceStart(string serviceName)
        {
            return SecureDelegator.ServiceStart(_credentials, serviceName);
        }

        public override ServiceStatus ServiceStop(string serviceName)
        {
            return SecureDelegator.ServiceStop(_credentials, serviceName);
        }

        public override ServiceStatus ServiceRestart(string serviceName)
        {
            return SecureDelegator.ServiceRestart(_credentials, serviceName);
        }

        public override ServiceInfoDictionary GetServicesInfos()
        {
            return SecureDelegator.GetServicesInfos(_credentials);
        }

        public override ServiceInfo GetServiceInfo(string serviceName)
        {
            return SecureDelegator.GetServiceInfo(_credentials, serviceName);
        }

        public override ServiceStatusDictionary GetServicesStatus()
        {
            return SecureDelegator.GetServicesStatus(_credentials);
        }

        public override ServiceStatus GetServiceStatus(string serviceName)
        {
            return SecureDelegator.GetServiceStatus(_credentials, serviceName);
        }

        public override StatusValueCollection GetServiceStatusValues(string serviceName)
        {
            return SecureDelegator.GetServiceStatusValues(_credentials, serviceName);
        }

        public override MonitorCycleEndStatus ExecuteMonitoringCycle(string monitorServiceName)
        {
            return SecureDelegator.ExecuteMonitoringCycle(_credentials, monitorServiceName);
        }

        public override MonitorCycleBeginStatus BeginMonitoringCycle(string monitorServiceName)
        {
            return SecureDelegator.BeginMonitoringCycle(_credentials, monitorServiceName);
        }

        public override bool IsNonBlockingMonitoringCycleExecuting(string monitorServiceName)
        {
            return SecureDelegator.IsNonBlockingMonitoringCycleExecuting(_credentials, monitorServiceName);
        }

        public override object VerifyMonitorConfiguration(string monitorServiceName, object configurationParameters)
        {
            return SecureDelegator.VerifyMonitorConfiguration(_credentials, monitorServiceName, configurationParameters);
        }

        public override ServiceInfoDictionary WSCMRestartServices()
        {
            return SecureDelegator.WSCMRestartServices(_credentials);
        }

        public override ServiceInfoDictionary WSCMRestartServices(string hostName)
        {
            return SecureDelegator.WSCMRestartServices(_credentials, hostName);
        }

        public override ServiceInfoDictionary WSCMRestartServices(IEnumerable<string> windowsServicesNames)
        {
            return SecureDelegator.WSCMRestartServices(_credentials, windowsServicesNames);
        }

        public override ServiceInfoDictionary WSCMRestartServices(IEnumerable<string> windowsServicesNames, string hostName)
        {
            return SecureDelegator.WSCMRestartServices(_credentials, windowsServicesNames, hostName);
        }

        public override ServiceInfoDictionary WSCMRestartServices(ServiceInfoDictionary serviceInfoDictionary)
        {
            return SecureDelegator.WSCMRestartServices(_credentials, serviceInfoDictionary);
        }

        public override ServiceStatus WSCMRestartService(string windowsServiceName)
        {
            return SecureDelegator.WSCMRestartService(_credentials, windowsServiceName);
        }

        public override ServiceStatus WSCMRestartService(string windowsServiceName, string hostName)
        {
            return SecureDelegator.WSCMRestartService(_credentials, windowsServiceName, hostName);
        }

        public override ServiceStatus WSCMStartService(string windowsServiceName)
        {
            return SecureDelegator.WSCMStartService(_credentials, windowsServiceName);
        }

        public override ServiceInfoDictionary WSCMStartServices(IEnumerable<string> windowsServicesNames)
        {
            return SecureDelegator.WSCMStartServices(_credentials, windowsServicesNames);
        }

        public override ServiceInfoDictionary WSCMStartServices(IEnumerable<string> windowsServicesNames, string hostName)
        {
            return SecureDelegator.WSCMStartServices(_credentials, windowsServicesNames, hostName);
        }

        public override ServiceInfoDictionary WSCMStartServices(ServiceInfoDictionary serviceInfoDictionary)
        {
            return SecureDelegator.WSCMStartServices(_credentials, serviceInfoDictionary);
        }

        public override ServiceStatus WSCMStartService(string windowsServiceName, string hostName)
        {
            return SecureDelegator.WSCMStartService(_credentials, windowsServiceName, hostName);
        }

        public override ServiceStatus WSCMStopService(string windowsServiceName)
        {
            return SecureDelegator.WSCMStopService(_credentials, windowsServiceName);
        }

        public override ServiceInfoDictionary WSCMStopServices(IEnumerable<string> windowsServicesNames)
        {
            return SecureDelegator.WSCMStopServices(_credentials, windowsServicesNames);
        }

        public override ServiceInfoDictionary WSCMStopServices(IEnumerable<string> windowsServicesNames, string hostName)
        {
            return SecureDelegator.WSCMStopServices(_credentials, windowsServicesNames, hostName);
        }

        public override ServiceInfoDictionary WSCMStopServices(ServiceInfoDictionary serviceInfoDictionary)
        {
            return SecureDelegator.WSCMStopServices(_credentials, serviceInfoDictionary);
        }

        public override ServiceStatus WSCMStopService(string windowsServiceName, string hostName)
        {
            return SecureDelegator.WSCMStopService(_credentials, windowsServiceName, hostName);
        }

        public override ServiceStatus WSCMGetServiceStatus(string windowsServiceName)
        {
            return SecureDelegator.WSCMGetServiceStatus(_credentials, windowsServiceName);
        }

        public override ServiceStatus WSCMGetServiceStatus(string windowsServiceName, string hostName)
        {
            return SecureDelegator.WSCMGetServiceStatus(_credentials, windowsServiceName, hostName);
        }

        public override ServiceInfoDictionary WSCMGetServicesInfo(IEnumerable<string> windowsServicesNames)
        {
            return SecureDelegator.WSCMGetServicesInfo(_credentials, windowsServicesNames);
        }

        public override ServiceInfoDictionary WSCMGetServicesInfo(IEnumerable<string> windowsServicesNames, string hostName)
        {
            return SecureDelegator.WSCMGetServicesInfo(_credentials, windowsServicesNames, hostName);
        }

        public override ServiceInfoDictionary WSCMGetServicesInfo(string windowsServicesName)
        {
            return SecureDelegator.WSCMGetServicesInfo(_credentials, windowsServicesName);
        }

        public override ServiceInfoDictionary WSCMGetServicesInfo(string windowsServiceName, string hostName)
        {
            return SecureDelegator.WSCMGetServicesInfo(_credentials, windowsServiceName, hostName);
        }

        public override bool IsFilteredLoggingEnabled()
        {
            return SecureDelegator.IsFilteredLoggingEnabled(_credentials);
        }

        public override void EnableFilteredLogging(bool enable)
        {
            SecureDelegator.EnableFilteredLogging(_credentials, enable);
        }

        public override void SetUnfilteredLoggingLevel(LoggingLevel loggingLevel, bool enable)
        {
            SecureDelegator.SetUnfilteredLoggingLevel(_credentials, loggingLevel, enable);
        }

        public override void SetServiceLoggingLevel(string serviceName, LoggingLevel loggingLevel, bool enable)
        {
            SecureDelegator.SetServiceLoggingLevel(_credentials, serviceName, loggingLevel, enable);
        }

        public override void SetServiceLoggingLevels(string serviceName, IEnumerable<LoggingLevel> loggingLevels, bool enable)
        {
            SecureDelegator.SetServiceLoggingLevels(_credentials, serviceName, loggingLevels, enable);
        }

        public override void DisableAllServicesLoggingLevels()
        {
            SecureDelegator.DisableAllServicesLoggingLevels(_credentials);
        }

        public override void DisableServiceLogging(string serviceName)
        {
            SecureDelegator.DisableServiceLogging(_credentials, serviceName);
        }

        public override ServiceLog GetServiceLog(string serviceName)
        {
            return SecureDelegator.GetServiceLog(_credentials, serviceName);
        }

        public override void ResetServiceLog(string serviceName)
        {
            SecureDelegator.ResetServiceLog(_credentials, serviceName);
        }

        public override void RegisterRemoteConsumer(RemoteConsumer remoteConsumer)
        {
            SecureDelegator.RegisterRemoteConsumer(_credentials, remoteConsumer);
        }

        public override void UnregisterRemoteConsumer(RemoteConsumer remoteConsumer)
        {
            SecureDelegator.UnregisterRemoteConsumer(_credentials, remoteConsumer);
        }

        public override void EnableRemotePublishing(bool enable)
        {
            SecureDelegator.EnableRemotePublishing(_credentials, enable);
        }

        public override bool IsRemotePublishingEnabled()
        {
            return SecureDelegator.IsRemotePublishingEnabled(_credentials);
        }
    }
}
