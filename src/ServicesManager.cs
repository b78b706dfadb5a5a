/*
 * Loads the list of services from the service management configuration section, creates each one
 * by reflection, checks its licence, and then starts, stops and queries those services on request.
 * Two dictionaries hold the shared state: the configuration map, keyed by each instance's own
 * ServiceName, is filled only by Initialize, while the info map gets an entry only the first time
 * ServiceStart runs for a service. Almost every public method looks its service up through
 * GetServerConfiguration, which throws for unknown names, so Initialize must run first. Starting a
 * service runs its Start method on a dedicated thread and polls its status until it confirms. The
 * logging methods switch the shared Log between global levels and per-assembly or per-category
 * filtering, and mirror the result in each ServiceInfo's LoggingLevels.
 */
using System;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Diagnostics;
using TrackIt.Core.Configuration;
using TrackIt.Core.Licensing;
using TrackIt.Core.DataAccess;
using TrackIt.Utility.Common.Logging;
using TrackIt.Utility.Common;
using TrackIt.Framework.Component;
using TrackIt.Framework.ErrorHandling;
using TrackIt.Core.ServiceManagement;
using TrackIt.Core.BOM;
using TrackIt.Core.Credential;
using TrackIt.Core.Security;
using TrackIt.Core.Search;

namespace TrackIt.Core.ServiceManagement.ServiceManagementImpl
{
    /// <summary>
    /// Class ServicesManager.
    /// </summary>
    internal sealed class ServicesManager
    {
        #region Fields

        /// <summary>
        /// The dictionary that stores the available services
        /// </summary>
        private ServiceInfoDictionary _servicesInfosMap = new ServiceInfoDictionary();
        /// <summary>
        /// The dictionary that stores the available services configuration
        /// </summary>
        private ServerInstanceConfigurationDictionary _serverConfigurationMap = new ServerInstanceConfigurationDictionary();
        /// <summary>
        /// Sets how long ServiceStart waits for a new service to confirm it started. The loop runs
        /// i from 0 to 10 * 10 = 100 inclusive, which is 101 status checks 100 ms apart, so the
        /// wait is a little over 10 seconds.
        /// </summary>
        private const int ServiceStatusConfirmationTimeoutSeconds = 10;
        /// <summary>
        /// Makes sure a licensing failure is logged once, even though LicenseInfo retries the
        /// lookup on every access for as long as _licenseInfo stays null.
        /// </summary>
        private bool _licensingErrorAlreadyReported = false;
        /// <summary>
        /// Cached licence; it stays null until a lookup succeeds, so a failed lookup is retried on
        /// the next access.
        /// </summary>
        private License _licenseInfo = null;
        /// <summary>
        /// Cached result of ManagerImplementationAssemblyName; null means it has not been computed
        /// yet.
        /// </summary>
        private string _managerImplementationAssemblyName = null;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the services info map.
        /// </summary>
        /// <value>The services info map.</value>
        private ServiceInfoDictionary ServicesInfoMap
        {
            get
            {
                return _servicesInfosMap;
            }
        }

        /// <summary>
        /// Gets the server configuration.
        /// </summary>
        /// <value>The server configuration.</value>
        private ServerInstanceConfigurationDictionary ServerConfigurationMap
        {
            get
            {
                return _serverConfigurationMap;
            }
        }

        /// <summary>
        /// Loads the licence lazily and caches it once a lookup succeeds. On failure it returns
        /// null, and IsServiceLicensed treats null as unlicensed for monitor services and for any
        /// service that carries a licence key.
        /// </summary>
        public License LicenseInfo
        {
            get
            {
                if (_licenseInfo == null)
                {
                    try
                    {
                        // The licensing object is created with null credentials and is disposed as
                        // soon as the licence has been read, so only the License object outlives
                        // this block.
                        using (TrackIt.Core.Licensing.Licensing licensing = LicensingFactory.GetInstance((SecurityCredentials)null))
                        {
                            _licenseInfo = licensing.GetLicense();
                        }
                    }
                    catch (Exception e)
                    {
                        // Only the first failure is logged. Later calls still retry the lookup but
                        // fail silently, which keeps repeated licence checks during Initialize
                        // from flooding the log.
                        if (!_licensingErrorAlreadyReported)
                        {
                            Log.Error(ServiceManagement.ServiceLoggingCategory, e, "Could not obtain license file information.");

                            _licensingErrorAlreadyReported = true;
                        }
                    }
                }

                return _licenseInfo;
            }
        }

        /// <summary>
        /// Computed on first use. Used to tell services whose implementation lives in the manager's
        /// own assembly apart from services in other assemblies, because assembly filtering is
        /// never added for the manager's assembly.
        /// </summary>
        private string ManagerImplementationAssemblyName
        {
            get
            {
                if (_managerImplementationAssemblyName == null)
                {
                    _managerImplementationAssemblyName = SystemUtility.GetAssemblyName(this);
                }
                return _managerImplementationAssemblyName;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        /// <exception cref="System.Exception">void</exception>
        public void Initialize()
        {
            // Errors are collected rather than thrown one at a time, so a single
            // ConfigurationException can report every bad service entry at once.
            List<string> initializationErrors = new List<string>();

            try
            {
                // Runs before any other logging so that the forced messages below go out under the
                // filtering defaults chosen for service management.
                InitializeServiceManagementLogging();

                Log.InfoForce(ServiceManagement.ServiceLoggingCategory, "Service Management implementation: " + SystemUtility.GetAssemblyName(this) + " Version=" + SystemUtility.GetAssemblyVersionAsString(this));

                // The configuration section is looked up by the namespace of the ServiceManagement
                // type. The services subsection holds one parameter per service entry.
                ConfigurationSection serverManagementSection = RampComponentConfiguration.GetComponentConfiguration(typeof(ServiceManagement).Namespace);
                ConfigurationSection servicesSection = serverManagementSection.GetSubsection("services");
                ConfigurationParametersDictionary services = servicesSection.GetParameters();

                foreach (ConfigurationParameter serviceEntry in services.Values)
                {
                    // The class attribute is passed straight to Type.GetType in
                    // CreateServiceInstance. A missing or empty attribute is recorded as an error
                    // and the entry is skipped.
                    string className = servicesSection.GetAttributeValue(serviceEntry.Name, "class", false);
                    if (ValueUtility.IsEmptyOrNullString(className))
                    {
                        initializationErrors.Add(string.Format("No class name specified for service entry: {0}", serviceEntry.Name));
                    }
                    else
                    {
                        // create the service implementation instance
                        string errorCreatingService = string.Empty;
                        // An instance is created here only to read its ServiceName and licence
                        // key. If creation fails, errorCreatingService holds the reason and the
                        // entry is recorded as an error.
                        IRemoteServer serviceInstance = CreateServiceInstance(className, out errorCreatingService);
                        if (serviceInstance == null)
                        {
                            initializationErrors.Add(string.Format("Could not configure service {0}. Error: {1}", serviceEntry.Name, errorCreatingService));
                        }
                        else
                        {
                            Log.InfoForce(ServiceManagement.ServiceLoggingCategory, "Configuring service " + serviceEntry.Name + "  [" + SystemUtility.GetAssemblyName(serviceInstance) + " Version=" + SystemUtility.GetAssemblyVersionAsString(serviceInstance) + "]");

                            // Each entry keeps the class name so that ServiceStart can create a
                            // fresh instance after ServiceStop has discarded the old one.
                            ServerInstanceConfiguration controlledService = new ServerInstanceConfiguration();
                            controlledService.ServiceClassName = className;
                            // get the service name
                            controlledService.ServiceName = serviceInstance.ServiceName;
                            // The licence decision is made once, here, and copied everywhere else.
                            // Unlicensed entries keep a null ServerInstance, so every status query
                            // reports them as Down.
                            controlledService.IsLicensed = IsServiceLicensed(serviceInstance);

                            if (controlledService.IsLicensed)
                            {
                                controlledService.ServerInstance = serviceInstance;
                                // Server mode and thread priority are set only for licensed
                                // instances, because unlicensed ones are never started.
                                controlledService.ServerInstance.EnableServerMode = true;

                                // The priority attribute is optional; TranslateThreadPriority maps
                                // a missing or unrecognised value to Normal.
                                string serverThreadPriority = servicesSection.GetAttributeValue(serviceEntry.Name, "priority", false);
                                ThreadPriority priority = TranslateThreadPriority(serverThreadPriority);
                                controlledService.ServerThreadPriority = priority;
                            }

                            // The key is the instance's own ServiceName, not the configuration
                            // entry name. Every later lookup, including the ServicesNames
                            // constants, must use that name.
                            ServerConfigurationMap.Add(serviceInstance.ServiceName, controlledService);
                        }
                    }
                }

                // Entries that were configured before or after a bad entry stay in the map even
                // though the whole initialisation then fails with this exception.
                if (initializationErrors.Count > 0)
                {
                    string errorMessage = GetErrorsReport(initializationErrors);
                    throw new ConfigurationException(ErrorCode.ComponentInitializationError, errorMessage);
                }
            }
            catch (Exception initError)
            {
                // Both the aggregated ConfigurationException and any configuration or reflection
                // failure are logged here and then rethrown unchanged to the caller.
                Log.Error(ServiceManagement.ServiceLoggingCategory, initError, "Failed to initialize Services Manager.");

                throw;
            }
        }

        /// <summary>
        /// Never throws. On failure it returns null and puts the reason in errorMessage. For
        /// example, a constructor that throws inside Activator.CreateInstance is reported by its
        /// innermost exception message, and a type that does not implement IRemoteServer fails the
        /// cast and is reported the same way.
        /// </summary>
        private static IRemoteServer CreateServiceInstance(string className, out string errorMessage)
        {
            errorMessage = string.Empty;

            try
            {
                // Type.GetType returns null for names it cannot resolve. Only that case is also
                // written to the configuration log.
                Type type = Type.GetType(className);
                if (type == null)
                {
                    errorMessage = "Cannot load type: " + className;

                    ConfigurationLog.Error(errorMessage);

                    return null;
                }

                return (IRemoteServer)Activator.CreateInstance(type);
            }
            catch (Exception e)
            {
                errorMessage = ErrorUtility.GetInnerMostExceptionMessage(e);
            }
            return null;
        }

        /// <summary>
        /// Shuts down the component.
        /// </summary>
        public void ShutDown()
        {
            // Any exception from stopping services is swallowed, so shutdown always returns
            // normally.
            Log.InfoForce(ServiceManagement.ServiceLoggingCategory, "*** Shutting down Service Management...");
            try
            {
                ServicesStop();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Starts up all TrackIt services.
        /// </summary>
        /// <returns></returns>
        public ServiceInfoDictionary ServicesStart()
        {
            Log.InfoForce(ServiceManagement.ServiceLoggingCategory, "*** Starting all services...");
            // Configuration services is a special case since it needs to be started up
            // first. The rest of the services use the services to configure themselves
            // so if configuration is not up an running, they will not be able to proceed
            // with their startup process. For this reason, we are going to start up configuration
            // first and the rest of the services.
            if (ServerConfigurationMap.ContainsKey(ServicesNames.Configuration))
            {
                ServiceStart(ServicesNames.Configuration);
            }

            // Every other service is started in the map's enumeration order. ServiceStart throws
            // if an instance cannot be created, and that exception is not caught here, so services
            // later in the order are then left unstarted.
            foreach (ServerInstanceConfiguration serviceInstance in ServerConfigurationMap.Values)
            {
                if (serviceInstance.ServiceName != ServicesNames.Configuration)
                {
                    ServiceStart(serviceInstance.ServiceName);
                }
            }
            Log.InfoForce(ServiceManagement.ServiceLoggingCategory, "*** All services started.");
            // Returns the refreshed info map, which holds entries only for services that have been
            // started at least once.
            return GetServicesInfos();
        }

        /// <summary>
        /// Stops all TrackIt services.
        /// </summary>
        /// <returns></returns>
        public ServiceInfoDictionary ServicesStop()
        {
            Log.InfoForce(ServiceManagement.ServiceLoggingCategory, "*** Stopping all services...");
            // ServiceStop catches its own stop failures, so one failing service does not stop the
            // loop. Services never started are skipped inside ServiceStop and report Down.
            foreach (ServerInstanceConfiguration serviceInstance in ServerConfigurationMap.Values)
            {
                ServiceStop(serviceInstance.ServiceName);
            }
            Log.InfoForce(ServiceManagement.ServiceLoggingCategory, "*** All services stopped.");
            return GetServicesInfos();

        }

        /// <summary>
        /// Restart all services
        /// </summary>
        /// <returns></returns>
        public ServiceInfoDictionary ServicesRestart()
        {
            Log.InfoForce(ServiceManagement.ServiceLoggingCategory, "*** Restarting all services...");
            ServiceInfoDictionary servicesInfo = null;
            // The stop results are discarded; the returned map reflects the state after the
            // restart.
            ServicesStop();
            servicesInfo = ServicesStart();
            Log.InfoForce(ServiceManagement.ServiceLoggingCategory, "*** All services restarted.");
            return servicesInfo;

        }

        /// <summary>
        /// Starts an individual service instance.
        /// </summary>
        /// <param name="serviceName">Name of the service.</param>
        /// <returns></returns>
        public ServiceStatus ServiceStart(string serviceName)
        {
            // Throws for an unknown name, and also throws when a missing instance cannot be
            // created. Every other failure during start is logged, marks the service Down and is
            // reported through the returned status.
            Log.InfoForce(ServiceManagement.ServiceLoggingCategory, "*** Starting {0} service...", serviceName);

            // Throws ServiceManagementException if the name was not loaded by Initialize.
            ServerInstanceConfiguration serverInstanceConfiguration = GetServerConfiguration(serviceName);

            // create new instance of the service if needed
            if (serverInstanceConfiguration.ServerInstance == null)
            {
                // ServerInstance is null after ServiceStop and for entries found unlicensed in
                // Initialize, so a new instance is created from the stored class name.
                string errorCreatingService = string.Empty;

                serverInstanceConfiguration.ServerInstance = CreateServiceInstance(serverInstanceConfiguration.ServiceClassName, out errorCreatingService);

                if (serverInstanceConfiguration.ServerInstance == null)
                {
                    // could not create instance of service => let exception propagate
                    throw new ServiceManagementException((ErrorCode)ServiceManagementErrorCode.FailedToStartService, serverInstanceConfiguration.ServiceName + ". Error: " + errorCreatingService);
                }
            }

            // Separates a first start from a later one. Only a later start calls Reinitialize,
            // because a newly created ServiceInfo means the instance has never run.
            bool createdNewServiceInfo = false;

            // Returns null the first time, because info entries are created only in this method.
            // On later starts the call also refreshes status, schedule and logging data.
            ServiceInfo serviceInfo = GetServiceInfo(serverInstanceConfiguration.ServiceName);
            if (serviceInfo == null)
            {
                // create new instance stats
                serviceInfo = new ServiceInfo(serverInstanceConfiguration.ServiceName, SystemUtility.GetHostName());
                // The licence flag is copied once, when the info entry is created.
                serviceInfo.IsLicensed = serverInstanceConfiguration.IsLicensed;

                // Filtered logging for the service's assembly and category is set up once, on its
                // first start only.
                if (serviceInfo.IsLicensed)
                {
                    // set logging for this service session
                    InitializeServiceLogging(serviceName, serverInstanceConfiguration.ServerInstance.ImplementationAssemblyName);
                }

                // The flag lets GetServiceInfo read scheduler data later without rechecking the
                // instance type.
                if (serverInstanceConfiguration.ServerInstance is MonitorServiceSessionBase)
                {
                    serviceInfo.IsMonitorTypeService = true;
                }
                ServicesInfoMap.Add(serverInstanceConfiguration.ServiceName, serviceInfo);

                // The Configuration service is seeded with Info. UpdateServiceInfoLoggingLevels
                // skips Configuration, so this value is never overwritten.
                if (serviceName == ServicesNames.Configuration)
                {
                    serviceInfo.LoggingLevels.Add(LoggingLevel.Info);
                }
                createdNewServiceInfo = true;
            }

            if (serviceInfo.IsLicensed)
            {
                // The monitor receives the shared ServiceInfo on every start, because the instance
                // may be a new one created after a stop.
                if (serverInstanceConfiguration.ServerInstance is MonitorServiceSessionBase)
                {
                    ((MonitorServiceSessionBase)serverInstanceConfiguration.ServerInstance).ServiceInfo = serviceInfo;
                }

                // A start goes ahead when there is no thread or the status is Unknown or Down. For
                // example, a Running service with a live thread falls through to the "already
                // running" branch.
                if (serverInstanceConfiguration.ServerThread == null || serviceInfo.Status == ServiceStatus.Unknown || serviceInfo.Status == ServiceStatus.Down)
                {
                    try
                    {
                        // check to see if the thread thinks it is running but not the server
                        if (serverInstanceConfiguration.ServerThread != null && serverInstanceConfiguration.ServerThread.IsAlive)
                        {
                            // Covers a leftover thread whose service reports not running. The old
                            // instance is stopped and its thread aborted before a new thread is
                            // created.
                            Log.WarnForce(ServiceManagement.ServiceLoggingCategory, "*** Service status indicates that it is not running but the server thread is not null.");

                            serverInstanceConfiguration.ServerInstance.Stop();

                            serverInstanceConfiguration.ServerThread.Abort();
                        }

                        // The thread reference is cleared before the new thread is assigned, so a
                        // failure further down leaves no stale reference.
                        serverInstanceConfiguration.ServerThread = null;

                        // A restarted instance is reinitialised before it runs again; a first
                        // start skips this step.
                        if (!createdNewServiceInfo)
                        {
                            serverInstanceConfiguration.ServerInstance.Reinitialize(null);
                        }

                        // start the service background thread
                        Thread serverThread = new Thread(new ThreadStart(serverInstanceConfiguration.ServerInstance.Start));
                        // The thread name and priority come from the configuration entry, and the
                        // priority is also recorded in ServiceInfo for reporting.
                        serverThread.Name = serverInstanceConfiguration.ServerThreadName;
                        serviceInfo.ThreadPriority = serverInstanceConfiguration.ServerThreadPriority;
                        serverThread.Priority = serviceInfo.ThreadPriority;
                        // The thread is started before the configuration records it, and the
                        // status polling below depends on that thread moving the instance out of
                        // its initial state.
                        serverThread.Start();
                        serverInstanceConfiguration.ServerThread = serverThread;

                        bool statusConfirmationReceived = false;

                        ServiceStatus status = ServiceStatus.Unknown;

                        // Starting and Stopping also count as confirmation, so the wait ends as
                        // soon as the service reports any activity. With a 10-second timeout this
                        // makes up to 101 checks.
                        for (int i = 0; i <= ServiceStatusConfirmationTimeoutSeconds * 10; i++)
                        {
                            status = GetServiceStatus(serviceName);

                            if (status == ServiceStatus.Running || status == ServiceStatus.Starting || status == ServiceStatus.Stopping)
                            {
                                statusConfirmationReceived = true;
                                break;
                            }

                            // The sleep also runs after the last check, which adds one more 100 ms
                            // before the timeout is declared.
                            SystemUtility.Sleep(100);
                        }

                        if (!statusConfirmationReceived)
                        {
                            // Caught below: the status becomes Down and the error is logged, while
                            // the thread that was already started stays recorded in ServerThread.
                            throw new Exception(string.Format("Could not obtain status confirmation for service {0}.", serviceName));
                        }

                        // The stop time is cleared so that an earlier stop does not appear
                        // alongside the new start.
                        serviceInfo.StartDateTime = DateTime.Now;
                        serviceInfo.StopDateTime = null;
                        serviceInfo.Status = status;
                        // The instance information is captured once per successful start.
                        serviceInfo.InstanceInformation = serverInstanceConfiguration.ServerInstance.GetInstanceInformation();
                        Log.InfoForce(ServiceManagement.ServiceLoggingCategory, "Started {0} service.", serverInstanceConfiguration.ServiceName);
                    }
                    catch (Exception e)
                    {
                        // Any failure in the start sequence is reported through a Down status
                        // instead of an exception.
                        serviceInfo.Status = ServiceStatus.Down;
                        Log.Error(ServiceManagement.ServiceLoggingCategory, e, "A problem occured while starting service {0}.", serverInstanceConfiguration.ServiceName);
                    }
                }
                else
                {
                    Log.InfoForce(ServiceManagement.ServiceLoggingCategory, "{0} service is already running.", serverInstanceConfiguration.ServiceName);
                }
            }
            else
            {
                // unlicensed
                serviceInfo.Status = ServiceStatus.Down;
            }
            // For unlicensed services this is always Down. Otherwise it is the confirmed status,
            // Down after a failure, or the status refreshed by GetServiceInfo when the service was
            // already running.
            return serviceInfo.Status;
        }

        /// <summary>
        /// Stops an individual service instance.
        /// </summary>
        /// <param name="serviceName">Name of the service.</param>
        /// <returns></returns>
        public ServiceStatus ServiceStop(string serviceName)
        {
            Log.InfoForce(ServiceManagement.ServiceLoggingCategory, "*** Stopping {0} service...", serviceName);

            // Throws for unknown names before any state is touched.
            ServerInstanceConfiguration serverInstanceConfiguration = GetServerConfiguration(serviceName);

            // ServiceInfo entries are created only in ServiceStart, so a service that was never
            // started has nothing to stop and reads as Down.
            if (!ServicesInfoMap.ContainsKey(serverInstanceConfiguration.ServiceName))
            {
                return ServiceStatus.Down;
            }
            // The same ServiceInfo object is shared with GetServicesInfos callers and with monitor
            // instances, so the changes below are visible to them.
            ServiceInfo serviceInfo = ServicesInfoMap[serverInstanceConfiguration.ServiceName];

            Log.InfoForce(ServiceManagement.ServiceLoggingCategory, "Retrieved {0} service information.", serviceName);

            // For unlicensed services nothing is changed, and the recorded status, normally Down,
            // is returned.
            if (serverInstanceConfiguration.IsLicensed)
            {
                if (serverInstanceConfiguration.ServerInstance != null)
                {
                    try
                    {
                        // Before the Search service is stopped, indexing is disabled through a
                        // separate search instance. A failure here is logged and the stop
                        // continues.
                        if(serviceName == ServicesNames.Search)
                        {
                            try
                            {
                                Log.InfoForce(ServiceManagement.ServiceLoggingCategory, "Disabling search indexing jobs...");
                                using (TrackIt.Core.Search.Search search = SearchFactory.GetInstance((SecurityCredentials)null))
                                { 
                                    search.EnableIndexing(false);
                                }
                            }
                            catch(Exception e)
                            {
                                Log.Error(ServiceManagement.ServiceLoggingCategory, e, "Could not disable search indexing jobs.");
                            }
                        }

                        Log.InfoForce(ServiceManagement.ServiceLoggingCategory, "Stopping {0} instance...", serverInstanceConfiguration.ServiceName);
                        // The instance is asked to stop first, and the thread is aborted only if
                        // it is still alive afterwards.
                        serverInstanceConfiguration.ServerInstance.Stop();
                        Log.InfoForce(ServiceManagement.ServiceLoggingCategory, "{0} instance stopped.", serverInstanceConfiguration.ServiceName);

                        // if the background server thread is alive then terminate it
                        if (serverInstanceConfiguration.ServerThread != null && serverInstanceConfiguration.ServerThread.IsAlive)
                        {
                            Log.InfoForce(ServiceManagement.ServiceLoggingCategory, "Terminating {0} thread...", serverInstanceConfiguration.ServiceName);
                            serverInstanceConfiguration.ServerThread.Abort();
                            Log.InfoForce(ServiceManagement.ServiceLoggingCategory, "{0} thread terminated.", serverInstanceConfiguration.ServiceName);
                        }
                        // The reference is cleared even when the thread had already ended on its
                        // own.
                        serverInstanceConfiguration.ServerThread = null;

                        // The start time is cleared here and the stop time is recorded, which is
                        // the reverse of what a successful start does.
                        serviceInfo.Status = ServiceStatus.Down;
                        serviceInfo.StopDateTime = DateTime.Now;
                        serviceInfo.StartDateTime = null;
                        Log.InfoForce(ServiceManagement.ServiceLoggingCategory, "{0} service stopped.", serverInstanceConfiguration.ServiceName);
                    }
                    catch (Exception e)
                    {
                        // If Stop or Abort throws, the status and timestamps are left as they
                        // were, but the instance is still discarded below.
                        Log.Error(ServiceManagement.ServiceLoggingCategory, e, "Could not stop {0} service.", serverInstanceConfiguration.ServiceName);
                    }
                }
                else
                {
                    // Reached when ServerInstance is already null, for example after an earlier
                    // ServiceStop. A thread that is still alive is terminated anyway.
                    Log.InfoForce(ServiceManagement.ServiceLoggingCategory, "Service {0} was already stopped.", serverInstanceConfiguration.ServiceName);

                    if (serverInstanceConfiguration.ServerThread != null && serverInstanceConfiguration.ServerThread.IsAlive)
                    {
                        Log.InfoForce(ServiceManagement.ServiceLoggingCategory, "Terminating {0} thread...", serverInstanceConfiguration.ServiceName);
                        serverInstanceConfiguration.ServerThread.Abort();
                        Log.InfoForce(ServiceManagement.ServiceLoggingCategory, "{0} thread terminated.", serverInstanceConfiguration.ServiceName);
                    }

                    serverInstanceConfiguration.ServerThread = null;
                    serviceInfo.Status = ServiceStatus.Down;
                    serviceInfo.StartDateTime = null;
                }
                // The instance is discarded whether or not the stop succeeded. The next
                // ServiceStart then creates a fresh one from ServiceClassName.
                serverInstanceConfiguration.ServerInstance = null;
            }
            return serviceInfo.Status;
        }

        /// <summary>
        /// Restarts TrackIt service.
        /// </summary>
        /// <param name="serviceName">Name of the service.</param>
        /// <returns></returns>
        public ServiceStatus ServiceRestart(string serviceName)
        {
            // For unlicensed services nothing is stopped or started, and Down is returned. For
            // licensed ones the status from ServiceStart is returned, and ServiceStart can throw
            // if it cannot recreate the instance.
            ServiceStatus serviceStatus = ServiceStatus.Unknown;

            ServerInstanceConfiguration serverInstanceConfiguration = GetServerConfiguration(serviceName);

            if (serverInstanceConfiguration.IsLicensed)
            {
                Log.InfoForce(ServiceManagement.ServiceLoggingCategory, "*** Restarting {0} service...", serviceName);
                serviceStatus = ServiceStop(serviceName);
                serviceStatus = ServiceStart(serviceName);
            }
            else
            {
                serviceStatus = ServiceStatus.Down;
            }
            return serviceStatus;
        }

        /// <summary>
        /// Executes the monitoring cycle.
        /// </summary>
        /// <param name="monitorServiceName">Name of the monitor service.</param>
        /// <returns></returns>
        public MonitorCycleEndStatus ExecuteMonitoringCycle(string monitorServiceName)
        {
            // Error is returned for an unknown name, an unlicensed or stopped service, a service
            // that is not a monitor, or any exception.
            MonitorCycleEndStatus monitorCycleEndStatus = MonitorCycleEndStatus.Error;

            try
            {
                ServerInstanceConfiguration serverInstanceConfiguration = GetServerConfiguration(monitorServiceName);
                // A stopped service has a null ServerInstance, so the type test fails and the
                // request is rejected like one for a service that is not a monitor.
                if (serverInstanceConfiguration.IsLicensed && serverInstanceConfiguration.ServerInstance is MonitorServiceSessionBase)
                {
                    MonitorServiceSessionBase monitorService = (MonitorServiceSessionBase)serverInstanceConfiguration.ServerInstance;

                    Log.InfoForce(monitorService.LoggingCategory, "{0} received request to execute monitoring cycle.", monitorServiceName);

                    // The monitor's own result is passed back unchanged.
                    monitorCycleEndStatus = monitorService.RequestMonitorCycle();
                }
                else
                {
                    Log.InfoForce(ServiceManagement.ServiceLoggingCategory, "Request to execute monitoring cycle not accepted out because {0} is not a monitor-type services.", monitorServiceName);
                }
            }
            catch (Exception e)
            {
                Log.Error(ServiceManagement.ServiceLoggingCategory, e, "Could execute Monitoring Cycle for service: {0}", monitorServiceName);
            }

            return monitorCycleEndStatus;
        }

        public MonitorCycleBeginStatus BeginMonitoringCycle(string monitorServiceName)
        {
            MonitorCycleBeginStatus monitorCycleBeginStatus = MonitorCycleBeginStatus.Error;

            try
            {
                // The lookup sits inside the try block, so an unknown name yields Error instead of
                // an exception.
                ServerInstanceConfiguration serverInstanceConfiguration = GetServerConfiguration(monitorServiceName);
                if (serverInstanceConfiguration.IsLicensed && serverInstanceConfiguration.ServerInstance is MonitorServiceSessionBase)
                {
                    MonitorServiceSessionBase monitorService = (MonitorServiceSessionBase)serverInstanceConfiguration.ServerInstance;

                    Log.InfoForce(monitorService.LoggingCategory, "{0} received request to begin non-blocking monitoring cycle.", monitorServiceName);

                    monitorCycleBeginStatus = monitorService.BeginMonitorCycle();
                }
                else
                {
                    Log.InfoForce(ServiceManagement.ServiceLoggingCategory, "Request to begin non-blocking monitoring cycle not accepted because {0} is not a monitor-type services.", monitorServiceName);
                }
            }
            catch (Exception e)
            {
                Log.Error(ServiceManagement.ServiceLoggingCategory, e, "Could not Begin Monitoring Cycle for service: {0}", monitorServiceName);
            }

            return monitorCycleBeginStatus;
        }

        public bool IsNonBlockingMonitoringCycleExecuting(string monitorServiceName)
        {
            ServerInstanceConfiguration serverInstanceConfiguration = GetServerConfiguration(monitorServiceName);
            // Returns false for a service that is unlicensed, stopped or not a monitor. Unlike the
            // two methods above, an unknown name throws here because the lookup is not wrapped in
            // a try block.
            return serverInstanceConfiguration.IsLicensed && serverInstanceConfiguration.ServerInstance is MonitorServiceSessionBase && ((MonitorServiceSessionBase)serverInstanceConfiguration.ServerInstance).IsNonBlockingMonitorCycleExecuting;
        }

        /// <summary>
        /// Verifies the monitor service configuration.
        /// </summary>
        /// <param name="monitorServiceName">Name of the monitor service.</param>
        /// <param name="configurationParameters">The configuration parameters.</param>
        /// <returns></returns>
        public object VerifyMonitorConfiguration(string monitorServiceName, object configurationParameters)
        {
            // An unknown name throws. Null is returned when the service is unlicensed, stopped or
            // not a monitor.
            ServerInstanceConfiguration serverInstanceConfiguration = GetServerConfiguration(monitorServiceName);
            if (serverInstanceConfiguration.IsLicensed)
            {
                if (serverInstanceConfiguration.ServerInstance is MonitorServiceSessionBase)
                {
                    MonitorServiceSessionBase monitorService = (MonitorServiceSessionBase)serverInstanceConfiguration.ServerInstance;

                    return monitorService.VerifyConfiguration(configurationParameters);
                }
            }
            return null;
        }

        /// <summary>
        /// Gets the services infos.
        /// </summary>
        /// <returns></returns>
        public ServiceInfoDictionary GetServicesInfos()
        {
            // Status is refreshed for all started services, the returned dictionary is discarded,
            // and GetServiceInfo then refreshes each entry in full.
            GetServicesStatus();
            foreach (ServiceInfo serviceInfo in ServicesInfoMap.Values)
            {
                GetServiceInfo(serviceInfo.ServiceName);
            }
            // This is the live map itself, so callers see later updates and any change they make
            // affects the manager's own state.
            return ServicesInfoMap;
        }

        /// <summary>
        /// Gets an individual service info.
        /// </summary>
        /// <param name="serviceName">Name of the service.</param>
        /// <returns></returns>
        public ServiceInfo GetServiceInfo(string serviceName)
        {
            // Null for services that have never been started, because info entries are created
            // only in ServiceStart.
            if (ServicesInfoMap.ContainsKey(serviceName))
            {
                ServiceInfo serviceInfo = ServicesInfoMap[serviceName];
                serviceInfo.Status = GetServiceStatus(serviceName);
                if (serviceInfo.IsMonitorTypeService)
                {
                    try
                    {
                        ServerInstanceConfiguration serverInstanceConfiguration = GetServerConfiguration(serviceName);
                        // After a stop the instance is null, so the schedule fields keep the
                        // values from the last time the service ran.
                        if (serverInstanceConfiguration.ServerInstance != null)
                        {
                            // monitor specific schedule information
                            MonitorScheduler monitorScheduler = ((MonitorServiceSessionBase)serverInstanceConfiguration.ServerInstance).Scheduler;
                            serviceInfo.LastMonitorCycleStartedDateTime = monitorScheduler.LastMonitorCycleStartDate;

                            // A completion time is shown only if it is later than the last start.
                            // For example, a start at 10:05 and a completion at 10:00 mean a cycle
                            // is in progress, so the completion time is cleared.
                            if (monitorScheduler.LastMonitorCycleCompleteDate > monitorScheduler.LastMonitorCycleStartDate)
                            {
                                serviceInfo.LastMonitorCycleCompletedDateTime = monitorScheduler.LastMonitorCycleCompleteDate;
                            }
                            else
                            {
                                serviceInfo.LastMonitorCycleCompletedDateTime = null;
                            }

                            serviceInfo.NextMonitorCycleStartDateTime = monitorScheduler.GetNextMonitorCycleDate();
                            serviceInfo.ScheduleDescription = monitorScheduler.GetDescription();
                        }
                    }
                    catch (Exception e)
                    {
                        // Scheduler errors are logged, and the logging levels and status values
                        // are still refreshed below.
                        Log.Error(ServiceManagement.ServiceLoggingCategory, e, "Could not obtain schedule configuration for {0} Service.", serviceName);
                    }
                }
                // Rebuilds LoggingLevels from the current Log state, so any direct edits to that
                // list are replaced on every refresh.
                UpdateServiceInfoLoggingLevels(serviceInfo);
                serviceInfo.StatusValues = GetServiceStatusValues(serviceName);
                return serviceInfo;
            }
            return null;
        }

        /// <summary>
        /// Gets the status of all services.
        /// </summary>
        /// <returns></returns>
        public ServiceStatusDictionary GetServicesStatus()
        {
            // A new dictionary is built on each call, containing only services that have an info
            // entry, that is, services started at least once.
            ServiceStatusDictionary servicesStatus = new ServiceStatusDictionary();

            foreach (ServiceInfo serviceInfo in ServicesInfoMap.Values)
            {
                serviceInfo.Status = GetServiceStatus(serviceInfo.ServiceName);
                // Each info entry is also updated with the fresh status as a side effect.
                servicesStatus.Add(serviceInfo.ServiceName, serviceInfo.Status);
            }

            return servicesStatus;
        }

        /// <summary>
        /// Gets the service status.
        /// </summary>
        /// <param name="serviceName">Name of the service.</param>
        /// <returns></returns>
        public ServiceStatus GetServiceStatus(string serviceName)
        {
            // Unknown is returned only when querying the instance throws.
            ServiceStatus status = ServiceStatus.Unknown;

            ServerInstanceConfiguration serviceConfiguration = GetServerConfiguration(serviceName);
            // Unlicensed services and services with no instance, such as after a stop, report Down
            // without the instance being queried.
            if (!serviceConfiguration.IsLicensed)
            {
                return ServiceStatus.Down;
            }

            if (serviceConfiguration.ServerInstance == null)
            {
                return ServiceStatus.Down;
            }

            IRemoteServer serverInstance = serviceConfiguration.ServerInstance;
            try
            {
                if (serverInstance is MonitorServiceSessionBase)
                {
                    MonitorServiceSessionBase monitorService = (MonitorServiceSessionBase)serverInstance;
                    // Monitors report their own status, which can include Starting and Stopping.
                    // Other services only ever map to Running or Down.
                    status = monitorService.RunningStatus;
                }
                else if (serverInstance.IsRunning)
                {
                    status = ServiceStatus.Running;
                }
                else
                {
                    status = ServiceStatus.Down;
                }
            }
            catch (Exception e)
            {
                Log.Error(ServiceManagement.ServiceLoggingCategory, e, "Could not obtain {0} service status.", serviceName);
            }
            return status;
        }

        /// <summary>
        /// Gets the service status values.
        /// </summary>
        /// <param name="serviceName">Name of the service.</param>
        /// <returns></returns>
        public StatusValueCollection GetServiceStatusValues(string serviceName)
        {
            // An empty collection is returned for services that are unlicensed or stopped, when a
            // monitor returns null, and, if an error occurs before anything is added, on any
            // error.
            StatusValueCollection statusValues = new StatusValueCollection();

            ServerInstanceConfiguration serviceConfiguration = GetServerConfiguration(serviceName);
            if (!serviceConfiguration.IsLicensed)
            {
                return statusValues;
            }

            if (serviceConfiguration.ServerInstance == null)
            {
                return statusValues;
            }

            IRemoteServer serverInstance = serviceConfiguration.ServerInstance;
            try
            {
                if (serverInstance is MonitorServiceSessionBase)
                {
                    MonitorServiceSessionBase monitorService = (MonitorServiceSessionBase)serverInstance;
                    statusValues = monitorService.GetStatusValues() ?? statusValues;
                }
                else
                {
                    // Non-monitor services always report the same four values, taken from their
                    // instance information.
                    InstanceInformation instanceInformation = serverInstance.GetInstanceInformation();

                    statusValues.Add(new StatusValue("Assembly", instanceInformation.ImplementationAssemblyName));
                    statusValues.Add(new StatusValue("Assembly version", instanceInformation.ImplementationAssemblyVersion));
                    statusValues.Add(new StatusValue("Operating system", instanceInformation.OperatingSystem));
                    statusValues.Add(new StatusValue("URI", instanceInformation.Uri));
                }
            }
            catch (Exception e)
            {
                Log.Error(ServiceManagement.ServiceLoggingCategory, e, "Could not obtain status values for {0}.", serviceName);
            }
            return statusValues;
        }

        /// <summary>
        /// Detemines whether [is service defined] [the specified service name].
        /// </summary>
        /// <param name="serviceName">Name of the service.</param>
        /// <returns>
        ///   <c>true</c> if [is service defined] [the specified service name]; otherwise, <c>false</c>.
        /// </returns>
        internal bool IsServiceDefined(string serviceName)
        {
            // Reports only whether Initialize configured the name, not whether the service is
            // licensed or running.
            return ServerConfigurationMap.ContainsKey(serviceName);
        }

        private void InitializeServiceManagementLogging()
        {
            // If the log configuration originally enabled any of these levels, or Warn is enabled
            // now, the existing settings are kept. Filtered defaults are applied only when all of
            // these checks are false.
            if (   Log.OriginalInfoLevelEnabledValue
                || Log.OriginalDebugLevelEnabledValue
                || Log.OriginalTimingLevelEnabledValue
                || Log.OriginalTraceLevelEnabledValue
                || Log.OriginalWarnLevelEnabledValue
                || Log.IsWarnLoggingEnabled
               )
            {
                return;
            }

            // Setting this as a default is better than setting all as default and enabling filtering because
            // then we don't have to bother with creating an XMLConfigurationInstance to set the Logging Configuration values.
            EnableFilteredLogging(true);
               
        }

        /// <summary>
        /// Either kind of filtering counts as filtered mode for all the logging methods below.
        /// </summary>
        public bool IsFilteredLoggingEnabled()
        {
            return Log.IsCategoryFilteringEnabled || Log.IsAssemblyFilteringEnabled;
        }

        /// <summary>
        /// Does nothing in filtered mode. Otherwise it switches the level globally and mirrors the
        /// change in every ServiceInfo, including Configuration's.
        /// </summary>
        public void SetUnfilteredLoggingLevel(LoggingLevel loggingLevel, bool enable)
        {
            if (IsFilteredLoggingEnabled())
            {
                return;
            }

            Log.EnableLevel(loggingLevel, enable);

            foreach (ServiceInfo svcInfo in ServicesInfoMap.Values)
            {
                if (enable)
                {
                    svcInfo.LoggingLevels.Add(loggingLevel);
                }
                else
                {
                    // RemoveAll removes every copy of the level, including duplicates added by
                    // repeated enable calls.
                    svcInfo.LoggingLevels.RemoveAll(level => level == loggingLevel);
                }
            }
        }

        /// <summary>
        /// Enabling turns on assembly and category filtering for service management at five levels,
        /// unless filtering is already on. Disabling opens logging to all assemblies and
        /// categories.
        /// </summary>
        public void EnableFilteredLogging(bool enable)
        {
            if (enable)
            {
                if (!IsFilteredLoggingEnabled())
                {
                    #region Enable default category and assembly filtering for Management
                    // Info
                    Log.EnableAssemblyFiltering(LoggingLevel.Info, "ManagementAssemblyFiltering");
                    // Assembly filtering uses a fixed assembly key, while category filtering uses
                    // the service management category, so manager messages pass either filter.
                    Log.EnableCategoryFiltering(LoggingLevel.Info, ServiceManagement.ServiceLoggingCategory);

                    // Debug
                    Log.EnableAssemblyFiltering(LoggingLevel.Debug, "ManagementAssemblyFiltering");
                    Log.EnableCategoryFiltering(LoggingLevel.Debug, ServiceManagement.ServiceLoggingCategory);

                    // Timing
                    Log.EnableAssemblyFiltering(LoggingLevel.Timing, "ManagementAssemblyFiltering");
                    Log.EnableCategoryFiltering(LoggingLevel.Timing, ServiceManagement.ServiceLoggingCategory);

                    // Trace
                    Log.EnableAssemblyFiltering(LoggingLevel.Trace, "ManagementAssemblyFiltering");
                    Log.EnableCategoryFiltering(LoggingLevel.Trace, ServiceManagement.ServiceLoggingCategory);

                    // Warn
                    Log.EnableAssemblyFiltering(LoggingLevel.Warn, "ManagementAssemblyFiltering");
                    Log.EnableCategoryFiltering(LoggingLevel.Warn, ServiceManagement.ServiceLoggingCategory);

                    #endregion

                    Log.InfoForce(ServiceManagement.ServiceLoggingCategory, "Filtered logging enabled.");
                }
                else
                {
                    Log.InfoForce(ServiceManagement.ServiceLoggingCategory, "Filtered logging already enabled.");
                }
            }
            else
            {
                // Both filters are opened, and after that IsFilteredLoggingEnabled is expected to
                // report false, so the other logging methods treat levels as global.
                Log.EnableAllAssembliesLogging();
                Log.EnableAllCategoriesLogging();
                Log.InfoForce(ServiceManagement.ServiceLoggingCategory, "Filtered logging disabled");
            }
        }

        /// <summary>
        /// Initializes the service logging.
        /// </summary>
        /// <param name="serviceLoggingCategory">The service logging category.</param>
        /// <param name="serviceImplementationAssemblyName">Name of the service implementation assembly.</param>
        private void InitializeServiceLogging(string serviceLoggingCategory, string serviceImplementationAssemblyName)
        {
            // If the cateogry filtering is enabled then setup the assembly and category the first time we create
            // the service instance to take advantage of this logging feature. BOTH assembly and category filtering
            // are restricted to log be event type.
            if (IsFilteredLoggingEnabled())
            {
                // Each level is extended to the new service only if the log configuration
                // originally enabled it. The category is the service name, and the assembly is
                // added only when it differs from the manager's.
                if (Log.OriginalTraceLevelEnabledValue)
                {
                    // A service that lives in the manager's assembly relies on category filtering
                    // alone; UpdateServiceInfoLoggingLevels applies the same rule when it reads
                    // the levels back.
                    if (serviceImplementationAssemblyName != ManagerImplementationAssemblyName)
                    {
                        Log.EnableAssemblyFiltering(LoggingLevel.Trace, serviceImplementationAssemblyName);
                    }
                    Log.EnableCategoryFiltering(LoggingLevel.Trace, serviceLoggingCategory);
                }
                
                if (Log.OriginalInfoLevelEnabledValue)
                {
                    if (serviceImplementationAssemblyName != ManagerImplementationAssemblyName)
                    {
                        Log.EnableAssemblyFiltering(LoggingLevel.Info, serviceImplementationAssemblyName);
                    }
                    Log.EnableCategoryFiltering(LoggingLevel.Info, serviceLoggingCategory);
                }

                if (Log.OriginalDebugLevelEnabledValue)
                {
                    if (serviceImplementationAssemblyName != ManagerImplementationAssemblyName)
                    {
                        Log.EnableAssemblyFiltering(LoggingLevel.Debug, serviceImplementationAssemblyName);
                    }
                    Log.EnableCategoryFiltering(LoggingLevel.Debug, serviceLoggingCategory);
                }

                if (Log.OriginalTimingLevelEnabledValue)
                {
                    if (serviceImplementationAssemblyName != ManagerImplementationAssemblyName)
                    {
                        Log.EnableAssemblyFiltering(LoggingLevel.Timing, serviceImplementationAssemblyName);
                    }
                    Log.EnableCategoryFiltering(LoggingLevel.Timing, serviceLoggingCategory);
                }

                if (Log.OriginalWarnLevelEnabledValue)
                {
                    if (serviceImplementationAssemblyName != ManagerImplementationAssemblyName)
                    {
                        Log.EnableAssemblyFiltering(LoggingLevel.Warn, serviceImplementationAssemblyName);
                    }
                    Log.EnableCategoryFiltering(LoggingLevel.Warn, serviceLoggingCategory);
                }
            }
        }


        /// <summary>
        /// Configuration is ignored, as are stopped services and services with no info entry. Note
        /// that GetServiceInfo rebuilds LoggingLevels, so the list edits below last only until the
        /// next refresh.
        /// </summary>
        public void SetServiceLoggingLevel(string serviceName, LoggingLevel level, bool enable)
        {
            if (ServicesNames.Configuration == serviceName)
            {
                return;
            }

            ServerInstanceConfiguration serviceConfiguration = GetServerConfiguration(serviceName);

            // Safety check.
            if (serviceConfiguration.ServerInstance == null)
            {
                return;
            }

            // Besides the lookup, this also refreshes the service's status and logging levels.
            ServiceInfo serviceInfo = GetServiceInfo(serviceName);
            if (serviceInfo != null && serviceConfiguration.IsLicensed)
            {
                if (IsFilteredLoggingEnabled())
                {
                    string serviceImplementationAssemblyName = serviceConfiguration.ServerInstance.ImplementationAssemblyName;

                    if (enable)
                    {
                        // Store the assembly and category logging levels so that we know if / when we need to turn logging off.
                        serviceInfo.LoggingLevels.Add(level);

                        // The same manager-assembly rule as in InitializeServiceLogging applies
                        // here: the category filter alone covers such services.
                        if (serviceImplementationAssemblyName != ManagerImplementationAssemblyName)
                        {
                            Log.EnableAssemblyFiltering(level, serviceImplementationAssemblyName);
                        }
                        Log.EnableCategoryFiltering(level, serviceInfo.ServiceName);

                        // The level is also switched on globally so that the filter has messages
                        // to pass.
                        Log.EnableLevel(level, true);
                    }
                    else
                    {
                        Log.DisableAssemblyFiltering(level, serviceImplementationAssemblyName);
                        Log.DisableCategoryFiltering(level, serviceInfo.ServiceName);

                        serviceInfo.LoggingLevels.Remove(level);
                    }
                }
                else
                {
                    // Without filtering, the change applies to the global level and therefore to
                    // every service, not just this one.
                    Log.EnableLevel(level, enable);
                }
            }
        }

        public void SetServiceLoggingLevels(string serviceName, IEnumerable<LoggingLevel> loggingLevels, bool enable)
        {
            // A null list is ignored. Each level goes through SetServiceLoggingLevel, so its
            // checks and effects are repeated for every level.
            if (loggingLevels == null || ServicesNames.Configuration == serviceName)
            {
                return;
            }

            foreach (LoggingLevel level in loggingLevels)
            {
                SetServiceLoggingLevel(serviceName, level, enable);
            }
        }

        /// <summary>
        /// Removes assembly and category filtering for all five levels and empties the service's
        /// level list. Configuration and stopped services are skipped.
        /// </summary>
        public void DisableServiceLogging(string serviceName)
        {
            if (ServicesNames.Configuration == serviceName)
            {
                return;
            }

            ServerInstanceConfiguration serviceConfiguration = GetServerConfiguration(serviceName);
            if (serviceConfiguration.ServerInstance == null)
            {
                return;
            }

            ServiceInfo serviceInfo = GetServiceInfo(serviceName);
            if (serviceInfo != null && serviceConfiguration.IsLicensed)
            {
                serviceInfo.LoggingLevels.Clear();

                Log.DisableAssemblyFiltering(LoggingLevel.Info, serviceConfiguration.ServerInstance.ImplementationAssemblyName);
                Log.DisableAssemblyFiltering(LoggingLevel.Trace, serviceConfiguration.ServerInstance.ImplementationAssemblyName);
                Log.DisableAssemblyFiltering(LoggingLevel.Debug, serviceConfiguration.ServerInstance.ImplementationAssemblyName);
                Log.DisableAssemblyFiltering(LoggingLevel.Timing, serviceConfiguration.ServerInstance.ImplementationAssemblyName);
                Log.DisableAssemblyFiltering(LoggingLevel.Warn, serviceConfiguration.ServerInstance.ImplementationAssemblyName);

                Log.DisableCategoryFiltering(LoggingLevel.Info, serviceInfo.ServiceName);
                Log.DisableCategoryFiltering(LoggingLevel.Trace, serviceInfo.ServiceName);
                Log.DisableCategoryFiltering(LoggingLevel.Timing, serviceInfo.ServiceName);
                Log.DisableCategoryFiltering(LoggingLevel.Debug, serviceInfo.ServiceName);
                Log.DisableCategoryFiltering(LoggingLevel.Warn, serviceInfo.ServiceName);
            }
        }

        public void DisableAllServicesLoggingLevels()
        {
            // Turns all five levels off globally; the assembly and category filters are left as
            // they are.
            Log.EnableLevel(LoggingLevel.Trace, false);
            Log.EnableLevel(LoggingLevel.Info, false);
            Log.EnableLevel(LoggingLevel.Debug, false);
            Log.EnableLevel(LoggingLevel.Timing, false);
            Log.EnableLevel(LoggingLevel.Warn, false);

            foreach (ServiceInfo serviceInfo in ServicesInfoMap.Values)
            {
                // The lists stay empty only until GetServiceInfo recomputes them from the new Log
                // state.
                serviceInfo.LoggingLevels.Clear();
            }
        }

        /// <summary>
        /// Gets the service log.
        /// </summary>
        /// <param name="serviceName">Name of the service.</param>
        /// <returns></returns>
        public ServiceLog GetServiceLog(string serviceName)
        {
            // Never throws. The returned path is empty when the name is empty, and problems are
            // reported inside the detail text instead.
            string detail = string.Empty;
            string logFilePath = string.Empty;

            if (ValueUtility.IsEmptyOrNullString(serviceName))
            {
                detail = string.Format("Invalid service name specified: {0}", serviceName);
            }
            else
            {
                try
                {
                    // Every service except Configuration resolves to the same main log file.
                    logFilePath = GetLogFilePath(serviceName);

                    if (serviceName != ServicesNames.Configuration
                        && !Log.IsFileLoggingEnabled)
                    {
                        // The warning is prefixed to the log contents, but it is replaced by the
                        // not-found message if the file does not exist.
                        detail = "*** WARNING! File Logging is not enabled!";
                    }

                    if (File.Exists(logFilePath))
                    {
                        // The whole file is read into memory in one go.
                        using (FileStream stream = new FileStream(logFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                        {
                            StreamReader reader = new StreamReader(stream);

                            // get all file content
                            detail += reader.ReadToEnd();
                        }
                    }
                    else
                    {
                        detail = string.Format("Could not find application log file.{0}", Environment.NewLine);
                    }
                }
                catch (Exception e)
                {
                    detail = string.Format("Could not read application log file. Details:{0}{1}", Environment.NewLine, ErrorUtility.GetExceptionReport(e));
                }
            }

            return new ServiceLog(logFilePath, detail);
        }

        /// <summary>
        /// Resets the service log.
        /// </summary>
        /// <param name="serviceName">Name of the service.</param>
        public void ResetServiceLog(string serviceName)
        {
            // An empty or null name is logged and ignored.
            if (ValueUtility.IsEmptyOrNullString(serviceName))
            {
                Log.Error(ServiceManagement.ServiceLoggingCategory, "Could not reset service log. Invalid service name: {0}", serviceName);
                return;
            }

            try
            {
                string logFilePath = GetLogFilePath(serviceName);

                // FileMode.Create truncates the file to zero length, or creates it if missing.
                // Because all services other than Configuration share one log file, resetting one
                // of them empties the log for all of them.
                FileStream stream = File.Open(logFilePath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);

                stream.Close();
            }
            catch (Exception e)
            {
                Log.Error(ServiceManagement.ServiceLoggingCategory, e, "Could not reset log file for service: {0}", serviceName);
            }
        }

        private void UpdateServiceInfoLoggingLevels(ServiceInfo serviceInfo)
        {
            // Configuration keeps the Info level seeded in ServiceStart, because its list is never
            // cleared here.
            if (serviceInfo.ServiceName == ServicesNames.Configuration)
                return;

            // The list is cleared first, so stopped or unlicensed services end up with an empty
            // list.
            serviceInfo.LoggingLevels.Clear();

            ServerInstanceConfiguration serviceConfiguration = GetServerConfiguration(serviceInfo.ServiceName);
            if (serviceConfiguration.ServerInstance == null)
            {
                return;
            }

            if (serviceConfiguration.IsLicensed)
            {
                string serverInstanceAssemblyName = serviceConfiguration.ServerInstance.ImplementationAssemblyName;
                string serverInstanceLoggingCategory = serviceInfo.ServiceName;

                if (IsFilteredLoggingEnabled())
                {
                    // The manager's implementation assembly name is used only as the default logging
                    // value. When a service is added to the list of ServiceInfos, the logging
                    // levels for the service were set to the Manager's assembly implmentation values.
                    // However, the Service's implementation assembly will differ from the Manager's
                    // so we need to test for that condition to be able to our true LoggingLevels.

                    if (serverInstanceAssemblyName == ManagerImplementationAssemblyName)
                    {
                        // For a service in the manager's assembly only the category is checked,
                        // since the assembly filter covers the manager itself.
                        if (Log.IsCategoryEnabledToLog(LoggingLevel.Info, serverInstanceLoggingCategory))
                        {
                            serviceInfo.LoggingLevels.Add(LoggingLevel.Info);
                        }
                            
                        if (Log.IsCategoryEnabledToLog(LoggingLevel.Warn, serverInstanceLoggingCategory))
                        {
                            serviceInfo.LoggingLevels.Add(LoggingLevel.Warn);
                        }

                        if (Log.IsCategoryEnabledToLog(LoggingLevel.Trace, serverInstanceLoggingCategory))
                        {
                            serviceInfo.LoggingLevels.Add(LoggingLevel.Trace);
                        }

                        if (Log.IsCategoryEnabledToLog(LoggingLevel.Debug, serverInstanceLoggingCategory))
                        {
                            serviceInfo.LoggingLevels.Add(LoggingLevel.Debug);
                        }

                        if (Log.IsCategoryEnabledToLog(LoggingLevel.Timing, serverInstanceLoggingCategory))
                        {
                            serviceInfo.LoggingLevels.Add(LoggingLevel.Timing);
                        }
                    }
                    else
                    {
                        // For other assemblies a level counts as enabled if either the assembly
                        // filter or the category filter allows it.
                        if (Log.IsAssemblyEnabledToLog(LoggingLevel.Info, serverInstanceAssemblyName) || Log.IsCategoryEnabledToLog(LoggingLevel.Info, serverInstanceLoggingCategory))
                        {
                            serviceInfo.LoggingLevels.Add(LoggingLevel.Info);
                        }
                        if (Log.IsAssemblyEnabledToLog(LoggingLevel.Warn, serverInstanceAssemblyName) || Log.IsCategoryEnabledToLog(LoggingLevel.Warn, serverInstanceLoggingCategory))
                        {
                            serviceInfo.LoggingLevels.Add(LoggingLevel.Warn);
                        }

                        if (Log.IsAssemblyEnabledToLog(LoggingLevel.Trace, serverInstanceAssemblyName) || Log.IsCategoryEnabledToLog(LoggingLevel.Trace, serverInstanceLoggingCategory))
                        {
                            serviceInfo.LoggingLevels.Add(LoggingLevel.Trace);
                        }

                        if (Log.IsAssemblyEnabledToLog(LoggingLevel.Debug, serverInstanceAssemblyName) || Log.IsCategoryEnabledToLog(LoggingLevel.Debug, serverInstanceLoggingCategory))
                        {
                            serviceInfo.LoggingLevels.Add(LoggingLevel.Debug);
                        }

                        if (Log.IsAssemblyEnabledToLog(LoggingLevel.Timing, serverInstanceAssemblyName) || Log.IsCategoryEnabledToLog(LoggingLevel.Timing, serverInstanceLoggingCategory))
                        {
                            serviceInfo.LoggingLevels.Add(LoggingLevel.Timing);
                        }
                    }
                }
                else
                {
                    // Without filtering, the global flags apply, so every licensed running service
                    // reports the same levels.
                    if (Log.IsInfoLoggingEnabled)
                    {
                        serviceInfo.LoggingLevels.Add(LoggingLevel.Info);
                    }
                    if (Log.IsWarnLoggingEnabled)
                    {
                        serviceInfo.LoggingLevels.Add(LoggingLevel.Warn);
                    }
                    if (Log.IsTraceLoggingEnabled)
                    {
                        serviceInfo.LoggingLevels.Add(LoggingLevel.Trace);
                    }
                    if (Log.IsDebugLoggingEnabled)
                    {
                        serviceInfo.LoggingLevels.Add(LoggingLevel.Debug);
                    }
                    if (Log.IsTimingLoggingEnabled)
                    {
                        serviceInfo.LoggingLevels.Add(LoggingLevel.Timing);
                    }
                }
            }
        }


        /// <summary>
        /// Gets the server configuration.
        /// </summary>
        /// <param name="serviceName">Name of the service.</param>
        /// <returns></returns>
        /// <exception cref="System.Exception">"Service {0} not loaded. Check Service Management configuration information.", serviceName</exception>
        private ServerInstanceConfiguration GetServerConfiguration(string serviceName)
        {
            // Nearly every public method depends on this lookup, so an unknown name surfaces as a
            // ServiceManagementException.
            if (ServerConfigurationMap.ContainsKey(serviceName))
            {
                return ServerConfigurationMap[serviceName];
            }
            throw new ServiceManagementException(ErrorCode.ComponentInitializationError, string.Format("Service {0} not loaded. Check Service Management configuration information.", serviceName));
        }

        /// <summary>
        /// Gets the log file path.
        /// </summary>
        /// <param name="serviceName">Name of the service.</param>
        /// <returns></returns>
        private string GetLogFilePath(string serviceName)
        {
            string logFilePath = string.Empty;

            // The Configuration service writes to its own log; every other name maps to the main
            // log file.
            if (serviceName == ServicesNames.Configuration)
            {
                logFilePath = ConfigurationLog.ConfigurationLogManager.ActiveLoggingConfiguration.LogFileFullPath;
            }
            else
            {
                logFilePath = Log.LogManager.ActiveLoggingConfiguration.LogFileFullPath;
            }

            return logFilePath;
        }
        /// <summary>
        /// Translates the thread priority.
        /// </summary>
        /// <param name="priorityString">The priority string.</param>
        /// <returns></returns>
        private ThreadPriority TranslateThreadPriority(string priorityString)
        {
            // The value is trimmed and lower-cased first. For example, " High " gives AboveNormal,
            // while an unrecognised value such as "highest", or a missing one, gives Normal.
            if (ValueUtility.IsNotEmptyOrNullString(priorityString))
            {
                priorityString = priorityString.Trim().ToLower();
                switch (priorityString)
                {
                    case "normal":
                        {
                            return ThreadPriority.Normal;
                        }
                    case "low":
                        {
                            return ThreadPriority.BelowNormal;
                        }
                    case "high":
                        {
                            return ThreadPriority.AboveNormal;
                        }
                }
            }
            return ThreadPriority.Normal;
        }

        /// <summary>
        /// Gets the errors report.
        /// </summary>
        /// <param name="errors">The errors.</param>
        /// <returns></returns>
        private string GetErrorsReport(List<string> errors)
        {
            StringBuilder builder = new StringBuilder();
            // The result is a header line followed by one tab-indented line per error, in the
            // order the errors were found.
            builder.AppendLine("Initialization errors:");
            foreach (string error in errors)
            {
                builder.Append("\t");
                builder.AppendLine(error);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Only monitor services carry a licence key. An empty key means no licence item is
        /// checked, which IsServiceLicensed treats as licensed.
        /// </summary>
        private string GetInstanceLicenseKey(IRemoteServer instance)
        {
            if (instance is MonitorServiceSessionBase)
            {
                return ((MonitorServiceSessionBase)instance).LicenseKey;
            }
            return "";
        }

        /// <summary>
        /// Worked cases: a non-monitor service has an empty key and is licensed. A monitor needs a
        /// licence that exists and has not expired, and then its key must be a licensed item.
        /// PlugInRequestMonitor skips the expiry check, but a non-empty key is still checked.
        /// </summary>
        private bool IsServiceLicensed(IRemoteServer instance)
        {
            bool result = true;

            string instanceLicenseKey = null;

            if (instance is MonitorServiceSessionBase && instance.ServiceName != ServicesNames.PlugInRequestMonitor)
            {
                // Go ahead and check the product/server license file but we'll use getInstanceLicenseKey below
                // to determine what the actual license key will be for the monitor service flavor. Ex TrackIt_Core, TrackIt_Mail_Request
                if (LicenseInfo == null || LicenseInfo.IsLicenseExpired())
                {
                    // This check covers the product licence as a whole; the service's own key is
                    // checked below.
                    return false;
                }
            }

            instanceLicenseKey = GetInstanceLicenseKey(instance);

            // With a key present the default turns to false, so a missing licence makes the
            // service unlicensed.
            if (ValueUtility.IsNotEmptyOrNullString(instanceLicenseKey))
            {
                result = false;
                if(LicenseInfo != null)
                {
                    result = LicenseInfo.IsItemLicensed(instanceLicenseKey);
                    if (!result)
                    {
                        // The warning includes the key, so the log shows which licence item is
                        // missing.
                        Log.WarnForce(ServiceManagement.ServiceLoggingCategory, string.Format("{0} service is not licensed. [Key={1}]", instance.ServiceName, instanceLicenseKey));
                    }
                }
            }

            return result;
        }

        #endregion
    }
}
