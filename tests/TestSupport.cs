/*
 * Provides shared helpers for the service management tests: one credential set, paths under the
 * test output folder, a reader for files another process may hold open, a polling wait, a free
 * loopback port, and an instance with all hosted services running. HostCopy builds a private copy
 * of the host program with edited settings. Its callers construct it, call Start, read logs
 * through Log, and rely on Dispose to kill the process and delete the folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using TrackIt.Core.Credential;
using TrackIt.Core.ServiceManagement;
using TrackIt.Framework.Component;
using Xunit;

// The component keeps one implementation per process, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TrackIt.Core.ServiceManagement.Tests
{
    internal static class TestSupport
    {
        public static readonly SecurityCredentials Credentials = new SecurityCredentials("tester");

        public static string BaseDirectory
        {
            get { return AppDomain.CurrentDomain.BaseDirectory; }
        }

        public static string LogFile(string name)
        {
            return Path.Combine(BaseDirectory, "logs", name);
        }

        public static string ReadShared(string path)
        {
            // FileShare.ReadWrite lets this open a log that a running process still has open for
            // writing; with the default sharing mode the open would fail.
            using (StreamReader reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Checks the condition before the timeout, so a condition that is already true returns at
        /// once; otherwise it polls every 100 ms and fails the test once the elapsed time reaches
        /// the limit, about 200 polls for the default 20 seconds.
        /// </summary>
        public static void WaitUntil(Func<bool> condition, int seconds = 20)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.Elapsed.TotalSeconds < seconds, "Timed out waiting");
                Thread.Sleep(100);
            }
        }

        public static int FreePort()
        {
            // Binding port 0 makes the operating system choose an unused port, which is read back
            // from the endpoint before the listener is released.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// The Local wrapper with every hosted service running.
        /// </summary>
        public static ServiceManagement StartedServiceManagement()
        {
            ServiceManagement serviceManagement = ServiceManagementFactory.GetInstance(Credentials);
            serviceManagement.ServicesStart();
            // All is true on an empty collection, so a status dictionary with no services passes
            // immediately.
            WaitUntil(() => serviceManagement.GetServicesStatus().Values.All(status => status == ServiceStatus.Running));
            return serviceManagement;
        }
    }

    /// <summary>
    /// A copy of the host program in a folder of its own, with its settings changed, run under Mono.
    /// </summary>
    internal sealed class HostCopy : IDisposable
    {
        /// <summary>
        /// The "N" GUID format gives 32 hex digits with no hyphens, so each instance gets a
        /// distinct folder name.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "smhost-" + Guid.NewGuid().ToString("N"));
        private Process _process;

        public HostCopy(Func<string, string> changeSettings)
        {
            Directory.CreateDirectory(Folder);
            // GetFiles lists only the top level of the output folder, so subfolders are not
            // copied.
            foreach (string file in Directory.GetFiles(TestSupport.BaseDirectory))
            {
                if (file.EndsWith(".dll") || file.EndsWith(".exe"))
                {
                    File.Copy(file, Path.Combine(Folder, Path.GetFileName(file)));
                }
            }
            string settings = File.ReadAllText(Path.Combine(TestSupport.BaseDirectory, "TrackIt.Settings.xml"));
            // changeSettings receives the original settings text, and whatever it returns becomes
            // the copy's settings file.
            File.WriteAllText(Path.Combine(Folder, "TrackIt.Settings.xml"), changeSettings(settings));
        }

        public Process Start()
        {
            ProcessStartInfo start = new ProcessStartInfo("mono", "ServiceManagementHost.exe");
            // The copy's folder is the working directory, so relative paths used by the host
            // resolve inside it.
            start.WorkingDirectory = Folder;
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            start.RedirectStandardError = true;
            _process = Process.Start(start);
            return _process;
        }

        public string Log(string name)
        {
            string path = Path.Combine(Folder, "logs", name);
            // Returns an empty string until the log exists, so a WaitUntil condition can inspect
            // it without handling a missing file.
            return File.Exists(path) ? TestSupport.ReadShared(path) : "";
        }

        public void Dispose()
        {
            // Only a process that was started and is still running is killed; the folder,
            // including its logs, is then deleted recursively.
            if (_process != null && !_process.HasExited)
            {
                _process.Kill();
                _process.WaitForExit();
            }
            Directory.Delete(Folder, true);
        }
    }
}
