/*
 * Forwards each operation of the component to an IServiceManagementSecureDelegator and adds the
 * credentials kept by OnInit to every request, service, Windows-service, logging and publishing
 * call. Those calls run through Forward, which turns Mono's remoting failures into the
 * SocketException that callers expect. Host, Port, IsRunning, GetInstanceInformation and the
 * lifecycle hooks go to the delegator without credentials, and of these only
 * GetInstanceInformation is wrapped by Forward. SecureDelegator must be assigned before any call
 * other than OnInit, Dispose, OnDispose and the SecureDelegator and Observer properties, or that
 * call throws NullReferenceException.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Remoting;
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
        /// <summary>
        /// Set only by OnInit and read at each forwarded call, so a later OnInit changes the
        /// credentials of every call that follows; OnReinit does not touch it.
        /// </summary>
        private SecurityCredentials _credentials;
        /// <summary>
        /// Held only through the SecureDelegator property; nothing in this class creates it.
        /// </summary>
        private IServiceManagementSecureDelegator _secureDelegator;
        private AbstractServiceManagementObserver _observer;

        public IServiceManagementSecureDelegator SecureDelegator
        {
            get { return _secureDelegator; }
            // A new delegator is used from the next call on; the old one is not disposed here.
            set { _secureDelegator = value; }
        }

        /// <summary>
        /// Kept on the interceptor itself, unlike Host, Port and IsRunning, which read and write
        /// the delegator's values.
        /// </summary>
        public override AbstractServiceManagementObserver Observer
        {
            get { return _observer; }
            set { _observer = value; }
        }

        /// <summary>
        /// Reads and writes go straight to the delegator without Forward, so remoting errors here
        /// reach the caller untranslated.
        /// </summary>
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
            // The only informational call wrapped by Forward; it passes no credentials.
            return Forward(() => SecureDelegator.GetInstanceInformation());
        }

        /// <summary>
        /// Goes through OnDispose, so a using block around an interceptor that has no delegator
        /// does not throw.
        /// </summary>
        public override void Dispose()
        {
            OnDispose();
        }

        /// <summary>
        /// Keeps the caller's credentials (SecurityCredentials or null) for every delegated operation.
        /// </summary>
        public override void OnInit(object initData)
        {
            // A direct cast: null is kept as null and passed on to every call, while any other
            // type throws InvalidCastException and leaves the previous credentials in place.
            _credentials = (SecurityCredentials)initData;
        }

        public override void OnReinit(object initData)
        {
            // The new init data goes only to the delegator; the credentials kept here stay the
            // ones given to OnInit.
            SecureDelegator.OnReinit(initData);
        }

        public override void OnRegister()
        {
            // OnRegister and OnRelease are passed on without credentials and outside Forward.
            SecureDelegator.OnRegister();
        }

        public override void OnDispose()
        {
            // Lets an interceptor be disposed before any delegator was assigned.
            if (SecureDelegator != null)
            {
                SecureDelegator.OnDispose();
            }
        }

        public override void OnRelease()
        {
            SecureDelegator.OnRelease();
        }

        /// <summary>
        /// Makes one delegated call. Mono's remoting reports a server it cannot reach as a RemotingException,
        /// and a proxy the server refuses to create as a TargetInvocationException; the wrappers expect the
        /// SocketException that .NET reports for both.
        /// </summary>
        private static T Forward<T>(Func<T> call)
        {
            try
            {
                // The call runs at once on this thread, so the lambda reads _credentials and
                // SecureDelegator as they are at this moment.
                return call();
            }
            catch (RemotingException)
            {
                // Every RemotingException, whatever its cause, reaches callers as a fresh
                // ConnectionRefused SocketException that does not carry the original exception.
                throw new SocketException((int)SocketError.ConnectionRefused);
            }
            catch (TargetInvocationException e) when (e.InnerException is SocketException)
            {
                // Only a TargetInvocationException that wraps a SocketException is unwrapped; any
                // other, and any other exception type, passes through unchanged because no catch
                // matches it.
                throw e.InnerException;
            }
        }

        private static void Forward(Action call)
        {
            // Wraps the action as a function that returns a dummy true, so void operations get the
            // same exception translation; the value is discarded.
            Forward(() => { call(); return true; });
        }

        public override int RequestAuditMergeAssets(IList<int> assetIds, bool trackProgress)
        {
            // The list goes to the delegator as given; this layer checks neither null nor empty
            // asset lists and returns the delegator's int unchanged.
            return Forward(() => SecureDelegator.RequestAuditMergeAssets(_credentials, assetIds, trackProgress));
        }

        public override RequestProgress RequestDeleteAuditBaseLines(IList<string> baseLineFilesToDelete)
        {
            // Returns a RequestProgress object directly rather than an int, unlike the other
            // Request calls.
            return Forward(() => SecureDelegator.RequestDeleteAuditBaseLines(_credentials, baseLineFilesToDelete));
        }

        /// <summary>
        /// The returned int goes back unchanged; this layer keeps no record of the ids it has
        /// handed out.
        /// </summary>
        public override int RequestDiscoverAssets(bool trackProgress)
        {
            return Forward(() => SecureDelegator.RequestDiscoverAssets(_credentials, trackProgress));
        }

        public override int RequestMerge(bool trackProgress)
        {
            return Forward(() => SecureDelegator.RequestMerge(_credentials, trackProgress));
        }

        /// <summary>
        /// Void calls like this one return nothing to check, so a failure shows only as an
        /// exception from the delegator or from Forward.
        /// </summary>
        public override void CancelMergeRequest()
        {
            Forward(() => SecureDelegator.CancelMergeRequest(_credentials));
        }

        public override void CancelReceiveRequest()
        {
            Forward(() => SecureDelegator.CancelReceiveRequest(_credentials));
        }

        public override bool IsMAPIStayConnectedEnabled()
        {
            return Forward(() => SecureDelegator.IsMAPIStayConnectedEnabled(_credentials));
        }

        public override bool IsReceiveRunning()
        {
            return Forward(() => SecureDelegator.IsReceiveRunning(_credentials));
        }

        /// <summary>
        /// The request id is passed on unchecked; whether it exists is for the delegator to decide.
        /// </summary>
        public override void RequestStopProgressTracking(int requestId)
        {
            Forward(() => SecureDelegator.RequestStopProgressTracking(_credentials, requestId));
        }

        public override void RequestStopRequest(int requestId)
        {
            Forward(() => SecureDelegator.RequestStopRequest(_credentials, requestId));
        }

        public override AuditRequestProgress RequestAuditProgress(int auditRequestId)
        {
            return Forward(() => SecureDelegator.RequestAuditProgress(_credentials, auditRequestId));
        }

        public override AssetDiscoveryRequestProgress RequestAssetDiscoveryProgress(int assetDiscoveryRequestId)
        {
            return Forward(() => SecureDelegator.RequestAssetDiscoveryProgress(_credentials, assetDiscoveryRequestId));
        }

        public override MergeRequestProgress RequestMergeProgress(int mergeRequestId)
        {
            return Forward(() => SecureDelegator.RequestMergeProgress(_credentials, mergeRequestId));
        }

        public override int RequestEmailReceive()
        {
            return Forward(() => SecureDelegator.RequestEmailReceive(_credentials));
        }

        /// <summary>
        /// The operations on the whole set of services return the delegator's dictionary as is;
        /// this class does not inspect it.
        /// </summary>
        public override ServiceInfoDictionary ServicesStart()
        {
            return Forward(() => SecureDelegator.ServicesStart(_credentials));
        }

        public override ServiceInfoDictionary ServicesStop()
        {
            return Forward(() => SecureDelegator.ServicesStop(_credentials));
        }

        public override ServiceInfoDictionary ServicesRestart()
        {
            return Forward(() => SecureDelegator.ServicesRestart(_credentials));
        }

        /// <summary>
        /// serviceName is not checked here; a null or unknown name goes to the delegator as given.
        /// </summary>
        public override ServiceStatus ServiceStart(string serviceName)
        {
            return Forward(() => SecureDelegator.ServiceStart(_credentials, serviceName));
        }

        public override ServiceStatus ServiceStop(string serviceName)
        {
            return Forward(() => SecureDelegator.ServiceStop(_credentials, serviceName));
        }

        public override ServiceStatus ServiceRestart(string serviceName)
        {
            return Forward(() => SecureDelegator.ServiceRestart(_credentials, serviceName));
        }

        public override ServiceInfoDictionary GetServicesInfos()
        {
            return Forward(() => SecureDelegator.GetServicesInfos(_credentials));
        }

        public override ServiceInfo GetServiceInfo(string serviceName)
        {
            return Forward(() => SecureDelegator.GetServiceInfo(_credentials, serviceName));
        }

        public override ServiceStatusDictionary GetServicesStatus()
        {
            return Forward(() => SecureDelegator.GetServicesStatus(_credentials));
        }

        public override ServiceStatus GetServiceStatus(string serviceName)
        {
            return Forward(() => SecureDelegator.GetServiceStatus(_credentials, serviceName));
        }

        public override StatusValueCollection GetServiceStatusValues(string serviceName)
        {
            return Forward(() => SecureDelegator.GetServiceStatusValues(_credentials, serviceName));
        }

        /// <summary>
        /// Execute, Begin and IsNonBlocking are separate forwarded calls; this class keeps no state
        /// linking a BeginMonitoringCycle to the later checks.
        /// </summary>
        public override MonitorCycleEndStatus ExecuteMonitoringCycle(string monitorServiceName)
        {
            return Forward(() => SecureDelegator.ExecuteMonitoringCycle(_credentials, monitorServiceName));
        }

        public override MonitorCycleBeginStatus BeginMonitoringCycle(string monitorServiceName)
        {
            return Forward(() => SecureDelegator.BeginMonitoringCycle(_credentials, monitorServiceName));
        }

        public override bool IsNonBlockingMonitoringCycleExecuting(string monitorServiceName)
        {
            return Forward(() => SecureDelegator.IsNonBlockingMonitoringCycleExecuting(_credentials, monitorServiceName));
        }

        /// <summary>
        /// Both the configuration object and the result pass through as plain objects; this layer
        /// adds no type check.
        /// </summary>
        public override object VerifyMonitorConfiguration(string monitorServiceName, object configurationParameters)
        {
            return Forward(() => SecureDelegator.VerifyMonitorConfiguration(_credentials, monitorServiceName, configurationParameters));
        }

        /// <summary>
        /// Each WSCM overload maps to the delegator overload with the same parameters, so adding an
        /// overload here needs its counterpart on IServiceManagementSecureDelegator.
        /// </summary>
        public override ServiceInfoDictionary WSCMRestartServices()
        {
            return Forward(() => SecureDelegator.WSCMRestartServices(_credentials));
        }

        /// <summary>
        /// The hostName variants pass the name on unchecked; the overloads without it leave the
        /// choice of host to the delegator.
        /// </summary>
        public override ServiceInfoDictionary WSCMRestartServices(string hostName)
        {
            return Forward(() => SecureDelegator.WSCMRestartServices(_credentials, hostName));
        }

        public override ServiceInfoDictionary WSCMRestartServices(IEnumerable<string> windowsServicesNames)
        {
            return Forward(() => SecureDelegator.WSCMRestartServices(_credentials, windowsServicesNames));
        }

        public override ServiceInfoDictionary WSCMRestartServices(IEnumerable<string> windowsServicesNames, string hostName)
        {
            return Forward(() => SecureDelegator.WSCMRestartServices(_credentials, windowsServicesNames, hostName));
        }

        /// <summary>
        /// Takes a ServiceInfoDictionary, the same type that GetServicesInfos and
        /// WSCMGetServicesInfo return, so their results can be passed back in as they are.
        /// </summary>
        public override ServiceInfoDictionary WSCMRestartServices(ServiceInfoDictionary serviceInfoDictionary)
        {
            return Forward(() => SecureDelegator.WSCMRestartServices(_credentials, serviceInfoDictionary));
        }

        public override ServiceStatus WSCMRestartService(string windowsServiceName)
        {
            return Forward(() => SecureDelegator.WSCMRestartService(_credentials, windowsServiceName));
        }

        public override ServiceStatus WSCMRestartService(string windowsServiceName, string hostName)
        {
            return Forward(() => SecureDelegator.WSCMRestartService(_credentials, windowsServiceName, hostName));
        }

        public override ServiceStatus WSCMStartService(string windowsServiceName)
        {
            return Forward(() => SecureDelegator.WSCMStartService(_credentials, windowsServiceName));
        }

        public override ServiceInfoDictionary WSCMStartServices(IEnumerable<string> windowsServicesNames)
        {
            return Forward(() => SecureDelegator.WSCMStartServices(_credentials, windowsServicesNames));
        }

        public override ServiceInfoDictionary WSCMStartServices(IEnumerable<string> windowsServicesNames, string hostName)
        {
            return Forward(() => SecureDelegator.WSCMStartServices(_credentials, windowsServicesNames, hostName));
        }

        public override ServiceInfoDictionary WSCMStartServices(ServiceInfoDictionary serviceInfoDictionary)
        {
            return Forward(() => SecureDelegator.WSCMStartServices(_credentials, serviceInfoDictionary));
        }

        public override ServiceStatus WSCMStartService(string windowsServiceName, string hostName)
        {
            return Forward(() => SecureDelegator.WSCMStartService(_credentials, windowsServiceName, hostName));
        }

        public override ServiceStatus WSCMStopService(string windowsServiceName)
        {
            return Forward(() => SecureDelegator.WSCMStopService(_credentials, windowsServiceName));
        }

        public override ServiceInfoDictionary WSCMStopServices(IEnumerable<string> windowsServicesNames)
        {
            return Forward(() => SecureDelegator.WSCMStopServices(_credentials, windowsServicesNames));
        }

        public override ServiceInfoDictionary WSCMStopServices(IEnumerable<string> windowsServicesNames, string hostName)
        {
            return Forward(() => SecureDelegator.WSCMStopServices(_credentials, windowsServicesNames, hostName));
        }

        public override ServiceInfoDictionary WSCMStopServices(ServiceInfoDictionary serviceInfoDictionary)
        {
            return Forward(() => SecureDelegator.WSCMStopServices(_credentials, serviceInfoDictionary));
        }

        public override ServiceStatus WSCMStopService(string windowsServiceName, string hostName)
        {
            return Forward(() => SecureDelegator.WSCMStopService(_credentials, windowsServiceName, hostName));
        }

        public override ServiceStatus WSCMGetServiceStatus(string windowsServiceName)
        {
            return Forward(() => SecureDelegator.WSCMGetServiceStatus(_credentials, windowsServiceName));
        }

        public override ServiceStatus WSCMGetServiceStatus(string windowsServiceName, string hostName)
        {
            return Forward(() => SecureDelegator.WSCMGetServiceStatus(_credentials, windowsServiceName, hostName));
        }

        public override ServiceInfoDictionary WSCMGetServicesInfo(IEnumerable<string> windowsServicesNames)
        {
            return Forward(() => SecureDelegator.WSCMGetServicesInfo(_credentials, windowsServicesNames));
        }

        public override ServiceInfoDictionary WSCMGetServicesInfo(IEnumerable<string> windowsServicesNames, string hostName)
        {
            return Forward(() => SecureDelegator.WSCMGetServicesInfo(_credentials, windowsServicesNames, hostName));
        }

        /// <summary>
        /// The string overload takes a single service name yet returns a dictionary, as the list
        /// overloads do.
        /// </summary>
        public override ServiceInfoDictionary WSCMGetServicesInfo(string windowsServicesName)
        {
            return Forward(() => SecureDelegator.WSCMGetServicesInfo(_credentials, windowsServicesName));
        }

        public override ServiceInfoDictionary WSCMGetServicesInfo(string windowsServiceName, string hostName)
        {
            return Forward(() => SecureDelegator.WSCMGetServicesInfo(_credentials, windowsServiceName, hostName));
        }

        public override bool IsFilteredLoggingEnabled()
        {
            return Forward(() => SecureDelegator.IsFilteredLoggingEnabled(_credentials));
        }

        /// <summary>
        /// Logging settings are forwarded with the credentials like any other request; nothing is
        /// cached here, so IsFilteredLoggingEnabled asks the delegator on every call.
        /// </summary>
        public override void EnableFilteredLogging(bool enable)
        {
            Forward(() => SecureDelegator.EnableFilteredLogging(_credentials, enable));
        }

        public override void SetUnfilteredLoggingLevel(LoggingLevel loggingLevel, bool enable)
        {
            Forward(() => SecureDelegator.SetUnfilteredLoggingLevel(_credentials, loggingLevel, enable));
        }

        public override void SetServiceLoggingLevel(string serviceName, LoggingLevel loggingLevel, bool enable)
        {
            Forward(() => SecureDelegator.SetServiceLoggingLevel(_credentials, serviceName, loggingLevel, enable));
        }

        /// <summary>
        /// The levels sequence is handed on without being enumerated here, so a lazy sequence is
        /// enumerated, if at all, by the delegator.
        /// </summary>
        public override void SetServiceLoggingLevels(string serviceName, IEnumerable<LoggingLevel> loggingLevels, bool enable)
        {
            Forward(() => SecureDelegator.SetServiceLoggingLevels(_credentials, serviceName, loggingLevels, enable));
        }

        public override void DisableAllServicesLoggingLevels()
        {
            Forward(() => SecureDelegator.DisableAllServicesLoggingLevels(_credentials));
        }

        public override void DisableServiceLogging(string serviceName)
        {
            Forward(() => SecureDelegator.DisableServiceLogging(_credentials, serviceName));
        }

        public override ServiceLog GetServiceLog(string serviceName)
        {
            return Forward(() => SecureDelegator.GetServiceLog(_credentials, serviceName));
        }

        public override void ResetServiceLog(string serviceName)
        {
            Forward(() => SecureDelegator.ResetServiceLog(_credentials, serviceName));
        }

        /// <summary>
        /// The consumer object is handed to the delegator as is; registering the same consumer
        /// twice is left to the delegator.
        /// </summary>
        public override void RegisterRemoteConsumer(RemoteConsumer remoteConsumer)
        {
            Forward(() => SecureDelegator.RegisterRemoteConsumer(_credentials, remoteConsumer));
        }

        public override void UnregisterRemoteConsumer(RemoteConsumer remoteConsumer)
        {
            Forward(() => SecureDelegator.UnregisterRemoteConsumer(_credentials, remoteConsumer));
        }

        /// <summary>
        /// Publishing is switched on the delegator's side, and IsRemotePublishingEnabled reads the
        /// setting back from there.
        /// </summary>
        public override void EnableRemotePublishing(bool enable)
        {
            Forward(() => SecureDelegator.EnableRemotePublishing(_credentials, enable));
        }

        /// <summary>
        /// Like every query here, the answer comes from the delegator on each call.
        /// </summary>
        public override bool IsRemotePublishingEnabled()
        {
            return Forward(() => SecureDelegator.IsRemotePublishingEnabled(_credentials));
        }
    }
}
