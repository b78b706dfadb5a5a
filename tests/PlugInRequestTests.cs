/*
 * Tests the plug-in request manager by exchanging request files with it: the manager writes a .MAF
 * file into the requests folder, and the tests move that file along and read it back. A taken
 * request is renamed to .MIP, and an answer is a .MRF file written after the .MAF and .MIP files
 * are removed. The manager's progress, refusal and clean-up calls are then checked against
 * whichever files exist at that point. Database helpers store bare assets and read back the audit
 * queue entries that an audit request creates. A second class checks that client credentials set
 * in context belong to the thread that set them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using TrackIt.Core.BOM.Inventory;
using TrackIt.Core.Credential;
using TrackIt.Core.DAO.Inventory;
using TrackIt.Core.DataAccess;
using TrackIt.Core.ServiceManagement.ServiceManagementImpl;
using Xunit;

namespace TrackIt.Core.ServiceManagement.Tests
{
    /// <summary>
    /// Plug-in requests. They sit behind the licence check, so past the test that shows the refusal
    /// they start at PlugInRequestManager; each test plays the monitor by renaming and writing the request files.
    /// </summary>
    public class PlugInRequestTests
    {
        /// <summary>
        /// Folder paths, request GUIDs, the merge log file and the concurrency limit all come from
        /// this configuration. The tests follow whatever it holds rather than fixed values.
        /// </summary>
        private readonly PlugInRequestMonitorConfiguration _configuration = ServiceManagement.ConfigurationManager.PlugInRequestMonitorConfiguration;
        /// <summary>
        /// xUnit builds the class once per test, so each test gets a new manager. The id test
        /// relies on this when it expects the first two ids to be 1 and 2.
        /// </summary>
        private readonly PlugInRequestManager _manager = new PlugInRequestManager();

        public PlugInRequestTests()
        {
            // Both folders are deleted recursively and recreated, so files left by an earlier test
            // cannot change file counts such as NumberOfFilesLeftToMerge.
            foreach (string folder in new[] { _configuration.RequestsFolder, _configuration.MergeDataFolder })
            {
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }
                Directory.CreateDirectory(folder);
            }
            // Initialized only after both folders have been recreated, so it starts against empty
            // folders.
            _manager.Initialize();
            // Lets the clean-up timer's first sweep end before requests are made.
            Thread.Sleep(200);
        }

        /// <summary>
        /// Gives the path the manager is expected to write: the enum name, an underscore, the id
        /// and .MAF. For example, AuditMerge with id 3 gives AuditMerge_3.MAF in the requests
        /// folder.
        /// </summary>
        private string RequestFile(PlugInRequestName name, int id)
        {
            return Path.Combine(_configuration.RequestsFolder, name + "_" + id + ".MAF");
        }

        /// <summary>
        /// Stands for the monitor picking up a request: the .MAF file becomes .MIP, which progress
        /// then reads as Running. File.Move throws if the .MAF file is absent, so this must run
        /// before any answer for the same request.
        /// </summary>
        private static void MonitorTakes(string requestFile)
        {
            File.Move(requestFile, Path.ChangeExtension(requestFile, ".MIP"));
        }

        /// <summary>
        /// The response is written before the request files are removed. File.Delete does nothing
        /// for a missing file, so this works whether or not MonitorTakes ran first.
        /// </summary>
        private static void MonitorAnswers(string requestFile, params string[] lines)
        {
            File.WriteAllLines(Path.ChangeExtension(requestFile, ".MRF"), lines);
            File.Delete(Path.ChangeExtension(requestFile, ".MIP"));
            File.Delete(requestFile);
        }

        /// <summary>
        /// Saves one asset per id with only Id set, through the DAO's Update, so that audit
        /// requests have database records to queue against.
        /// </summary>
        private static void StoreAssets(params int[] ids)
        {
            using (DBSession session = DBSession.OpenNew(TestSupport.Credentials).Connect())
            {
                foreach (int id in ids)
                {
                    Asset asset = new Asset();
                    asset.Id = id;
                    AssetDAO.Instance().Update(session, asset);
                }
            }
        }

        /// <summary>
        /// Asserts that every queue entry is Pending before returning the batch ids. ToList runs
        /// the query before the session is disposed; a lazy Select would run after the session was
        /// gone.
        /// </summary>
        private static IEnumerable<int> BatchIdsOfQueued(int assetId)
        {
            using (DBSession session = DBSession.OpenNew(TestSupport.Credentials).Connect())
            {
                Asset asset = AssetDAO.Instance().Retrieve(session, assetId);
                Assert.All(asset.AuditQueues, queue => Assert.Equal(AuditQueueStatus.Pending, queue.Status));
                return asset.AuditQueues.Select(queue => queue.AuditNowBatchId).ToList();
            }
        }

        /// <summary>
        /// Checks the exception type and that the message starts with the code. Matching a prefix
        /// lets the message carry detail after the code.
        /// </summary>
        private static void AssertRefused(string code, Action request)
        {
            Assert.StartsWith(code, Assert.Throws<ServiceManagementException>(request).Message);
        }

        [Fact]
        public void ImplementationRefusesPlugInRequestsWithoutALicence()
        {
            // Goes through the factory rather than the manager, so the licence check sits in the
            // path. Both a merge request and the receive status query are expected to throw.
            using (ServiceManagement serviceManagement = ServiceManagementFactory.GetInstance(TestSupport.Credentials))
            {
                ServiceManagementException error = Assert.Throws<ServiceManagementException>(() => serviceManagement.RequestMerge(true));
                Assert.Contains("Support for plug-ins requests is not enabled", error.Message);
                Assert.Throws<ServiceManagementException>(() => serviceManagement.IsReceiveRunning());
            }
        }

        [Fact]
        public void AuditMergeQueuesEachAssetAndWritesTheRequest()
        {
            // Both assets must be in the database first; an id the database does not hold is
            // refused, as the next test shows.
            StoreAssets(501, 502);
            int id = _manager.AuditMergeAssets(new List<int> { 501, 502 }, true, TestSupport.Credentials);

            string requestFile = RequestFile(PlugInRequestName.AuditMerge, id);
            string guid = _configuration.GetGUIDForRequestName(PlugInRequestName.AuditMerge).ToString().ToUpper();
            // The request file is expected to be exactly these five lines in order: the section
            // header, the request name, an empty computer name, the upper-cased GUID, and the
            // asset ids joined by commas.
            Assert.Equal(new[] { "[Monitor]", "Request=AuditMerge", "ComputerName=", "Object=" + guid, "WS_NUM=501,502" }, File.ReadAllLines(requestFile));
            // Each asset gets Pending queue entries whose batch id equals the request id.
            Assert.Equal(new[] { id }, BatchIdsOfQueued(501));
            Assert.Equal(new[] { id }, BatchIdsOfQueued(502));

            // An empty asset list is refused, and audit-merge requests cannot be stopped through
            // StopRequest.
            AssertRefused("NullOrEmptyParameter", () => _manager.AuditMergeAssets(new List<int>(), true, TestSupport.Credentials));
            AssertRefused("AuditMergeCannotBeStopped", () => _manager.StopRequest(id, TestSupport.Credentials));

            // Once the response exists, StopProgressTracking is expected to reset the batch id to
            // 0 and delete the .MRF file. The entries stay Pending, as BatchIdsOfQueued asserts.
            MonitorAnswers(requestFile, "Description=Audited");
            _manager.StopProgressTracking(id, TestSupport.Credentials);
            Assert.Equal(new[] { 0 }, BatchIdsOfQueued(501));
            Assert.False(File.Exists(Path.ChangeExtension(requestFile, ".MRF")));
        }

        [Fact]
        public void AuditOfAnAssetTheDatabaseDoesNotHoldIsRefused()
        {
            // Id 999999 is never stored, so the assets to audit cannot be read.
            AssertRefused("CouldNoAccessAssetsToAudit", () => _manager.AuditMergeAssets(new List<int> { 999999 }, true, TestSupport.Credentials));
        }

        [Fact]
        public void AssetDiscoveryIsRefusedWhilePendingOrRunning()
        {
            // A second discovery is refused both while the first is Pending (.MAF present) and
            // while it is Running (.MIP present). Only after the response is written does a new
            // call succeed, and it gets a different id.
            int id = _manager.DiscoverAssets(true, TestSupport.Credentials);
            AssertRefused("AssetDiscoveryAlreadyInProgress", () => _manager.DiscoverAssets(true, TestSupport.Credentials));
            MonitorTakes(RequestFile(PlugInRequestName.AssetDiscovery, id));
            AssertRefused("AssetDiscoveryAlreadyInProgress", () => _manager.DiscoverAssets(true, TestSupport.Credentials));
            MonitorAnswers(RequestFile(PlugInRequestName.AssetDiscovery, id), "Description=Discovered");
            Assert.NotEqual(id, _manager.DiscoverAssets(true, TestSupport.Credentials));
        }

        [Fact]
        public void MergeReportsItsDataFilesAndCancels()
        {
            // The expected values below treat the two .xml files as left to merge and name the
            // .lck file as the one being merged.
            foreach (string file in new[] { "a.xml", "b.xml", "c.lck" })
            {
                File.WriteAllText(Path.Combine(_configuration.MergeDataFolder, file), "");
            }
            int id = _manager.Merge(true, TestSupport.Credentials);

            MergeRequestProgress progress = _manager.GetMergeRequestProgress(id, TestSupport.Credentials);
            Assert.Equal(RequestState.Pending, progress.RequestState);
            Assert.Equal(2, progress.NumberOfFilesLeftToMerge);
            Assert.Equal("c.lck", progress.FileBeingMerged);
            Assert.Equal(_configuration.MergeLogFile, progress.LogFile);
            // A second merge is refused while the first is still Pending.
            AssertRefused("MergeAlreadyInProgress", () => _manager.Merge(true, TestSupport.Credentials));

            // CancelMerge takes no id; it is expected to leave a CancelMerge.maf marker in the
            // merge-data folder.
            _manager.CancelMerge();
            Assert.True(File.Exists(Path.Combine(_configuration.MergeDataFolder, "CancelMerge.maf")));
        }

        [Fact]
        public void EmailReceiveFollowsTheMailPlugInsRunningState()
        {
            // Receive's running flag is kept under the GUID configured for Receive, while the
            // request file written below is named after MailMonitor.
            Guid mailPlugIn = _configuration.GetGUIDForRequestName(PlugInRequestName.Receive);
            int id = _manager.Receive(TestSupport.Credentials);
            Assert.True(File.Exists(RequestFile(PlugInRequestName.MailMonitor, id)));
            Assert.False(_manager.IsReceiveRunning());
            // The running-state dictionary is static and shared across tests. It is reset in
            // finally because a flag left true would make later receive requests be refused.
            try
            {
                PlugInRequestMonitor.PlugInRunningStates[mailPlugIn] = true;
                Assert.True(_manager.IsReceiveRunning());
                AssertRefused("ReceiveAlreadyInProgress", () => _manager.Receive(TestSupport.Credentials));
            }
            finally
            {
                PlugInRequestMonitor.PlugInRunningStates[mailPlugIn] = false;
            }

            // CancelReceive is expected to drop CancelMailMonitor.tmp in the requests folder, and
            // the stay-connected option is expected to be off.
            _manager.CancelReceive();
            Assert.True(File.Exists(Path.Combine(_configuration.RequestsFolder, "CancelMailMonitor.tmp")));
            Assert.False(_manager.IsMAPIStayConnectedEnabled());
        }

        [Fact]
        public void ProgressFollowsTheRequestFiles()
        {
            // State follows the files: a .MAF file gives Pending, a .MIP file gives Running, and a
            // .MRF response gives Done, with the description and counts read from its key=value
            // lines.
            int id = _manager.DiscoverAssets(true, TestSupport.Credentials);
            string requestFile = RequestFile(PlugInRequestName.AssetDiscovery, id);
            Assert.Equal(RequestState.Pending, _manager.GetAssetDiscoveryProgress(id, TestSupport.Credentials).RequestState);
            MonitorTakes(requestFile);
            Assert.Equal(RequestState.Running, _manager.GetAssetDiscoveryProgress(id, TestSupport.Credentials).RequestState);
            // Merged, Failed and Skipped map to FilesMerged, FilesFailed and FilesSkipped, which
            // are compared in that order below.
            MonitorAnswers(requestFile, "Description=Discovered 3 assets", "Merged=3", "Failed=1", "Skipped=2");

            AssetDiscoveryRequestProgress progress = _manager.GetAssetDiscoveryProgress(id, TestSupport.Credentials);
            Assert.Equal(RequestState.Done, progress.RequestState);
            Assert.Equal("Discovered 3 assets", progress.Description);
            Assert.Null(progress.Exception);
            Assert.Equal(new[] { 3, 1, 2 }, new[] { progress.FilesMerged, progress.FilesFailed, progress.FilesSkipped });
        }

        [Fact]
        public void ResponseExceptionsAndLargeOrNonNumericCounts()
        {
            int id = _manager.DiscoverAssets(true, TestSupport.Credentials);
            // An Exception line becomes an exception whose message gets the prefix
            // "PlugInException: ". Counts are read as int: 70000 stays 70000, the non-numeric
            // "many" becomes 0, and -1 is kept.
            MonitorAnswers(RequestFile(PlugInRequestName.AssetDiscovery, id), "Exception=Plug-in failed", "Merged=70000", "Failed=many", "Skipped=-1");

            AssetDiscoveryRequestProgress progress = _manager.GetAssetDiscoveryProgress(id, TestSupport.Credentials);
            Assert.Equal("PlugInException: Plug-in failed", progress.Exception.Message);
            Assert.Equal(new[] { 70000, 0, -1 }, new[] { progress.FilesMerged, progress.FilesFailed, progress.FilesSkipped });
        }

        [Fact]
        public void ProgressOfTheWrongKindOrOfAnUnknownRequestIsRefused()
        {
            // id belongs to a discovery request, so asking for merge progress on it is a type
            // mismatch, and id + 1 was never issued. Both 0 and -5 are refused with the same
            // InvalidId prefix.
            int id = _manager.DiscoverAssets(true, TestSupport.Credentials);
            AssertRefused("ActionIdDoesNotMatchType", () => _manager.GetMergeRequestProgress(id, TestSupport.Credentials));
            AssertRefused("ActionIdNotFound", () => _manager.GetAuditProgress(id + 1, TestSupport.Credentials));
            AssertRefused("InvalidId: 1", () => _manager.GetAuditProgress(0, TestSupport.Credentials));
            AssertRefused("InvalidId: 1", () => _manager.StopRequest(-5, TestSupport.Credentials));
            AssertRefused("ActionIdNotFound", () => _manager.StopRequest(id + 1, TestSupport.Credentials));
        }

        [Fact]
        public void StopRequestWritesTheCancelRequestOnlyOnceRunning()
        {
            // Stopping a Pending request is refused. Once the request is taken, StopRequest is
            // expected to write a file at the .MAF path again, ending in Cancel=1. The state then
            // reads Stopping, and Stopped once a response arrives.
            int id = _manager.DiscoverAssets(true, TestSupport.Credentials);
            string requestFile = RequestFile(PlugInRequestName.AssetDiscovery, id);
            AssertRefused("ActionNotInProgress", () => _manager.StopRequest(id, TestSupport.Credentials));

            MonitorTakes(requestFile);
            _manager.StopRequest(id, TestSupport.Credentials);
            Assert.Equal("Cancel=1", File.ReadAllLines(requestFile).Last());
            Assert.Equal(RequestState.Stopping, _manager.GetAssetDiscoveryProgress(id, TestSupport.Credentials).RequestState);
            MonitorAnswers(requestFile, "Description=Cancelled");
            Assert.Equal(RequestState.Stopped, _manager.GetAssetDiscoveryProgress(id, TestSupport.Credentials).RequestState);
        }

        [Fact]
        public void IdsAreReusedAfterTheSweepAndRestartWhenNoneIsLeft()
        {
            // Trace: ids 1 and 2 are issued. After 2 is answered and untracked, the next request
            // gets 2 again. After both are answered and untracked, numbering restarts at 1.
            StoreAssets(601);
            List<int> assetIds = new List<int> { 601 };
            int first = _manager.AuditMergeAssets(assetIds, true, TestSupport.Credentials);
            int second = _manager.AuditMergeAssets(assetIds, true, TestSupport.Credentials);
            Assert.Equal(new[] { 1, 2 }, new[] { first, second });

            MonitorAnswers(RequestFile(PlugInRequestName.AuditMerge, second), "Description=Audited");
            _manager.StopProgressTracking(second, TestSupport.Credentials);
            Assert.Equal(second, _manager.AuditMergeAssets(assetIds, true, TestSupport.Credentials));

            MonitorAnswers(RequestFile(PlugInRequestName.AuditMerge, first), "Description=Audited");
            // This answers the re-issued request 2, whose files were written again under the same
            // name.
            MonitorAnswers(RequestFile(PlugInRequestName.AuditMerge, second), "Description=Audited");
            _manager.StopProgressTracking(second, TestSupport.Credentials);
            _manager.StopProgressTracking(first, TestSupport.Credentials);
            Assert.Equal(1, _manager.AuditMergeAssets(assetIds, true, TestSupport.Credentials));
        }

        [Fact]
        public void RequestsPastTheConcurrentLimitAreBusy()
        {
            StoreAssets(701);
            // Fills every concurrent slot with audit-merge requests. With a limit of N, N requests
            // succeed and the next one, a discovery request, is refused as Busy, so the limit
            // counts both kinds together.
            for (int i = 0; i < _configuration.MaxNumberOfConcurrentRequests; i++)
            {
                _manager.AuditMergeAssets(new List<int> { 701 }, false, TestSupport.Credentials);
            }
            AssertRefused("Busy", () => _manager.DiscoverAssets(false, TestSupport.Credentials));
        }

        [Fact]
        public void DeleteAuditBaseLinesReportsNamesOutsideTheFolder()
        {
            string baselineFolder = Path.Combine(_configuration.MergeDataFolder, "Baseline");
            Directory.CreateDirectory(baselineFolder);
            File.WriteAllText(Path.Combine(baselineFolder, "a.bl"), "");
            File.WriteAllText(Path.Combine(_configuration.MergeDataFolder, "outside.bl"), "");

            // The "..\" name resolves outside Baseline, so that file survives while a.bl is
            // deleted. The call still returns Closed and reports only the failed names, as "name:
            // reason", inside one exception message.
            RequestProgress progress = _manager.DeleteAuditBaseLines(new List<string> { "a.bl", @"..\outside.bl" });

            Assert.Equal(RequestState.Closed, progress.RequestState);
            Assert.False(File.Exists(Path.Combine(baselineFolder, "a.bl")));
            Assert.True(File.Exists(Path.Combine(_configuration.MergeDataFolder, "outside.bl")));
            string report = progress.Exception.Message;
            Assert.StartsWith("DeleteAuditBaseLineFilesError", report);
            Assert.Contains(@"..\outside.bl: ", report);
            Assert.Contains("The file is not located in the baseline folder.", report);
            Assert.DoesNotContain("a.bl: ", report);
        }
    }

    /// <summary>
    /// The client credentials the secure delegator sets for a call stay with the calling thread.
    /// </summary>
    public class ClientCredentialsTests
    {
        [Fact]
        public void CredentialsAreKeptPerCallingThread()
        {
            // Credentials set on the test thread are read back as the same instance. A new thread
            // reading them is expected to get CredentialsNotInContextException, and after removal
            // the setting thread gets it too.
            ServiceManagementImpl.ServiceManagementImpl implementation = new ServiceManagementImpl.ServiceManagementImpl();
            implementation.SetClientCredentialsInContext(TestSupport.Credentials);
            Assert.Same(TestSupport.Credentials, implementation.GetClientCredentialsFromContext());

            Exception otherThreadError = null;
            // The exception is caught inside the thread and stored, because an unhandled exception
            // on a plain Thread would end the process instead of failing the test; Join makes the
            // stored value visible before the assert.
            Thread otherThread = new Thread(() =>
            {
                try
                {
                    implementation.GetClientCredentialsFromContext();
                }
                catch (Exception e)
                {
                    otherThreadError = e;
                }
            });
            otherThread.Start();
            otherThread.Join();
            Assert.IsType<CredentialsNotInContextException>(otherThreadError);

            implementation.RemoveClientCredentialsFromContext();
            Assert.Throws<CredentialsNotInContextException>(() => { implementation.GetClientCredentialsFromContext(); });
        }
    }
}
