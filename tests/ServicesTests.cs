/*
 * Checks the hosted services, mostly through a started service management instance and once
 * through a bare ServicesManager. The tests start, stop and restart single services and all of
 * them, then read the status, info and status values each reports. They also check the
 * monitoring-cycle calls, which the plug-in request monitor accepts and the plain configuration
 * service refuses with Error or null.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using TrackIt.Core.ServiceManagement.ServiceManagementImpl;
using TrackIt.Framework.Component;
using Xunit;

namespace TrackIt.Core.ServiceManagement.Tests
{
    /// <summary>
    /// The hosted services' lifecycle, status and information, and monitoring cycles.
    /// </summary>
    public class ServicesTests
    {
        private const string Monitor = ServicesNames.PlugInRequestMonitor;

        [Fact]
        public void ServicesStartStopAndRestartEachOnItsOwnThread()
        {
            using (ServiceManagement serviceManagement = TestSupport.StartedServiceManagement())
            {
                // Stopping returns Down at once, while a start returns Starting or Running, since
                // the service may still be coming up on its thread.
                Assert.Equal(ServiceStatus.Down, serviceManagement.ServiceStop(Monitor));
                Assert.Equal(ServiceStatus.Down, serviceManagement.GetServiceStatus(Monitor));
                AssertStarted(serviceManagement.ServiceStart(Monitor));
                AssertStarted(serviceManagement.ServiceRestart(ServicesNames.Configuration));

                ServiceInfoDictionary stopped = serviceManagement.ServicesStop();
                Assert.All(stopped.Values, info => Assert.Equal(ServiceStatus.Down, info.Status));
                ServiceInfoDictionary restarted = serviceManagement.ServicesRestart();
                // The restart covers exactly these two services; the keys are sorted by name for
                // the comparison. The configuration service runs at AboveNormal priority and the
                // monitor at Normal.
                Assert.Equal(new[] { ServicesNames.Configuration, Monitor }, restarted.Keys.OrderBy(name => name));
                Assert.All(restarted.Values, info => AssertStarted(info.Status));
                Assert.Equal(ThreadPriority.AboveNormal, restarted[ServicesNames.Configuration].ThreadPriority);
                Assert.Equal(ThreadPriority.Normal, restarted[Monitor].ThreadPriority);
            }
        }

        [Fact]
        public void StoppingAllServicesGoesPastOneThatWasNeverStarted()
        {
            // Only the monitor is started on this bare manager. ServicesStop must still get past
            // the configuration service, which was never started, and leave the monitor Down.
            ServicesManager manager = new ServicesManager();
            manager.Initialize();
            AssertStarted(manager.ServiceStart(Monitor));
            manager.ServicesStop();
            Assert.Equal(ServiceStatus.Down, manager.GetServiceStatus(Monitor));
        }

        /// <summary>
        /// A start is confirmed once the service reports Starting or Running.
        /// </summary>
        private static void AssertStarted(ServiceStatus status)
        {
            Assert.Contains(status, new[] { ServiceStatus.Starting, ServiceStatus.Running });
        }

        [Fact]
        public void AnUnknownServiceIsNotLoaded()
        {
            using (ServiceManagement serviceManagement = TestSupport.StartedServiceManagement())
            {
                // An unknown name throws for start and status, but the cycle call reports Error
                // instead of throwing.
                ServiceManagementException error = Assert.Throws<ServiceManagementException>(() => serviceManagement.ServiceStart("Nope"));
                Assert.Contains("Service Nope not loaded", error.Message);
                Assert.Throws<ServiceManagementException>(() => serviceManagement.GetServiceStatus("Nope"));
                Assert.Equal(MonitorCycleEndStatus.Error, serviceManagement.ExecuteMonitoringCycle("Nope"));
            }
        }

        [Fact]
        public void StatusAndInformationOfPlainAndMonitorServices()
        {
            using (ServiceManagement serviceManagement = TestSupport.StartedServiceManagement())
            {
                ServiceStatusDictionary statuses = serviceManagement.GetServicesStatus();
                Assert.Equal(ServiceStatus.Running, statuses[ServicesNames.Configuration]);
                Assert.Equal(ServiceStatus.Running, statuses[Monitor]);

                ServiceInfo configuration = serviceManagement.GetServiceInfo(ServicesNames.Configuration);
                Assert.False(configuration.IsMonitorTypeService);
                Assert.NotNull(configuration.StartDateTime);
                StatusValueCollection values = serviceManagement.GetServiceStatusValues(ServicesNames.Configuration);
                Assert.Equal(new[] { "Assembly", "Assembly version", "Operating system", "URI" }, values.Select(value => value.Name));
                // The indexes follow the name order asserted just above, so [0] is the assembly
                // and [3] is the URI.
                Assert.Equal("TrackIt.Stubs.dll", values[0].Value);
                Assert.StartsWith("file://", values[3].Value);

                ServiceInfo monitor = serviceManagement.GetServicesInfos()[Monitor];
                Assert.True(monitor.IsMonitorTypeService);
                // As a monitor service it has a schedule description, a next cycle start in the
                // future, and its own status values.
                Assert.Equal("Every 5 minutes", monitor.ScheduleDescription);
                Assert.True(monitor.NextMonitorCycleStartDateTime > DateTime.Now);
                Assert.Contains(monitor.StatusValues, value => value.Name == "Requests folder");

                // After a stop, the info still reports Down but the status values are empty. An
                // unknown name gives null info, unlike GetServiceStatus, which throws.
                serviceManagement.ServiceStop(Monitor);
                Assert.Equal(ServiceStatus.Down, serviceManagement.GetServiceInfo(Monitor).Status);
                Assert.Empty(serviceManagement.GetServiceStatusValues(Monitor));
                Assert.Null(serviceManagement.GetServiceInfo("Nope"));
            }
        }

        [Fact]
        public void MonitoringCyclesRunOnlyOnMonitorServices()
        {
            using (ServiceManagement serviceManagement = TestSupport.StartedServiceManagement())
            {
                PlugInRequestMonitorConfiguration configuration = ServiceManagement.ConfigurationManager.PlugInRequestMonitorConfiguration;
                Directory.CreateDirectory(configuration.RequestsFolder);
                // A hand-written Merge request with id 900 and the Merge GUID. One blocking cycle
                // is expected to answer it with a .MRF file containing Description= and to remove
                // the .MAF file.
                string request = Path.Combine(configuration.RequestsFolder, "Merge_900.MAF");
                File.WriteAllText(request, "[Monitor]\r\nRequest=Merge\r\nComputerName=\r\nObject=" + configuration.GetGUIDForRequestName(PlugInRequestName.Merge) + "\r\n");

                Assert.Equal(MonitorCycleEndStatus.Completed, serviceManagement.ExecuteMonitoringCycle(Monitor));
                string response = Path.ChangeExtension(request, ".MRF");
                Assert.Contains("Description=", File.ReadAllText(response));
                Assert.False(File.Exists(request));
                File.Delete(response);

                // BeginMonitoringCycle starts a non-blocking cycle; the poll waits for it to end
                // before the completion time is checked.
                Assert.Equal(MonitorCycleBeginStatus.Started, serviceManagement.BeginMonitoringCycle(Monitor));
                TestSupport.WaitUntil(() => !serviceManagement.IsNonBlockingMonitoringCycleExecuting(Monitor));
                Assert.NotNull(serviceManagement.GetServiceInfo(Monitor).LastMonitorCycleCompletedDateTime);
                Assert.Equal(true, serviceManagement.VerifyMonitorConfiguration(Monitor, null));

                // The plain service refuses cycles: Error from both cycle calls, false from the
                // executing check, and null from configuration verification, where the monitor
                // gave true.
                Assert.Equal(MonitorCycleEndStatus.Error, serviceManagement.ExecuteMonitoringCycle(ServicesNames.Configuration));
                Assert.Equal(MonitorCycleBeginStatus.Error, serviceManagement.BeginMonitoringCycle(ServicesNames.Configuration));
                Assert.False(serviceManagement.IsNonBlockingMonitoringCycleExecuting(ServicesNames.Configuration));
                Assert.Null(serviceManagement.VerifyMonitorConfiguration(ServicesNames.Configuration, null));
            }
        }
    }
}
