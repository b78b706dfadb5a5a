/*
 * Client-side wrapper that forwards service-management operations to an interceptor whose
 * SecureDelegator is a .NET Remoting proxy for the remote service. OnInit stores the credentials
 * and calls OnRegister, which builds the proxy from the RemotingHelper URI, obtains and
 * initializes the interceptor, and binds the proxy to it; operations assume this has run. Each
 * forwarding method runs an optional trace/timing stopwatch, the observer's Pre hook, the
 * interceptor call, the Post hook, then timing output, and turns SocketException into a
 * ServiceManagementException naming the URI. Dispose and the finalizer both reach OnDispose, which
 * drops the cached proxy, disposes the interceptor and detaches the observer under one static
 * lock.
 */
using System;
using System.Net.Sockets;
using System.Threading;
using Common = TrackIt.Utility.Common;
using System.Diagnostics;
using Credential = TrackIt.Core.Credential;
using TrackIt.Framework.ErrorHandling;
using TrackIt.Framework.Component;
using System.Collections.Generic;
using TrackIt.Utility.Common.Logging;


namespace TrackIt.Core.ServiceManagement.ServiceManagementImpl
{
    /// <summary>
    /// With this attribute, debuggers treat the whole class as non-user code, so Just My Code
    /// stepping passes over these forwarding methods instead of stopping inside them.
    /// </summary>
    [DebuggerNonUserCode]
    public sealed class ServiceManagementRemote : ServiceManagement
    {

        #region Class Data 

        /// <summary>
        /// One static marker shared by every instance and passed to each Log.Timing call, so timing
        /// records written by this wrapper carry the "Remote" marker.
        /// </summary>
        private static Common.Logging.LoggingMarker TimingMarker =
            new Common.Logging.LoggingMarker("Remote");

        /// <summary>
        /// Static, so a single lock is shared by all instances: proxy creation, proxy release and
        /// the OnDispose teardown of any instance serialize against each other. Monitor locks are
        /// reentrant, which is why OnDispose can hold it while OnRelease and CleanUp take it again
        /// on the same thread.
        /// </summary>
        private static object ObjectLock = new object();
        /// <summary>
        /// Set only at the end of Dispose(bool); once true, later Dispose calls or a late finalizer
        /// run do nothing, so OnDispose runs at most once through that path.
        /// </summary>
        private bool _disposed;
        /// <summary>
        /// Filled by OnInit from its initData and handed to the interceptor in
        /// InitializeInterceptorInstance and OnReinit; stays null if OnInit was never called or was
        /// given null.
        /// </summary>
        private Credential.SecurityCredentials _credentials;
        /// <summary>
        /// Target of every forwarding method. Null until OnRegister succeeds and null again after
        /// OnDispose; a call inside one of the try blocks while it is null raises
        /// NullReferenceException, which the catch-all turns into a ServiceManagementException.
        /// </summary>
        private ServiceManagementInterceptor _interceptor;
        /// <summary>
        /// Created lazily by the RemotingHelper property and disposed and cleared only by
        /// Dispose(true); a later access through the property creates a new one.
        /// </summary>
        private RemotingHelper _remotingHelper;
        /// <summary>
        /// Optional; when null every Pre and Post hook is skipped. OnDispose resets it to null.
        /// </summary>
        private AbstractServiceManagementObserver _observer = null;

        /// <summary>
        /// Cached result of Activator.GetObject. Built once by GetServiceRemoteProxy and cleared by
        /// CleanUp; while it is set, changing Host or Port has no effect on it.
        /// </summary>
        private ServiceManagementRemoteProxy _serviceRemoteProxy;

        /// <summary>
        /// Static throttle for the OnDispose warning: after one warning it turns false and further
        /// dispose failures of any instance are silent until a dispose without error sets it back
        /// to true.
        /// </summary>
        private static bool _logOnDisposeError = true;
        /// <summary>
        /// Same throttle for OnRelease: one warning, then silence until a release completes without
        /// error and resets it to true.
        /// </summary>
        private static bool _logOnReleaseError = true;

        #endregion

        #region Constructors and Destructor 

        /// <summary>
        /// Does no work; the instance cannot forward anything until OnInit or OnRegister has
        /// created the interceptor.
        /// </summary>
        public ServiceManagementRemote()
        {
        }

        /// <summary>
        /// Runs only when Dispose() was not called, because Dispose() suppresses finalization.
        /// Passing false leaves the RemotingHelper alone but still runs OnDispose on the finalizer
        /// thread.
        /// </summary>
        ~ServiceManagementRemote()
        {
            this.Dispose(false);
        }

        #endregion

        #region Property Accessors
        /// <summary>
        /// Lazily creates the helper that holds host, port and URI, so Host and Port can be set
        /// before anything else exists. After Dispose(true) has cleared the field, the next access
        /// builds a fresh helper with its default settings.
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
        /// Plain field access with no locking. Each operation reads it separately before and after
        /// the remote call, so replacing it mid-call can send the Pre hook to one observer and the
        /// Post hook to another.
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

        /// <summary>
        /// Stored in the RemotingHelper and read by GetRemoteURI; it must be set before OnRegister
        /// builds the proxy, because the cached proxy keeps the URI it was created with.
        /// </summary>
        public override string Host
        {
            get
            {
                return this.RemotingHelper.RemotingHost;
            }
            set
            {
                this.RemotingHelper.RemotingHost = value;
            }
        }

        /// <summary>
        /// Like Host, only takes effect when the proxy is next created; it also shows up in the URI
        /// given in the "Could not contact" error messages.
        /// </summary>
        public override int Port
        {
            get
            {
                return this.RemotingHelper.RemotingPort;
            }
            set
            {
                this.RemotingHelper.RemotingPort = value;
            }
        }

        #endregion

        # region ServiceManagement Implementation

        /// <summary>
        /// Unlike the other operations this has no try block, observer hooks or timing: a null
        /// interceptor raises a raw NullReferenceException, and remoting errors reach the caller
        /// unwrapped.
        /// </summary>
        public override TrackIt.Framework.Component.InstanceInformation GetInstanceInformation()
        {
            return _interceptor.GetInstanceInformation();
        }

        /// <summary>
        /// Indicates if ServiceManagement Service is running.
        /// </summary>
        public override bool IsRunning
        {
            get
            {
                // Read straight from the interceptor without wrapping, so before OnRegister or
                // after OnDispose this throws NullReferenceException rather than returning false.
                return _interceptor.IsRunning;
            }
        }

        /// <summary>
        /// Requests the ServiceManagement Service to perform a MAPI Mailbox Audit Merge operation.
        /// </summary>
        /// <param name="assetIds">Specifies the asset ids to merge.</param>
        /// <param name="trackProgress">Specified if the request should be able to track progress.</param>
        /// <exception cref="TrackIt.Core.ServiceManagement.ServiceManagementException"/>
        /// <returns>The unique identifier of the MAPI Mailbox Audit Merge operation.</returns>
        public override int RequestAuditMergeAssets(System.Collections.Generic.IList<int> assetIds, bool trackProgress)
        {
            // Declared outside the try so the return after the catch clauses can use it; every
            // catch clause throws, so the return is reached only after a successful assignment.
            int result;

            try
            {
                // TraceIn may hand back a stopwatch. Cases: it returns one, so that one is used;
                // it returns null and timing is enabled for ServiceLoggingCategory, so a new one
                // is made; it returns null and timing is off, so nothing is timed or logged on
                // exit.
                Common.Stopwatch stopwatch = Common.Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Common.Logging.Log.IsTimingLoggingEnabledForCategory(ServiceLoggingCategory) && (stopwatch == null))
                {
                    stopwatch = new Common.Stopwatch(); // New stopwatch
                }

                // The observer sees the same list instance and flag the interceptor will get; an
                // exception thrown by the hook stops the call before anything is sent and is
                // handled by the catch clauses below.
                if (Observer != null)
                {
                    Observer.PreRequestAuditMergeAssets(assetIds, trackProgress);
                }

                // Sent through the interceptor, which reaches the remote service via the
                // SecureDelegator proxy; the returned int identifies the merge operation for later
                // progress and stop calls.
                result = _interceptor.RequestAuditMergeAssets(assetIds, trackProgress);

                // Reached only when the interceptor returned normally, so an observer never gets a
                // Post without a matching Pre; a failure skips Post and the timing output.
                if (Observer != null)
                {
                    Observer.PostRequestAuditMergeAssets(assetIds, trackProgress);
                }
                
                // Stop, Timing and TraceOut run only on the success path; a failed call leaves no
                // timing record and no TraceOut for its TraceIn.
                if (stopwatch != null)
                {
                    stopwatch.Stop();
                    Common.Logging.Log.Timing(TimingMarker, ServiceLoggingCategory, stopwatch, "");
                    Common.Logging.Log.TraceOut(ServiceLoggingCategory, stopwatch);
                }
            }
            catch (BaseException)
            {
                // Framework exceptions pass through unchanged with their stack trace; this clause
                // sits ahead of catch (Exception) so they are not wrapped a second time.
                throw;
            }
            catch (SocketException)
            {
                // The URI is read through the RemotingHelper property, so the message shows the
                // current Host and Port settings even if they changed after the proxy was created.
                string description = "Could not contact ServiceManagement Service at " + this.RemotingHelper.GetRemoteURI();
                // An unreachable remote service is reported as ComponentInitializationError, the
                // same code OnRegister uses for setup failures, so callers see one code for both
                // cases.
                throw new ServiceManagementException(ErrorCode.ComponentInitializationError, description);
            }
            catch (Exception e)
            {
                // Any other failure, including a NullReferenceException from a missing interceptor
                // or an exception from an observer hook, is wrapped, so callers only need to catch
                // ServiceManagementException or BaseException.
                throw new ServiceManagementException(e);
            }

            return result;
        }

        /// <summary>
        /// Requests the deletion of audit baselines at <paramref name="baseLineFilesToDelete"/>.
        /// </summary>
        /// <param name="baseLineFilesToDelete">Specifies the audit baseline files to delete.</param>
        /// <exception cref="TrackIt.Core.ServiceManagement.ServiceManagementException"/>
        /// <returns>The Request Progress that tracks the deletion.</returns>
        public override RequestProgress RequestDeleteAuditBaseLines(IList<string> baseLineFilesToDelete)
        {
            // Holds whatever RequestProgress the interceptor returns; it is passed back without a
            // null check or copy.
            RequestProgress result;

            try
            {
                // Same stopwatch rules as RequestAuditMergeAssets: TraceIn's stopwatch if any,
                // otherwise a new one only when timing is enabled for ServiceLoggingCategory.
                Common.Stopwatch stopwatch = Common.Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Common.Logging.Log.IsTimingLoggingEnabledForCategory(ServiceLoggingCategory) && (stopwatch == null))
                {
                    stopwatch = new Common.Stopwatch(); // New stopwatch
                }

                if (Observer != null)
                {
                    // The observer receives the same list instance, so anything it does to the
                    // list is seen by the interceptor call that follows.
                    Observer.PreRequestDeleteAuditBaseLines(baseLineFilesToDelete);
                }

                // The list is forwarded as given; an empty or null list is not checked here and
                // its handling is up to the interceptor and the remote service.
                result = _interceptor.RequestDeleteAuditBaseLines(baseLineFilesToDelete);

                if (Observer != null)
                {
                    // Only reached after a successful request, so the observer can treat Post as
                    // confirmation that the deletion request was accepted.
                    Observer.PostRequestDeleteAuditBaseLines(baseLineFilesToDelete);
                }

                if (stopwatch != null)
                {
                    stopwatch.Stop();
                    Common.Logging.Log.Timing(TimingMarker, ServiceLoggingCategory, stopwatch, "");
                    Common.Logging.Log.TraceOut(ServiceLoggingCategory, stopwatch);
                }
            }
            catch (BaseException)
            {
                // BaseException from the interceptor or observer is rethrown as-is, keeping its
                // error code.
                throw;
            }
            catch (SocketException)
            {
                // The remote side could not be reached over the socket; the URI in the message is
                // the one the proxy was built from, unless Host or Port changed since.
                string description = "Could not contact ServiceManagement Service at " + this.RemotingHelper.GetRemoteURI();
                throw new ServiceManagementException(ErrorCode.ComponentInitializationError, description);
            }
            catch (Exception e)
            {
                // All remaining failures are wrapped into ServiceManagementException.
                throw new ServiceManagementException(e);
            }

            return result;
        }

        /// <summary>
        /// Requests the ServiceManagement Service to perform a MAPI Mailbox Asset Discovery Operation.
        /// </summary>
        /// <param name="trackProgress">Specifies if the request is able to track progress.</param>
        /// <exception cref="TrackIt.Core.ServiceManagement.ServiceManagementException"/>
        /// <returns>The unique identifier of the MAPI Mailbox Asset Discovery operation.</returns>
        public override int RequestDiscoverAssets(bool trackProgress)
        {
            // Assigned only in the try block; the catch clauses all throw, so the return always
            // has a value.
            int result;

            try
            {
                // Tracing and timing follow the same three-case rule as the other operations; with
                // timing off and no trace stopwatch, nothing extra is logged.
                Common.Stopwatch stopwatch = Common.Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Common.Logging.Log.IsTimingLoggingEnabledForCategory(ServiceLoggingCategory) && (stopwatch == null))
                {
                    stopwatch = new Common.Stopwatch(); // New stopwatch
                }

                if (Observer != null)
                {
                    // The flag is passed to both hooks unchanged, so an observer can tell tracked
                    // and untracked discovery requests apart.
                    Observer.PreRequestDiscoverAssets(trackProgress);
                }

                // The returned id is the handle for RequestAssetDiscoveryProgress and for
                // RequestStopRequest or RequestStopProgressTracking.
                result = _interceptor.RequestDiscoverAssets(trackProgress);

                if (Observer != null)
                {
                    // Skipped if the interceptor threw, so Pre without Post means the request
                    // failed.
                    Observer.PostRequestDiscoverAssets(trackProgress);
                }

                if (stopwatch != null)
                {
                    stopwatch.Stop();
                    Common.Logging.Log.Timing(TimingMarker, ServiceLoggingCategory, stopwatch, "");
                    Common.Logging.Log.TraceOut(ServiceLoggingCategory, stopwatch);
                }
            }
            catch (BaseException)
            {
                // Framework errors keep their original type.
                throw;
            }
            catch (SocketException)
            {
                // Socket failures become ComponentInitializationError with the remote URI in the
                // text.
                string description = "Could not contact ServiceManagement Service at " + this.RemotingHelper.GetRemoteURI();                
                throw new ServiceManagementException(ErrorCode.ComponentInitializationError, description);
            }
            catch (Exception e)
            {               
                // Other failures are wrapped; no value is returned in any failure case.
                throw new ServiceManagementException(e);
            }

            return result;
        }

        /// <summary>
        /// Requests the ServiceManagement Service to perform a mailbox transformation operation (Stub and/or Move).
        /// </summary>
        /// <param name="trackProgress">Specifies if the request is able to track progress.</param>
        /// <exception cref="TrackIt.Core.ServiceManagement.ServiceManagementException"/>
        /// <returns>The unique identifier of the mailbox transformation operation.</returns>
        public override int RequestMerge(bool trackProgress)
        {
            // The merge id returned here is what RequestMergeProgress and the stop methods expect.
            int result;

            try
            {
                // Stopwatch rules match the other operations; if neither tracing nor timing
                // applies, stopwatch stays null and the exit block is skipped.
                Common.Stopwatch stopwatch = Common.Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Common.Logging.Log.IsTimingLoggingEnabledForCategory(ServiceLoggingCategory) && (stopwatch == null))
                {
                    stopwatch = new Common.Stopwatch(); // New stopwatch
                }

                if (Observer != null)
                {
                    // An exception from this hook prevents the merge request from being sent and
                    // is wrapped by the catch-all below.
                    Observer.PreRequestMerge(trackProgress);
                }

                // Only the flag crosses to the remote service; which mailboxes are merged is
                // decided on the far side.
                result = _interceptor.RequestMerge(trackProgress);

                if (Observer != null)
                {
                    // Post follows a successful request only.
                    Observer.PostRequestMerge(trackProgress);
                }

                if (stopwatch != null)
                {
                    stopwatch.Stop();
                    Common.Logging.Log.Timing(TimingMarker, ServiceLoggingCategory, stopwatch, "");
                    Common.Logging.Log.TraceOut(ServiceLoggingCategory, stopwatch);
                }
            }
            catch (BaseException)
            {
                // BaseException passes through unchanged.
                throw;
            }
            catch (SocketException)
            {
                // Message includes the URI read through the RemotingHelper property.
                string description = "Could not contact ServiceManagement Service at " + this.RemotingHelper.GetRemoteURI();                
                throw new ServiceManagementException(ErrorCode.ComponentInitializationError, description);
            }
            catch (Exception e)
            {             
                // Any other exception is wrapped in ServiceManagementException.
                throw new ServiceManagementException(e);
            }

            return result;
        }

        /// <summary>
        /// Requests the ServiceManagement Service cancels the currently running Merge request.
        /// </summary>
        public override void CancelMergeRequest()
        {
            // A void operation: normal return means the interceptor accepted the cancel without
            // throwing; nothing is returned to tell whether a merge was actually running.
            try
            {
                // Timing covers the observer hooks as well as the remote call, since the stopwatch
                // starts before Pre and stops after Post.
                Common.Stopwatch stopwatch = Common.Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Common.Logging.Log.IsTimingLoggingEnabledForCategory(ServiceLoggingCategory) && (stopwatch == null))
                {
                    stopwatch = new Common.Stopwatch(); // New stopwatch
                }

                if (Observer != null)
                {
                    // Takes no arguments, so the hook only marks the start of a cancel.
                    Observer.PreCancelMergeRequest();
                }

                // Forwarded without a request id; the remote side picks the merge to cancel.
                _interceptor.CancelMergeRequest();

                if (Observer != null)
                {
                    // Reached only if the cancel call returned normally.
                    Observer.PostCancelMergeRequest();
                }

                if (stopwatch != null)
                {
                    stopwatch.Stop();
                    Common.Logging.Log.Timing(TimingMarker, ServiceLoggingCategory, stopwatch, "");
                    Common.Logging.Log.TraceOut(ServiceLoggingCategory, stopwatch);
                }
            }
            catch (BaseException)
            {
                // Framework errors are rethrown unchanged.
                throw;
            }
            catch (SocketException)
            {
                // Socket failures are reported with the remote URI and
                // ComponentInitializationError.
                string description = "Could not contact ServiceManagement Service at " + this.RemotingHelper.GetRemoteURI();               
                throw new ServiceManagementException(ErrorCode.ComponentInitializationError, description);
            }
            catch (Exception e)
            {              
                // Everything else, including a null interceptor, is wrapped.
                throw new ServiceManagementException(e);
            }
        }

        /// <summary>
        /// Cancels the scheduled mail receive.
        /// </summary>
        public override void CancelReceiveRequest()
        {
            // Same shape as CancelMergeRequest, but for the receive operation; no result is
            // returned.
            try
            {
                // The stopwatch from TraceIn is reused when present, so tracing and timing share
                // one measurement.
                Common.Stopwatch stopwatch = Common.Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Common.Logging.Log.IsTimingLoggingEnabledForCategory(ServiceLoggingCategory) && (stopwatch == null))
                {
                    stopwatch = new Common.Stopwatch(); // New stopwatch
                }

                if (Observer != null)
                {
                    // Argument-free hook called before the cancel is sent.
                    Observer.PreCancelReceiveRequest();
                }

                // Sent through the interceptor and its remoting proxy; a dropped connection here
                // surfaces as the SocketException handled below.
                _interceptor.CancelReceiveRequest();

                if (Observer != null)
                {
                    // Post only follows a normal return of the cancel.
                    Observer.PostCancelReceiveRequest();
                }

                if (stopwatch != null)
                {
                    stopwatch.Stop();
                    Common.Logging.Log.Timing(TimingMarker, ServiceLoggingCategory, stopwatch, "");
                    Common.Logging.Log.TraceOut(ServiceLoggingCategory, stopwatch);
                }
            }
            catch (BaseException)
            {
                // BaseException rethrown unchanged.
                throw;
            }
            catch (SocketException)
            {
                string description = "Could not contact ServiceManagement Service at " + this.RemotingHelper.GetRemoteURI();
               
                // The description is built before the exception is thrown, so the URI lookup is
                // not part of the failed remote call.
                throw new ServiceManagementException(ErrorCode.ComponentInitializationError, description);
            }
            catch (Exception e)
            {
               
                // Remaining exceptions are wrapped.
                throw new ServiceManagementException(e);
            }
        }

        /// <summary>
        /// Indicates if MAPI Stay Connected Feature is Enabled.
        /// </summary>
        /// <exception cref="TrackIt.Core.ServiceManagement.ServiceManagementException"/>
        /// <returns>
        /// <b>true</b> if MAPI Stay Connected Feature is Enabled.
        /// <b>false</b> otherwise
        /// </returns>
        public override bool IsMAPIStayConnectedEnabled()
        {
            // A failed call never yields false; it always ends in an exception, so false means the
            // remote side answered false.
            bool result;

            try
            {
                // Timing starts before the Pre hook; a slow observer is included in the logged
                // time.
                Common.Stopwatch stopwatch = Common.Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Common.Logging.Log.IsTimingLoggingEnabledForCategory(ServiceLoggingCategory) && (stopwatch == null))
                {
                    stopwatch = new Common.Stopwatch(); // New stopwatch
                }

                if (Observer != null)
                {
                    // Hook before the remote query.
                    Observer.PreIsMAPIStayConnectedEnabled();
                }

                // The answer comes straight from the interceptor and is returned unchanged.
                result = _interceptor.IsMAPIStayConnectedEnabled();

                if (Observer != null)
                {
                    // Skipped on any failure.
                    Observer.PostIsMAPIStayConnectedEnabled();
                }

                if (stopwatch != null)
                {
                    stopwatch.Stop();
                    Common.Logging.Log.Timing(TimingMarker, ServiceLoggingCategory, stopwatch, "");
                    Common.Logging.Log.TraceOut(ServiceLoggingCategory, stopwatch);
                }
            }
            catch (BaseException)
            {
                // Framework errors keep their type.
                throw;
            }
            catch (SocketException)
            {
                // Unreachable service reported with its URI.
                string description = "Could not contact ServiceManagement Service at " + this.RemotingHelper.GetRemoteURI();               
                throw new ServiceManagementException(ErrorCode.ComponentInitializationError, description);
            }
            catch (Exception e)
            {               
                // Any other failure is wrapped.
                throw new ServiceManagementException(e);
            }

            return result;
        }

        /// <summary>
        /// Indicates if Mail Receive Request is currently Running.
        /// </summary>
        /// <exception cref="TrackIt.Core.ServiceManagement.ServiceManagementException"/>
        /// <returns>
        /// <b>true</b> if Mail Receive Request is currently Running.
        /// <b>false</b> otherwise
        /// </returns>
        public override bool IsReceiveRunning()
        {
            // As with IsMAPIStayConnectedEnabled, false is only ever a real answer; errors always
            // throw.
            bool result;

            try
            {
                // Standard stopwatch selection; the exit block logs only when one exists.
                Common.Stopwatch stopwatch = Common.Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Common.Logging.Log.IsTimingLoggingEnabledForCategory(ServiceLoggingCategory) && (stopwatch == null))
                {
                    stopwatch = new Common.Stopwatch(); // New stopwatch
                }

                if (Observer != null)
                {
                    // Hook before the query.
                    Observer.PreIsReceiveRunning();
                }

                // Result taken from the interceptor without caching, so each call asks the remote
                // side again.
                result = _interceptor.IsReceiveRunning();

                if (Observer != null)
                {
                    // Post only after a successful answer.
                    Observer.PostIsReceiveRunning();
                }
                
                if (stopwatch != null)
                {
                    stopwatch.Stop();
                    Common.Logging.Log.Timing(TimingMarker, ServiceLoggingCategory, stopwatch, "");
                    Common.Logging.Log.TraceOut(ServiceLoggingCategory, stopwatch);
                }
            }
            catch (BaseException)
            {
                // BaseException passes through.
                throw;
            }
            catch (SocketException)
            {
                // Socket failure mapped to ComponentInitializationError.
                string description = "Could not contact ServiceManagement Service at " + this.RemotingHelper.GetRemoteURI();                
                throw new ServiceManagementException(ErrorCode.ComponentInitializationError, description);
            }
            catch (Exception e)
            {               
                // Wraps everything else.
                throw new ServiceManagementException(e);
            }

            return result;
        }

        /// <summary>
        /// Requests the ServiceManagement Service to Stop Progress tracking of the request.
        /// </summary>
        /// <param name="requestId">Specifies the unique request identifier.</param>
        /// <exception cref="ServiceManagementException"/>
        public override void RequestStopProgressTracking(int requestId)
        {
            // Void: stopping tracking returns nothing, and a normal return only means the
            // interceptor did not throw.
            try
            {
                // Same stopwatch rule as the other operations.
                Common.Stopwatch stopwatch = Common.Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Common.Logging.Log.IsTimingLoggingEnabledForCategory(ServiceLoggingCategory) && (stopwatch == null))
                {
                    stopwatch = new Common.Stopwatch(); // New stopwatch
                }

                if (Observer != null)
                {
                    // The id goes to the observer exactly as given.
                    Observer.PreRequestStopProgressTracking(requestId);
                }

                // The id is not checked here; zero, negative or unknown ids reach the interceptor
                // unchanged.
                _interceptor.RequestStopProgressTracking(requestId);

                if (Observer != null)
                {
                    // Post follows only a successful stop request.
                    Observer.PostRequestStopProgressTracking(requestId);
                }

                if (stopwatch != null)
                {
                    stopwatch.Stop();
                    Common.Logging.Log.Timing(TimingMarker, ServiceLoggingCategory, stopwatch, "");
                    Common.Logging.Log.TraceOut(ServiceLoggingCategory, stopwatch);
                }
            }
            catch (BaseException)
            {
                // Framework exceptions rethrown.
                throw;
            }
            catch (SocketException)
            {
                // Unreachable service reported with the remote URI.
                string description = "Could not contact ServiceManagement Service at " + this.RemotingHelper.GetRemoteURI();               
                throw new ServiceManagementException(ErrorCode.ComponentInitializationError, description);
            }
            catch (Exception e)
            {              
                // Other failures wrapped.
                throw new ServiceManagementException(e);
            }
        }

        /// <summary>
        /// Requests the ServiceManagement Service to Stop Request.
        /// </summary>
        /// <param name="requestId">Specifies the unique request identifier.</param>
        public override void RequestStopRequest(int requestId)
        {
            // Like RequestStopProgressTracking but asks for the request itself to stop; the id is
            // forwarded without validation.
            try
            {
                // Stopwatch from TraceIn or, if timing is enabled, a new one.
                Common.Stopwatch stopwatch = Common.Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Common.Logging.Log.IsTimingLoggingEnabledForCategory(ServiceLoggingCategory) && (stopwatch == null))
                {
                    stopwatch = new Common.Stopwatch(); // New stopwatch
                }

                if (Observer != null)
                {
                    // Observer notified with the same id that is sent.
                    Observer.PreRequestStopRequest(requestId);
                }

                // Normal return means only that the interceptor accepted the call.
                _interceptor.RequestStopRequest(requestId);

                if (Observer != null)
                {
                    // Not called if the stop request threw.
                    Observer.PostRequestStopRequest(requestId);
                }

                if (stopwatch != null)
                {
                    stopwatch.Stop();
                    Common.Logging.Log.Timing(TimingMarker, ServiceLoggingCategory, stopwatch, "");
                    Common.Logging.Log.TraceOut(ServiceLoggingCategory, stopwatch);
                }
            }
            catch (BaseException)
            {
                // BaseException rethrown unchanged.
                throw;
            }
            catch (SocketException)
            {
                // Socket failure reported as ComponentInitializationError.
                string description = "Could not contact ServiceManagement Service at " + this.RemotingHelper.GetRemoteURI();              
                throw new ServiceManagementException(ErrorCode.ComponentInitializationError, description);
            }
            catch (Exception ex)
            {               
                // Wraps every other exception, here named ex.
                throw new ServiceManagementException(ex);
            }
        }

        /// <summary>
        /// Requests the ServiceManagement Service for Audit Task progress.
        /// </summary>
        /// <param name="auditRequestId">Specifies the unique request identifier.</param>
        /// <exception cref="ServiceManagementException"/>
        /// <returns>The Current Audit request progress.</returns>
        public override AuditRequestProgress RequestAuditProgress(int auditRequestId)
        {
            // Holds the progress object for the audit id; it is returned as received, with no null
            // check.
            AuditRequestProgress result;
            try
            {
                // Standard stopwatch handling.
                Common.Stopwatch stopwatch = Common.Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Common.Logging.Log.IsTimingLoggingEnabledForCategory(ServiceLoggingCategory) && (stopwatch == null))
                {
                    stopwatch = new Common.Stopwatch(); // New stopwatch
                }

                if (Observer != null)
                {
                    // Hook receives the id before the query.
                    Observer.PreRequestAuditProgress(auditRequestId);
                }

                // Each call fetches fresh progress from the remote side; nothing is cached here,
                // so polling repeats the remote call each time.
                result = _interceptor.RequestAuditProgress(auditRequestId);

                if (Observer != null)
                {
                    // Skipped on failure.
                    Observer.PostRequestAuditProgress(auditRequestId);
                }

                if (stopwatch != null)
                {
                    stopwatch.Stop();
                    Common.Logging.Log.Timing(TimingMarker, ServiceLoggingCategory, stopwatch, "");
                    Common.Logging.Log.TraceOut(ServiceLoggingCategory, stopwatch);
                }
            }
            catch (BaseException)
            {
                // Framework errors pass through.
                throw;
            }
            catch (SocketException)
            {
                // Socket failure mapped with the URI.
                string description = "Could not contact ServiceManagement Service at " + this.RemotingHelper.GetRemoteURI();                
                throw new ServiceManagementException(ErrorCode.ComponentInitializationError, description);
            }
            catch (Exception e)
            {                
                // Other failures wrapped.
                throw new ServiceManagementException(e);
            }

            return result;
        }

        /// <summary>
        /// Requests the ServiceManagement Service for Attachment Discovery Task progress.
        /// </summary>
        /// <param name="assetDiscoveryRequestId">Specifies the unique request identifier.</param>
        /// <exception cref="ServiceManagementException"/>
        /// <returns>The Current Attachment Discovery request progress.</returns>
        public override AssetDiscoveryRequestProgress RequestAssetDiscoveryProgress(int assetDiscoveryRequestId)
        {
            // Progress for a discovery id as returned by RequestDiscoverAssets; passed back
            // unchanged.
            AssetDiscoveryRequestProgress result;
            try
            {
                // Same timing rules as the other progress queries.
                Common.Stopwatch stopwatch = Common.Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Common.Logging.Log.IsTimingLoggingEnabledForCategory(ServiceLoggingCategory) && (stopwatch == null))
                {
                    stopwatch = new Common.Stopwatch(); // New stopwatch
                }

                if (Observer != null)
                {
                    // Hook sees the id first.
                    Observer.PreRequestAssetDiscoveryProgress(assetDiscoveryRequestId);
                }

                // Fetched from the remote side on every call.
                result = _interceptor.RequestAssetDiscoveryProgress(assetDiscoveryRequestId);

                if (Observer != null)
                {
                    // Post only on success.
                    Observer.PostRequestAssetDiscoveryProgress(assetDiscoveryRequestId);
                }

                if (stopwatch != null)
                {
                    stopwatch.Stop();
                    Common.Logging.Log.Timing(TimingMarker, ServiceLoggingCategory, stopwatch, "");
                    Common.Logging.Log.TraceOut(ServiceLoggingCategory, stopwatch);
                }
            }
            catch (BaseException)
            {
                // BaseException rethrown.
                throw;
            }
            catch (SocketException)
            {
                // URI-bearing error for an unreachable service.
                string description = "Could not contact ServiceManagement Service at " + this.RemotingHelper.GetRemoteURI();               
                throw new ServiceManagementException(ErrorCode.ComponentInitializationError, description);
            }
            catch (Exception e)
            {               
                // Wraps other exceptions.
                throw new ServiceManagementException(e);
            }

            return result;
        }

        /// <summary>
        /// Requests the ServiceManagement Service for MAPI Transformation operation progress.
        /// </summary>
        /// <param name="mergeRequestId">Specifies the unique request identifier.</param>
        /// <exception cref="ServiceManagementException"/>
        /// <returns>The Current MAPI Transformation operation progress.</returns>
        public override MergeRequestProgress RequestMergeProgress(int mergeRequestId)
        {
            // Progress for a merge id as returned by RequestMerge; returned as received.
            MergeRequestProgress result;
            try
            {
                // Stopwatch rules as above.
                Common.Stopwatch stopwatch = Common.Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Common.Logging.Log.IsTimingLoggingEnabledForCategory(ServiceLoggingCategory) && (stopwatch == null))
                {
                    stopwatch = new Common.Stopwatch(); // New stopwatch
                }

                if (Observer != null)
                {
                    // Observer hook before the query.
                    Observer.PreRequestMergeProgress(mergeRequestId);
                }

                // Each call is a new remote round trip through the interceptor.
                result = _interceptor.RequestMergeProgress(mergeRequestId);

                if (Observer != null)
                {
                    // Skipped when the query failed.
                    Observer.PostRequestMergeProgress(mergeRequestId);
                }

                if (stopwatch != null)
                {
                    stopwatch.Stop();
                    Common.Logging.Log.Timing(TimingMarker, ServiceLoggingCategory, stopwatch, "");
                    Common.Logging.Log.TraceOut(ServiceLoggingCategory, stopwatch);
                }
            }
            catch (BaseException)
            {
                // Framework errors pass through unchanged.
                throw;
            }
            catch (SocketException)
            {
                // Unreachable service reported with its URI.
                string description = "Could not contact ServiceManagement Service at " + this.RemotingHelper.GetRemoteURI();              
                throw new ServiceManagementException(ErrorCode.ComponentInitializationError, description);
            }
            catch (Exception e)
            {               
                // Anything else is wrapped.
                throw new ServiceManagementException(e);
            }

            return result;
        }

        /// <summary>
        /// Requests the ServiceManagement Service to perform a Mail Receive operation.
        /// </summary>
        /// <exception cref="ServiceManagementException"/>
        /// <returns>The unique identifier of the Mail Receive request.</returns>
        public override int RequestEmailReceive()
        {
            // The id returned is the receive request's handle for the progress and stop methods.
            int result;

            try
            {
                // Standard stopwatch selection.
                Common.Stopwatch stopwatch = Common.Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Common.Logging.Log.IsTimingLoggingEnabledForCategory(ServiceLoggingCategory) && (stopwatch == null))
                {
                    stopwatch = new Common.Stopwatch(); // New stopwatch
                }

                if (Observer != null)
                {
                    // Argument-free hook before the request.
                    Observer.PreRequestEmailReceive();
                }

                // Forwarded with no parameters; what is received is decided on the remote side.
                result = _interceptor.RequestEmailReceive();

                if (Observer != null)
                {
                    // Post follows only a successful request.
                    Observer.PostRequestEmailReceive();
                }

                if (stopwatch != null)
                {
                    stopwatch.Stop();
                    Common.Logging.Log.Timing(TimingMarker, ServiceLoggingCategory, stopwatch, "");
                    Common.Logging.Log.TraceOut(ServiceLoggingCategory, stopwatch);
                }
            }
            catch (BaseException)
            {
                // Framework errors rethrown.
                throw;
            }
            catch (SocketException)
            {
                // Socket failure reported with URI.
                string description = "Could not contact ServiceManagement Service at " + this.RemotingHelper.GetRemoteURI();                
                throw new ServiceManagementException(ErrorCode.ComponentInitializationError, description);
            }
            catch (Exception e)
            {                
                // Other failures wrapped.
                throw new ServiceManagementException(e);
            }

            return result;
        }   
     
        /// <summary>
        /// Start the services which were stopped at the time of Audit Merge Request start.
        /// </summary>
        /// <returns>The services which requires an additional change to their service state.</returns>
        public override ServiceInfoDictionary ServicesStart()
        {
            // Holds the dictionary of services that still need a state change, as returned by the
            // interceptor; not copied or checked.
            ServiceInfoDictionary result;

            try
            {
                // Same stopwatch rule as the other operations.
                Common.Stopwatch stopwatch = Common.Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Common.Logging.Log.IsTimingLoggingEnabledForCategory(ServiceLoggingCategory) && (stopwatch == null))
                {
                    stopwatch = new Common.Stopwatch(); // New stopwatch
                }

                if (Observer != null)
                {
                    // Hook before the start request.
                    Observer.PreServicesStart();
                }

                // The remote side decides which services to start; this wrapper passes no list.
                result = _interceptor.ServicesStart();

                if (Observer != null)
                {
                    // Post only on success; on failure the caller gets an exception and no
                    // dictionary.
                    Observer.PostServicesStart();
                }

                if (stopwatch != null)
                {
                    stopwatch.Stop();
                    Common.Logging.Log.Timing(TimingMarker, ServiceLoggingCategory, stopwatch, "");
                    Common.Logging.Log.TraceOut(ServiceLoggingCategory, stopwatch);
                }
            }
            catch (BaseException)
            {
                // BaseException passes through.
                throw;
            }
            catch (SocketException)
            {
                // Unreachable service mapped to ComponentInitializationError.
                string description = "Could not contact ServiceManagement Service at " + this.RemotingHelper.GetRemoteURI();                
                throw new ServiceManagementException(ErrorCode.ComponentInitializationError, description);
            }
            catch (Exception e)
            {                
                // Other failures wrapped.
                throw new ServiceManagementException(e);
            }

            return result;
        }

        /// <summary>
        /// Stop all services which requires to be stopped on the ServiceManagement Host prior to MAPI Transformation request start.
        /// </summary>
        /// <returns>The services which require an additional change to the current service state.</returns>
        public override ServiceInfoDictionary ServicesStop()
        {
            // Counterpart of ServicesStart: the returned dictionary lists services that still need
            // attention, passed back unchanged.
            ServiceInfoDictionary result;

            try
            {
                // Standard stopwatch handling.
                Common.Stopwatch stopwatch = Common.Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Common.Logging.Log.IsTimingLoggingEnabledForCategory(ServiceLoggingCategory) && (stopwatch == null))
                {
                    stopwatch = new Common.Stopwatch(); // New stopwatch
                }

                if (Observer != null)
                {
                    // Hook before the stop request.
                    Observer.PreServicesStop();
                }

                // The set of services to stop is chosen remotely.
                result = _interceptor.ServicesStop();

                if (Observer != null)
                {
                    // Skipped if stopping failed.
                    Observer.PostServicesStop();
                }

                if (stopwatch != null)
                {
                    stopwatch.Stop();
                    Common.Logging.Log.Timing(TimingMarker, ServiceLoggingCategory, stopwatch, "");
                    Common.Logging.Log.TraceOut(ServiceLoggingCategory, stopwatch);
                }
            }
            catch (BaseException)
            {
                // Framework errors rethrown.
                throw;
            }
            catch (SocketException)
            {
                // URI included in the connection error.
                string description = "Could not contact ServiceManagement Service at " + this.RemotingHelper.GetRemoteURI();                
                throw new ServiceManagementException(ErrorCode.ComponentInitializationError, description);
            }
            catch (Exception e)
            {               
                // Wraps all remaining exceptions.
                throw new ServiceManagementException(e);
            }

            return result;
        }

        /// <summary>
        /// Restarts all services which require a service state change to be applied as a whole.
        /// </summary>
        /// <exception cref="ServiceManagementException"/>
        /// <returns>The services which require an additional change to the current service state.</returns>
        public override ServiceInfoDictionary ServicesRestart()
        {
            // Result dictionary from the restart request, returned as received.
            ServiceInfoDictionary result;

            try
            {
                // Stopwatch from TraceIn or newly made when timing is on.
                Common.Stopwatch stopwatch = Common.Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Common.Logging.Log.IsTimingLoggingEnabledForCategory(ServiceLoggingCategory) && (stopwatch == null))
                {
                    stopwatch = new Common.Stopwatch(); // New stopwatch
                }

                if (Observer != null)
                {
                    // Hook before the restart.
                    Observer.PreServicesRestart();
                }

                // A single remote call; how the restart is ordered is up to the remote side.
                result = _interceptor.ServicesRestart();


                if (Observer != null)
                {
                    // Post follows only a normal return.
                    Observer.PostServicesRestart();
                }

                if (stopwatch != null)
                {
                    stopwatch.Stop();
                    Common.Logging.Log.Timing(TimingMarker, ServiceLoggingCategory, stopwatch, "");
                    Common.Logging.Log.TraceOut(ServiceLoggingCategory, stopwatch);
                }
            }
            catch (BaseException)
            {
                // BaseException rethrown.
                throw;
            }
            catch (SocketException)
            {
                // Connection failure mapped with URI.
                string description = "Could not contact ServiceManagement Service at " + this.RemotingHelper.GetRemoteURI();                
                throw new ServiceManagementException(ErrorCode.ComponentInitializationError, description);
            }
            catch (Exception e)
            {                
                // Other exceptions wrapped.
                throw new ServiceManagementException(e);
            }

            return result;
        }

        /// <summary>
        /// Start the Service specified by <paramref name="serviceName"/>.
        /// </summary>
        /// <param name="serviceName">Specifies the serivce name to start.</param>
        /// <exception cref="ServiceManagementException"/>
        /// <returns></returns>
        public override ServiceStatus ServiceStart(string serviceName)
        {
            // Holds the status the interceptor reports for the named service after the start.
            ServiceStatus result;

            try
            {
                // Standard stopwatch handling.
                Common.Stopwatch stopwatch = Common.Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Common.Logging.Log.IsTimingLoggingEnabledForCategory(ServiceLoggingCategory) && (stopwatch == null))
                {
                    stopwatch = new Common.Stopwatch(); // New stopwatch
                }

                if (Observer != null)
                {
                    // The service name goes to the observer as given, including null or empty
                    // strings.
                    Observer.PreServiceStart(serviceName);
                }

                // The name is not validated here; unknown names are handled by the interceptor or
                // remote service.
                result = _interceptor.ServiceStart(serviceName);

                if (Observer != null)
                {
                    // Skipped if the start failed.
                    Observer.PostServiceStart(serviceName);
                }

                if (stopwatch != null)
                {
                    stopwatch.Stop();
                    Common.Logging.Log.Timing(TimingMarker, ServiceLoggingCategory, stopwatch, "");
                    Common.Logging.Log.TraceOut(ServiceLoggingCategory, stopwatch);
                }
            }
            catch (BaseException)
            {
                // Framework errors pass through.
                throw;
            }
            catch (SocketException)
            {
                // Socket failure reported with URI.
                string description = "Could not contact ServiceManagement Service at " + this.RemotingHelper.GetRemoteURI();
                throw new ServiceManagementException(ErrorCode.ComponentInitializationError, description);
            }
            catch (Exception e)
            {
                // Everything else is wrapped.
                throw new ServiceManagementException(e);
            }

            return result;
        }

        /// <summary>
        /// Stop the Service specified by <paramref name="serviceName"/>.
        /// </summary>
        /// <param name="serviceName">Specifies the serivce name to stop.</param>
        /// <exception cref="ServiceManagementException"/>
        /// <returns></returns>
        public override ServiceStatus ServiceStop(string serviceName)
        {
            // Status reported after the stop request, returned unchanged.
            ServiceStatus result;

            try
            {
                // Same stopwatch selection.
                Common.Stopwatch stopwatch = Common.Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Common.Logging.Log.IsTimingLoggingEnabledForCategory(ServiceLoggingCategory) && (stopwatch == null))
                {
                    stopwatch = new Common.Stopwatch(); // New stopwatch
                }

                if (Observer != null)
                {
                    // Hook sees the unvalidated name.
                    Observer.PreServiceStop(serviceName);
                }

                // Forwarded as-is to the interceptor.
                result = _interceptor.ServiceStop(serviceName);

                if (Observer != null)
                {
                    // Post only after a successful stop.
                    Observer.PostServiceStop(serviceName);
                }

                if (stopwatch != null)
                {
                    stopwatch.Stop();
                    Common.Logging.Log.Timing(TimingMarker, ServiceLoggingCategory, stopwatch, "");
                    Common.Logging.Log.TraceOut(ServiceLoggingCategory, stopwatch);
                }
            }
            catch (BaseException)
            {
                // BaseException rethrown.
                throw;
            }
            catch (SocketException)
            {
                // Unreachable service reported.
                string description = "Could not contact ServiceManagement Service at " + this.RemotingHelper.GetRemoteURI();
                throw new ServiceManagementException(ErrorCode.ComponentInitializationError, description);
            }
            catch (Exception e)
            {
                // Other failures wrapped.
                throw new ServiceManagementException(e);
            }

            return result;
        }

        /// <summary>
        /// Restarts the service specified by <paramref name="serviceName"/>.
        /// </summary>
        /// <param name="serviceName">Specifies the service name to restart.</param>
        /// <exception cref="ServiceManagementException"/>
        /// <returns></returns>
        public override ServiceStatus ServiceRestart(string serviceName)
        {
            // Status after restarting the named service.
            ServiceStatus result;

            try
            {
                // Standard stopwatch rule.
                Common.Stopwatch stopwatch = Common.Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Common.Logging.Log.IsTimingLoggingEnabledForCategory(ServiceLoggingCategory) && (stopwatch == null))
                {
                    stopwatch = new Common.Stopwatch(); // New stopwatch
                }

                if (Observer != null)
                {
                    // Hook before the restart.
                    Observer.PreServiceRestart(serviceName);
                }

                // One remote call; any stop and start sequencing happens remotely.
                result = _interceptor.ServiceRestart(serviceName);

                if (Observer != null)
                {
                    // Skipped on failure.
                    Observer.PostServiceRestart(serviceName);
                }

                if (stopwatch != null)
                {
                    stopwatch.Stop();
                    Common.Logging.Log.Timing(TimingMarker, ServiceLoggingCategory, stopwatch, "");
                    Common.Logging.Log.TraceOut(ServiceLoggingCategory, stopwatch);
                }
            }
            catch (BaseException)
            {
                // Framework errors rethrown.
                throw;
            }
            catch (SocketException)
            {
                // Connection failure with URI.
                string description = "Could not contact ServiceManagement Service at " + this.RemotingHelper.GetRemoteURI();                
                throw new ServiceManagementException(ErrorCode.ComponentInitializationError, description);
            }
            catch (Exception e)
            {                
                // Wraps other exceptions.
                throw new ServiceManagementException(e);
            }

            return result;
        }

        /// <summary>
        /// Returns the status of all managed services.
        /// </summary>
        /// <exception cref="ServiceManagementException"/>
        /// <returns>All managed service info.</returns>
        public override ServiceInfoDictionary GetServicesInfos()
        {
            // Information for all managed services, as a dictionary returned unchanged.
            ServiceInfoDictionary result;
            try
            {
                // Stopwatch handling as elsewhere.
                Common.Stopwatch stopwatch = Common.Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Common.Logging.Log.IsTimingLoggingEnabledForCategory(ServiceLoggingCategory) && (stopwatch == null))
                {
                    stopwatch = new Common.Stopwatch(); // New stopwatch
                }

                if (Observer != null)
                {
                    // Hook before the query.
                    Observer.PreGetServicesInfos();
                }

                // A fresh remote query on every call; nothing is cached.
                result = _interceptor.GetServicesInfos();

                if (Observer != null)
                {
                    // Skipped if the query failed.
                    Observer.PostGetServicesInfos();
                }

                if (stopwatch != null)
                {
                    stopwatch.Stop();
                    Common.Logging.Log.Timing(TimingMarker, ServiceLoggingCategory, stopwatch, "");
                    Common.Logging.Log.TraceOut(ServiceLoggingCategory, stopwatch);
                }
            }
            catch (BaseException)
            {
                // BaseException passes through.
                throw;
            }
            catch (SocketException)
            {
                // Socket failure mapped with URI.
                string description = "Could not contact ServiceManagement Service at " + this.RemotingHelper.GetRemoteURI();                
                throw new ServiceManagementException(ErrorCode.ComponentInitializationError, description);
            }
            catch (Exception e)
            {
                
                // Any other failure wrapped.
                throw new ServiceManagementException(e);
            }

            return result;
        }

        /// <summary>
        /// Retrieves the status of the service specified by <paramref name="serviceName"/>.
        /// </summary>
        /// <param name="serviceName">The service name.</param>
        /// <exception cref="ServiceManagementException"/>
        /// <returns>The service status for <paramref name="serviceName"/>.</returns>
        public override ServiceInfo GetServiceInfo(string serviceName)
        {
            // Information for one named service, returned as received.
            ServiceInfo result;

            try
            {
                // Same stopwatch selection.
                Common.Stopwatch stopwatch = Common.Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Common.Logging.Log.IsTimingLoggingEnabledForCategory(ServiceLoggingCategory) && (stopwatch == null))
                {
                    stopwatch = new Common.Stopwatch(); // New stopwatch
                }

                if (Observer != null)
                {
                    // Hook with the unchecked name.
                    Observer.PreGetServiceInfo(serviceName);
                }

                // The name is forwarded as given.
                result = _interceptor.GetServiceInfo(serviceName);

                if (Observer != null)
                {
                    // Post only on success.
                    Observer.PostGetServiceInfo(serviceName);
                }

                if (stopwatch != null)
                {
                    stopwatch.Stop();
                    Common.Logging.Log.Timing(TimingMarker, ServiceLoggingCategory, stopwatch, "");
                    Common.Logging.Log.TraceOut(ServiceLoggingCategory, stopwatch);
                }
            }
            catch (BaseException)
            {
                // Framework errors rethrown.
                throw;
            }
            catch (SocketException)
            {
                // Unreachable service reported with URI.
                string description = "Could not contact ServiceManagement Service at " + this.RemotingHelper.GetRemoteURI();                
                throw new ServiceManagementException(ErrorCode.ComponentInitializationError, description);
            }
            catch (Exception e)
            {               
                // Other exceptions wrapped.
                throw new ServiceManagementException(e);
            }

            return result;
        }

        /// <summary>
        /// Retrieves the status for all managed services.
        /// </summary>
        /// <exception cref="ServiceManagementException"/>
        /// <returns>The service status for all managed services.</returns>
        public override ServiceStatusDictionary GetServicesStatus()
        {
            // Status for every managed service, unlike GetServicesInfos which returns info
            // entries.
            ServiceStatusDictionary result;

            try
            {
                // Standard stopwatch rule.
                Common.Stopwatch stopwatch = Common.Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Common.Logging.Log.IsTimingLoggingEnabledForCategory(ServiceLoggingCategory) && (stopwatch == null))
                {
                    stopwatch = new Common.Stopwatch(); // New stopwatch
                }

                if (Observer != null)
                {
                    // Hook before the query.
                    Observer.PreGetServicesStatus();
                }

                // Each call is a new remote query.
                result = _interceptor.GetServicesStatus();

                if (Observer != null)
                {
                    // Skipped on failure.
                    Observer.PostGetServicesStatus();
                }

                if (stopwatch != null)
                {
                    stopwatch.Stop();
                    Common.Logging.Log.Timing(TimingMarker, ServiceLoggingCategory, stopwatch, "");
                    Common.Logging.Log.TraceOut(ServiceLoggingCategory, stopwatch);
                }
            }
            catch (BaseException)
            {
                // BaseException passes through unchanged.
                throw;
            }
            catch (SocketException)
            {
                // Connection failure reported with URI.
                string description = "Could not contact ServiceManagement Service at " + this.RemotingHelper.GetRemoteURI();                
                throw new ServiceManagementException(ErrorCode.ComponentInitializationError, description);
            }
            catch (Exception e)
            {                
                // Everything else wrapped.
                throw new ServiceManagementException(e);
            }

            return result;
        }

        /// <summary>
        /// Retrieves the status of the service specified by <paramref name="serviceName"/>.
        /// </summary>
        /// <param name="serviceName">The service name.</param>
        /// <exception cref="ServiceManagementException"/>
        /// <returns>The service status for <paramref name="serviceName"/>.</returns>
        public override ServiceStatus GetServiceStatus(string serviceName)
        {
            // Status of one named service, returned as received.
            ServiceStatus result;

            try
            {
                // Stopwatch from TraceIn or new when timing is enabled.
                Common.Stopwatch stopwatch = Common.Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Common.Logging.Log.IsTimingLoggingEnabledForCategory(ServiceLoggingCategory) && (stopwatch == null))
                {
                    stopwatch = new Common.Stopwatch(); // New stopwatch
                }

                if (Observer != null)
                {
                    // Hook with the service name.
                    Observer.PreGetServiceStatus(serviceName);
                }

                // Forwarded without validation.
                result = _interceptor.GetServiceStatus(serviceName);

                if (Observer != null)
                {
                    // Post only after a successful query.
                    Observer.PostGetServiceStatus(serviceName);
                }

                if (stopwatch != null)
                {
                    stopwatch.Stop();
                    Common.Logging.Log.Timing(TimingMarker, ServiceLoggingCategory, stopwatch, "");
                    Common.Logging.Log.TraceOut(ServiceLoggingCategory, stopwatch);
                }
            }
            catch (BaseException)
            {
                // Framework errors rethrown.
                throw;
            }
            catch (SocketException)
            {
                // Socket failure mapped.
                string description = "Could not contact ServiceManagement Service at " + this.RemotingHelper.GetRemoteURI();                
                throw new ServiceManagementException(ErrorCode.ComponentInitializationError, description);
            }
            catch (Exception e)
            {                
                // Wraps other exceptions.
                throw new ServiceManagementException(e);
            }

            return result;
        }

        /// <summary>
        /// Retrieves the detail status for the specified service.
        /// </summary>
        /// <param name="serviceName">The service name.</param>
        /// <returns>The service detail status information, if applicable. Otherwise an empty collection.</returns>
        public override StatusValueCollection GetServiceStatusValues(string serviceName)
        {
            // Detail values for one service; any empty-collection result comes from the
            // interceptor, since this wrapper returns whatever it gets.
            StatusValueCollection result;

            try
            {
                // Standard stopwatch handling.
                Common.Stopwatch stopwatch = Common.Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Common.Logging.Log.IsTimingLoggingEnabledForCategory(ServiceLoggingCategory) && (stopwatch == null))
                {
                    stopwatch = new Common.Stopwatch(); // New stopwatch
                }

                if (Observer != null)
                {
                    // Hook before the query.
                    Observer.PreGetServiceStatusValues(serviceName);
                }

                // The name is passed on unchanged.
                result = _interceptor.GetServiceStatusValues(serviceName);

                if (Observer != null)
                {
                    // Skipped on failure; a failure throws and never yields an empty collection.
                    Observer.PostGetServiceStatusValues(serviceName);
                }

                if (stopwatch != null)
                {
                    stopwatch.Stop();
                    Common.Logging.Log.Timing(TimingMarker, ServiceLoggingCategory, stopwatch, "");
                    Common.Logging.Log.TraceOut(ServiceLoggingCategory, stopwatch);
                }
            }
            catch (BaseException)
            {
                // BaseException rethrown.
                throw;
            }
            catch (SocketException)
            {
                // Unreachable service reported with URI.
                string description = "Could not contact ServiceManagement Service at " + this.RemotingHelper.GetRemoteURI();
                throw new ServiceManagementException(ErrorCode.ComponentInitializationError, description);
            }
            catch (Exception e)
            {
                // Other failures wrapped.
                throw new ServiceManagementException(e);
            }

            return result;
        }

        /// <summary>
        ///  Use Case - Execute Monitoring Cycle.
        ///  Executes a non-blocking monitoring cycle for the given monitor service.
        /// </summary>
        /// <param name="monitorServiceName">The monitor service name.</param>
        /// <exception cref="ServiceManagementException"/>
        /// <returns></returns>
        public override MonitorCycleEndStatus ExecuteMonitoringCycle(string monitorServiceName)
        {
            // End status of the monitoring cycle for the named monitor service, returned
            // unchanged.
            MonitorCycleEndStatus result;

            try
            {
                // The measured time spans the whole remote cycle, so it shows how long the cycle
                // took to run.
                Common.Stopwatch stopwatch = Common.Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Common.Logging.Log.IsTimingLoggingEnabledForCategory(ServiceLoggingCategory) && (stopwatch == null))
                {
                    stopwatch = new Common.Stopwatch(); // New stopwatch
                }

                if (Observer != null)
                {
                    // Hook with the monitor service name.
                    Observer.PreExecuteMonitoringCycle(monitorServiceName);
                }

                // The call returns only when the interceptor hands back the end status.
                result = _interceptor.ExecuteMonitoringCycle(monitorServiceName);

                if (Observer != null)
                {
                    // Post only after the cycle call returned.
                    Observer.PostExecuteMonitoringCycle(monitorServiceName);
                }

                if (stopwatch != null)
                {
                    stopwatch.Stop();
                    Common.Logging.Log.Timing(TimingMarker, ServiceLoggingCategory, stopwatch, "");
                    Common.Logging.Log.TraceOut(ServiceLoggingCategory, stopwatch);
                }
            }
            catch (BaseException)
            {
                // Framework errors pass through.
                throw;
            }
            catch (SocketException)
            {
                // Connection failure reported with URI.
                string description = "Could not contact ServiceManagement Service at " + this.RemotingHelper.GetRemoteURI();
                
                throw new ServiceManagementException(ErrorCode.ComponentInitializationError, description);
            }
            catch (Exception e)
            {
                // Other exceptions wrapped.
                throw new ServiceManagementException(e);
            }

            return result;
        }

        /// <summary>
        ///  Use Case - Execute Monitoring Cycle.
        ///  Begins a non-blocking monitoring cycle for the given monitor service.
        /// </summary>
        /// <param name="monitorServiceName">The monitor service name.</param>
        /// <exception cref="ServiceManagementException"/>
        /// <returns></returns>
        public override MonitorCycleBeginStatus BeginMonitoringCycle(string monitorServiceName)
        {
            // Begin status of a monitoring cycle; pairs with IsNonBlockingMonitoringCycleExecuting
            // to see whether the cycle is still running.
            MonitorCycleBeginStatus result;

            try
            {
                // Here the timing covers only starting the cycle, not its full run.
                Common.Stopwatch stopwatch = Common.Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Common.Logging.Log.IsTimingLoggingEnabledForCategory(ServiceLoggingCategory) && (stopwatch == null))
                {
                    stopwatch = new Common.Stopwatch(); // New stopwatch
                }

                if (Observer != null)
                {
                    // Hook before the begin request.
                    Observer.PreBeginMonitoringCycle(monitorServiceName);
                }

                // The monitor name is forwarded unchanged.
                result = _interceptor.BeginMonitoringCycle(monitorServiceName);

                if (Observer != null)
                {
                    // Post follows only a successful begin.
                    Observer.PostBeginMonitoringCycle(monitorServiceName);
                }

                if (stopwatch != null)
                {
                    stopwatch.Stop();
                    Common.Logging.Log.Timing(TimingMarker, ServiceLoggingCategory, stopwatch, "");
                    Common.Logging.Log.TraceOut(ServiceLoggingCategory, stopwatch);
                }
            }
            catch (BaseException)
            {
                // BaseException rethrown.
                throw;
            }
            catch (SocketException)
            {
                // Socket failure mapped with URI.
                string description = "Could not contact ServiceManagement Service at " + this.RemotingHelper.GetRemoteURI();                
                throw new ServiceManagementException(ErrorCode.ComponentInitializationError, description);
            }
            catch (Exception e)
            {                
                // Wraps other failures.
                throw new ServiceManagementException(e);
            }

            return result;
        }

        /// <summary>
        ///  Use Case - Stop or Restart Service.
        ///  Indicates if a monitoring cycle is currently executing in a non-blocking mode. See <see cref="BeginMonitoringCycle"/>
        /// </summary>
        /// <param name="monitorServiceName">The monitor service name.</param>
        /// <exception cref="ServiceManagementException"/>
        /// <returns></returns>
        public override bool IsNonBlockingMonitoringCycleExecuting(string monitorServiceName)
        {
            // True or false comes only from the remote answer; failures throw instead of returning
            // false.
            bool result;

            try
            {
                // Standard stopwatch selection.
                Common.Stopwatch stopwatch = Common.Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Common.Logging.Log.IsTimingLoggingEnabledForCategory(ServiceLoggingCategory) && (stopwatch == null))
                {
                    stopwatch = new Common.Stopwatch(); // New stopwatch
                }

                if (Observer != null)
                {
                    // Hook with the monitor name.
                    Observer.PreIsNonBlockingMonitoringCycleExecuting(monitorServiceName);
                }

                // Polled remotely each time it is called.
                result = _interceptor.IsNonBlockingMonitoringCycleExecuting(monitorServiceName);

                if (Observer != null)
                {
                    // Skipped on failure.
                    Observer.PostIsNonBlockingMonitoringCycleExecuting(monitorServiceName);
                }

                if (stopwatch != null)
                {
                    stopwatch.Stop();
                    Common.Logging.Log.Timing(TimingMarker, ServiceLoggingCategory, stopwatch, "");
                    Common.Logging.Log.TraceOut(ServiceLoggingCategory, stopwatch);
                }
            }
            catch (BaseException)
            {
                // Framework errors pass through.
                throw;
            }
            catch (SocketException)
            {
                // Connection failure reported with URI.
                string description = "Could not contact ServiceManagement Service at " + this.RemotingHelper.GetRemoteURI();
                
                throw new ServiceManagementException(ErrorCode.ComponentInitializationError, description);
            }
            catch (Exception e)
            {
               
                // Other exceptions wrapped.
                throw new ServiceManagementException(e);
            }

            return result;
        }

        /// <summary>
        /// Verifies if the <paramref name="configurationParameters" /> is syntactically correct before they are applied to <paramref name="monitorServiceName" />.
        /// </summary>
        /// <param name="monitorServiceName">The monitor service name.</param>
        /// <param name="configurationParameters">The configuration parameters.</param>
        /// <returns></returns>
        /// <exception cref="ServiceManagementException"/>
        public override object VerifyMonitorConfiguration(string monitorServiceName, object configurationParameters)
        {
            // Typed as object: whatever verification result the interceptor produces is returned
            // uncast and unchanged.
            object result;

            try
            {
                // Stopwatch rule as in the other operations.
                Common.Stopwatch stopwatch = Common.Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Common.Logging.Log.IsTimingLoggingEnabledForCategory(ServiceLoggingCategory) && (stopwatch == null))
                {
                    stopwatch = new Common.Stopwatch(); // New stopwatch
                }

                if (Observer != null)
                {
                    // The observer gets the same parameter object the interceptor will receive, so
                    // changes it makes are visible to the verification.
                    Observer.PreVerifyMonitorConfiguration(monitorServiceName, configurationParameters);
                }

                // Both arguments are forwarded unchecked; null parameters are left to the
                // interceptor.
                result = _interceptor.VerifyMonitorConfiguration(monitorServiceName, configurationParameters);

                if (Observer != null)
                {
                    // Post only after verification returned.
                    Observer.PostVerifyMonitorConfiguration(monitorServiceName, configurationParameters);
                }

                if (stopwatch != null)
                {
                    stopwatch.Stop();
                    Common.Logging.Log.Timing(TimingMarker, ServiceLoggingCategory, stopwatch, "");
                    Common.Logging.Log.TraceOut(ServiceLoggingCategory, stopwatch);
                }
            }
            catch (BaseException)
            {
                // BaseException rethrown.
                throw;
            }
            catch (SocketException)
            {
                // Unreachable service reported with URI.
                string description = "Could not contact ServiceManagement Service at " + this.RemotingHelper.GetRemoteURI();                
                throw new ServiceManagementException(ErrorCode.ComponentInitializationError, description);
            }
            catch (Exception e)
            {                
                // Everything else wrapped.
                throw new ServiceManagementException(e);
            }

            return result;
        }

        /// <summary>
        /// Restarts all the services managed by ServiceManagement without any dependency constraints.
        /// </summary>
        /// <exception cref="ServiceManagementException"/>
        /// <returns>The service information indicator of all services managed at the time of the package install.</returns>
        public override ServiceInfoDictionary WSCMRestartServices()
        {
            // Result dictionary from the parameterless restart of all managed services, returned
            // unchanged.
            ServiceInfoDictionary result;

            try
            {
                // Standard stopwatch handling.
                Common.Stopwatch stopwatch = Common.Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Common.Logging.Log.IsTimingLoggingEnabledForCategory(ServiceLoggingCategory) && (stopwatch == null))
                {
                    stopwatch = new Common.Stopwatch(); // New stopwatch
                }

                if (Observer != null)
                {
                    // Hook for the parameterless overload; each overload calls the observer hook
                    // with the same argument list it receives.
                    Observer.PreWSCMRestartServices();
                }

                // The overload is chosen at compile time, so this one forwards to the
                // interceptor's parameterless restart.
                result = _interceptor.WSCMRestartServices();

                if (Observer != null)
                {
                    // Skipped on failure.
                    Observer.PostWSCMRestartServices();
                }

                if (stopwatch != null)
                {
                    stopwatch.Stop();
                    Common.Logging.Log.Timing(TimingMarker, ServiceLoggingCategory, stopwatch, "");
                    Common.Logging.Log.TraceOut(ServiceLoggingCategory, stopwatch);
                }
            }
            catch (BaseException)
            {
                // Framework errors pass through.
                throw;
            }
            catch (SocketException)
            {
                // Socket failure mapped with URI.
                string description = "Could not contact ServiceManagement Service at " + this.RemotingHelper.GetRemoteURI();               
                throw new ServiceManagementException(ErrorCode.ComponentInitializationError, description);
            }
            catch (Exception e)
            {               
                // Other exceptions wrapped.
                throw new ServiceManagementException(e);
            }

            return result;
        }

        /// <summary>
        /// Restarts all the services managed by ServiceManagement without any dependency constraints.
        /// </summary>
        /// <param name="hostName">The host name of the ServiceManagement windows services.</param>
        /// <exception cref="ServiceManagementException"/>
        /// <returns>The service information indicator of all services managed at the time of the package install.</returns>
        public override ServiceInfoDictionary WSCMRestartServices(string hostName)
        {
            // Same as the parameterless restart but with an explicit host name, forwarded
            // unchecked.
            ServiceInfoDictionary result;

            try
            {
                // Stopwatch from TraceIn or new when timing is enabled.
                Common.Stopwatch stopwatch = Common.Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Common.Logging.Log.IsTimingLoggingEnabledForCategory(ServiceLoggingCategory) && (stopwatch == null))
                {
                    stopwatch = new Common.Stopwatch(); // New stopwatch
                }

                if (Observer != null)
                {
                    // The host name reaches the observer exactly as given.
                    Observer.PreWSCMRestartServices(hostName);
                }

                // The host here is a separate argument; the remoting host from the Host property
                // only decides which service endpoint receives the call.
                result = _interceptor.WSCMRestartServices(hostName);

                if (Observer != null)
                {
                    // Post only after success.
                    Observer.PostWSCMRestartServices(hostName);
                }

                if (stopwatch != null)
                {
                    stopwatch.Stop();
                    Common.Logging.Log.Timing(TimingMarker, ServiceLoggingCategory, stopwatch, "");
                    Common.Logging.Log.TraceOut(ServiceLoggingCategory, stopwatch);
                }
            }
            catch (BaseException)
            {
                // BaseException rethrown.
                throw;
            }
            catch (SocketException)
            {
                // The URI in this message is the remoting endpoint, not hostName.
                string description = "Could not contact ServiceManagement Service at " + this.RemotingHelper.GetRemoteURI();                
                throw new ServiceManagementException(ErrorCode.ComponentInitializationError, description);
            }
            catch (Exception e)
            {                
                // Wraps other failures.
                throw new ServiceManagementException(e);
            }

            return result;
        }

        /// <summary>
        /// Restarts all the services specified by <paramref name="windowsServicesNames"/> managed by ServiceManagement without any dependency constraints.
        /// </summary>
        /// <param name="windowsServicesNames">The list of ServiceManagement windows services.</param>
        /// <exception cref="ServiceManagementException"/>
        /// <returns>The service information indicator of all services managed at the time of the package install.</returns>
        public override ServiceInfoDictionary WSCMRestartServices(IEnumerable<string> windowsServicesNames)
        {
            // Restarts the named services; the sequence is forwarded as given, without enumerating
            // or copying it here.
            ServiceInfoDictionary result;

            try
            {
                // Standard stopwatch selection.
                Common.Stopwatch stopwatch = Common.Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Common.Logging.Log.IsTimingLoggingEnabledForCategory(ServiceLoggingCategory) && (stopwatch == null))
                {
                    stopwatch = new Common.Stopwatch(); // New stopwatch
                }

                if (Observer != null)
                {
                    // Observer and interceptor receive the same sequence instance; a lazily
                    // evaluated sequence may be enumerated separately by each.
                    Observer.PreWSCMRestartServices(windowsServicesNames);
                }

                // An empty or null sequence is not checked here.
                result = _interceptor.WSCMRestartServices(windowsServicesNames);

                if (Observer != null)
                {
                    // Skipped if the restart failed.
                    Observer.PostWSCMRestartServices(windowsServicesNames);
                }

                if (stopwatch != null)
                {
                    stopwatch.Stop();
                    Common.Logging.Log.Timing(TimingMarker, ServiceLoggingCategory, stopwatch, "");
                    Common.Logging.Log.TraceOut(ServiceLoggingCategory, stopwatch);
                }
            }
            catch (BaseException)
            {
                // Framework errors rethrown.
                throw;
            }
            catch (SocketException)
            {
                // Socket failure reported with URI.
                string description = "Could not contact ServiceManagement Service at " + this.RemotingHelper.GetRemoteURI();                
                throw new ServiceManagementException(ErrorCode.ComponentInitializationError, description);
            }
            catch (Exception e)
            {                
                // Other exceptions wrapped.
                throw new ServiceManagementException(e);
            }

            return result;
        }

        /// <summary>
        /// Restarts all the services specified by <paramref name="windowsServicesNames"/> managed by ServiceManagement without any dependency constraints.
        /// </summary>
        /// <param name="windowsServicesNames">The list of ServiceManagement windows services.</param>
        /// <param name="hostName">The host name of the ServiceManagement windows services.</param>
        /// <exception cref="ServiceManagementException"/>
        /// <returns>The service information indicator of all services managed at the time of the package install.</returns>
        public override ServiceInfoDictionary WSCMRestartServices(IEnumerable<string> windowsServicesNames, string hostName)
        {
            // Combines the named-services and host overloads; both arguments are forwarded
            // unchanged.
            ServiceInfoDictionary result;

            try
            {
                // Same stopwatch rule.
                Common.Stopwatch stopwatch = Common.Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Common.Logging.Log.IsTimingLoggingEnabledForCategory(ServiceLoggingCategory) && (stopwatch == null))
                {
                    stopwatch = new Common.Stopwatch(); // New stopwatch
                }

                if (Observer != null)
                {
                    // Hook gets both arguments in the same order as the interceptor.
                    Observer.PreWSCMRestartServices(windowsServicesNames, hostName);
                }

                // hostName is passed separately from the remoting endpoint taken from Host and
                // Port.
                result = _interceptor.WSCMRestartServices(windowsServicesNames, hostName);

                if (Observer != null)
                {
                    // Post only on success.
                    Observer.PostWSCMRestartServices(windowsServicesNames, hostName);
                }

                if (stopwatch != null)
                {
                    stopwatch.Stop();
                    Common.Logging.Log.Timing(TimingMarker, ServiceLoggingCategory, stopwatch, "");
                    Common.Logging.Log.TraceOut(ServiceLoggingCategory, stopwatch);
                }
            }
            catch (BaseException)
            {
                // BaseException passes through.
                throw;
            }
            catch (SocketException)
            {
                // The message names the remoting endpoint URI.
                string description = "Could not contact ServiceManagement Service at " + this.RemotingHelper.GetRemoteURI();                
                throw new ServiceManagementException(ErrorCode.ComponentInitializationError, description);
            }
            catch (Exception e)
            {               
                // Other failures wrapped.
                throw new ServiceManagementException(e);
            }

            return result;
        }

        /// <summary>
        /// Restarts all the services specified by <paramref name="serviceInfoDictionary"/> without any dependency constraints.
        /// </summary>
        /// <param name="serviceInfoDictionary">The service information indicator for ServiceManagement.</param>
        /// <exception cref="ServiceManagementException"/>
        /// <returns>The service information indicator of all services managed at the time of the package install.</returns>
        public override ServiceInfoDictionary WSCMRestartServices(ServiceInfoDictionary serviceInfoDictionary)
        {
            // Takes a service info dictionary and returns another; the input is passed by
            // reference, not copied.
            ServiceInfoDictionary result;

            try
            {
                // Standard stopwatch handling.
                Common.Stopwatch stopwatch = Common.Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Common.Logging.Log.IsTimingLoggingEnabledForCategory(ServiceLoggingCategory) && (stopwatch == null))
                {
                    stopwatch = new Common.Stopwatch(); // New stopwatch
                }

                if (Observer != null)
                {
                    // The observer sees the same dictionary instance that is forwarded next.
                    Observer.PreWSCMRestartServices(serviceInfoDictionary);
                }

                // Which services restart is decided from the dictionary's contents by the
                // interceptor.
                result = _interceptor.WSCMRestartServices(serviceInfoDictionary);

                if (Observer != null)
                {
                    // Skipped when the restart failed.
                    Observer.PostWSCMRestartServices(serviceInfoDictionary);
                }

                if (stopwatch != null)
                {
                    stopwatch.Stop();
                    Common.Logging.Log.Timing(TimingMarker, ServiceLoggingCategory, stopwatch, "");
                    Common.Logging.Log.TraceOut(ServiceLoggingCategory, stopwatch);
                }
            }
            catch (BaseException)
            {
                // Framework errors rethrown.
                throw;
            }
            catch (SocketException)
            {
                // Connection failure with URI.
                string description = "Could not contact ServiceManagement Service at " + this.RemotingHelper.GetRemoteURI();                
                throw new ServiceManagementException(ErrorCode.ComponentInitializationError, description);
            }
            catch (Exception e)
            {               
                // Everything else wrapped.
                throw new ServiceManagementException(e);
            }

            return result;
        }

        /// <summary>
        /// Restarts the windows service <paramref name="windowsServiceName"/>.
        /// </summary>
        /// <param name="windowsServiceName">The ServiceManagement windows service name.</param>
        /// <exception cref="ServiceManagementException"/>
        public override ServiceStatus WSCMRestartService(string windowsServiceName)
        {
            // Status of the single restarted Windows service, returned as received.
            ServiceStatus result;

            try
            {
                // Stopwatch rule as elsewhere.
                Common.Stopwatch stopwatch = Common.Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Common.Logging.Log.IsTimingLoggingEnabledForCategory(ServiceLoggingCategory) && (stopwatch == null))
                {
                    stopwatch = new Common.Stopwatch(); // New stopwatch
                }

                if (Observer != null)
                {
                    // Hook with the service name.
                    Observer.PreWSCMRestartService(windowsServiceName);
                }

                // Single-name overload; the name is not checked here.
                result = _interceptor.WSCMRestartService(windowsServiceName);

                if (Observer != null)
                {
                    // Post only after success.
                    Observer.PostWSCMRestartService(windowsServiceName);
                }

                if (stopwatch != null)
                {
                    stopwatch.Stop();
                    Common.Logging.Log.Timing(TimingMarker, ServiceLoggingCategory, stopwatch, "");
                    Common.Logging.Log.TraceOut(ServiceLoggingCategory, stopwatch);
                }
            }
            catch (BaseException)
            {
                // BaseException rethrown.
                throw;
            }
            catch (SocketException)
            {
                // Unreachable service reported with URI.
                string description = "Could not contact ServiceManagement Service at " + this.RemotingHelper.GetRemoteURI();
                throw new ServiceManagementException(ErrorCode.ComponentInitializationError, description);
            }
            catch (Exception e)
            {
                // Other exceptions wrapped.
                throw new ServiceManagementException(e);
            }

            return result;
        }

        /// <summary>
        /// Restarts the windows service <paramref name="windowsServiceName"/> at host <paramref name="hostName"/>.
        /// </summary>
        /// <param name="windowsServiceName">The ServiceManagement windows service name.</param>
        /// <param name="hostName">The host name of the ServiceManagement windows service.</param>
        /// <exception cref="ServiceManagementException"/>
        public override ServiceStatus WSCMRestartService(string windowsServiceName, string hostName)
        {
            // Host-qualified form of WSCMRestartService; both strings forwarded unchanged.
            ServiceStatus result;

            try
            {
                // Standard stopwatch selection.
                Common.Stopwatch stopwatch = Common.Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Common.Logging.Log.IsTimingLoggingEnabledForCategory(ServiceLoggingCategory) && (stopwatch == null))
                {
                    stopwatch = new Common.Stopwatch(); // New stopwatch
                }

                if (Observer != null)
                {
                    // Observer receives name then host, in the same order as the call below.
                    Observer.PreWSCMRestartService(windowsServiceName, hostName);
                }

                // hostName is an argument of the call; the remoting endpoint still comes from Host
                // and Port.
                result = _interceptor.WSCMRestartService(windowsServiceName, hostName);

                if (Observer != null)
                {
                    // Skipped on failure.
                    Observer.PostWSCMRestartService(windowsServiceName, hostName);
                }

                if (stopwatch != null)
                {
                    stopwatch.Stop();
                    Common.Logging.Log.Timing(TimingMarker, ServiceLoggingCategory, stopwatch, "");
                    Common.Logging.Log.TraceOut(ServiceLoggingCategory, stopwatch);
                }
            }
            catch (BaseException)
            {
                // Framework errors pass through.
                throw;
            }
            catch (SocketException)
            {
                // Socket failure mapped with URI.
                string description = "Could not contact ServiceManagement Service at " + this.RemotingHelper.GetRemoteURI();
                throw new ServiceManagementException(ErrorCode.ComponentInitializationError, description);
            }
            catch (Exception e)
            {
                // Other failures wrapped.
                throw new ServiceManagementException(e);
            }

            return result;
        }

        /// <summary>
        /// Starts the windows service <paramref name="windowsServiceName"/>.
        /// </summary>
        /// <param name="windowsServiceName">The ServiceManagement windows service name.</param>
        /// <exception cref="ServiceManagementException"/>
        public override ServiceStatus WSCMStartService(string windowsServiceName)
        {
            // Status after starting one Windows service on the default target.
            ServiceStatus result;

            try
            {
                // Stopwatch from TraceIn or new when timing is on.
                Common.Stopwatch stopwatch = Common.Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Common.Logging.Log.IsTimingLoggingEnabledForCategory(ServiceLoggingCategory) && (stopwatch == null))
                {
                    stopwatch = new Common.Stopwatch(); // New stopwatch
                }

                if (Observer != null)
                {
                    // Hook with the unchecked name.
                    Observer.PreWSCMStartService(windowsServiceName);
                }

                // Forwarded as given.
                result = _interceptor.WSCMStartService(windowsServiceName);

                if (Observer != null)
                {
                    // Post only after success.
                    Observer.PostWSCMStartService(windowsServiceName);
                }

                if (stopwatch != null)
                {
                    stopwatch.Stop();
                    Common.Logging.Log.Timing(TimingMarker, ServiceLoggingCategory, stopwatch, "");
                    Common.Logging.Log.TraceOut(ServiceLoggingCategory, stopwatch);
                }
            }
            catch (BaseException)
            {
                // BaseException rethrown.
                throw;
            }
            catch (SocketException)
            {
                // Connection failure reported.
                string description = "Could not contact ServiceManagement Service at " + this.RemotingHelper.GetRemoteURI();
                throw new ServiceManagementException(ErrorCode.ComponentInitializationError, description);
            }
            catch (Exception e)
            {
                // Wraps other exceptions.
                throw new ServiceManagementException(e);
            }

            return result;
        }

        /// <summary>
        /// Starts all the windows service specified in <paramref name="windowsServicesNames"/>.
        /// </summary>
        /// <param name="windowsServicesNames">The list of ServiceManagement windows services.</param>
        /// <exception cref="ServiceManagementException"/>
        public override ServiceInfoDictionary WSCMStartServices(IEnumerable<string> windowsServicesNames)
        {
            // Starts every named service and returns the resulting info dictionary unchanged.
            ServiceInfoDictionary result;

            try
            {
                // Standard stopwatch handling.
                Common.Stopwatch stopwatch = Common.Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Common.Logging.Log.IsTimingLoggingEnabledForCategory(ServiceLoggingCategory) && (stopwatch == null))
                {
                    stopwatch = new Common.Stopwatch(); // New stopwatch
                }

                if (Observer != null)
                {
                    // Observer and interceptor share the same sequence instance.
                    Observer.PreWSCMStartServices(windowsServicesNames);
                }

                // The sequence is not enumerated or validated here.
                result = _interceptor.WSCMStartServices(windowsServicesNames);

                if (Observer != null)
                {
                    // Skipped if the start failed.
                    Observer.PostWSCMStartServices(windowsServicesNames);
                }

                if (stopwatch != null)
                {
                    stopwatch.Stop();
                    Common.Logging.Log.Timing(TimingMarker, ServiceLoggingCategory, stopwatch, "");
                    Common.Logging.Log.TraceOut(ServiceLoggingCategory, stopwatch);
                }
            }
            catch (BaseException)
            {
                // Framework errors rethrown.
                throw;
            }
            catch (SocketException)
            {
                // Socket failure with URI.
                string description = "Could not contact ServiceManagement Service at " + this.RemotingHelper.GetRemoteURI();
                throw new ServiceManagementException(ErrorCode.ComponentInitializationError, description);
            }
            catch (Exception e)
            {
                // Other failures wrapped.
                throw new ServiceManagementException(e);
            }

            return result;
        }

        /// <summary>
        /// Starts all the windows service specified in <paramref name="windowsServicesNames"/> running at <paramref name="hostName"/>.
        /// </summary>
        /// <param name="windowsServicesNames">The list of ServiceManagement windows services.</param>
        /// <param name="hostName">The host name of the ServiceManagement windows services.</param>
        /// <exception cref="ServiceManagementException"/>
        public override ServiceInfoDictionary WSCMStartServices(IEnumerable<string> windowsServicesNames, string hostName)
        {
            // Host-qualified multi-service start; both arguments forwarded unchanged.
            ServiceInfoDictionary result;

            try
            {
                // Same stopwatch rule.
                Common.Stopwatch stopwatch = Common.Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Common.Logging.Log.IsTimingLoggingEnabledForCategory(ServiceLoggingCategory) && (stopwatch == null))
                {
                    stopwatch = new Common.Stopwatch(); // New stopwatch
                }

                if (Observer != null)
                {
                    // Hook receives the sequence and host.
                    Observer.PreWSCMStartServices(windowsServicesNames, hostName);
                }

                // The hostName argument is separate from the remoting endpoint.
                result = _interceptor.WSCMStartServices(windowsServicesNames, hostName);

                if (Observer != null)
                {
                    // Post only after success.
                    Observer.PostWSCMStartServices(windowsServicesNames, hostName);
                }

                if (stopwatch != null)
                {
                    stopwatch.Stop();
                    Common.Logging.Log.Timing(TimingMarker, ServiceLoggingCategory, stopwatch, "");
                    Common.Logging.Log.TraceOut(ServiceLoggingCategory, stopwatch);
                }
            }
            catch (BaseException)
            {
                // BaseException passes through.
                throw;
            }
            catch (SocketException)
            {
                // Connection failure reported with the endpoint URI.
                string description = "Could not contact ServiceManagement Service at " + this.RemotingHelper.GetRemoteURI();
                throw new ServiceManagementException(ErrorCode.ComponentInitializationError, description);
            }
            catch (Exception e)
            {
                // Wraps other failures.
                throw new ServiceManagementException(e);
            }

            return result;
        }

        /// <summary>
        /// Starts all the windows service specified in <paramref name="serviceInfoDictionary"/>.
        /// </summary>
        /// <param name="serviceInfoDictionary">The ServiceManagement service information structure.</param>
        /// <exception cref="ServiceManagementException"/>
        public override ServiceInfoDictionary WSCMStartServices(ServiceInfoDictionary serviceInfoDictionary)
        {
            // Starts the services described by the dictionary; the same instance goes to observer
            // and interceptor.
            ServiceInfoDictionary result;

            try
            {
                // Standard stopwatch selection.
                Common.Stopwatch stopwatch = Common.Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Common.Logging.Log.IsTimingLoggingEnabledForCategory(ServiceLoggingCategory) && (stopwatch == null))
                {
                    stopwatch = new Common.Stopwatch(); // New stopwatch
                }

                if (Observer != null)
                {
                    // Hook before the start.
                    Observer.PreWSCMStartServices(serviceInfoDictionary);
                }

                // The dictionary contents decide what starts; nothing is filtered here.
                result = _interceptor.WSCMStartServices(serviceInfoDictionary);

                if (Observer != null)
                {
                    // Skipped on failure.
                    Observer.PostWSCMStartServices(serviceInfoDictionary);
                }

                if (stopwatch != null)
                {
                    stopwatch.Stop();
                    Common.Logging.Log.Timing(TimingMarker, ServiceLoggingCategory, stopwatch, "");
                    Common.Logging.Log.TraceOut(ServiceLoggingCategory, stopwatch);
                }
            }
            catch (BaseException)
            {
                // Framework errors rethrown.
                throw;
            }
            catch (SocketException)
            {
                // Socket failure with URI.
                string description = "Could not contact ServiceManagement Service at " + this.RemotingHelper.GetRemoteURI();
                throw new ServiceManagementException(ErrorCode.ComponentInitializationError, description);
            }
            catch (Exception e)
            {
                // Everything else wrapped.
                throw new ServiceManagementException(e);
            }

            return result;
        }

        /// <summary>
        /// Starts the windows service <paramref name="windowsServiceName"/> running at host <paramref name="hostName"/>.
        /// </summary>
        /// <param name="windowsServiceName">The ServiceManagement windows service name.</param>
        /// <param name="hostName">The host name of the ServiceManagement windows service.</param>
        /// <exception cref="ServiceManagementException"/>
        public override ServiceStatus WSCMStartService(string windowsServiceName, string hostName)
        {
            // Host-qualified single start; status returned as received.
            ServiceStatus result;

            try
            {
                // Stopwatch rule as elsewhere.
                Common.Stopwatch stopwatch = Common.Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Common.Logging.Log.IsTimingLoggingEnabledForCategory(ServiceLoggingCategory) && (stopwatch == null))
                {
                    stopwatch = new Common.Stopwatch(); // New stopwatch
                }

                if (Observer != null)
                {
                    // Hook with name and host.
                    Observer.PreWSCMStartService(windowsServiceName, hostName);
                }

                // Both strings forwarded unchecked.
                result = _interceptor.WSCMStartService(windowsServiceName, hostName);

                if (Observer != null)
                {
                    // Post only on success.
                    Observer.PostWSCMStartService(windowsServiceName, hostName);
                }

                if (stopwatch != null)
                {
                    stopwatch.Stop();
                    Common.Logging.Log.Timing(TimingMarker, ServiceLoggingCategory, stopwatch, "");
                    Common.Logging.Log.TraceOut(ServiceLoggingCategory, stopwatch);
                }
            }
            catch (BaseException)
            {
                // BaseException rethrown.
                throw;
            }
            catch (SocketException)
            {
                // Unreachable service reported.
                string description = "Could not contact ServiceManagement Service at " + this.RemotingHelper.GetRemoteURI();
                throw new ServiceManagementException(ErrorCode.ComponentInitializationError, description);
            }
            catch (Exception e)
            {
                // Other exceptions wrapped.
                throw new ServiceManagementException(e);
            }

            return result;
        }

        /// <summary>
        /// Stops the windows service <paramref name="windowsServiceName"/>.
        /// </summary>
        /// <param name="windowsServiceName">The ServiceManagement windows service name.</param>
        /// <exception cref="ServiceManagementException"/>
        public override ServiceStatus WSCMStopService(string windowsServiceName)
        {
            // Status after stopping one Windows service.
            ServiceStatus result;

            try
            {
                // Standard stopwatch handling.
                Common.Stopwatch stopwatch = Common.Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Common.Logging.Log.IsTimingLoggingEnabledForCategory(ServiceLoggingCategory) && (stopwatch == null))
                {
                    stopwatch = new Common.Stopwatch(); // New stopwatch
                }

                if (Observer != null)
                {
                    // Hook with the name.
                    Observer.PreWSCMStopService(windowsServiceName);
                }

                // Forwarded without validation.
                result = _interceptor.WSCMStopService(windowsServiceName);

                if (Observer != null)
                {
                    // Skipped on failure.
                    Observer.PostWSCMStopService(windowsServiceName);
                }

                if (stopwatch != null)
                {
                    stopwatch.Stop();
                    Common.Logging.Log.Timing(TimingMarker, ServiceLoggingCategory, stopwatch, "");
                    Common.Logging.Log.TraceOut(ServiceLoggingCategory, stopwatch);
                }
            }
            catch (BaseException)
            {
                // Framework errors pass through.
                throw;
            }
            catch (SocketException)
            {
                // Connection failure with URI.
                string description = "Could not contact ServiceManagement Service at " + this.RemotingHelper.GetRemoteURI();
                throw new ServiceManagementException(ErrorCode.ComponentInitializationError, description);
            }
            catch (Exception e)
            {
                // Wraps other failures.
                throw new ServiceManagementException(e);
            }

            return result;
        }

        /// <summary>
        /// Stops all the windows services specified in <paramref name="windowsServicesNames"/>.
        /// </summary>
        /// <param name="windowsServicesNames">The list of ServiceManagement windows services.</param>
        /// <exception cref="ServiceManagementException"/>
        public override ServiceInfoDictionary WSCMStopServices(IEnumerable<string> windowsServicesNames)
        {
            // Stops every named service; the resulting dictionary is returned unchanged.
            ServiceInfoDictionary result;

            try
            {
                // Same stopwatch rule.
                Common.Stopwatch stopwatch = Common.Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Common.Logging.Log.IsTimingLoggingEnabledForCategory(ServiceLoggingCategory) && (stopwatch == null))
                {
                    stopwatch = new Common.Stopwatch(); // New stopwatch
                }

                if (Observer != null)
                {
                    // Observer sees the same sequence instance.
                    Observer.PreWSCMStopServices(windowsServicesNames);
                }

                // Sequence not enumerated or checked here.
                result = _interceptor.WSCMStopServices(windowsServicesNames);

                if (Observer != null)
                {
                    // Post only after success.
                    Observer.PostWSCMStopServices(windowsServicesNames);
                }

                if (stopwatch != null)
                {
                    stopwatch.Stop();
                    Common.Logging.Log.Timing(TimingMarker, ServiceLoggingCategory, stopwatch, "");
                    Common.Logging.Log.TraceOut(ServiceLoggingCategory, stopwatch);
                }
            }
            catch (BaseException)
            {
                // BaseException rethrown.
                throw;
            }
            catch (SocketException)
            {
                // Socket failure mapped.
                string description = "Could not contact ServiceManagement Service at " + this.RemotingHelper.GetRemoteURI();
                throw new ServiceManagementException(ErrorCode.ComponentInitializationError, description);
            }
            catch (Exception e)
            {
                // Other exceptions wrapped.
                throw new ServiceManagementException(e);
            }

            return result;
        }

        /// <summary>
        /// Stops all the windows services specified in <paramref name="windowsServicesNames"/> running at <paramref name="hostName"/>.
        /// </summary>
        /// <param name="windowsServicesNames">The list of ServiceManagement windows services.</param>
        /// <param name="hostName">The host name of the ServiceManagement windows services.</param>
        /// <exception cref="ServiceManagementException"/>
        public override ServiceInfoDictionary WSCMStopServices(IEnumerable<string> windowsServicesNames, string hostName)
        {
            // Host-qualified multi-service stop; both arguments forwarded as given.
            ServiceInfoDictionary result;

            try
            {
                // Stopwatch from TraceIn or new when timing is enabled.
                Common.Stopwatch stopwatch = Common.Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Common.Logging.Log.IsTimingLoggingEnabledForCategory(ServiceLoggingCategory) && (stopwatch == null))
                {
                    stopwatch = new Common.Stopwatch(); // New stopwatch
                }

                if (Observer != null)
                {
                    // Hook receives sequence and host.
                    Observer.PreWSCMStopServices(windowsServicesNames, hostName);
                }

                // hostName travels as an argument; the endpoint is still Host and Port.
                result = _interceptor.WSCMStopServices(windowsServicesNames, hostName);

                if (Observer != null)
                {
                    // Skipped if the stop failed.
                    Observer.PostWSCMStopServices(windowsServicesNames, hostName);
                }

                if (stopwatch != null)
                {
                    stopwatch.Stop();
                    Common.Logging.Log.Timing(TimingMarker, ServiceLoggingCategory, stopwatch, "");
                    Common.Logging.Log.TraceOut(ServiceLoggingCategory, stopwatch);
                }
            }
            catch (BaseException)
            {
                // Framework errors rethrown.
                throw;
            }
            catch (SocketException)
            {
                // Connection failure with endpoint URI.
                string description = "Could not contact ServiceManagement Service at " + this.RemotingHelper.GetRemoteURI();
                throw new ServiceManagementException(ErrorCode.ComponentInitializationError, description);
            }
            catch (Exception e)
            {
                // Wraps other failures.
                throw new ServiceManagementException(e);
            }

            return result;
        }

        /// <summary>
        /// Stops all the windows services specified in <paramref name="serviceInfoDictionary"/>.
        /// </summary>
        /// <param name="serviceInfoDictionary">The ServiceManagement service information structure.</param>
        /// <exception cref="ServiceManagementException"/>
        public override ServiceInfoDictionary WSCMStopServices(ServiceInfoDictionary serviceInfoDictionary)
        {
            // Stops the services described by the dictionary; the instance is shared with the
            // observer.
            ServiceInfoDictionary result;

            try
            {
                // Standard stopwatch selection.
                Common.Stopwatch stopwatch = Common.Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Common.Logging.Log.IsTimingLoggingEnabledForCategory(ServiceLoggingCategory) && (stopwatch == null))
                {
                    stopwatch = new Common.Stopwatch(); // New stopwatch
                }

                if (Observer != null)
                {
                    // Hook before the stop.
                    Observer.PreWSCMStopServices(serviceInfoDictionary);
                }

                // Dictionary contents decide what stops.
                result = _interceptor.WSCMStopServices(serviceInfoDictionary);

                if (Observer != null)
                {
                    // Post only after success.
                    Observer.PostWSCMStopServices(serviceInfoDictionary);
                }

                if (stopwatch != null)
                {
                    stopwatch.Stop();
                    Common.Logging.Log.Timing(TimingMarker, ServiceLoggingCategory, stopwatch, "");
                    Common.Logging.Log.TraceOut(ServiceLoggingCategory, stopwatch);
                }
            }
            catch (BaseException)
            {
                // BaseException passes through.
                throw;
            }
            catch (SocketException)
            {
                // Unreachable service reported.
                string description = "Could not contact ServiceManagement Service at " + this.RemotingHelper.GetRemoteURI();
                throw new ServiceManagementException(ErrorCode.ComponentInitializationError, description);
            }
            catch (Exception e)
            {
                // Everything else wrapped.
                throw new ServiceManagementException(e);
            }

            return result;
        }

        /// <summary>
        /// Stops the windows service <paramref name="windowsServiceName"/> running at host <paramref name="hostName"/>.
        /// </summary>
        /// <param name="windowsServiceName">The ServiceManagement windows service name.</param>
        /// <param name="hostName">The host name of the ServiceManagement windows service.</param>
        /// <exception cref="ServiceManagementException"/>
        public override ServiceStatus WSCMStopService(string windowsServiceName, string hostName)
        {
            // Host-qualified single stop; status returned as received.
            ServiceStatus result;

            try
            {
                // Same stopwatch rule.
                Common.Stopwatch stopwatch = Common.Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Common.Logging.Log.IsTimingLoggingEnabledForCategory(ServiceLoggingCategory) && (stopwatch == null))
                {
                    stopwatch = new Common.Stopwatch(); // New stopwatch
                }

                if (Observer != null)
                {
                    // Hook with name and host.
                    Observer.PreWSCMStopService(windowsServiceName, hostName);
                }

                // Both strings forwarded unchecked.
                result = _interceptor.WSCMStopService(windowsServiceName, hostName);

                if (Observer != null)
                {
                    // Skipped on failure.
                    Observer.PostWSCMStopService(windowsServiceName, hostName);
                }

                if (stopwatch != null)
                {
                    stopwatch.Stop();
                    Common.Logging.Log.Timing(TimingMarker, ServiceLoggingCategory, stopwatch, "");
                    Common.Logging.Log.TraceOut(ServiceLoggingCategory, stopwatch);
                }
            }
            catch (BaseException)
            {
                // Framework errors rethrown.
                throw;
            }
            catch (SocketException)
            {
                // Socket failure with URI.
                string description = "Could not contact ServiceManagement Service at " + this.RemotingHelper.GetRemoteURI();
                throw new ServiceManagementException(ErrorCode.ComponentInitializationError, description);
            }
            catch (Exception e)
            {
                // Other exceptions wrapped.
                throw new ServiceManagementException(e);
            }

            return result;
        }

        /// <summary>
        /// Retreives the status of the specified windows service.
        /// </summary>
        /// <param name="windowsServiceName">The ServiceManagement windows service name.</param>
        /// <exception cref="ServiceManagementException"/>
        public override ServiceStatus WSCMGetServiceStatus(string windowsServiceName)
        {
            // Status of one Windows service, queried afresh each call.
            ServiceStatus result;

            try
            {
                // Standard stopwatch handling.
                Common.Stopwatch stopwatch = Common.Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Common.Logging.Log.IsTimingLoggingEnabledForCategory(ServiceLoggingCategory) && (stopwatch == null))
                {
                    stopwatch = new Common.Stopwatch(); // New stopwatch
                }

                if (Observer != null)
                {
                    // Hook with the name.
                    Observer.PreWSCMGetServiceStatus(windowsServiceName);
                }

                // No caching: every call reaches the remote side.
                result = _interceptor.WSCMGetServiceStatus(windowsServiceName);

                if (Observer != null)
                {
                    // Post only after success.
                    Observer.PostWSCMGetServiceStatus(windowsServiceName);
                }

                if (stopwatch != null)
                {
                    stopwatch.Stop();
                    Common.Logging.Log.Timing(TimingMarker, ServiceLoggingCategory, stopwatch, "");
                    Common.Logging.Log.TraceOut(ServiceLoggingCategory, stopwatch);
                }
            }
            catch (BaseException)
            {
                // BaseException rethrown.
                throw;
            }
            catch (SocketException)
            {
                // Connection failure mapped.
                string description = "Could not contact ServiceManagement Service at " + this.RemotingHelper.GetRemoteURI();
                throw new ServiceManagementException(ErrorCode.ComponentInitializationError, description);
            }
            catch (Exception e)
            {
                // Wraps other failures.
                throw new ServiceManagementException(e);
            }

            return result;
        }

        /// <summary>
        /// Retreives the status of the specified windows service running at specified host.
        /// </summary>
        /// <param name="windowsServiceName">The ServiceManagement windows service name.</param>
        /// <param name="hostName">The host name of the ServiceManagement windows service.</param>
        /// <exception cref="ServiceManagementException"/>
        public override ServiceStatus WSCMGetServiceStatus(string windowsServiceName, string hostName)
        {
            // Host-qualified status query; status returned as received.
            ServiceStatus result;

            try
            {
                // Stopwatch rule as elsewhere.
                Common.Stopwatch stopwatch = Common.Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Common.Logging.Log.IsTimingLoggingEnabledForCategory(ServiceLoggingCategory) && (stopwatch == null))
                {
                    stopwatch = new Common.Stopwatch(); // New stopwatch
                }

                if (Observer != null)
                {
                    // Hook with name and host.
                    Observer.PreWSCMGetServiceStatus(windowsServiceName, hostName);
                }

                // hostName is an argument, separate from the remoting endpoint.
                result = _interceptor.WSCMGetServiceStatus(windowsServiceName, hostName);

                if (Observer != null)
                {
                    // Skipped on failure.
                    Observer.PostWSCMGetServiceStatus(windowsServiceName, hostName);
                }

                if (stopwatch != null)
                {
                    stopwatch.Stop();
                    Common.Logging.Log.Timing(TimingMarker, ServiceLoggingCategory, stopwatch, "");
                    Common.Logging.Log.TraceOut(ServiceLoggingCategory, stopwatch);
                }
            }
            catch (BaseException)
            {
                // Framework errors pass through.
                throw;
            }
            catch (SocketException)
            {
                // Socket failure with endpoint URI.
                string description = "Could not contact ServiceManagement Service at " + this.RemotingHelper.GetRemoteURI();
                throw new ServiceManagementException(ErrorCode.ComponentInitializationError, description);
            }
            catch (Exception e)
            {
                // Other exceptions wrapped.
                throw new ServiceManagementException(e);
            }

            return result;
        }

        /// <summary>
        /// Retrieves the status of all windows service specified in <paramref name="windowsServicesNames"/>.
        /// </summary>
        /// <param name="windowsServicesNames">The list of ServiceManagement windows services.</param>
        /// <exception cref="ServiceManagementException"/>
        public override ServiceInfoDictionary WSCMGetServicesInfo(IEnumerable<string> windowsServicesNames)
        {
            // Info dictionary for the named services, returned unchanged.
            ServiceInfoDictionary result;

            try
            {
                // Standard stopwatch selection.
                Common.Stopwatch stopwatch = Common.Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Common.Logging.Log.IsTimingLoggingEnabledForCategory(ServiceLoggingCategory) && (stopwatch == null))
                {
                    stopwatch = new Common.Stopwatch(); // New stopwatch
                }

                if (Observer != null)
                {
                    // Observer gets the same sequence instance.
                    Observer.PreWSCMGetServicesInfo(windowsServicesNames);
                }

                // A string argument would select the single-name overload instead, since string is
                // not an IEnumerable<string>.
                result = _interceptor.WSCMGetServicesInfo(windowsServicesNames);

                if (Observer != null)
                {
                    // Post only after success.
                    Observer.PostWSCMGetServicesInfo(windowsServicesNames);
                }

                if (stopwatch != null)
                {
                    stopwatch.Stop();
                    Common.Logging.Log.Timing(TimingMarker, ServiceLoggingCategory, stopwatch, "");
                    Common.Logging.Log.TraceOut(ServiceLoggingCategory, stopwatch);
                }
            }
            catch (BaseException)
            {
                // BaseException rethrown.
                throw;
            }
            catch (SocketException)
            {
                // Unreachable service reported with URI.
                string description = "Could not contact ServiceManagement Service at " + this.RemotingHelper.GetRemoteURI();
                throw new ServiceManagementException(ErrorCode.ComponentInitializationError, description);
            }
            catch (Exception e)
            {
                // Wraps other failures.
                throw new ServiceManagementException(e);
            }

            return result;
        }

        /// <summary>
        /// Retrieves the status of all windows service specified in <paramref name="windowsServicesNames"/> running at <paramref name="hostName"/>.
        /// </summary>
        /// <param name="windowsServicesNames">The list of ServiceManagement windows services.</param>
        /// <param name="hostName">The host name of the ServiceManagement windows services.</param>
        /// <exception cref="ServiceManagementException"/>
        public override ServiceInfoDictionary WSCMGetServicesInfo(IEnumerable<string> windowsServicesNames, string hostName)
        {
            // Host-qualified multi-service info query; arguments forwarded unchanged.
            ServiceInfoDictionary result;

            try
            {
                // Same stopwatch rule.
                Common.Stopwatch stopwatch = Common.Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Common.Logging.Log.IsTimingLoggingEnabledForCategory(ServiceLoggingCategory) && (stopwatch == null))
                {
                    stopwatch = new Common.Stopwatch(); // New stopwatch
                }

                if (Observer != null)
                {
                    // Hook with sequence and host.
                    Observer.PreWSCMGetServicesInfo(windowsServicesNames, hostName);
                }

                // No validation of either argument here.
                result = _interceptor.WSCMGetServicesInfo(windowsServicesNames, hostName);

                if (Observer != null)
                {
                    // Skipped on failure.
                    Observer.PostWSCMGetServicesInfo(windowsServicesNames, hostName);
                }

                if (stopwatch != null)
                {
                    stopwatch.Stop();
                    Common.Logging.Log.Timing(TimingMarker, ServiceLoggingCategory, stopwatch, "");
                    Common.Logging.Log.TraceOut(ServiceLoggingCategory, stopwatch);
                }
            }
            catch (BaseException)
            {
                // Framework errors rethrown.
                throw;
            }
            catch (SocketException)
            {
                // Connection failure with URI.
                string description = "Could not contact ServiceManagement Service at " + this.RemotingHelper.GetRemoteURI();
                throw new ServiceManagementException(ErrorCode.ComponentInitializationError, description);
            }
            catch (Exception e)
            {
                // Other exceptions wrapped.
                throw new ServiceManagementException(e);
            }

            return result;
        }

        /// <summary>
        /// Retrieves the status of the windows service <paramref name="windowsServicesName"/>.
        /// </summary>
        /// <param name="windowsServicesName">The ServiceManagement windows services.</param>
        /// <exception cref="ServiceManagementException"/>
        public override ServiceInfoDictionary WSCMGetServicesInfo(string windowsServicesName)
        {
            // Single-name overload that still returns a dictionary; the parameter is named
            // windowsServicesName.
            ServiceInfoDictionary result;

            try
            {
                // Standard stopwatch handling.
                Common.Stopwatch stopwatch = Common.Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Common.Logging.Log.IsTimingLoggingEnabledForCategory(ServiceLoggingCategory) && (stopwatch == null))
                {
                    stopwatch = new Common.Stopwatch(); // New stopwatch
                }

                if (Observer != null)
                {
                    // Hook with the name.
                    Observer.PreWSCMGetServicesInfo(windowsServicesName);
                }

                // Forwarded to the interceptor's single-string overload.
                result = _interceptor.WSCMGetServicesInfo(windowsServicesName);

                if (Observer != null)
                {
                    // Post only after success.
                    Observer.PostWSCMGetServicesInfo(windowsServicesName);
                }

                if (stopwatch != null)
                {
                    stopwatch.Stop();
                    Common.Logging.Log.Timing(TimingMarker, ServiceLoggingCategory, stopwatch, "");
                    Common.Logging.Log.TraceOut(ServiceLoggingCategory, stopwatch);
                }
            }
            catch (BaseException)
            {
                // BaseException passes through.
                throw;
            }
            catch (SocketException)
            {
                // Socket failure mapped.
                string description = "Could not contact ServiceManagement Service at " + this.RemotingHelper.GetRemoteURI();
                throw new ServiceManagementException(ErrorCode.ComponentInitializationError, description);
            }
            catch (Exception e)
            {
                // Everything else wrapped.
                throw new ServiceManagementException(e);
            }

            return result;
        }

        /// <summary>
        /// Retrieves the status of the windows service <paramref name="windowsServiceName"/> running at <paramref name="hostName"/>.
        /// </summary>
        /// <param name="windowsServiceName">The ServiceManagement windows service.</param>
        /// <param name="hostName">The host name of the ServiceManagement windows service.</param>
        /// <exception cref="ServiceManagementException"/>
        public override ServiceInfoDictionary WSCMGetServicesInfo(string windowsServiceName, string hostName)
        {
            // Host-qualified single-name info query returning a dictionary.
            ServiceInfoDictionary result;

            try
            {
                // Stopwatch rule as elsewhere.
                Common.Stopwatch stopwatch = Common.Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Common.Logging.Log.IsTimingLoggingEnabledForCategory(ServiceLoggingCategory) && (stopwatch == null))
                {
                    stopwatch = new Common.Stopwatch(); // New stopwatch
                }

                if (Observer != null)
                {
                    // Hook with name and host.
                    Observer.PreWSCMGetServicesInfo(windowsServiceName, hostName);
                }

                // Both strings forwarded unchecked.
                result = _interceptor.WSCMGetServicesInfo(windowsServiceName, hostName);

                if (Observer != null)
                {
                    // Skipped on failure.
                    Observer.PostWSCMGetServicesInfo(windowsServiceName, hostName);
                }

                if (stopwatch != null)
                {
                    stopwatch.Stop();
                    Common.Logging.Log.Timing(TimingMarker, ServiceLoggingCategory, stopwatch, "");
                    Common.Logging.Log.TraceOut(ServiceLoggingCategory, stopwatch);
                }
            }
            catch (BaseException)
            {
                // Framework errors rethrown.
                throw;
            }
            catch (SocketException)
            {
                // Connection failure with endpoint URI.
                string description = "Could not contact ServiceManagement Service at " + this.RemotingHelper.GetRemoteURI();
                throw new ServiceManagementException(ErrorCode.ComponentInitializationError, description);
            }
            catch (Exception e)
            {
                // Wraps other failures.
                throw new ServiceManagementException(e);
            }

            return result;
        }

        #endregion

        #region Log Monitor Remote Functions

        /// <summary>
        /// Asks the remote side whether filtered logging is on; a failure throws instead of
        /// returning false.
        /// </summary>
        public override bool IsFilteredLoggingEnabled()
        {
            bool result;

            try
            {
                // Standard stopwatch selection; the timing lands in ServiceLoggingCategory like
                // the other calls.
                Common.Stopwatch stopwatch = Common.Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Common.Logging.Log.IsTimingLoggingEnabledForCategory(ServiceLoggingCategory) && (stopwatch == null))
                {
                    stopwatch = new Common.Stopwatch(); // New stopwatch
                }

                if (Observer != null)
                {
                    // Hook before the query.
                    Observer.PreIsFilteredLoggingEnabled();
                }

                // Fresh remote answer each call.
                result = _interceptor.IsFilteredLoggingEnabled();

                if (Observer != null)
                {
                    // Post only after success.
                    Observer.PostIsFilteredLoggingEnabled();
                }

                if (stopwatch != null)
                {
                    stopwatch.Stop();
                    Common.Logging.Log.Timing(TimingMarker, ServiceLoggingCategory, stopwatch, "");
                    Common.Logging.Log.TraceOut(ServiceLoggingCategory, stopwatch);
                }
            }
            catch (BaseException)
            {
                // BaseException rethrown.
                throw;
            }
            catch (SocketException)
            {
                // Unreachable service reported with URI.
                string description = "Could not contact ServiceManagement Service at " + this.RemotingHelper.GetRemoteURI();
                throw new ServiceManagementException(ErrorCode.ComponentInitializationError, description);
            }
            catch (Exception e)
            {
                // Other exceptions wrapped.
                throw new ServiceManagementException(e);
            }

            return result;
        }

        /// <summary>
        /// Turns filtered logging on or off remotely; the flag goes unchanged to observer and
        /// interceptor.
        /// </summary>
        public override void EnableFilteredLogging(bool enable)
        {
            try
            {
                // Same stopwatch rule.
                Common.Stopwatch stopwatch = Common.Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Common.Logging.Log.IsTimingLoggingEnabledForCategory(ServiceLoggingCategory) && (stopwatch == null))
                {
                    stopwatch = new Common.Stopwatch(); // New stopwatch
                }

                if (Observer != null)
                {
                    // Hook receives the requested state.
                    Observer.PreEnableFilteredLogging(enable);
                }

                // Normal return means only that the interceptor accepted the change.
                _interceptor.EnableFilteredLogging(enable);

                if (Observer != null)
                {
                    // Skipped on failure, so the observer never sees Post for a change that was
                    // not accepted.
                    Observer.PostEnableFilteredLogging(enable);
                }

                if (stopwatch != null)
                {
                    stopwatch.Stop();
                    Common.Logging.Log.Timing(TimingMarker, ServiceLoggingCategory, stopwatch, "");
                    Common.Logging.Log.TraceOut(ServiceLoggingCategory, stopwatch);
                }
            }
            catch (BaseException)
            {
                // Framework errors pass through.
                throw;
            }
            catch (SocketException)
            {
                string description = "Could not contact ServiceManagement Service at " + this.RemotingHelper.GetRemoteURI();
                
                // Socket failure mapped with the URI built just above.
                throw new ServiceManagementException(ErrorCode.ComponentInitializationError, description);
            }
            catch (Exception e)
            {               
                // Wraps other failures.
                throw new ServiceManagementException(e);
            }
        }

        /// <summary>
        /// Switches one logging level for unfiltered logging; level and flag are forwarded
        /// together.
        /// </summary>
        public override void SetUnfilteredLoggingLevel(Common.Logging.LoggingLevel loggingLevel, bool enable)
        {
            try
            {
                // Standard stopwatch handling.
                Common.Stopwatch stopwatch = Common.Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Common.Logging.Log.IsTimingLoggingEnabledForCategory(ServiceLoggingCategory) && (stopwatch == null))
                {
                    stopwatch = new Common.Stopwatch(); // New stopwatch
                }

                if (Observer != null)
                {
                    // Observer gets level and flag in call order.
                    Observer.PreSetUnfilteredLoggingLevel(loggingLevel, enable);
                }

                // One level per call; several levels need several calls.
                _interceptor.SetUnfilteredLoggingLevel(loggingLevel, enable);

                if (Observer != null)
                {
                    // Post only after success.
                    Observer.PostSetUnfilteredLoggingLevel(loggingLevel, enable);
                }

                if (stopwatch != null)
                {
                    stopwatch.Stop();
                    Common.Logging.Log.Timing(TimingMarker, ServiceLoggingCategory, stopwatch, "");
                    Common.Logging.Log.TraceOut(ServiceLoggingCategory, stopwatch);
                }
            }
            catch (BaseException)
            {
                // BaseException rethrown.
                throw;
            }
            catch (SocketException)
            {
                string description = "Could not contact ServiceManagement Service at " + this.RemotingHelper.GetRemoteURI();
                
                // Connection failure reported with URI.
                throw new ServiceManagementException(ErrorCode.ComponentInitializationError, description);
            }
            catch (Exception e)
            {
               
                // Other exceptions wrapped.
                throw new ServiceManagementException(e);
            }
        }

        /// <summary>
        /// Switches one level for a named service; all three arguments are forwarded unchecked.
        /// </summary>
        public override void SetServiceLoggingLevel(string serviceName, Common.Logging.LoggingLevel loggingLevel, bool enable)
        {
            try
            {
                // Same stopwatch rule.
                Common.Stopwatch stopwatch = Common.Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Common.Logging.Log.IsTimingLoggingEnabledForCategory(ServiceLoggingCategory) && (stopwatch == null))
                {
                    stopwatch = new Common.Stopwatch(); // New stopwatch
                }

                if (Observer != null)
                {
                    // Hook with service, level and flag.
                    Observer.PreSetServiceLoggingLevel(serviceName, loggingLevel, enable);
                }

                // An unknown service name is left to the interceptor.
                _interceptor.SetServiceLoggingLevel(serviceName, loggingLevel, enable);

                if (Observer != null)
                {
                    // Skipped on failure.
                    Observer.PostSetServiceLoggingLevel(serviceName, loggingLevel, enable);
                }

                if (stopwatch != null)
                {
                    stopwatch.Stop();
                    Common.Logging.Log.Timing(TimingMarker, ServiceLoggingCategory, stopwatch, "");
                    Common.Logging.Log.TraceOut(ServiceLoggingCategory, stopwatch);
                }
            }
            catch (BaseException)
            {
                // Framework errors rethrown.
                throw;
            }
            catch (SocketException)
            {
                string description = "Could not contact ServiceManagement Service at " + this.RemotingHelper.GetRemoteURI();
                
                // Socket failure mapped.
                throw new ServiceManagementException(ErrorCode.ComponentInitializationError, description);
            }
            catch (Exception e)
            {                
                // Wraps other failures.
                throw new ServiceManagementException(e);
            }
        }

        /// <summary>
        /// Multi-level form of SetServiceLoggingLevel; the levels sequence is shared by observer
        /// and interceptor.
        /// </summary>
        public override void SetServiceLoggingLevels(string serviceName, IEnumerable<Common.Logging.LoggingLevel> loggingLevels, bool enable)
        {
            try
            {
                // Standard stopwatch selection.
                Common.Stopwatch stopwatch = Common.Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Common.Logging.Log.IsTimingLoggingEnabledForCategory(ServiceLoggingCategory) && (stopwatch == null))
                {
                    stopwatch = new Common.Stopwatch(); // New stopwatch
                }

                if (Observer != null)
                {
                    // The observer receives the same sequence instance that is forwarded next.
                    Observer.PreSetServiceLoggingLevels(serviceName, loggingLevels, enable);
                }

                // The sequence is forwarded as a whole, not enumerated here; an empty one still
                // makes the remote call.
                _interceptor.SetServiceLoggingLevels(serviceName, loggingLevels, enable);

                if (Observer != null)
                {
                    // Post only after success.
                    Observer.PostSetServiceLoggingLevels(serviceName, loggingLevels, enable);
                }

                if (stopwatch != null)
                {
                    stopwatch.Stop();
                    Common.Logging.Log.Timing(TimingMarker, ServiceLoggingCategory, stopwatch, "");
                    Common.Logging.Log.TraceOut(ServiceLoggingCategory, stopwatch);
                }
            }
            catch (BaseException)
            {
                // BaseException passes through.
                throw;
            }
            catch (SocketException)
            {
                string description = "Could not contact ServiceManagement Service at " + this.RemotingHelper.GetRemoteURI();
                
                // Connection failure with URI.
                throw new ServiceManagementException(ErrorCode.ComponentInitializationError, description);
            }
            catch (Exception e)
            {               
                // Other exceptions wrapped.
                throw new ServiceManagementException(e);
            }
        }

        /// <summary>
        /// Takes no arguments; the remote side decides which services are affected.
        /// </summary>
        public override void DisableAllServicesLoggingLevels()
        {
            try
            {
                // Stopwatch rule as elsewhere.
                Common.Stopwatch stopwatch = Common.Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Common.Logging.Log.IsTimingLoggingEnabledForCategory(ServiceLoggingCategory) && (stopwatch == null))
                {
                    stopwatch = new Common.Stopwatch(); // New stopwatch
                }

                if (Observer != null)
                {
                    // Hook before the disable.
                    Observer.PreDisableAllServicesLoggingLevels();
                }

                // A single remote call, not one call per service.
                _interceptor.DisableAllServicesLoggingLevels();

                if (Observer != null)
                {
                    // Skipped on failure.
                    Observer.PostDisableAllServicesLoggingLevels();
                }

                if (stopwatch != null)
                {
                    stopwatch.Stop();
                    Common.Logging.Log.Timing(TimingMarker, ServiceLoggingCategory, stopwatch, "");
                    Common.Logging.Log.TraceOut(ServiceLoggingCategory, stopwatch);
                }
            }
            catch (BaseException)
            {
                // Framework errors rethrown.
                throw;
            }
            catch (SocketException)
            {
                string description = "Could not contact ServiceManagement Service at " + this.RemotingHelper.GetRemoteURI();
                
                // Socket failure mapped.
                throw new ServiceManagementException(ErrorCode.ComponentInitializationError, description);
            }
            catch (Exception e)
            {               
                // Wraps other failures.
                throw new ServiceManagementException(e);
            }
        }

        /// <summary>
        /// Disables logging for one named service; the name is forwarded unchecked.
        /// </summary>
        public override void DisableServiceLogging(string serviceName)
        {
            try
            {
                // Standard stopwatch handling.
                Common.Stopwatch stopwatch = Common.Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Common.Logging.Log.IsTimingLoggingEnabledForCategory(ServiceLoggingCategory) && (stopwatch == null))
                {
                    stopwatch = new Common.Stopwatch(); // New stopwatch
                }

                if (Observer != null)
                {
                    // Hook with the name.
                    Observer.PreDisableServiceLogging(serviceName);
                }

                // Forwarded as given.
                _interceptor.DisableServiceLogging(serviceName);

                if (Observer != null)
                {
                    // Post only after success.
                    Observer.PostDisableServiceLogging(serviceName);
                }

                if (stopwatch != null)
                {
                    stopwatch.Stop();
                    Common.Logging.Log.Timing(TimingMarker, ServiceLoggingCategory, stopwatch, "");
                    Common.Logging.Log.TraceOut(ServiceLoggingCategory, stopwatch);
                }
            }
            catch (BaseException)
            {
                // BaseException passes through.
                throw;
            }
            catch (SocketException)
            {
                string description = "Could not contact ServiceManagement Service at " + this.RemotingHelper.GetRemoteURI();
                
                // Connection failure with URI.
                throw new ServiceManagementException(ErrorCode.ComponentInitializationError, description);
            }
            catch (Exception e)
            {               
                // Other exceptions wrapped.
                throw new ServiceManagementException(e);
            }
        }

        /// <summary>
        /// Fetches a named service's log as the interceptor returns it.
        /// </summary>
        public override ServiceLog GetServiceLog(string serviceName)
        {
            ServiceLog result;

            try
            {
                // Same stopwatch rule; timing includes moving the log over the remoting channel.
                Common.Stopwatch stopwatch = Common.Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Common.Logging.Log.IsTimingLoggingEnabledForCategory(ServiceLoggingCategory) && (stopwatch == null))
                {
                    stopwatch = new Common.Stopwatch(); // New stopwatch
                }

                if (Observer != null)
                {
                    // Hook with the name.
                    Observer.PreGetServiceLog(serviceName);
                }

                // The log object is returned without copying or null checks.
                result = _interceptor.GetServiceLog(serviceName);

                if (Observer != null)
                {
                    // Skipped on failure.
                    Observer.PostGetServiceLog(serviceName);
                }

                if (stopwatch != null)
                {
                    stopwatch.Stop();
                    Common.Logging.Log.Timing(TimingMarker, ServiceLoggingCategory, stopwatch, "");
                    Common.Logging.Log.TraceOut(ServiceLoggingCategory, stopwatch);
                }
            }
            catch (BaseException)
            {
                // Framework errors rethrown.
                throw;
            }
            catch (SocketException)
            {
                // Unreachable service reported.
                string description = "Could not contact ServiceManagement Service at " + this.RemotingHelper.GetRemoteURI();                
                throw new ServiceManagementException(ErrorCode.ComponentInitializationError, description);
            }
            catch (Exception e)
            {                
                // Wraps other failures.
                throw new ServiceManagementException(e);
            }

            return result;
        }

        /// <summary>
        /// Resets a named service's log remotely; nothing is returned.
        /// </summary>
        public override void ResetServiceLog(string serviceName)
        {
            try
            {
                // Standard stopwatch selection.
                Common.Stopwatch stopwatch = Common.Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Common.Logging.Log.IsTimingLoggingEnabledForCategory(ServiceLoggingCategory) && (stopwatch == null))
                {
                    stopwatch = new Common.Stopwatch(); // New stopwatch
                }

                if (Observer != null)
                {
                    // Hook before the reset.
                    Observer.PreResetServiceLog(serviceName);
                }

                // The name is forwarded unchecked.
                _interceptor.ResetServiceLog(serviceName);

                if (Observer != null)
                {
                    // Post only after success.
                    Observer.PostResetServiceLog(serviceName);
                }

                if (stopwatch != null)
                {
                    stopwatch.Stop();
                    Common.Logging.Log.Timing(TimingMarker, ServiceLoggingCategory, stopwatch, "");
                    Common.Logging.Log.TraceOut(ServiceLoggingCategory, stopwatch);
                }
            }
            catch (BaseException)
            {
                // BaseException passes through.
                throw;
            }
            catch (SocketException)
            {
                // Socket failure mapped.
                string description = "Could not contact ServiceManagement Service at " + this.RemotingHelper.GetRemoteURI();                
                throw new ServiceManagementException(ErrorCode.ComponentInitializationError, description);
            }
            catch (Exception e)
            {                
                // Other exceptions wrapped.
                throw new ServiceManagementException(e);
            }
        }

        /// <summary>
        /// Registers a remote consumer to receive notification of publication events.
        /// </summary>
        /// <param name="remoteConsumer">Specifies the consumer to register.</param>
        public override void RegisterRemoteConsumer(Common.RemoteConsumer remoteConsumer)
        {
            // Not reached when the wrapper is uninitialized: a null interceptor ends in a wrapped
            // NullReferenceException and the consumer is not registered.
            try
            {
                // Standard stopwatch handling.
                Common.Stopwatch stopwatch = Common.Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Common.Logging.Log.IsTimingLoggingEnabledForCategory(ServiceLoggingCategory) && (stopwatch == null))
                {
                    stopwatch = new Common.Stopwatch(); // New stopwatch
                }

                if (Observer != null)
                {
                    // The observer sees the consumer object before it is handed on.
                    Observer.PreRegisterRemoteConsumer(remoteConsumer);
                }

                // The consumer is passed to the interceptor as given; duplicate registrations are
                // not filtered here.
                _interceptor.RegisterRemoteConsumer(remoteConsumer);

                if (Observer != null)
                {
                    // Post only after the registration call returned.
                    Observer.PostRegisterRemoteConsumer(remoteConsumer);
                }

                if (stopwatch != null)
                {
                    stopwatch.Stop();
                    Common.Logging.Log.Timing(TimingMarker, ServiceLoggingCategory, stopwatch, "");
                    Common.Logging.Log.TraceOut(ServiceLoggingCategory, stopwatch);
                }
            }
            catch (BaseException)
            {
                // Framework errors rethrown.
                throw;
            }
            catch (SocketException)
            {
                // Connection failure with URI.
                string description = "Could not contact ServiceManagement Service at " + this.RemotingHelper.GetRemoteURI();                
                throw new ServiceManagementException(ErrorCode.ComponentInitializationError, description);
            }
            catch (Exception e)
            {                
                // Wraps other failures.
                throw new ServiceManagementException(e);
            }
        }

        /// <summary>
        /// Unregisters a remote consumer from publication events.
        /// </summary>
        /// <param name="remoteConsumer">Specifies the consumer to unregister.</param>
        public override void UnregisterRemoteConsumer(Common.RemoteConsumer remoteConsumer)
        {
            // Counterpart of RegisterRemoteConsumer; the same consumer object should be passed to
            // remove it.
            try
            {
                // Same stopwatch rule.
                Common.Stopwatch stopwatch = Common.Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Common.Logging.Log.IsTimingLoggingEnabledForCategory(ServiceLoggingCategory) && (stopwatch == null))
                {
                    stopwatch = new Common.Stopwatch(); // New stopwatch
                }

                if (Observer != null)
                {
                    // Hook with the consumer.
                    Observer.PreUnregisterRemoteConsumer(remoteConsumer);
                }

                // Forwarded unchanged; whether an unregistered consumer is an error is decided by
                // the interceptor.
                _interceptor.UnregisterRemoteConsumer(remoteConsumer);

                if (Observer != null)
                {
                    // Skipped on failure.
                    Observer.PostUnregisterRemoteConsumer(remoteConsumer);
                }

                if (stopwatch != null)
                {
                    stopwatch.Stop();
                    Common.Logging.Log.Timing(TimingMarker, ServiceLoggingCategory, stopwatch, "");
                    Common.Logging.Log.TraceOut(ServiceLoggingCategory, stopwatch);
                }
            }
            catch (BaseException)
            {
                // BaseException passes through.
                throw;
            }
            catch (SocketException)
            {
                // Socket failure mapped.
                string description = "Could not contact ServiceManagement Service at " + this.RemotingHelper.GetRemoteURI();                
                throw new ServiceManagementException(ErrorCode.ComponentInitializationError, description);
            }
            catch (Exception e)
            {                
                // Other exceptions wrapped.
                throw new ServiceManagementException(e);
            }
        } 

        #endregion
        #region Notification Remote Functions

        /// <summary>
        /// Turns remote publishing on or off; the flag is forwarded unchanged.
        /// </summary>
        public override void EnableRemotePublishing(bool enable)
        {
            try
            {
                // Standard stopwatch selection.
                Common.Stopwatch stopwatch = Common.Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Common.Logging.Log.IsTimingLoggingEnabledForCategory(ServiceLoggingCategory) && (stopwatch == null))
                {
                    stopwatch = new Common.Stopwatch(); // New stopwatch
                }

                if (Observer != null)
                {
                    // Hook with the requested state.
                    Observer.PreEnableRemotePublishing(enable);
                }

                // Normal return means the interceptor accepted the change.
                _interceptor.EnableRemotePublishing(enable);

                if (Observer != null)
                {
                    // Post only after success.
                    Observer.PostEnableRemotePublishing(enable);
                }

                if (stopwatch != null)
                {
                    stopwatch.Stop();
                    Common.Logging.Log.Timing(TimingMarker, ServiceLoggingCategory, stopwatch, "");
                    Common.Logging.Log.TraceOut(ServiceLoggingCategory, stopwatch);
                }
            }
            catch (BaseException)
            {
                // Framework errors rethrown.
                throw;
            }
            catch (SocketException)
            {
                // Connection failure with URI.
                string description = "Could not contact ServiceManagement Service at " + this.RemotingHelper.GetRemoteURI();               
                throw new ServiceManagementException(ErrorCode.ComponentInitializationError, description);
            }
            catch (Exception e)
            {              
                // Wraps other failures.
                throw new ServiceManagementException(e);
            }
        }

        /// <summary>
        /// Indicates if remote publishing is enabled.
        /// </summary>
        /// <returns><b>true</b> if remote publishing is enabled; otherwise <b>false</b>.</returns>
        public override bool IsRemotePublishingEnabled()
        {
            // False only when the remote side answers false; failures throw.
            bool result;

            try
            {
                // Same stopwatch rule.
                Common.Stopwatch stopwatch = Common.Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Common.Logging.Log.IsTimingLoggingEnabledForCategory(ServiceLoggingCategory) && (stopwatch == null))
                {
                    stopwatch = new Common.Stopwatch(); // New stopwatch
                }

                if (Observer != null)
                {
                    // Hook before the query.
                    Observer.PreIsRemotePublishingEnabled();
                }

                // Fresh remote answer each call.
                result = _interceptor.IsRemotePublishingEnabled();

                if (Observer != null)
                {
                    // Skipped on failure.
                    Observer.PostIsRemotePublishingEnabled();
                }

                if (stopwatch != null)
                {
                    stopwatch.Stop();
                    Common.Logging.Log.Timing(TimingMarker, ServiceLoggingCategory, stopwatch, "");
                    Common.Logging.Log.TraceOut(ServiceLoggingCategory, stopwatch);
                }
            }
            catch (BaseException)
            {
                // BaseException passes through.
                throw;
            }
            catch (SocketException)
            {
                // Socket failure mapped.
                string description = "Could not contact ServiceManagement Service at " + this.RemotingHelper.GetRemoteURI();               
                throw new ServiceManagementException(ErrorCode.ComponentInitializationError, description);
            }
            catch (Exception e)
            {              
                // Other exceptions wrapped.
                throw new ServiceManagementException(e);
            }

            return result;
        }

        #endregion

        #region IDispose, IComponent Implementation

        /// <summary>
        /// Explicit disposal: releases the RemotingHelper too, then suppresses the finalizer so
        /// cleanup does not run a second time on the finalizer thread.
        /// </summary>
        public override void Dispose()
        {
            this.Dispose(true);

            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Shared by Dispose() and the finalizer. The flag decides only whether the RemotingHelper
        /// is disposed; OnDispose runs in both cases, and _disposed makes the body run once.
        /// </summary>
        private void Dispose(bool disposeManagedResources)
        {
            if (!_disposed)
            {
                // Only on explicit disposal, since from a finalizer the helper may already have
                // been finalized itself.
                if (disposeManagedResources && _remotingHelper != null)
                {
                    _remotingHelper.Dispose();
                    // Cleared so a later access through the property builds a new helper instead
                    // of using a disposed one.
                    _remotingHelper = null;
                }

                //
                // Clean up remaining resources
                //

                this.OnDispose();

                // Set last, so if OnDispose threw out of here the object is not marked disposed;
                // OnDispose catches its own exceptions, though.
                _disposed = true;
            }
        }

        /// <summary>
        /// Must run before any forwarding call. Casts initData to credentials, so a wrong type
        /// fails with InvalidCastException and is wrapped; null passes the cast and is stored as
        /// null.
        /// </summary>
        public override void OnInit(object initData)
        {
            try
            {
                _credentials = (Credential.SecurityCredentials) initData;

                // Registration builds the proxy and interceptor with the credentials just stored,
                // so the cast has to come first.
                this.OnRegister();
            }
            catch (BaseException)
            {
                // Framework errors, including those from OnRegister, pass through unchanged.
                throw;
            }
            catch (Exception e)
            {               
                // Other failures, such as a bad cast, are wrapped.
                throw new ServiceManagementException(e);
            }
        }

        /// <summary>
        /// Ignores initData and passes the credentials stored by OnInit instead; does nothing if
        /// the interceptor was never created or was already disposed.
        /// </summary>
        public override void OnReinit(object initData)
        {
            if (_interceptor != null)
            {
                Common.Logging.Log.Debug("Requesting component reinitialization...");

                // Reinitializes the existing interceptor without building a new proxy.
                _interceptor.OnReinit(_credentials);
            }
        }

        /// <summary>
        /// Logs the target URI, then creates and wires the interceptor; callable directly, but then
        /// uses whatever credentials are already stored.
        /// </summary>
        public override void OnRegister()
        {
            try
            {
                // Reading the URI here also creates the RemotingHelper if it does not exist yet.
                Common.Logging.Log.Debug("Registering with remoting channel {0}",
                                         this.RemotingHelper.GetRemoteURI());

                this.InitializeInterceptorInstance();
            }
            catch (BaseException)
            {
                // BaseException from setup passes through.
                throw;
            }
            catch (Exception e)
            {               
                // Other setup failures carry ComponentInitializationError and the component name,
                // unlike operation failures which are wrapped without a code.
                throw new ServiceManagementException(e, ErrorCode.ComponentInitializationError, "ServiceManagementRemote");
            }
        }

        /// <summary>
        /// Order matters: the proxy is obtained first, so if that fails _interceptor keeps its old
        /// value; then the interceptor is created, initialized with the credentials, and only then
        /// bound to the proxy.
        /// </summary>
        private void InitializeInterceptorInstance()
        {
            // Get Local Proxy
            //
            IServiceManagementSecureDelegator delegator = this.GetServiceRemoteProxy();

            // A new interceptor replaces any previous one without disposing it.
            _interceptor = InterceptorHelper.GetInterceptorInstance();

            // Initialized before the delegator is set, so its own setup runs without the remote
            // proxy attached.
            _interceptor.OnInit(_credentials);

            // Now bind the Remote Proxy to the Local Proxy
            //
            _interceptor.SecureDelegator = delegator;
        }

        /// <summary>
        /// Returns the cached proxy or creates it once; the check is repeated inside the lock so
        /// two threads racing here create only one proxy.
        /// </summary>
        private ServiceManagementRemoteProxy GetServiceRemoteProxy()
        {
            string remoteUri;

            // Fast path without the lock once a proxy exists.
            if (_serviceRemoteProxy == null)
            {
                lock (ObjectLock)
                {
                    // Second check: another thread may have created the proxy while this one
                    // waited for the lock.
                    if (_serviceRemoteProxy == null)
                    {
                        try
                        {
                            // Connect to the remote Proxy object
                            //
                            remoteUri = this.RemotingHelper.GetRemoteURI();
                            // Activator.GetObject returns a remoting proxy for the URI without
                            // contacting the server, so an unreachable service usually shows up
                            // later as the SocketException the operations handle.
                            _serviceRemoteProxy = (ServiceManagementRemoteProxy) Activator.GetObject(
                                typeof(ServiceManagementRemoteProxy),
                                remoteUri);
                        }
                        catch
                        {
                            // Clears the proxy field before rethrowing so the next call tries
                            // again; CleanUp's own lock is reentrant on this thread.
                            this.CleanUp();
                            // Rethrows the original exception; OnRegister wraps it if it is not a
                            // BaseException.
                            throw;
                        }
                    }
                }
            }
            // May return null only if another thread cleared the proxy between the check and this
            // return.
            return _serviceRemoteProxy;
        }

        /// <summary>
        /// Teardown run by Dispose(bool) and the finalizer: releases the proxy, disposes the
        /// interceptor, and always clears the interceptor and observer, even on error.
        /// </summary>
        public override void OnDispose()
        {
            try
            {
                // Holds the static lock so teardown cannot interleave with proxy creation or
                // another instance's teardown.
                lock (ObjectLock)
                {
                    // Goodbye my friend
                    //
                    this.OnRelease();

                    if (_interceptor != null)
                    {
                        // Skipped when OnRegister never ran or teardown already happened.
                        _interceptor.OnDispose();
                    }

                    // A clean teardown re-arms the warning for the next failure.
                    _logOnDisposeError = true;
                }
            }
            catch (Exception e)
            {
                // Logs the first failure only; later failures of any instance stay silent until a
                // clean teardown resets the flag.
                if (_logOnDisposeError)
                {
                    Common.Logging.Log.Warn( ServiceLoggingCategory, "Problems disposing Remote Wrapper. Details: " + e.Message);
                    _logOnDisposeError = false;
                }
            }
            finally
            {
                // Cleared in finally so the instance never keeps a half-disposed interceptor.
                _interceptor = null;

                // Make sure the observer is detached
                // 

                this.Observer = null;
            }
        }

        /// <summary>
        /// Only clears the reference; the proxy object itself is left for the runtime to collect.
        /// </summary>
        private void CleanUp()
        {
            lock (ObjectLock)
            {
                // After this the next GetServiceRemoteProxy call builds a new proxy with the
                // current Host and Port.
                _serviceRemoteProxy = null;
            }
        }

        /// <summary>
        /// Drops the cached proxy under the lock; unlike OnDispose it leaves the interceptor in
        /// place, still bound to the old delegator.
        /// </summary>
        public override void OnRelease()
        {
            try
            {
                lock (ObjectLock)
                {
                    // CleanUp takes the same lock again, which is allowed because the current
                    // thread already holds it.
                    this.CleanUp();

                    // A clean release re-arms the warning.
                    _logOnReleaseError = true;
                }
            }
            catch (Exception e)
            {
                // Warns once, then stays silent across all instances until a release succeeds.
                if (_logOnReleaseError)
                {
                    Common.Logging.Log.Warn(ServiceLoggingCategory, "Could not unregister from remoting channel. Details: " + e.Message);
                    _logOnReleaseError = false;
                }
            }
        }

        #endregion
    }
}
