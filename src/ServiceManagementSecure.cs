/*
 * Wraps one ServiceManagementImpl instance so that each operation arriving with
 * SecurityCredentials runs inside a credentials context on that instance. Every credential-taking
 * method follows the same order: it calls SetClientCredentialsInContext on the wrapped object,
 * calls the same-named method without the credentials argument, and calls
 * RemoveClientCredentialsFromContext in a finally block, so the context is cleared whether the
 * call returns or throws. The lifecycle members, GetInstanceInformation and the Host, Port and
 * IsRunning properties are passed straight through with no credentials step. Dispose drops the
 * wrapped reference; after that the lifecycle calls do nothing, while the other members still
 * dereference it.
 */
using System;
using System.Collections.Generic;

using TrackIt.Core.Credential;
using TrackIt.Framework.Component;
using TrackIt.Utility.Common;
using TrackIt.Utility.Common.Logging;

namespace TrackIt.Core.ServiceManagement.ServiceManagementImpl
{
    /// <summary>
    /// Secure proxy of <see cref="ServiceManagementImpl"/> to the service host.
    /// </summary>
    /// <remarks>
    /// This class internally keep a reference to <see cref="ServiceManagementImpl"/>, forwards all the calls
    /// to the corresponding methods, and wraps them with calls to SetClientCredentialsInContext and RemoveClientCredentialsFromContext.
    /// </remarks>
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal sealed class ServiceManagementSecure : IServiceManagementSecureDelegator, IDisposable
    {
        // Store the reference to the original ServiceManagementImpl object
        private ServiceManagementImpl impl;

        /// <summary>
        /// Constructor. Creates a secure proxy for an instance of <see cref="ServiceManagementImpl"/>.
        /// </summary>
        /// <param name="impl">Instance of <see cref="ServiceManagementImpl"/></param>
        internal ServiceManagementSecure( ServiceManagementImpl impl )
        {
            // Store the reference to the original object
            this.impl = impl;
        }

        // Generated implmentation of each method of the IServiceManagementSecureDelegator interface

        /// <summary>
        /// Generated implementation.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public int RequestAuditMergeAssets( SecurityCredentials credentials, IList<System.Int32> assetIds, System.Boolean trackProgress )
        {
            // The try opens before SetClientCredentialsInContext, so the finally also runs when
            // storing the credentials itself throws; RemoveClientCredentialsFromContext can
            // therefore be reached when nothing was stored, and the wrapped object has to accept
            // that.
            try
            {
                // The credentials are consumed here and never passed to the business method, so
                // the only way the wrapped object sees who is calling is through this context
                // step, which must precede the call below.
                impl.SetClientCredentialsInContext( credentials );
                // Only assetIds and trackProgress reach the implementation, and the list is passed
                // as the same reference with no copy or null check. The result is computed before
                // the finally runs: if the implementation returns 12, the context is cleared and
                // then 12 reaches the caller.
                return impl.RequestAuditMergeAssets( assetIds, trackProgress );
            }
            finally
            {
                // Runs on every exit path, including an exception from the implementation, which
                // then propagates unchanged because there is no catch; without this step the
                // credentials set above would not be removed when the call fails.
                impl.RemoveClientCredentialsFromContext( );
            }
        }

        /// <summary>
        /// Generated implementation.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public RequestProgress RequestDeleteAuditBaseLines( SecurityCredentials credentials, IList<System.String> baseLineFilesToDelete )
        {
            // The list of baseline entries is handed over untouched, and the RequestProgress
            // object the implementation returns is passed back as is after the context is cleared.
            try
            {
                impl.SetClientCredentialsInContext( credentials );
                // Nothing is read from baseLineFilesToDelete here, so an empty or null list is the
                // implementation's to handle.
                return impl.RequestDeleteAuditBaseLines( baseLineFilesToDelete );
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext( );
            }
        }

        /// <summary>
        /// Generated implementation.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public System.Int32 RequestDiscoverAssets( SecurityCredentials credentials, System.Boolean trackProgress )
        {
            // Only the trackProgress flag is forwarded; the Int32 result comes straight from the
            // implementation with no translation or check in this proxy.
            try
            {
                impl.SetClientCredentialsInContext( credentials );
                return impl.RequestDiscoverAssets( trackProgress );
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext( );
            }
        }

        /// <summary>
        /// Generated implementation.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public System.Int32 RequestMerge( SecurityCredentials credentials, System.Boolean trackProgress )
        {
            // Same set, call, clear order as RequestDiscoverAssets; the two differ only in which
            // implementation method receives the trackProgress flag.
            try
            {
                impl.SetClientCredentialsInContext( credentials );
                return impl.RequestMerge( trackProgress );
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext( );
            }
        }

        /// <summary>
        /// Generated implementation.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void CancelMergeRequest( SecurityCredentials credentials )
        {
            // A void call: nothing is returned, so clearing the context is the only work after the
            // implementation returns, and any exception from CancelMergeRequest reaches the caller
            // once the finally has run.
            try
            {
                impl.SetClientCredentialsInContext( credentials );
                // No argument besides the credentials exists, so the context set on the previous
                // line is the only input the implementation gets from this caller.
                impl.CancelMergeRequest( );
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext( );
            }
        }

        /// <summary>
        /// Generated implementation.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void CancelReceiveRequest( SecurityCredentials credentials )
        {
            // Mirrors CancelMergeRequest, with the same credentials handling and exception
            // behaviour, but targets CancelReceiveRequest on the wrapped object.
            try
            {
                impl.SetClientCredentialsInContext( credentials );
                impl.CancelReceiveRequest( );
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext( );
            }
        }

        /// <summary>
        /// Generated implementation.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public System.Boolean IsMAPIStayConnectedEnabled( SecurityCredentials credentials )
        {
            // Queries also go through the credentials context, so even a Boolean check like this
            // one runs with the caller's credentials set on the implementation.
            try
            {
                impl.SetClientCredentialsInContext( credentials );
                // The Boolean is returned as received; a false result and a thrown exception are
                // distinct outcomes, since nothing here converts failures into false.
                return impl.IsMAPIStayConnectedEnabled( );
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext( );
            }
        }

        /// <summary>
        /// Generated implementation.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public System.Boolean IsReceiveRunning( SecurityCredentials credentials )
        {
            // IsReceiveRunning follows the same wrapping as the other Boolean queries; the value
            // is read once per call and not cached in the proxy.
            try
            {
                impl.SetClientCredentialsInContext( credentials );
                return impl.IsReceiveRunning( );
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext( );
            }
        }

        /// <summary>
        /// Generated implementation.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void RequestStopProgressTracking( SecurityCredentials credentials, System.Int32 requestId )
        {
            // requestId is forwarded without a range check, so any Int32, including zero or a
            // negative number, reaches the implementation.
            try
            {
                impl.SetClientCredentialsInContext( credentials );
                impl.RequestStopProgressTracking( requestId );
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext( );
            }
        }

        /// <summary>
        /// Generated implementation.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void RequestStopRequest( SecurityCredentials credentials, System.Int32 requestId )
        {
            // Takes the same Int32 argument as RequestStopProgressTracking; the two differ only in
            // which implementation method receives it.
            try
            {
                impl.SetClientCredentialsInContext( credentials );
                impl.RequestStopRequest( requestId );
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext( );
            }
        }

        /// <summary>
        /// Generated implementation.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public AuditRequestProgress RequestAuditProgress( SecurityCredentials credentials, System.Int32 auditRequestId )
        {
            // auditRequestId goes through unchanged and the AuditRequestProgress reference
            // returned by the implementation is passed back directly.
            try
            {
                impl.SetClientCredentialsInContext( credentials );
                return impl.RequestAuditProgress( auditRequestId );
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext( );
            }
        }

        /// <summary>
        /// Generated implementation.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public AssetDiscoveryRequestProgress RequestAssetDiscoveryProgress( SecurityCredentials credentials, System.Int32 assetDiscoveryRequestId )
        {
            // Same shape as RequestAuditProgress, forwarding assetDiscoveryRequestId and returning
            // the AssetDiscoveryRequestProgress the implementation supplies.
            try
            {
                impl.SetClientCredentialsInContext( credentials );
                return impl.RequestAssetDiscoveryProgress( assetDiscoveryRequestId );
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext( );
            }
        }

        /// <summary>
        /// Generated implementation.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public MergeRequestProgress RequestMergeProgress( SecurityCredentials credentials, System.Int32 mergeRequestId )
        {
            // mergeRequestId is forwarded unchanged; the MergeRequestProgress result is returned
            // once the context has been removed.
            try
            {
                impl.SetClientCredentialsInContext( credentials );
                return impl.RequestMergeProgress( mergeRequestId );
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext( );
            }
        }

        /// <summary>
        /// Generated implementation.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public System.Int32 RequestEmailReceive( SecurityCredentials credentials )
        {
            // No parameters beyond credentials; the Int32 returned by RequestEmailReceive is
            // passed back without change.
            try
            {
                impl.SetClientCredentialsInContext( credentials );
                return impl.RequestEmailReceive( );
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext( );
            }
        }

        /// <summary>
        /// Generated implementation.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public ServiceInfoDictionary ServicesStart( SecurityCredentials credentials )
        {
            // Starts a group of calls that act on the whole set of services and return a
            // ServiceInfoDictionary; the dictionary reference from the implementation is returned
            // as is.
            try
            {
                impl.SetClientCredentialsInContext( credentials );
                return impl.ServicesStart( );
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext( );
            }
        }

        /// <summary>
        /// Generated implementation.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public ServiceInfoDictionary ServicesStop( SecurityCredentials credentials )
        {
            // Same wrapping as ServicesStart, forwarding to ServicesStop on the wrapped object.
            try
            {
                impl.SetClientCredentialsInContext( credentials );
                return impl.ServicesStop( );
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext( );
            }
        }

        /// <summary>
        /// Generated implementation.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public ServiceInfoDictionary ServicesRestart( SecurityCredentials credentials )
        {
            // Same wrapping again, forwarding to ServicesRestart; the proxy itself performs no
            // stop and start of its own.
            try
            {
                impl.SetClientCredentialsInContext( credentials );
                return impl.ServicesRestart( );
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext( );
            }
        }

        /// <summary>
        /// Generated implementation.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public ServiceStatus ServiceStart( SecurityCredentials credentials, System.String serviceName )
        {
            // Single-service counterpart of ServicesStart: serviceName is forwarded without a null
            // or empty check, and the implementation's ServiceStatus is returned.
            try
            {
                impl.SetClientCredentialsInContext( credentials );
                return impl.ServiceStart( serviceName );
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext( );
            }
        }

        /// <summary>
        /// Generated implementation.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public ServiceStatus ServiceStop( SecurityCredentials credentials, System.String serviceName )
        {
            // As ServiceStart, with serviceName passed unchanged to ServiceStop.
            try
            {
                impl.SetClientCredentialsInContext( credentials );
                return impl.ServiceStop( serviceName );
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext( );
            }
        }

        /// <summary>
        /// Generated implementation.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public ServiceStatus ServiceRestart( SecurityCredentials credentials, System.String serviceName )
        {
            // As ServiceStart, with serviceName passed unchanged to ServiceRestart.
            try
            {
                impl.SetClientCredentialsInContext( credentials );
                return impl.ServiceRestart( serviceName );
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext( );
            }
        }

        /// <summary>
        /// Generated implementation.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public ServiceInfoDictionary GetServicesInfos( SecurityCredentials credentials )
        {
            // Read of all service infos, run inside the caller's credentials context like every
            // other credential-taking method here.
            try
            {
                impl.SetClientCredentialsInContext( credentials );
                return impl.GetServicesInfos( );
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext( );
            }
        }

        /// <summary>
        /// Generated implementation.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public ServiceInfo GetServiceInfo( SecurityCredentials credentials, System.String serviceName )
        {
            // serviceName goes through unchanged; the ServiceInfo reference returned by the
            // implementation is handed back directly.
            try
            {
                impl.SetClientCredentialsInContext( credentials );
                return impl.GetServiceInfo( serviceName );
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext( );
            }
        }

        /// <summary>
        /// Generated implementation.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public ServiceStatusDictionary GetServicesStatus( SecurityCredentials credentials )
        {
            // Returns the implementation's ServiceStatusDictionary reference unchanged after the
            // context is cleared.
            try
            {
                impl.SetClientCredentialsInContext( credentials );
                return impl.GetServicesStatus( );
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext( );
            }
        }

        /// <summary>
        /// Generated implementation.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public ServiceStatus GetServiceStatus( SecurityCredentials credentials, System.String serviceName )
        {
            // Single-service status read; serviceName is not validated here.
            try
            {
                impl.SetClientCredentialsInContext( credentials );
                return impl.GetServiceStatus( serviceName );
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext( );
            }
        }

        /// <summary>
        /// Generated implementation.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public StatusValueCollection GetServiceStatusValues( SecurityCredentials credentials, System.String serviceName )
        {
            // Returns the StatusValueCollection for serviceName exactly as the implementation
            // produces it.
            try
            {
                impl.SetClientCredentialsInContext( credentials );
                return impl.GetServiceStatusValues( serviceName );
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext( );
            }
        }

        /// <summary>
        /// Generated implementation.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public MonitorCycleEndStatus ExecuteMonitoringCycle( SecurityCredentials credentials, System.String monitorServiceName )
        {
            // monitorServiceName is forwarded unchanged and the MonitorCycleEndStatus returned
            // once the finally has run, so the credentials context lasts only as long as the
            // implementation's call.
            try
            {
                impl.SetClientCredentialsInContext( credentials );
                return impl.ExecuteMonitoringCycle( monitorServiceName );
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext( );
            }
        }

        /// <summary>
        /// Generated implementation.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public MonitorCycleBeginStatus BeginMonitoringCycle( SecurityCredentials credentials, System.String monitorServiceName )
        {
            // Same wrapping as ExecuteMonitoringCycle, returning MonitorCycleBeginStatus; the
            // credentials context is removed when this call returns, not kept for later calls on
            // the same monitor.
            try
            {
                impl.SetClientCredentialsInContext( credentials );
                return impl.BeginMonitoringCycle( monitorServiceName );
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext( );
            }
        }

        /// <summary>
        /// Generated implementation.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public System.Boolean IsNonBlockingMonitoringCycleExecuting( SecurityCredentials credentials, System.String monitorServiceName )
        {
            // Boolean query for monitorServiceName; the result is returned as received with no
            // caching.
            try
            {
                impl.SetClientCredentialsInContext( credentials );
                return impl.IsNonBlockingMonitoringCycleExecuting( monitorServiceName );
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext( );
            }
        }

        /// <summary>
        /// Generated implementation.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public System.Object VerifyMonitorConfiguration( SecurityCredentials credentials, System.String monitorServiceName, System.Object configurationParameters )
        {
            // Both arguments are typed as object and passed through without inspection or casting,
            // so whatever configurationParameters holds reaches the implementation and the object
            // it returns reaches the caller.
            try
            {
                impl.SetClientCredentialsInContext( credentials );
                return impl.VerifyMonitorConfiguration( monitorServiceName, configurationParameters );
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext( );
            }
        }

        /// <summary>
        /// Generated implementation.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public ServiceInfoDictionary WSCMRestartServices( SecurityCredentials credentials )
        {
            // Starts a set of WSCMRestartServices overloads that mirror the implementation's one
            // to one; each passes its remaining arguments unchanged, and the compiler picks the
            // implementation overload from the argument types, so this one calls the parameterless
            // form.
            try
            {
                impl.SetClientCredentialsInContext( credentials );
                return impl.WSCMRestartServices( );
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext( );
            }
        }

        /// <summary>
        /// Generated implementation.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public ServiceInfoDictionary WSCMRestartServices( SecurityCredentials credentials, System.String hostName )
        {
            // The single string hostName selects the implementation overload that takes one
            // string.
            try
            {
                impl.SetClientCredentialsInContext( credentials );
                return impl.WSCMRestartServices( hostName );
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext( );
            }
        }

        /// <summary>
        /// Generated implementation.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public ServiceInfoDictionary WSCMRestartServices( SecurityCredentials credentials, IEnumerable<System.String> windowsServicesNames )
        {
            // The IEnumerable of names is passed as the same reference and never enumerated here,
            // so any deferred sequence is evaluated only by the implementation, inside the
            // credentials context.
            try
            {
                impl.SetClientCredentialsInContext( credentials );
                return impl.WSCMRestartServices( windowsServicesNames );
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext( );
            }
        }

        /// <summary>
        /// Generated implementation.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public ServiceInfoDictionary WSCMRestartServices( SecurityCredentials credentials, IEnumerable<System.String> windowsServicesNames, System.String hostName )
        {
            // Combines the name sequence with hostName in the same order the implementation
            // overload expects.
            try
            {
                impl.SetClientCredentialsInContext( credentials );
                return impl.WSCMRestartServices( windowsServicesNames, hostName );
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext( );
            }
        }

        /// <summary>
        /// Generated implementation.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public ServiceInfoDictionary WSCMRestartServices( SecurityCredentials credentials, ServiceInfoDictionary serviceInfoDictionary )
        {
            // The ServiceInfoDictionary argument is passed as the same reference, so any changes
            // the implementation makes to it are visible to the caller.
            try
            {
                impl.SetClientCredentialsInContext( credentials );
                return impl.WSCMRestartServices( serviceInfoDictionary );
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext( );
            }
        }

        /// <summary>
        /// Generated implementation.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public ServiceStatus WSCMRestartService( SecurityCredentials credentials, System.String windowsServiceName )
        {
            // Single-service restart by windowsServiceName; returns ServiceStatus rather than a
            // dictionary.
            try
            {
                impl.SetClientCredentialsInContext( credentials );
                return impl.WSCMRestartService( windowsServiceName );
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext( );
            }
        }

        /// <summary>
        /// Generated implementation.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public ServiceStatus WSCMRestartService( SecurityCredentials credentials, System.String windowsServiceName, System.String hostName )
        {
            // Adds hostName as the second argument; argument order is preserved exactly.
            try
            {
                impl.SetClientCredentialsInContext( credentials );
                return impl.WSCMRestartService( windowsServiceName, hostName );
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext( );
            }
        }

        /// <summary>
        /// Generated implementation.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public ServiceStatus WSCMStartService( SecurityCredentials credentials, System.String windowsServiceName )
        {
            // Single-service start by name; nothing is checked here before the implementation
            // runs.
            try
            {
                impl.SetClientCredentialsInContext( credentials );
                return impl.WSCMStartService( windowsServiceName );
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext( );
            }
        }

        /// <summary>
        /// Generated implementation.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public ServiceInfoDictionary WSCMStartServices( SecurityCredentials credentials, IEnumerable<System.String> windowsServicesNames )
        {
            // The names sequence is forwarded without enumeration, as in the WSCMRestartServices
            // overloads.
            try
            {
                impl.SetClientCredentialsInContext( credentials );
                return impl.WSCMStartServices( windowsServicesNames );
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext( );
            }
        }

        /// <summary>
        /// Generated implementation.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public ServiceInfoDictionary WSCMStartServices( SecurityCredentials credentials, IEnumerable<System.String> windowsServicesNames, System.String hostName )
        {
            // Sequence plus hostName, forwarded in the same order.
            try
            {
                impl.SetClientCredentialsInContext( credentials );
                return impl.WSCMStartServices( windowsServicesNames, hostName );
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext( );
            }
        }

        /// <summary>
        /// Generated implementation.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public ServiceInfoDictionary WSCMStartServices( SecurityCredentials credentials, ServiceInfoDictionary serviceInfoDictionary )
        {
            // Dictionary-based start; the same dictionary reference is handed to the
            // implementation.
            try
            {
                impl.SetClientCredentialsInContext( credentials );
                return impl.WSCMStartServices( serviceInfoDictionary );
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext( );
            }
        }

        /// <summary>
        /// Generated implementation.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public ServiceStatus WSCMStartService( SecurityCredentials credentials, System.String windowsServiceName, System.String hostName )
        {
            // Host-qualified single start; both strings are forwarded unchanged.
            try
            {
                impl.SetClientCredentialsInContext( credentials );
                return impl.WSCMStartService( windowsServiceName, hostName );
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext( );
            }
        }

        /// <summary>
        /// Generated implementation.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public ServiceStatus WSCMStopService( SecurityCredentials credentials, System.String windowsServiceName )
        {
            // Single-service stop by windowsServiceName, returning the implementation's
            // ServiceStatus.
            try
            {
                impl.SetClientCredentialsInContext( credentials );
                return impl.WSCMStopService( windowsServiceName );
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext( );
            }
        }

        /// <summary>
        /// Generated implementation.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public ServiceInfoDictionary WSCMStopServices( SecurityCredentials credentials, IEnumerable<System.String> windowsServicesNames )
        {
            // The names sequence is forwarded without enumeration, as with the start and restart
            // overloads.
            try
            {
                impl.SetClientCredentialsInContext( credentials );
                return impl.WSCMStopServices( windowsServicesNames );
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext( );
            }
        }

        /// <summary>
        /// Generated implementation.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public ServiceInfoDictionary WSCMStopServices( SecurityCredentials credentials, IEnumerable<System.String> windowsServicesNames, System.String hostName )
        {
            // Sequence plus hostName, forwarded in the same order.
            try
            {
                impl.SetClientCredentialsInContext( credentials );
                return impl.WSCMStopServices( windowsServicesNames, hostName );
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext( );
            }
        }

        /// <summary>
        /// Generated implementation.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public ServiceInfoDictionary WSCMStopServices( SecurityCredentials credentials, ServiceInfoDictionary serviceInfoDictionary )
        {
            // Dictionary-based stop; the same dictionary reference reaches the implementation.
            try
            {
                impl.SetClientCredentialsInContext( credentials );
                return impl.WSCMStopServices( serviceInfoDictionary );
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext( );
            }
        }

        /// <summary>
        /// Generated implementation.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public ServiceStatus WSCMStopService( SecurityCredentials credentials, System.String windowsServiceName, System.String hostName )
        {
            // Host-qualified single stop; both strings are forwarded unchanged.
            try
            {
                impl.SetClientCredentialsInContext( credentials );
                return impl.WSCMStopService( windowsServiceName, hostName );
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext( );
            }
        }

        /// <summary>
        /// Generated implementation.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public ServiceStatus WSCMGetServiceStatus( SecurityCredentials credentials, System.String windowsServiceName )
        {
            // Status read by windowsServiceName, run inside the credentials context like the
            // commands that change state.
            try
            {
                impl.SetClientCredentialsInContext( credentials );
                return impl.WSCMGetServiceStatus( windowsServiceName );
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext( );
            }
        }

        /// <summary>
        /// Generated implementation.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public ServiceStatus WSCMGetServiceStatus( SecurityCredentials credentials, System.String windowsServiceName, System.String hostName )
        {
            // Adds hostName; the implementation overload is chosen by the two string arguments.
            try
            {
                impl.SetClientCredentialsInContext( credentials );
                return impl.WSCMGetServiceStatus( windowsServiceName, hostName );
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext( );
            }
        }

        /// <summary>
        /// Generated implementation.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public ServiceInfoDictionary WSCMGetServicesInfo( SecurityCredentials credentials, IEnumerable<System.String> windowsServicesNames )
        {
            // Info lookup for a sequence of names, returning a ServiceInfoDictionary.
            try
            {
                impl.SetClientCredentialsInContext( credentials );
                return impl.WSCMGetServicesInfo( windowsServicesNames );
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext( );
            }
        }

        /// <summary>
        /// Generated implementation.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public ServiceInfoDictionary WSCMGetServicesInfo( SecurityCredentials credentials, IEnumerable<System.String> windowsServicesNames, System.String hostName )
        {
            // Sequence plus hostName, forwarded in the same order.
            try
            {
                impl.SetClientCredentialsInContext( credentials );
                return impl.WSCMGetServicesInfo( windowsServicesNames, hostName );
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext( );
            }
        }

        /// <summary>
        /// Generated implementation.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public ServiceInfoDictionary WSCMGetServicesInfo( SecurityCredentials credentials, System.String windowsServicesName )
        {
            // A single string here selects the implementation's one-string WSCMGetServicesInfo
            // overload, yet the result is still a ServiceInfoDictionary.
            try
            {
                impl.SetClientCredentialsInContext( credentials );
                return impl.WSCMGetServicesInfo( windowsServicesName );
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext( );
            }
        }

        /// <summary>
        /// Generated implementation.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public ServiceInfoDictionary WSCMGetServicesInfo( SecurityCredentials credentials, System.String windowsServiceName, System.String hostName )
        {
            // Two strings select the name-and-host overload; the first argument is named
            // windowsServiceName here while the one-string overload above names it
            // windowsServicesName, but both are passed on unchanged.
            try
            {
                impl.SetClientCredentialsInContext( credentials );
                return impl.WSCMGetServicesInfo( windowsServiceName, hostName );
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext( );
            }
        }

        /// <summary>
        /// Generated implementation.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public System.Boolean IsFilteredLoggingEnabled( SecurityCredentials credentials )
        {
            // Boolean query for the filtered logging switch, returned as received.
            try
            {
                impl.SetClientCredentialsInContext( credentials );
                return impl.IsFilteredLoggingEnabled( );
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext( );
            }
        }

        /// <summary>
        /// Generated implementation.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void EnableFilteredLogging( SecurityCredentials credentials, System.Boolean enable )
        {
            // The enable flag is forwarded as is; true and false both go to the same
            // implementation method.
            try
            {
                impl.SetClientCredentialsInContext( credentials );
                impl.EnableFilteredLogging( enable );
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext( );
            }
        }

        /// <summary>
        /// Generated implementation.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void SetUnfilteredLoggingLevel( SecurityCredentials credentials, LoggingLevel loggingLevel, System.Boolean enable )
        {
            // loggingLevel and enable are passed in the same order the implementation takes them;
            // no check is made on the enum value.
            try
            {
                impl.SetClientCredentialsInContext( credentials );
                impl.SetUnfilteredLoggingLevel( loggingLevel, enable );
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext( );
            }
        }

        /// <summary>
        /// Generated implementation.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void SetServiceLoggingLevel( SecurityCredentials credentials, System.String serviceName, LoggingLevel loggingLevel, System.Boolean enable )
        {
            // serviceName, loggingLevel and enable are forwarded in order; serviceName is not
            // validated here.
            try
            {
                impl.SetClientCredentialsInContext( credentials );
                impl.SetServiceLoggingLevel( serviceName, loggingLevel, enable );
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext( );
            }
        }

        /// <summary>
        /// Generated implementation.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void SetServiceLoggingLevels( SecurityCredentials credentials, System.String serviceName, IEnumerable<LoggingLevel> loggingLevels, System.Boolean enable )
        {
            // loggingLevels is an IEnumerable passed without enumeration, so any enumeration the
            // implementation does during the call happens while the credentials are still set.
            try
            {
                impl.SetClientCredentialsInContext( credentials );
                impl.SetServiceLoggingLevels( serviceName, loggingLevels, enable );
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext( );
            }
        }

        /// <summary>
        /// Generated implementation.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void DisableAllServicesLoggingLevels( SecurityCredentials credentials )
        {
            // No arguments beyond credentials; the implementation decides which services are
            // affected.
            try
            {
                impl.SetClientCredentialsInContext( credentials );
                impl.DisableAllServicesLoggingLevels( );
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext( );
            }
        }

        /// <summary>
        /// Generated implementation.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void DisableServiceLogging( SecurityCredentials credentials, System.String serviceName )
        {
            // serviceName is forwarded unchanged to DisableServiceLogging.
            try
            {
                impl.SetClientCredentialsInContext( credentials );
                impl.DisableServiceLogging( serviceName );
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext( );
            }
        }

        /// <summary>
        /// Generated implementation.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public ServiceLog GetServiceLog( SecurityCredentials credentials, System.String serviceName )
        {
            // Returns the ServiceLog reference for serviceName as the implementation gives it.
            try
            {
                impl.SetClientCredentialsInContext( credentials );
                return impl.GetServiceLog( serviceName );
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext( );
            }
        }

        /// <summary>
        /// Generated implementation.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void ResetServiceLog( SecurityCredentials credentials, System.String serviceName )
        {
            // Void call on serviceName; any exception surfaces after the context is cleared.
            try
            {
                impl.SetClientCredentialsInContext( credentials );
                impl.ResetServiceLog( serviceName );
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext( );
            }
        }

        /// <summary>
        /// Generated implementation.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void RegisterRemoteConsumer( SecurityCredentials credentials, RemoteConsumer remoteConsumer )
        {
            // The RemoteConsumer reference is passed through as is, with no copy or null check.
            try
            {
                impl.SetClientCredentialsInContext( credentials );
                impl.RegisterRemoteConsumer( remoteConsumer );
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext( );
            }
        }

        /// <summary>
        /// Generated implementation.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void UnregisterRemoteConsumer( SecurityCredentials credentials, RemoteConsumer remoteConsumer )
        {
            // Uses the same reference passing as RegisterRemoteConsumer; matching a consumer to
            // unregister is left entirely to the implementation.
            try
            {
                impl.SetClientCredentialsInContext( credentials );
                impl.UnregisterRemoteConsumer( remoteConsumer );
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext( );
            }
        }

        /// <summary>
        /// Generated implementation.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void EnableRemotePublishing( SecurityCredentials credentials, System.Boolean enable )
        {
            // The enable flag is forwarded unchanged to EnableRemotePublishing.
            try
            {
                impl.SetClientCredentialsInContext( credentials );
                impl.EnableRemotePublishing( enable );
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext( );
            }
        }

        /// <summary>
        /// Generated implementation.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public System.Boolean IsRemotePublishingEnabled( SecurityCredentials credentials )
        {
            // Boolean query returned as received, once the finally has removed the context.
            try
            {
                impl.SetClientCredentialsInContext( credentials );
                return impl.IsRemotePublishingEnabled( );
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext( );
            }
        }

        /// <summary>
        /// Implementation of the IDisposable interface.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void Dispose( )
        {
            // The null check makes a second Dispose, or an OnDispose after Dispose, do nothing,
            // and also covers a proxy that was constructed with a null instance.
            if( impl != null )
            {
                // Disposal is forwarded only for the SingleInstancePerHost strategy; for any other
                // strategy the wrapped object is not told to dispose and the proxy just drops its
                // reference.
                if( impl.CreationStrategyType == InstanceCreationStrategyType.SingleInstancePerHost )
                {
                    // Calls OnDispose on the wrapped object, not on this proxy, so it does not
                    // loop back into this class's OnDispose.
                    impl.OnDispose( );
                }

                // Clearing the field makes OnReinit, OnRegister and OnRelease skip from now on,
                // while the credential-taking methods, GetInstanceInformation and the properties
                // dereference impl without a check and so must not be used after this point.
                impl = null;
            }
        }

        /// <summary>
        /// Implementation of the GetInstanceInformation method.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public InstanceInformation GetInstanceInformation( )
        {
            // No null guard and no credentials context, unlike the lifecycle methods below; a live
            // wrapped instance is required.
            return impl.GetInstanceInformation( );
        }

        /// <summary>
        /// Implementation of the IsRunning property.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public bool IsRunning
        {
            // Read from the wrapped object on every access; the proxy keeps no copy of the running
            // state.
            get { return impl.IsRunning; }
        }

        /// <summary>
        /// Implementation of the Host property.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string Host
        {
            // The proxy stores no host of its own, so this always reflects the wrapped object's
            // current value.
            get { return impl.Host; }
            // Writes straight through, so setting Host here changes it on the wrapped instance
            // that other holders of it also see.
            set { impl.Host = value; }
        }

        /// <summary>
        /// Implementation of the Port property.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public int Port
        {
            // Read through on each access, like Host.
            get { return impl.Port; }
            // Written through without a range check, so a value such as 0 or -1 reaches the
            // wrapped object unchanged.
            set { impl.Port = value; }
        }

        /// <summary>
        /// Implementation of the OnInit method.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void OnInit( object initData )
        {
            // Did not call OnInit on the original object
            return;
        }

        /// <summary>
        /// Implementation of the OnReinit method.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void OnReinit( object initData )
        {
            // Reinitialisation reaches the wrapped object only while it is still held; after
            // Dispose this does nothing.
            if( impl != null )
            {
                // initData is passed unchanged, whereas OnInit in this proxy forwards nothing.
                impl.OnReinit( initData );
            }
        }

        /// <summary>
        /// Implementation of the OnRegister method.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void OnRegister( )
        {
            // Same guard as OnReinit, so registration after Dispose is silently ignored.
            if( impl != null )
            {
                // No arguments are involved; the call simply reaches the wrapped instance.
                impl.OnRegister( );
            }
        }

        /// <summary>
        /// Implementation of the OnDispose method.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void OnDispose( )
        {
            // OnDispose and IDisposable.Dispose share one path; once one of them has finished, a
            // later call to either finds impl null and does nothing.
            this.Dispose( );
        }

        /// <summary>
        /// Implementation of the OnRelease method.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void OnRelease( )
        {
            // Guarded like the other lifecycle calls, so a release after Dispose is ignored.
            if( impl != null )
            {
                // Unlike Dispose, this leaves impl set, so the forwarding methods still reach the
                // same object after a release.
                impl.OnRelease( );
            }
        }
    }
}
