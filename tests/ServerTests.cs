/*
 * Tests the service management server over remoting, and the local path that callers get from the
 * factory. One test runs the in-process server on its own thread at port 9181 and drives it
 * through a remote client. Other tests use HostCopy to run a copied host, as a process or an app
 * domain, with rewritten settings: another port, an interceptor class, or an extra service. Those
 * copies can fail or listen without touching the in-process server. Two small classes at the end
 * supply a custom interceptor and an observer that records its calls in order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using TrackIt.Core.ServiceManagement.ServiceManagementImpl;
using TrackIt.Framework.Component;
using Xunit;

namespace TrackIt.Core.ServiceManagement.Tests
{
    /// <summary>
    /// The remoting server and the ways callers reach the component.
    /// </summary>
    public class ServerTests
    {
        /// <summary>
        /// The copies swap the port by exact string replacement, so this text must match the
        /// settings file character for character; a formatting change there would leave the port
        /// unchanged.
        /// </summary>
        private const string PortSetting = "value=\"9181\"";

        [Fact]
        public void ServerStartsServesRemoteCallsAndStops()
        {
            ServiceManagementServer server = new ServiceManagementServer();
            // In server mode Start keeps its thread until Stop (the thread is still alive later
            // on), so it runs on its own thread and the test waits for IsRunning before calling
            // in.
            server.EnableServerMode = true;
            Thread serverThread = new Thread(server.Start);
            serverThread.Start();
            TestSupport.WaitUntil(() => server.IsRunning);

            ServiceManagementRemote client = new ServiceManagementRemote();
            client.Host = "127.0.0.1";
            client.Port = 9181;
            // OnInit comes before any call. ServicesStart returns two entries, and the statuses
            // are then polled because services can still be Starting.
            client.OnInit(TestSupport.Credentials);
            Assert.True(client.IsRunning);
            Assert.Equal(2, client.ServicesStart().Count);
            TestSupport.WaitUntil(() => client.GetServicesStatus().Values.All(status => status == ServiceStatus.Running));
            Assert.Contains("*** Successfully started ServiceManagement Service", TestSupport.ReadShared(TestSupport.LogFile("Configuration.log")));
            Assert.True(serverThread.IsAlive);

            // Reinitialize with a null argument is expected to log the reinitializing line.
            server.Reinitialize(null);
            Assert.Contains("Reinitializing ServiceManagement Service...", TestSupport.ReadShared(TestSupport.LogFile("ServiceManagement.log")));

            // Stop must end the server thread within 20 seconds. All services then report Down
            // through a local instance, and the client's next call fails with the contact error.
            server.Stop();
            Assert.True(serverThread.Join(20000));
            Assert.False(server.IsRunning);
            Assert.Equal(ServiceStatus.Down, ServiceManagementFactory.GetInstance(TestSupport.Credentials).GetServiceStatus(ServicesNames.Configuration));
            ServiceManagementException refused = Assert.Throws<ServiceManagementException>(() => client.GetServicesStatus());
            Assert.Contains("Could not contact ServiceManagement Service at tcp://127.0.0.1:9181/", refused.Message);
            // Disposed while the stopped server still refuses at once: left to the finalizer, the client's
            // release call could wait on this process's own server while the test domain unloads.
            client.Dispose();
        }

        /// <summary>
        /// Outside server mode Start returns, and a Stop from the same thread runs to its end. A process
        /// registers the server once, so this runs in a domain of its own on a copy with another port.
        /// </summary>
        [Fact]
        public void StopOutsideServerModeLeavesTheCallingThreadRunning()
        {
            using (HostCopy host = new HostCopy(settings => settings.Replace(PortSetting, "value=\"" + TestSupport.FreePort() + "\"")))
            {
                // The domain's base is the copy's folder, so it reads the copy's settings. The
                // result returns through domain data because the callback runs inside that domain.
                AppDomain domain = AppDomain.CreateDomain("server", null, new AppDomainSetup { ApplicationBase = host.Folder });
                // Runs on a separate thread with a 30-second join, so a Stop that never returns
                // fails the test rather than hanging it.
                Thread caller = new Thread(() => domain.DoCallBack(StartAndStopOnOneThread));
                caller.Start();
                Assert.True(caller.Join(30000));
                Assert.Equal(true, domain.GetData("stopped"));
            }
        }

        /// <summary>
        /// Static, with nothing captured, so it can be passed to DoCallBack. Reaching SetData shows
        /// that Stop returned on the same thread that called Start.
        /// </summary>
        private static void StartAndStopOnOneThread()
        {
            ServiceManagementServer server = new ServiceManagementServer();
            server.Start();
            server.Stop();
            AppDomain.CurrentDomain.SetData("stopped", true);
        }

        [Fact]
        public void FactoryGivesTheLocalWrapperThroughTheInterceptorAndObserver()
        {
            using (ServiceManagement serviceManagement = TestSupport.StartedServiceManagement())
            {
                Assert.IsType<ServiceManagementLocal>(serviceManagement);
                RecordingObserver observer = new RecordingObserver();
                serviceManagement.Observer = observer;

                Assert.Equal(ServiceStatus.Running, serviceManagement.GetServiceStatus(ServicesNames.Configuration));
                // The observer is called before and after GetServiceStatus, each time with the
                // service name.
                Assert.Equal(new[] { "Pre Configuration", "Post Configuration" }, observer.Calls);
                Assert.True(serviceManagement.IsRunning);
                Assert.Equal(9181, serviceManagement.Port);
                Assert.Equal(Environment.MachineName, serviceManagement.Host);
                InstanceInformation information = serviceManagement.GetInstanceInformation();
                // The implementation is named by its assembly-qualified class name, and the
                // factory's static information names the same class.
                Assert.Equal("TrackIt.Core.ServiceManagement.ServiceManagementImpl.ServiceManagementImpl, TrackIt.Core.ServiceManagement.ServiceManagementImpl", information.ImplementationClassName);
                Assert.Equal(information.ImplementationClassName, ServiceManagementFactory.GetInstanceInformation().ImplementationClassName);
            }
        }

        [Fact]
        public void RemoteCallToAServerThatIsNotThereCouldNotContactIt()
        {
            // Nothing listens on a free port, so the call fails with the contact error naming the
            // full tcp address and service URI.
            int port = TestSupport.FreePort();
            ServiceManagementRemote client = new ServiceManagementRemote();
            client.Host = "127.0.0.1";
            client.Port = port;
            client.OnInit(TestSupport.Credentials);

            ServiceManagementException error = Assert.Throws<ServiceManagementException>(() => client.GetServicesInfos());
            Assert.Contains("Could not contact ServiceManagement Service at tcp://127.0.0.1:" + port + "/TrackIt.Core.ServiceManagementService", error.Message);
        }

        [Fact]
        public void HostUsesTheInterceptorNamedInTheSettings()
        {
            int port = TestSupport.FreePort();
            // The empty InterceptorClass setting is filled with MarkingInterceptor's
            // assembly-qualified name, so the host is expected to use that interceptor.
            using (HostCopy host = new HostCopy(settings => settings
                .Replace(PortSetting, "value=\"" + port + "\"")
                .Replace("name=\"InterceptorClass\" value=\"\"", "name=\"InterceptorClass\" value=\"" + typeof(MarkingInterceptor).AssemblyQualifiedName + "\"")))
            {
                host.Start();
                // The host runs as a separate process; waiting for its start line in the log
                // avoids calling before it listens.
                TestSupport.WaitUntil(() => host.Log("Configuration.log").Contains("*** Successfully started"));

                ServiceManagementRemote client = new ServiceManagementRemote();
                client.Host = "127.0.0.1";
                client.Port = port;
                client.OnInit(TestSupport.Credentials);
                ServiceStatusDictionary statuses = client.GetServicesStatus();
                // The extra "Intercepted" entry shows that the interceptor wrapped
                // GetServicesStatus, while the real services keep their statuses.
                Assert.Equal(ServiceStatus.Unknown, statuses["Intercepted"]);
                Assert.NotEqual(ServiceStatus.Down, statuses[ServicesNames.Configuration]);
                Assert.NotEqual(ServiceStatus.Down, statuses[ServicesNames.PlugInRequestMonitor]);
                // Unknown service names still fail when the call goes through the interceptor.
                ServiceManagementException error = Assert.Throws<ServiceManagementException>(() => client.GetServiceStatus("Nope"));
                Assert.Contains("Service Nope not loaded", error.Message);
            }
        }

        [Fact]
        public void HostEndsWithAnErrorOnAPortOfZero()
        {
            // Port 0 is expected to stop the host from starting: it exits with code 255 and logs
            // the start error.
            using (HostCopy host = new HostCopy(settings => settings.Replace(PortSetting, "value=\"0\"")))
            {
                Process process = host.Start();
                Assert.True(process.WaitForExit(30000));
                Assert.Equal(255, process.ExitCode);
                Assert.Contains("Could not start ServiceManagement Service", host.Log("Configuration.log"));
            }
        }

        [Fact]
        public void ServiceWhoseClassCannotBeLoadedIsReportedAtInitialization()
        {
            // Adds a service entry right after the services section opens, naming a type and
            // assembly that do not exist. The host is expected to exit with 255 and log the load
            // error.
            using (HostCopy host = new HostCopy(settings => settings.Replace(
                "<section name=\"services\">",
                "<section name=\"services\">\n<parameter name=\"Broken\" class=\"No.Such.Service, Nowhere\" />")))
            {
                Process process = host.Start();
                Assert.True(process.WaitForExit(30000));
                Assert.Equal(255, process.ExitCode);
                Assert.Contains("Could not configure service Broken. Error: Cannot load type: No.Such.Service, Nowhere", host.Log("ServiceManagement.log"));
            }
        }
    }

    /// <summary>
    /// A custom interceptor: adds an entry to the services' statuses.
    /// </summary>
    public class MarkingInterceptor : ServiceManagementInterceptor
    {
        /// <summary>
        /// Calls the base first, so the real statuses stay in place and one extra entry is added on
        /// top.
        /// </summary>
        public override ServiceStatusDictionary GetServicesStatus()
        {
            ServiceStatusDictionary statuses = base.GetServicesStatus();
            statuses.Add("Intercepted", ServiceStatus.Unknown);
            return statuses;
        }
    }

    /// <summary>
    /// Overrides only the status-query hooks, recording "Pre name" and "Post name" in call order;
    /// other hooks keep the base behaviour.
    /// </summary>
    public class RecordingObserver : AbstractServiceManagementObserver
    {
        public readonly List<string> Calls = new List<string>();

        public override void PreGetServiceStatus(string serviceName)
        {
            Calls.Add("Pre " + serviceName);
        }

        public override void PostGetServiceStatus(string serviceName)
        {
            Calls.Add("Post " + serviceName);
        }
    }
}
