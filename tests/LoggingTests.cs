/*
 * Exercises the logging side of ServiceManagement through TestSupport.StartedServiceManagement:
 * each test starts its own instance, changes logging settings, writes entries through the static
 * Log class under the request monitor's category, and then reads the service log or a collecting
 * consumer to see what got through. The first test depends on its steps running in order, since
 * each Log.Debug call is checked against the levels set just before it. Its finally block, and the
 * one in the publishing test, put the changed settings back even when an assertion fails.
 */
using System.Collections.Generic;
using System.IO;
using TrackIt.Framework.Component;
using TrackIt.Utility.Common;
using TrackIt.Utility.Common.Logging;
using Xunit;

namespace TrackIt.Core.ServiceManagement.Tests
{
    /// <summary>
    /// Logging levels and filtering, the service log, remote log publishing.
    /// </summary>
    public class LoggingTests
    {
        private const string Monitor = ServicesNames.PlugInRequestMonitor;
        /// <summary>
        /// Named after the monitor service, so entries written under it go to that service's log
        /// and are kept or dropped by that service's levels.
        /// </summary>
        private static readonly LoggingCategory MonitorCategory = new LoggingCategory(Monitor);

        [Fact]
        public void LoggingLevelsAndFilteringDecideWhatReachesTheLog()
        {
            using (ServiceManagement serviceManagement = TestSupport.StartedServiceManagement())
            {
                try
                {
                    serviceManagement.EnableFilteredLogging(false);
                    Assert.False(serviceManagement.IsFilteredLoggingEnabled());
                    serviceManagement.SetUnfilteredLoggingLevel(LoggingLevel.Debug, true);
                    Assert.Contains(LoggingLevel.Debug, serviceManagement.GetServiceInfo(Monitor).LoggingLevels);
                    // Written while filtering is off and Debug is on as an unfiltered level, so
                    // the check at the end expects to find it.
                    Log.Debug(MonitorCategory, "unfiltered debug entry");

                    serviceManagement.EnableFilteredLogging(true);
                    Assert.True(serviceManagement.IsFilteredLoggingEnabled());
                    serviceManagement.SetUnfilteredLoggingLevel(LoggingLevel.Trace, true);
                    // Once filtering is on, unfiltered levels no longer reach the service's
                    // levels, so Trace turned on here must not show up in them.
                    Assert.DoesNotContain(LoggingLevel.Trace, serviceManagement.GetServiceInfo(Monitor).LoggingLevels);
                    // Expected to be dropped, as the check at the end asserts: with filtering on,
                    // the earlier unfiltered Debug setting no longer lets debug entries through.
                    Log.Debug(MonitorCategory, "filtered out debug entry");

                    // Turning Debug and Info on for the service itself lets its debug entries
                    // through again while filtering stays on.
                    serviceManagement.SetServiceLoggingLevels(Monitor, new[] { LoggingLevel.Debug, LoggingLevel.Info }, true);
                    Assert.Contains(LoggingLevel.Debug, serviceManagement.GetServiceInfo(Monitor).LoggingLevels);
                    Log.Debug(MonitorCategory, "service debug entry");
                    serviceManagement.SetServiceLoggingLevel(Monitor, LoggingLevel.Debug, false);
                    Assert.DoesNotContain(LoggingLevel.Debug, serviceManagement.GetServiceInfo(Monitor).LoggingLevels);
                    // Written after Debug was switched off for the service alone, so it must not
                    // reach the log.
                    Log.Debug(MonitorCategory, "disabled debug entry");

                    serviceManagement.DisableServiceLogging(Monitor);
                    Assert.Empty(serviceManagement.GetServiceInfo(Monitor).LoggingLevels);
                    // Called when the monitor's levels are already empty, showing that clearing
                    // every service leaves them empty too.
                    serviceManagement.DisableAllServicesLoggingLevels();
                    Assert.Empty(serviceManagement.GetServiceInfo(Monitor).LoggingLevels);

                    // Detail holds the log text, so the four checks below prove which of the
                    // entries written above were kept.
                    string log = serviceManagement.GetServiceLog(Monitor).Detail;
                    Assert.Contains("unfiltered debug entry", log);
                    Assert.Contains("service debug entry", log);
                    Assert.DoesNotContain("filtered out debug entry", log);
                    Assert.DoesNotContain("disabled debug entry", log);
                }
                finally
                {
                    // Leaves filtering off with only Info and Warn on as unfiltered levels, so the
                    // Debug and Trace levels this test turned on don't carry over.
                    serviceManagement.EnableFilteredLogging(false);
                    serviceManagement.SetUnfilteredLoggingLevel(LoggingLevel.Info, true);
                    serviceManagement.SetUnfilteredLoggingLevel(LoggingLevel.Warn, true);
                    serviceManagement.SetUnfilteredLoggingLevel(LoggingLevel.Debug, false);
                    serviceManagement.SetUnfilteredLoggingLevel(LoggingLevel.Trace, false);
                }
            }
        }

        [Fact]
        public void ServiceLogGivesAndResetsTheLogFile()
        {
            using (ServiceManagement serviceManagement = TestSupport.StartedServiceManagement())
            {
                Log.InfoForce(MonitorCategory, "entry before reset");
                ServiceLog log = serviceManagement.GetServiceLog(Monitor);
                // The monitor writes to ServiceManagement.log rather than a file named after
                // itself, while the configuration service has its own Configuration.log;
                // GetFullPath on both sides keeps relative and absolute forms of the same path
                // from failing the comparison.
                Assert.Equal(Path.GetFullPath(TestSupport.LogFile("ServiceManagement.log")), Path.GetFullPath(log.LogFilePath));
                Assert.Contains("entry before reset", log.Detail);

                ServiceLog configurationLog = serviceManagement.GetServiceLog(ServicesNames.Configuration);
                Assert.Equal(Path.GetFullPath(TestSupport.LogFile("Configuration.log")), Path.GetFullPath(configurationLog.LogFilePath));

                serviceManagement.ResetServiceLog(Monitor);
                Assert.DoesNotContain("entry before reset", serviceManagement.GetServiceLog(Monitor).Detail);
                // An empty name is not an error here: the detail carries this message, with the
                // empty name after the colon.
                Assert.Equal("Invalid service name specified: ", serviceManagement.GetServiceLog("").Detail);
            }
        }

        [Fact]
        public void RegisteredConsumerReceivesEntriesWhilePublishing()
        {
            using (ServiceManagement serviceManagement = TestSupport.StartedServiceManagement())
            {
                CollectingConsumer consumer = new CollectingConsumer();
                serviceManagement.RegisterRemoteConsumer(consumer);
                // Entries go to the consumer only once publishing is enabled as well as the
                // consumer registered.
                serviceManagement.EnableRemotePublishing(true);
                try
                {
                    Assert.True(serviceManagement.IsRemotePublishingEnabled());
                    serviceManagement.ServiceStart(Monitor);
                    // Starting the service logs this line, which is how the test sees an entry
                    // arrive through publishing.
                    Assert.Contains(consumer.Entries, entry => entry.Contains("*** Starting PlugInRequestMonitor service..."));

                    serviceManagement.UnregisterRemoteConsumer(consumer);
                    // Count taken after unregistering, so the second start must leave it
                    // unchanged.
                    int received = consumer.Entries.Count;
                    serviceManagement.ServiceStart(Monitor);
                    Assert.Equal(received, consumer.Entries.Count);
                }
                finally
                {
                    // Publishing is switched off even when an assertion fails, and checked to be
                    // off once the finally block has run.
                    serviceManagement.EnableRemotePublishing(false);
                }
                Assert.False(serviceManagement.IsRemotePublishingEnabled());
            }
        }

        private sealed class CollectingConsumer : RemoteConsumer
        {
            public readonly List<string> Entries = new List<string>();

            public override void Publish(string entry)
            {
                // Publish locks the list so adds from more than one caller at a time don't
                // interleave.
                lock (Entries)
                {
                    Entries.Add(entry);
                }
            }
        }
    }
}
