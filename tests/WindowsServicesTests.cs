/*
 * Runs the WSCM start, stop, restart and status calls in sequence on one ServiceManagement
 * instance, which is disposed at the end. Each assertion depends on the state left by the previous
 * calls.
 */
using TrackIt.Framework.Component;
using Xunit;

namespace TrackIt.Core.ServiceManagement.Tests
{
    /// <summary>
    /// The Windows service operations against the Windows service control stand-in.
    /// </summary>
    public class WindowsServicesTests
    {
        [Fact]
        public void WindowsServicesStartStopRestartAndReport()
        {
            using (ServiceManagement serviceManagement = ServiceManagementFactory.GetInstance(TestSupport.Credentials))
            {
                Assert.Equal(ServiceStatus.Down, serviceManagement.WSCMStopService("Spooler"));
                Assert.Equal(ServiceStatus.Down, serviceManagement.WSCMGetServiceStatus("Spooler"));
                Assert.Equal(ServiceStatus.Running, serviceManagement.WSCMStartService("Spooler"));
                Assert.Equal(ServiceStatus.Running, serviceManagement.WSCMRestartService("Spooler"));

                // Stopping with the second argument "other" changes W32Time only under that name;
                // the plain lookup below still reports Running.
                ServiceInfoDictionary stopped = serviceManagement.WSCMStopServices(new[] { "Spooler", "W32Time" }, "other");
                Assert.Equal(ServiceStatus.Down, stopped["W32Time"].Status);
                Assert.Equal(ServiceStatus.Down, serviceManagement.WSCMGetServiceStatus("W32Time", "other"));
                Assert.Equal(ServiceStatus.Running, serviceManagement.WSCMGetServiceStatus("W32Time"));
                // Passing the dictionary returned by the stop call starts the same services again.
                Assert.Equal(ServiceStatus.Running, serviceManagement.WSCMStartServices(stopped)["Spooler"].Status);
                Assert.Equal(ServiceStatus.Running, serviceManagement.WSCMGetServicesInfo("W32Time", "other")["W32Time"].Status);

                ServiceInfoDictionary all = serviceManagement.WSCMRestartServices("other");
                // With only the name "other", the restart covers both services known under it, so
                // two entries come back.
                Assert.Equal(2, all.Count);
                // An unknown service name reports Unknown rather than throwing.
                Assert.Equal(ServiceStatus.Unknown, serviceManagement.WSCMGetServiceStatus("Nope"));
            }
        }
    }
}
