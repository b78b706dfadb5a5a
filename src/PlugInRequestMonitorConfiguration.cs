/*
 * Holds three hosted-service names and a typed view over the plug-in request monitor's
 * configuration section. Each property reads and parses its parameter on every access and caches
 * nothing, so a bad value fails when it is read, not at construction.
 */
using System;
using System.IO;
using TrackIt.Core.Configuration;
using TrackIt.Utility.Common.Logging;

namespace TrackIt.Core.ServiceManagement
{
    /// <summary>
    /// Names of the hosted services the component treats apart.
    /// </summary>
    public static class ServicesNames
    {
        public const string Configuration = "Configuration";
        /// <summary>
        /// ServiceManagement.ConfigurationManager loads this section by this name, and the logging
        /// category below is built from it.
        /// </summary>
        public const string PlugInRequestMonitor = "PlugInRequestMonitor";
        public const string Search = "Search";
    }

    /// <summary>
    /// The plug-in request monitor's settings: its folders, limits and the COM object of each kind of request.
    /// Relative paths are taken from the program's folder.
    /// </summary>
    public class PlugInRequestMonitorConfiguration
    {
        private ConfigurationSection _section;

        /// <summary>
        /// The constructor does not check the section. A null section only fails when a property is
        /// first read.
        /// </summary>
        public PlugInRequestMonitorConfiguration(ConfigurationSection section)
        {
            _section = section;
        }

        /// <summary>
        /// Path properties go through GetPath, so a relative value is resolved against the
        /// program's base folder.
        /// </summary>
        public string RequestsFolder
        {
            get { return GetPath("RequestsFolder"); }
        }

        public string MergeDataFolder
        {
            get { return GetPath("MergeDataFolder"); }
        }

        public string MergeLogFile
        {
            get { return GetPath("MergeLogFile"); }
        }

        /// <summary>
        /// int.Parse throws FormatException for a value that is not numeric.
        /// </summary>
        public int ResponseWaitMillis
        {
            get { return int.Parse(_section.GetParameter("ResponseWaitMillis").Value); }
        }

        public int SystemCleanupPeriodHours
        {
            get { return int.Parse(_section.GetParameter("SystemCleanupPeriodHours").Value); }
        }

        public int MaxNumberOfConcurrentRequests
        {
            get { return int.Parse(_section.GetParameter("MaxNumberOfConcurrentRequests").Value); }
        }

        public bool StayConnectedToMAPIEnabled
        {
            // bool.Parse accepts true or false in any letter case, with surrounding whitespace,
            // and throws FormatException for anything else.
            get { return bool.Parse(_section.GetParameter("StayConnectedToMAPIEnabled").Value); }
        }

        public LoggingCategory PlugInRequestMonitorServiceLoggingCategory
        {
            // A new LoggingCategory is built on each read.
            get { return new LoggingCategory(ServicesNames.PlugInRequestMonitor); }
        }

        public Guid GetGUIDForRequestName(PlugInRequestName requestName)
        {
            // Looks the GUID up in the requests subsection by the enum's name:
            // PlugInRequestName.Merge reads the parameter named Merge. new Guid throws
            // FormatException if the text is not a GUID.
            return new Guid(_section.GetSubsection("requests").GetParameter(requestName.ToString()).Value);
        }

        private string GetPath(string parameterName)
        {
            // Path.Combine returns the second path unchanged when it is rooted. For example, the
            // value Requests gives the base folder plus Requests, while an absolute path comes
            // back as is.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, _section.GetParameter(parameterName).Value);
        }
    }
}
