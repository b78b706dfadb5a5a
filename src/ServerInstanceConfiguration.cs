#region Using Directives

using TrackIt.Framework.Component;
using System.Collections.Generic;
using System.Threading;

#endregion

namespace TrackIt.Core.ServiceManagement.ServiceManagementImpl
{
    /// <summary> 
    /// Encapsulates the configuration information regarding a ServerInstance.
    /// </summary> 
    internal sealed class ServerInstanceConfiguration
    {
        #region Public Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public ServerInstanceConfiguration () { }

        /// <summary>
        /// Either value may be null; nothing here checks them.
        /// </summary>
        public ServerInstanceConfiguration ( string serviceName , IRemoteServer serverInstance )
        {
            ServiceName = serviceName;
            ServerInstance = serverInstance;
        }

        #endregion

        #region Public Properties

        private string _serviceName;
        /// <summary>
        /// Gets or sets the server instance's name.
        /// </summary>
        public string ServiceName
        {
            get
            {
                return _serviceName;
            }
            set
            {
                _serviceName = value;
            }
        }

        /// <summary>
        /// Nothing in this class reads the flag. It only carries the value for whoever builds or
        /// reads the configuration.
        /// </summary>
        private bool _isLicensed;
        /// <summary>
        /// Gets or sets value indicated whether the server is licensed or not.
        /// </summary>
        public bool IsLicensed
        {
            get
            {
                return _isLicensed;
            }
            set
            {
                _isLicensed = value;
            }
        }

        private string _serviceClassName;
        /// <summary>
        /// Gets or sets the service class name.
        /// </summary>
        public string ServiceClassName
        {
            get
            {
                return _serviceClassName;
            }
            set
            {
                _serviceClassName = value;
            }
        }

        private IRemoteServer _serverInstance;
        /// <summary>
        /// Gets or sets the server instance.
        /// </summary>
        public IRemoteServer ServerInstance
        {
            get
            {
                return _serverInstance;
            }
            set
            {
                _serverInstance = value;
            }
        }

        private Thread _serverThread;
        /// <summary>
        /// Gets or sets the server thread.
        /// </summary>
        public Thread ServerThread
        {
            get
            {
                return _serverThread;
            }
            set
            {
                _serverThread = value;
            }
        }

        /// <summary>
        /// Normal unless a caller sets another priority before the thread is created.
        /// </summary>
        private ThreadPriority _serverThreadPriority = ThreadPriority.Normal;
        /// <summary>
        /// Gets or sets the server thread priority.
        /// </summary>
        public ThreadPriority ServerThreadPriority
        {
            get
            {
                return _serverThreadPriority;
            }
            set
            {
                _serverThreadPriority = value;
            }
        }

        // Automatically generates a name for the thread.
        private object _serverThreadCountLock = new object();
        /// <summary>
        /// Every read returns a new name, because the getter increments the counter. With
        /// ServiceName "Mail", successive reads give "Mail1", "Mail2" and so on. Read it once per
        /// thread created, not to inspect the current name.
        /// </summary>
        public string ServerThreadName
        {
            get
            {
                // The lock keeps two threads reading at once from getting the same number.
                lock ( _serverThreadCountLock )
                {
                    // A null ServiceName adds nothing to the text, so the name is just the number,
                    // as in "1".
                    return ServiceName + ( ++_serverThreadNameCount ).ToString();
                }
            }
        }

        #endregion

        #region Private Fields

        /// <summary>
        /// Number of threads that have been generated since the server instance has been started.
        /// </summary>
        private int _serverThreadNameCount;

        #endregion
    }

    #region ServerInstanceConfigurationDictionary Class

    /// <summary>
    /// Dictionary of/for server instances' configuration.
    /// </summary>
    internal sealed class ServerInstanceConfigurationDictionary : Dictionary<string , ServerInstanceConfiguration>
    {
        #region Public Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public ServerInstanceConfigurationDictionary () : base () { }

        #endregion
    }

    #endregion
}
