using System;
using System.Threading;
using TrackIt.Core.ServiceManagement.ServiceManagementImpl;

namespace ServiceManagementHost
{
    /// <summary>
    /// Does the service host's part: starts ServiceManagementServer in server mode and stops it on Ctrl+C.
    /// </summary>
    public static class Program
    {
        public static int Main()
        {
            ServiceManagementServer server = new ServiceManagementServer();
            server.EnableServerMode = true;

            ManualResetEvent stopRequested = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stopRequested.Set();
            };

            Thread serverThread = new Thread(server.Start);
            serverThread.Start();
            stopRequested.WaitOne();

            server.Stop();
            serverThread.Join();
            return 0;
        }
    }
}
