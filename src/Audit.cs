/*
 * Queues an audit for a batch of assets and then asks the plug-in monitor to run it. The
 * constructor writes one pending AuditQueue entry per asset id, tagged with the request Id. Run,
 * inherited from the base class, writes the shared header and then a WS_NUM line listing the ids.
 * StopProgressTracking deletes the completed file and clears the batch tag from that batch's queue
 * entries. Stop always refuses.
 */
namespace TrackIt.Core.ServiceManagement.ServiceManagementImpl
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text;

    using TrackIt.Core.BOM.Inventory;
    using TrackIt.Core.Credential;
    using TrackIt.Core.DataAccess;
    using TrackIt.Core.DAO.Inventory;
    using TrackIt.Framework.ErrorHandling;
    using TrackIt.Utility.Common;
    using TrackIt.Utility.Common.Logging;

    /// <summary>
    /// Creates the needed Audit objects to call
    /// </summary>
    internal class Audit : PlugInRequest
    {
        #region constants

        /// <summary>
        /// This is the single body line of the request file. For example, ids 12 and 40 produce
        /// WS_NUM=12,40.
        /// </summary>
        private const string WsNum = "WS_NUM={0}";
        private const string CommaDelimiter = ",";

        #endregion

        #region data

        /// <summary>
        /// Holds the caller's list of asset ids as passed. It is read once to fill the queue and
        /// again when the request file is written.
        /// </summary>
        private IList<int> _assetsToAudit;
        #endregion

        #region properties

        private IList<int> AssetsToAudit
        {
            get { return _assetsToAudit; }
            set { _assetsToAudit = value; }
        }

        public override PlugInRequestName RequestName
        {
            get { return PlugInRequestName.AuditMerge; }
        }
        
        /// <summary>
        /// Gets a comma delimited list of the AssetsToAudit
        /// </summary>
        private string AssetsToAuditCommaDelimited
        {
            get
            {
                // An empty list yields an empty string, so the request line becomes WS_NUM= with
                // no ids.
                if (_assetsToAudit.Count > 0)
                {
                    StringBuilder stringBuilder = new StringBuilder(_assetsToAudit.Count + _assetsToAudit[0].ToString().Length + 1);
                    foreach (int assetId in this.AssetsToAudit)
                    {
                        stringBuilder.Append(assetId.ToString());
                        stringBuilder.Append(CommaDelimiter);
                    }
                    // Every id is followed by a comma, so the last character is always a trailing
                    // comma, which is dropped here. For ids 5 and 7 the builder holds 5,7, before
                    // the removal.
                    stringBuilder = stringBuilder.Remove(stringBuilder.Length-1, 1);
                    return stringBuilder.ToString();
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        #endregion

        #region methods


        /// <summary>
        /// Creates an Audit object for each assetid to audit in the IList
        /// </summary>
        /// <param name="assetIds">IList of asset ids</param>
        /// <param name="id">Batch Id of the audit</param>
        /// <param name="credentials">The credentials to use while populating the queue</param>
        /// <param name="configuration">PlugInRequestMonitor runtime related configuration</param>
        internal Audit(SecurityCredentials credentials, IList<int> assetIds, int id, PlugInRequestMonitorConfiguration configuration)
            : base(credentials, id, configuration)
        {
            // This must be assigned before PopulateAuditQueue runs, because that method iterates
            // this list.
            this.AssetsToAudit = assetIds;

            //insert entries into the Audit queue
            this.PopulateAuditQueue();

            //create Progress of the appropriate type
            this.Progress = new AuditRequestProgress();
        }

        /// <summary>
        /// Populates the audit queue.
        /// </summary>
        private void PopulateAuditQueue()
        {
            using (TrackIt.Core.DataAccess.DataAccess dataAccess = DataAccessFactory.GetInstance())
            {
                // The session opened here is replaced by the connected session from the using
                // block below. The finally block closes whichever session the variable then holds.
                DBSession session = DBSession.OpenNew(Credentials);

                try
                {
                    using (session = session.Connect())
                    {
                        // Each asset is retrieved, given a new pending queue entry and updated.
                        // Changes are saved once per asset rather than once at the end of the
                        // loop.
                        foreach (int assetId in AssetsToAudit)
                        {
                            AssetDAO assetDao = AssetDAO.Instance();
                            Asset asset = assetDao.Retrieve(session, assetId);
                            AuditQueue auditQueue = new AuditQueue();
                            auditQueue.ExecutionDate = DateTime.Now;
                            auditQueue.Status = AuditQueueStatus.Pending;
                            // The batch id links the entry to this request. StopProgressTracking
                            // later finds entries by this id and resets it to 0.
                            auditQueue.AuditNowBatchId = Id;
                            asset.AuditQueues.Add(auditQueue);
                            assetDao.Update(session, asset);
                            session.SaveChanges();
                            // Need to de-reference the Agent from the session (i.e., it's referenced by an active Audit entry because it was loaded with the
                            // Asset above).  If we don't do this, the agent will never be checked for "stale" sockets
                            session.Detach(asset);

                        }
                        session.SaveChanges();
                    }
                }
                catch (DataAccessException exception)
                {
                    // Data access failures map to a specific error code, and any other exception
                    // maps to the generic monitoring code. Both wrap the original exception.
                    throw new ServiceManagementException(exception, ServiceManagementErrorCode.CouldNoAccessAssetsToAudit);
                }
                catch (Exception exception)
                {
                    throw new ServiceManagementException(exception, ServiceManagementErrorCode.UnknownMonitoringError);
                }
                finally
                {
                    session.Close();
                }
            }
        }

        #endregion

        /// <summary>
        /// After the base call deletes the completed-response file, this finds every queue entry
        /// still tagged with this batch Id and sets its batch id to 0. Errors here are logged
        /// rather than thrown, so stopping tracking does not fail on database problems.
        /// </summary>
        public override void StopProgressTracking()
        {
            base.StopProgressTracking();
            DBSession session = DBSession.OpenNew(Credentials);

            try
            {
                using (session = session.Connect())
                {
                    AuditQueueDAO auditQueueDAO = AuditQueueDAO.Instance();
                    AuditQueueCollection auditQueues = auditQueueDAO.FindAuditQueuesByAuditNowBatchId(session, Id);
                    foreach (AuditQueue auditQueue in auditQueues)
                    {
                        auditQueue.AuditNowBatchId = 0;
                    }
                    session.SaveChanges();
                }
            }
            catch (Exception exception)
            {
                ServiceManagementException newException = new ServiceManagementException(exception, ServiceManagementErrorCode.ErrorCleaningAuditQueue);
                Log.Error(ServiceManagement.ServiceLoggingCategory, newException);
            }
            finally
            {
                if (session != null)
                {
                    session.Close();
                }
            } 
        }

        #region protected methods

        /// <summary>
        /// Extends the header written by the base class with the asset list line. Run closes the
        /// writer once this returns.
        /// </summary>
        protected override void CreatePlugInRequestFile()
        {
            base.CreatePlugInRequestFile();

            string auditToString =
                string.Format(CultureInfo.InvariantCulture, WsNum, AssetsToAuditCommaDelimited);

            Log.Debug(
                ServiceManagement.ServiceLoggingCategory,
                "Assets to audit: {0}",
                auditToString);

            // This writes to the same file as the base header, because MafFileWriter creates its
            // writer lazily and reuses it until Run resets it to null.
            this.MafFileWriter.WriteLine(auditToString);
        }

        /// <summary>
        /// Audits cannot be cancelled, so this replaces the base Stop logic entirely and always
        /// throws.
        /// </summary>
        public override void Stop()
        {
            throw new ServiceManagementException(ServiceManagementErrorCode.AuditMergeCannotBeStopped);
        }

        #endregion

    }
}
