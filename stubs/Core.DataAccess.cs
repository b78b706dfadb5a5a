// Stand-in for the product database (TrackIt.Core.DataAccess, TrackIt.Core.DAO.Inventory,
// TrackIt.Core.BOM.Inventory): a small in-memory store of assets and their audit queue entries,
// shared by the process and reached through sessions, with the members the audit request calls.
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using TrackIt.Core.BOM.Inventory;
using TrackIt.Core.Credential;
using TrackIt.Framework.ErrorHandling;
using TrackIt.Utility.Common;

namespace TrackIt.Core.DataAccess
{
    /// <summary>
    /// Gives the DataAccess component.
    /// </summary>
    public static class DataAccessFactory
    {
        public static DataAccess GetInstance()
        {
            return new DataAccess();
        }
    }

    /// <summary>
    /// Administration of the database connections.
    /// </summary>
    public class DataAccess : IDisposable
    {
        internal DataAccess()
        {
        }

        /// <summary>
        /// Closes every open session; their unsaved changes are lost.
        /// </summary>
        public void CleanupDatabaseConnections()
        {
            List<DBSession> sessions;
            lock (InventoryStore.SyncRoot)
            {
                sessions = new List<DBSession>(InventoryStore.OpenSessions);
            }
            foreach (DBSession session in sessions)
            {
                session.Close();
            }
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// A unit of work on the store. Objects read or updated through it are tracked until Detach or
    /// Close; SaveChanges writes the tracked objects back to the store.
    /// </summary>
    public class DBSession : IDisposable
    {
        private readonly Dictionary<int, Asset> _tracked = new Dictionary<int, Asset>();
        private bool _isConnected;
        private bool _isClosed;

        private DBSession()
        {
        }

        public static DBSession OpenNew(SecurityCredentials credentials)
        {
            DBSession session = new DBSession();
            lock (InventoryStore.SyncRoot)
            {
                InventoryStore.OpenSessions.Add(session);
            }
            return session;
        }

        /// <summary>
        /// Connects this session and returns it.
        /// </summary>
        public DBSession Connect()
        {
            lock (InventoryStore.SyncRoot)
            {
                if (_isClosed)
                {
                    throw new DataAccessException("The session is closed.");
                }
                _isConnected = true;
            }
            return this;
        }

        public void SaveChanges()
        {
            lock (InventoryStore.SyncRoot)
            {
                AssertConnected();
                foreach (Asset asset in _tracked.Values)
                {
                    InventoryStore.Assets[asset.Id] = InventoryStore.Copy(asset);
                }
            }
        }

        /// <summary>
        /// Stops tracking the object; later SaveChanges leave it alone.
        /// </summary>
        public void Detach(object entity)
        {
            Asset asset = entity as Asset;
            lock (InventoryStore.SyncRoot)
            {
                Asset tracked;
                if (asset != null && _tracked.TryGetValue(asset.Id, out tracked) && tracked == asset)
                {
                    _tracked.Remove(asset.Id);
                }
            }
        }

        /// <summary>
        /// Ends the session; unsaved changes are dropped. Closing twice does nothing more.
        /// </summary>
        public void Close()
        {
            lock (InventoryStore.SyncRoot)
            {
                _isClosed = true;
                _isConnected = false;
                _tracked.Clear();
                InventoryStore.OpenSessions.Remove(this);
            }
        }

        public void Dispose()
        {
            Close();
        }

        /// <summary>
        /// The session's copy of the stored asset, or null. Caller holds SyncRoot.
        /// </summary>
        internal Asset Load(int id)
        {
            AssertConnected();
            Asset asset;
            if (!_tracked.TryGetValue(id, out asset))
            {
                Asset stored;
                if (!InventoryStore.Assets.TryGetValue(id, out stored))
                {
                    return null;
                }
                asset = InventoryStore.Copy(stored);
                _tracked[id] = asset;
            }
            return asset;
        }

        /// <summary>
        /// Stores the asset now and tracks it. Caller holds SyncRoot.
        /// </summary>
        internal void Store(Asset asset)
        {
            AssertConnected();
            _tracked[asset.Id] = asset;
            InventoryStore.Assets[asset.Id] = InventoryStore.Copy(asset);
        }

        private void AssertConnected()
        {
            if (!_isConnected)
            {
                throw new DataAccessException(_isClosed ? "The session is closed." : "The session is not connected.");
            }
        }
    }

    /// <summary>
    /// A failure to read or write the store.
    /// </summary>
    [Serializable]
    public class DataAccessException : BaseException
    {
        public DataAccessException(string message)
            : base(message)
        {
        }

        protected DataAccessException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// The process-wide store: saved copies of the assets by id, and the open sessions.
    /// </summary>
    internal static class InventoryStore
    {
        internal static readonly object SyncRoot = new object();
        internal static readonly SortedDictionary<int, Asset> Assets = new SortedDictionary<int, Asset>();
        internal static readonly List<DBSession> OpenSessions = new List<DBSession>();

        internal static Asset Copy(Asset asset)
        {
            Asset copy = new Asset();
            copy.Id = asset.Id;
            foreach (AuditQueue queue in asset.AuditQueues)
            {
                AuditQueue queueCopy = new AuditQueue();
                queueCopy.ExecutionDate = queue.ExecutionDate;
                queueCopy.Status = queue.Status;
                queueCopy.AuditNowBatchId = queue.AuditNowBatchId;
                copy.AuditQueues.Add(queueCopy);
            }
            return copy;
        }
    }
}

namespace TrackIt.Core.DAO.Inventory
{
    using TrackIt.Core.DataAccess;

    /// <summary>
    /// Reads and writes assets.
    /// </summary>
    public class AssetDAO
    {
        private static readonly AssetDAO _instance = new AssetDAO();

        private AssetDAO()
        {
        }

        public static AssetDAO Instance()
        {
            return _instance;
        }

        /// <summary>
        /// The stored asset; DataAccessException when the store does not hold the id.
        /// </summary>
        public Asset Retrieve(DBSession session, int id)
        {
            ValueUtility.AssertNotNullObject("session", session);
            lock (InventoryStore.SyncRoot)
            {
                Asset asset = session.Load(id);
                if (asset == null)
                {
                    throw new DataAccessException(string.Format("Asset {0} not found.", id));
                }
                return asset;
            }
        }

        /// <summary>
        /// Stores the asset (added or replaced by its Id).
        /// </summary>
        public void Update(DBSession session, Asset asset)
        {
            ValueUtility.AssertNotNullObject("session", session);
            ValueUtility.AssertNotNullObject("asset", asset);
            lock (InventoryStore.SyncRoot)
            {
                session.Store(asset);
            }
        }
    }

    /// <summary>
    /// Queries audit queue entries.
    /// </summary>
    public class AuditQueueDAO
    {
        private static readonly AuditQueueDAO _instance = new AuditQueueDAO();

        private AuditQueueDAO()
        {
        }

        public static AuditQueueDAO Instance()
        {
            return _instance;
        }

        /// <summary>
        /// The entries of every stored asset with that batch id, tracked by the session.
        /// </summary>
        public AuditQueueCollection FindAuditQueuesByAuditNowBatchId(DBSession session, int auditNowBatchId)
        {
            ValueUtility.AssertNotNullObject("session", session);
            AuditQueueCollection result = new AuditQueueCollection();
            lock (InventoryStore.SyncRoot)
            {
                foreach (int id in new List<int>(InventoryStore.Assets.Keys))
                {
                    foreach (AuditQueue queue in session.Load(id).AuditQueues)
                    {
                        if (queue.AuditNowBatchId == auditNowBatchId)
                        {
                            result.Add(queue);
                        }
                    }
                }
            }
            return result;
        }
    }
}

namespace TrackIt.Core.BOM.Inventory
{
    /// <summary>
    /// An inventoried asset.
    /// </summary>
    public class Asset
    {
        private readonly AuditQueueCollection _auditQueues = new AuditQueueCollection();

        public int Id { get; set; }

        public AuditQueueCollection AuditQueues
        {
            get { return _auditQueues; }
        }
    }

    /// <summary>
    /// An entry asking for an asset to be audited.
    /// </summary>
    public class AuditQueue
    {
        public DateTime ExecutionDate { get; set; }

        public AuditQueueStatus Status { get; set; }

        /// <summary>
        /// Id of the audit request that queued the entry (0: none).
        /// </summary>
        public int AuditNowBatchId { get; set; }
    }

    public enum AuditQueueStatus
    {
        Pending
    }

    public class AuditQueueCollection : List<AuditQueue>
    {
    }
}
