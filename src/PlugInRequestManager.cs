/*
 * Tracks plug-in requests (audit, asset discovery, merge, receive) from start to cleanup, handing
 * out integer ids and keeping each started request in a tracked or untracked set. A public start
 * method validates, takes an id, runs the request, and only then registers it, so the request is
 * already running when it is registered. A timer started by Initialize periodically sweeps
 * finished untracked requests and returns their ids to a reuse queue. Callers query or stop
 * tracked requests by id, and move a request to the untracked set with StopProgressTracking. The
 * sets are guarded by one lock and id numbering by another.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using TrackIt.Core.Credential;
using TrackIt.Framework.ErrorHandling;
using TrackIt.Utility.Common;
using TrackIt.Utility.Common.Logging;

namespace TrackIt.Core.ServiceManagement.ServiceManagementImpl
{
    internal sealed class PlugInRequestManager
    {
        /// <summary>
        /// Ids below this value are rejected by ValidateId, and numbering restarts here when every
        /// handed-out id has been freed.
        /// </summary>
        private const int FirstValidRequestId = 1;

        /// <summary>
        /// These lock objects are static, so all instances share them even though the sets and
        /// counters they guard belong to each instance.
        /// </summary>
        private static object _syncIdGeneration = new object();
        private static object _syncFreeResources = new object();
        private static object _initializationLock = new object();

        private System.Threading.Timer _cleanUpTimer;
        private bool _isInitialized;

        /// <summary>
        /// Requests whose caller asked for progress; they are never swept and leave only through
        /// StopProgressTracking.
        /// </summary>
        private PlugInRequestsDictionary _trackedRequestIdDictionary = new PlugInRequestsDictionary();
        /// <summary>
        /// Requests nobody polls; the sweep removes those whose state is Done or Closed.
        /// </summary>
        private PlugInRequestsDictionary _nonTrackedRequestIdDictionary = new PlugInRequestsDictionary();

        /// <summary>
        /// Freed ids wait here and are handed out before any new number is generated.
        /// </summary>
        private Queue<int> _freeIdsQueue = new Queue<int>();
        private int _nextRequestId = FirstValidRequestId;

        private PlugInRequestMonitorConfiguration _plugInRequestConfiguration;

        public bool IsInitialized
        {
            get { return _isInitialized; }
            private set { _isInitialized = value; }
        }

        /// <summary>
        /// Read from the configuration manager on first access and cached, so later changes to that
        /// configuration are not seen by this instance.
        /// </summary>
        private PlugInRequestMonitorConfiguration PlugInRequestConfiguration
        {
            get
            {
                if (_plugInRequestConfiguration == null)
                {
                    _plugInRequestConfiguration = ServiceManagement.ConfigurationManager.PlugInRequestMonitorConfiguration;
                }

                return _plugInRequestConfiguration;
            }
        }

        public PlugInRequestManager()
        {
        }

        public void Initialize()
        {
            // Double-checked: the unlocked test skips the lock once initialized, and the locked
            // test stops two racing callers from both creating a timer.
            if (!IsInitialized)
            {
                lock (_initializationLock)
                {
                    if (!IsInitialized)
                    {
                        try
                        {
                            if (_cleanUpTimer == null)
                            {
                                int systemCleanupPeriodHours = PlugInRequestConfiguration.SystemCleanupPeriodHours;
                                // Hours become milliseconds, for example 24 hours gives 24 *
                                // 3,600,000 = 86,400,000 ms between sweeps.
                                int systemCleanupPeriodMilliseconds = systemCleanupPeriodHours * 60 * 60 * 1000;
                                TimerCallback cleanUpTimerCallback = new TimerCallback(FreeNonTrackedResources);

                                // A due time of 0 runs the first sweep at once, then repeats every
                                // period on a thread-pool thread.
                                _cleanUpTimer = new System.Threading.Timer(cleanUpTimerCallback, null, 0, systemCleanupPeriodMilliseconds);
                            }

                            IsInitialized = true;
                        }
                        catch (System.Exception e)
                        {
                            // The failure is logged, not rethrown, and IsInitialized stays false,
                            // so the next call to Initialize tries again.
                            Log.Error(ServiceManagement.ServiceLoggingCategory, e, "Could not initialize plug-in requests support.");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called at the start of the public request methods so that a failed or skipped Initialize
        /// is retried lazily; an exception from Initialize surfaces as
        /// ComponentInitializationError.
        /// </summary>
        private void ValidateInitialization()
        {
            if (!IsInitialized)
            {
                try
                {
                    Initialize();
                }
                catch
                {
                    throw new ServiceManagementException(ErrorCode.ComponentInitializationError, "Plug-in requests support not properly initialized.");
                }
            }
        }

        /// <summary>
        /// Returns the new request id; with trackProgress false the caller cannot read progress and
        /// the request is swept once finished.
        /// </summary>
        public int AuditMergeAssets(IList<int> assetIds, bool trackProgress, SecurityCredentials clientCredentials)
        {
            if (assetIds == null || assetIds.Count < 1)
            {
                throw new ServiceManagementException((ErrorCode)ServiceManagementErrorCode.NullOrEmptyParameter);
            }

            ValidateInitialization();
            // Rejects the call with Busy before an id is taken, so a refused request consumes no
            // id.
            ValidateRequestCount();

            // generate service request id
            int requestId = GetNewRequestId();

            PlugInRequest plugInRequest = new Audit(clientCredentials, assetIds, requestId, PlugInRequestConfiguration);
            plugInRequest.Run();

            // track progress
            TrackRequestProgress(trackProgress, requestId, plugInRequest);

            return requestId;
        }

        /// <summary>
        /// Deletes each named file under the merge data folder's Baseline subfolder and reports the
        /// result synchronously as a Closed progress object rather than a tracked request; an empty
        /// list gives a progress object with no exception.
        /// </summary>
        public RequestProgress DeleteAuditBaseLines(IList<string> baseLineFilesToDelete)
        {
            ValueUtility.AssertNotNullObject("baseLineFilesToDelete", baseLineFilesToDelete);

            ValidateInitialization();

            // For example the name a.xml becomes MergeDataFolder\Baseline\a.xml before it is
            // normalised and checked.
            string baseLineFolder = PlugInRequestConfiguration.MergeDataFolder + @"\Baseline\";
            string baseLineFilename = baseLineFolder + "{0}";
            RequestProgress delProgress = new RequestProgress();
            delProgress.RequestState = RequestState.Closed;

            StringBuilder sb = new StringBuilder();

            foreach (string baseLineFile in baseLineFilesToDelete)
            {
                // A failure on one file, including a name rejected for resolving outside the
                // folder, is recorded and the loop goes on to the next file.
                try
                {
                    System.IO.File.Delete(GetBaseLineFilePath(baseLineFolder, string.Format(baseLineFilename, baseLineFile)));
                }
                catch (System.Exception e)
                {
                    // Each failure is written as the file name followed by a line break and the
                    // exception message.
                    sb.AppendLine(string.Format("{0}: ", baseLineFile));
                    sb.Append(e.Message);
                }
            }

            // The method itself never throws for a failed delete; callers must inspect the
            // Exception property of the returned progress.
            if (sb.Length > 0)
            {
                delProgress.Exception = new ServiceManagementException((ErrorCode)ServiceManagementErrorCode.DeleteAuditBaseLineFilesError, sb.ToString());
            }

            return delProgress;
        }

        public int DiscoverAssets(bool trackProgress, SecurityCredentials clientCredentials)
        {
            // Only one asset discovery may be running across both sets; this check comes before
            // initialization is validated.
            if (IsRequestRunning(typeof(AssetDiscovery)))
            {
                throw new ServiceManagementException((ErrorCode)ServiceManagementErrorCode.AssetDiscoveryAlreadyInProgress);
            }

            ValidateInitialization();
            ValidateRequestCount();

            // generate service request id
            int requestId = GetNewRequestId();

            PlugInRequest plugInRequest = new AssetDiscovery(requestId, PlugInRequestConfiguration);
            plugInRequest.Run();

            // track progress
            TrackRequestProgress(trackProgress, requestId, plugInRequest);

            return requestId;
        }

        public int Merge(bool trackProgress, SecurityCredentials clientCredentials)
        {
            ValidateInitialization();
            ValidateRequestCount();

            // Only one merge may run at a time, tracked or not.
            if (IsRequestRunning(typeof(Merge)))
            {
                throw new ServiceManagementException((ErrorCode)ServiceManagementErrorCode.MergeAlreadyInProgress);
            }

            // generate service request id
            int requestId = GetNewRequestId();

            PlugInRequest plugInRequest = new Merge(requestId, PlugInRequestConfiguration);
            plugInRequest.Run();

            // track progress
            TrackRequestProgress(trackProgress, requestId, plugInRequest);

            return requestId;
        }

        /// <summary>
        /// Builds a throwaway Merge with id -1, which is not registered and takes no id, only to
        /// call Stop on it.
        /// </summary>
        public void CancelMerge()
        {
            // cancel merge does not require tracking progress
            var plugInRequest = new Merge(-1, PlugInRequestConfiguration);
            plugInRequest.Stop();
        }

        /// <summary>
        /// Like CancelMerge, uses an unregistered Receive with no credentials and id -1 just to
        /// call Stop.
        /// </summary>
        public void CancelReceive()
        {
            // cancel receive does not require tracking progress
            var plugInRequest = new Receive(null, -1, PlugInRequestConfiguration);
            plugInRequest.Stop();
        }

        public bool IsMAPIStayConnectedEnabled()
        {
            return PlugInRequestConfiguration.StayConnectedToMAPIEnabled;
        }

        /// <summary>
        /// Reads the monitor's running flag for the configured receive plug-in key instead of the
        /// sets kept here.
        /// </summary>
        public bool IsReceiveRunning()
        {
            var plugInKey = PlugInRequestConfiguration.GetGUIDForRequestName(PlugInRequestName.Receive);

            return PlugInRequestMonitor.PlugInRunningStates[plugInKey];
        }

        /// <summary>
        /// Moves a tracked request to the untracked set so the sweep can reclaim it; an id in
        /// neither set is ignored without error.
        /// </summary>
        public void StopProgressTracking(int requestId, SecurityCredentials clientCredentials)
        {
            ValidateInitialization();
            ValidateId(requestId);

            // Held so the move cannot interleave with a sweep that is enumerating the untracked
            // set.
            lock (_syncFreeResources)
            {
                if (_trackedRequestIdDictionary.ContainsKey(requestId))
                {
                    var plugInRequest = _trackedRequestIdDictionary[requestId];
                    _trackedRequestIdDictionary.Remove(requestId);
                    _nonTrackedRequestIdDictionary.Add(requestId, plugInRequest);
                }
            }

            // clean up in case the request has already finished
            FreeNonTrackedResources(null);
        }

        /// <summary>
        /// Only tracked requests can be stopped by id; an untracked or unknown id raises
        /// ActionIdNotFound.
        /// </summary>
        public void StopRequest(int requestId, SecurityCredentials clientCredentials)
        {
            ValidateInitialization();
            ValidateId(requestId);

            if (_trackedRequestIdDictionary.ContainsKey(requestId))
            {
                _trackedRequestIdDictionary[requestId].Stop();
            }
            else
            {
                throw new ServiceManagementException((ErrorCode)ServiceManagementErrorCode.ActionIdNotFound, requestId);
            }
        }

        public AuditRequestProgress GetAuditProgress(int auditRequestId, SecurityCredentials clientCredentials)
        {
            ValidateInitialization();
            ValidateId(auditRequestId);
            // The type check runs first, so an id of another request type raises
            // ActionIdDoesNotMatchType rather than ActionIdNotFound.
            ValidateRequestType(auditRequestId, typeof(Audit));

            // Progress is returned only while the request is tracked; after StopProgressTracking
            // the same id gives ActionIdNotFound.
            if (_trackedRequestIdDictionary.ContainsKey(auditRequestId))
            {
                return (AuditRequestProgress)_trackedRequestIdDictionary[auditRequestId].GetProgress();
            }
            else
            {
                throw new ServiceManagementException((ErrorCode)ServiceManagementErrorCode.ActionIdNotFound, auditRequestId);
            }
        }

        public AssetDiscoveryRequestProgress GetAssetDiscoveryProgress(int assetDiscoveryRequestId, SecurityCredentials clientCredentials)
        {
            ValidateInitialization();
            ValidateId(assetDiscoveryRequestId);
            ValidateRequestType(assetDiscoveryRequestId, typeof(AssetDiscovery));

            if (_trackedRequestIdDictionary.ContainsKey(assetDiscoveryRequestId))
            {
                return (AssetDiscoveryRequestProgress)_trackedRequestIdDictionary[assetDiscoveryRequestId].GetProgress();
            }
            else
            {
                throw new ServiceManagementException((ErrorCode)ServiceManagementErrorCode.ActionIdNotFound, assetDiscoveryRequestId);
            }
        }

        public MergeRequestProgress GetMergeRequestProgress(int mergeRequestId, SecurityCredentials clientCredentials)
        {
            ValidateInitialization();
            ValidateId(mergeRequestId);
            ValidateRequestType(mergeRequestId, typeof(Merge));

            if (_trackedRequestIdDictionary.ContainsKey(mergeRequestId))
            {
                return (MergeRequestProgress)_trackedRequestIdDictionary[mergeRequestId].GetProgress();
            }
            else
            {
                throw new ServiceManagementException((ErrorCode)ServiceManagementErrorCode.ActionIdNotFound, mergeRequestId);
            }
        }

        /// <summary>
        /// Receive is always registered as untracked, so it has no progress query and is swept once
        /// it reaches Done or Closed.
        /// </summary>
        public int Receive(SecurityCredentials clientCredentials)
        {
            ValidateInitialization();
            ValidateRequestCount();

            if (IsRequestRunning(typeof(Receive)))
            {
                throw new ServiceManagementException((ErrorCode)ServiceManagementErrorCode.ReceiveAlreadyInProgress);
            }

            // generate service request id
            int requestId = GetNewRequestId();

            PlugInRequest plugInRequest = new Receive(clientCredentials, requestId, PlugInRequestConfiguration);
            plugInRequest.Run();

            // track progress
            TrackRequestProgress(false, requestId, plugInRequest);

            return requestId;
        }

        #region Private Methods

        /// <summary>
        /// Normalises both paths and requires the file to lie strictly inside the folder, compared
        /// case-insensitively; the length test also rejects a path equal to the folder itself.
        /// </summary>
        private static string GetBaseLineFilePath(string baseLineFolder, string baseLineFilePath)
        {
            string folder = System.IO.Path.GetFullPath(baseLineFolder);
            string fullPath = System.IO.Path.GetFullPath(baseLineFilePath);

            if (fullPath.Length <= folder.Length || !fullPath.StartsWith(folder, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("The file is not located in the baseline folder.");
            }

            return fullPath;
        }

        /// <summary>
        /// Reports FirstValidRequestId as the error argument so the caller sees the lowest accepted
        /// id.
        /// </summary>
        private static void ValidateId(int requestId)
        {
            if (requestId < FirstValidRequestId)
            {
                throw new ServiceManagementException((ErrorCode)ServiceManagementErrorCode.InvalidId, FirstValidRequestId);
            }
        }

        /// <summary>
        /// Adds the request to one set or the other; a request is never placed in both.
        /// </summary>
        private void TrackRequestProgress(bool trackProgress, int id, PlugInRequest serviceRequest)
        {
            // Taken so the sweep never enumerates a set while it changes.
            lock (_syncFreeResources)
            {
                if (trackProgress)
                {
                    _trackedRequestIdDictionary.Add(id, serviceRequest);
                }
                else
                {
                    _nonTrackedRequestIdDictionary.Add(id, serviceRequest);
                }
            }
        }

        /// <summary>
        /// Reuses a freed id first, otherwise returns the counter and then increments it, for
        /// example a counter of 4 returns 4 and leaves 5.
        /// </summary>
        private int GetNewRequestId()
        {
            lock (_syncIdGeneration)
            {
                try
                {
                    if (_freeIdsQueue.Count > 0)
                    {
                        Log.Debug(ServiceManagement.ServiceLoggingCategory, "Using free queue Id");

                        return _freeIdsQueue.Dequeue();
                    }
                    else
                    {
                        Log.Debug(ServiceManagement.ServiceLoggingCategory, "Using next generated Id");

                        return _nextRequestId++;
                    }
                }
                catch (OverflowException e)
                {
                    // An overflow is reported as TooManyActionsRunning with int.MaxValue as the
                    // limit.
                    throw new ServiceManagementException(e, (ErrorCode)ServiceManagementErrorCode.TooManyActionsRunning, int.MaxValue);
                }
            }
        }

        /// <summary>
        /// Drops each id from both sets and queues it for reuse, then resets numbering once every
        /// generated id is free.
        /// </summary>
        private void FreeIds(List<int> idsToFree)
        {
            lock (_syncIdGeneration)
            {
                foreach (int requestId in idsToFree)
                {
                    _trackedRequestIdDictionary.Remove(requestId);
                    _nonTrackedRequestIdDictionary.Remove(requestId);

                    // While the counter is still at its first value no id has been generated, so
                    // nothing is queued.
                    if (_nextRequestId > FirstValidRequestId)
                    {
                        _freeIdsQueue.Enqueue(requestId);
                    }
                }

                // When every id handed out is back in the queue, including one handed out but not
                // yet registered, numbering restarts at FirstValidRequestId and the reuse queue is
                // emptied, so an id is never both queued and freshly generated.
                if (_freeIdsQueue.Count == _nextRequestId - FirstValidRequestId)
                {
                    _nextRequestId = FirstValidRequestId;
                    _freeIdsQueue.Clear();
                }
            }
        }

        /// <summary>
        /// Checks both sets under the sweep lock, so a request counts as running whether or not its
        /// progress is tracked.
        /// </summary>
        private bool IsRequestRunning(Type requestType)
        {
            lock (_syncFreeResources)
            {
                return _trackedRequestIdDictionary.IsRequestRunning(requestType) ||
                    _nonTrackedRequestIdDictionary.IsRequestRunning(requestType);
            }
        }

        private void ValidateRequestType(int requestId, Type requestType)
        {
            // The id is looked up in the set that holds it; an id in neither gets ActionIdNotFound.
            if (!(_trackedRequestIdDictionary.ContainsKey(requestId) ? _trackedRequestIdDictionary : _nonTrackedRequestIdDictionary).IsRequestOfType(requestId, requestType))
            {
                // found, but of another type
                throw new ServiceManagementException((ErrorCode)ServiceManagementErrorCode.ActionIdDoesNotMatchType);
            }
        }

        /// <summary>
        /// Runs on the timer thread as well as from StopProgressTracking. Only untracked requests
        /// whose state is Done or Closed are swept; tracked ones stay until the caller stops
        /// tracking them.
        /// </summary>
        private void FreeNonTrackedResources(object timerObject)
        {
            List<int> sweepedRequestIds = new List<int>();

            lock (_syncFreeResources)
            {
                foreach (PlugInRequest plugInRequest in _nonTrackedRequestIdDictionary.Values)
                {
                    RequestProgress progress = plugInRequest.GetProgress();

                    // Requests in any other state stay for a later sweep.
                    if (progress.RequestState == RequestState.Done || progress.RequestState == RequestState.Closed)
                    {
                        // give chance to request to clean up after itself
                        plugInRequest.StopProgressTracking();

                        sweepedRequestIds.Add(plugInRequest.Id);
                    }
                }

                foreach (int requestId in sweepedRequestIds)
                {
                    _nonTrackedRequestIdDictionary.Remove(requestId);
                }
            }

            // Runs outside the sweep lock and takes only the id-generation lock while it recycles
            // the ids.
            FreeIds(sweepedRequestIds);
        }

        /// <summary>
        /// Counts tracked and untracked requests together against the configured maximum, for
        /// example 6 + 4 with a maximum of 10 gives Busy.
        /// </summary>
        private void ValidateRequestCount()
        {
            // Reads both counts without taking a lock.
            if (_trackedRequestIdDictionary.Count + _nonTrackedRequestIdDictionary.Count >= PlugInRequestConfiguration.MaxNumberOfConcurrentRequests)
            {
                throw new ServiceManagementException((ErrorCode)ServiceManagementErrorCode.Busy);
            }
        }

        #endregion
    }
}
