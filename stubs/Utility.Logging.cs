// Replacement for the maker's TrackIt.Utility.Common.Logging library: the Log (levels, category and
// assembly filtering, log file, publishing to remote consumers) and the Configuration service's own
// log, both set up from the "Logging" section of the settings file.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using TrackIt.Core.Configuration;

namespace TrackIt.Utility.Common.Logging
{
    public enum LoggingLevel
    {
        Info,
        Debug,
        Timing,
        Trace,
        Warn
    }

    /// <summary>
    /// Category of log entries, usually named after a service.
    /// </summary>
    [Serializable]
    public class LoggingCategory
    {
        private readonly string _name;

        public LoggingCategory(string name)
        {
            _name = name;
        }

        public string Name
        {
            get { return _name; }
        }

        public override string ToString()
        {
            return _name;
        }

        public static implicit operator string(LoggingCategory category)
        {
            return category == null ? null : category._name;
        }
    }

    /// <summary>
    /// Label written in timing entries.
    /// </summary>
    public class LoggingMarker
    {
        private readonly string _name;

        public LoggingMarker(string name)
        {
            _name = name;
        }

        internal string Name
        {
            get { return _name; }
        }
    }

    /// <summary>
    /// A service's log file path and content.
    /// </summary>
    [Serializable]
    public class ServiceLog
    {
        private readonly string _logFilePath;
        private readonly string _detail;

        public ServiceLog(string logFilePath, string detail)
        {
            _logFilePath = logFilePath;
            _detail = detail;
        }

        public string LogFilePath
        {
            get { return _logFilePath; }
        }

        public string Detail
        {
            get { return _detail; }
        }
    }

    /// <summary>
    /// The active configuration of a log.
    /// </summary>
    public class LoggingConfiguration
    {
        private readonly string _logFileFullPath;

        internal LoggingConfiguration(string logFileFullPath)
        {
            _logFileFullPath = logFileFullPath;
        }

        public string LogFileFullPath
        {
            get { return _logFileFullPath; }
        }
    }

    /// <summary>
    /// Owns one log file and appends entries to it.
    /// </summary>
    public class LogManager
    {
        private readonly object _fileLock = new object();
        private readonly LoggingConfiguration _configuration;

        internal LogManager(string logFileFullPath)
        {
            _configuration = new LoggingConfiguration(logFileFullPath);
        }

        public LoggingConfiguration ActiveLoggingConfiguration
        {
            get { return _configuration; }
        }

        /// <summary>
        /// Appends one entry; the file is opened per entry so that others may read or truncate it.
        /// </summary>
        internal void Write(string entry)
        {
            lock (_fileLock)
            {
                try
                {
                    string path = _configuration.LogFileFullPath;
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    using (FileStream stream = new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete))
                    using (StreamWriter writer = new StreamWriter(stream))
                    {
                        writer.WriteLine(entry);
                    }
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("Could not write log entry: " + e.Message);
                }
            }
        }

        /// <summary>
        /// The value of a "Logging" parameter, or the fallback when the settings lack it.
        /// </summary>
        internal static string GetSetting(string name, string fallback)
        {
            try
            {
                string value = RampComponentConfiguration.GetComponentConfiguration("Logging").GetParameter(name).Value;
                return string.IsNullOrEmpty(value) ? fallback : value;
            }
            catch (ConfigurationException)
            {
                return fallback;
            }
        }

        internal static LogManager FromSetting(string name, string fallback)
        {
            return new LogManager(Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, GetSetting(name, fallback))));
        }

        internal static string FormatEntry(string level, string category, string text)
        {
            return string.Format("{0:yyyy-MM-dd HH:mm:ss.fff}\t{1}\t{2}\t{3}", DateTime.Now, level, category, text);
        }

        internal static string FormatText(Exception e, string format, object[] args)
        {
            string text = format ?? string.Empty;
            if (args != null && args.Length > 0)
            {
                try
                {
                    text = string.Format(format, args);
                }
                catch (FormatException)
                {
                    text = format + " [" + string.Join(", ", args) + "]";
                }
            }
            if (e != null)
            {
                text += Environment.NewLine + ErrorUtility.GetExceptionReport(e).TrimEnd();
            }
            return text;
        }
    }

    /// <summary>
    /// The application log. A levelled entry is written when its level is on and, while filtering
    /// is on for that level, its category or the calling assembly is enabled for it. Errors and
    /// the *Force entries are always written.
    /// </summary>
    public static class Log
    {
        private const int LevelCount = 5;
        private static readonly object StateLock = new object();
        private static readonly bool[] LevelEnabled = new bool[LevelCount];
        private static readonly bool[] OriginalLevelEnabled = new bool[LevelCount];
        private static readonly Dictionary<LoggingLevel, HashSet<string>> CategoryFilters = new Dictionary<LoggingLevel, HashSet<string>>();
        private static readonly Dictionary<LoggingLevel, HashSet<string>> AssemblyFilters = new Dictionary<LoggingLevel, HashSet<string>>();
        private static readonly List<RemoteConsumer> Consumers = new List<RemoteConsumer>();
        private static readonly LogManager Manager;
        private static readonly bool FileLogging;
        private static bool _remotePublishing;

        [ThreadStatic]
        private static bool _publishing;

        static Log()
        {
            Manager = LogManager.FromSetting("LogFile", "logs/TrackIt.log");
            FileLogging = IsTrue(LogManager.GetSetting("FileLogging", "true"));
            foreach (LoggingLevel level in Enum.GetValues(typeof(LoggingLevel)))
            {
                bool fallbackOn = level == LoggingLevel.Info || level == LoggingLevel.Warn;
                LevelEnabled[(int)level] = IsTrue(LogManager.GetSetting(level.ToString(), fallbackOn.ToString()));
                OriginalLevelEnabled[(int)level] = LevelEnabled[(int)level];
            }
        }

        public static LogManager LogManager
        {
            get { return Manager; }
        }

        #region Levelled entries

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Debug(string format, params object[] args)
        {
            Write(LoggingLevel.Debug, null, Assembly.GetCallingAssembly(), LogManager.FormatText(null, format, args));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Debug(LoggingCategory category, string format, params object[] args)
        {
            Write(LoggingLevel.Debug, category, Assembly.GetCallingAssembly(), LogManager.FormatText(null, format, args));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Warn(LoggingCategory category, string message)
        {
            Write(LoggingLevel.Warn, category, Assembly.GetCallingAssembly(), message);
        }

        /// <summary>
        /// Writes a trace entry naming the calling method; gives a started stopwatch, or null when
        /// tracing is off for the category.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Stopwatch TraceIn(LoggingCategory category)
        {
            if (!IsEnabled(LoggingLevel.Trace, category, Assembly.GetCallingAssembly()))
            {
                return null;
            }
            Stopwatch stopwatch = new Stopwatch();
            Write(LoggingLevel.Trace, category, null, "Entering " + CallerName());
            return stopwatch;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void TraceOut(LoggingCategory category, Stopwatch stopwatch)
        {
            if (IsEnabled(LoggingLevel.Trace, category, Assembly.GetCallingAssembly()))
            {
                string elapsed = stopwatch == null ? string.Empty : " (" + stopwatch.ElapsedMilliseconds + " ms)";
                Write(LoggingLevel.Trace, category, null, "Leaving " + CallerName() + elapsed);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsTimingLoggingEnabledForCategory(LoggingCategory category)
        {
            return IsEnabled(LoggingLevel.Timing, category, Assembly.GetCallingAssembly());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Timing(LoggingMarker marker, LoggingCategory category, Stopwatch stopwatch, string text)
        {
            if (IsEnabled(LoggingLevel.Timing, category, Assembly.GetCallingAssembly()))
            {
                string elapsed = stopwatch == null ? "?" : stopwatch.ElapsedMilliseconds.ToString();
                string label = marker == null ? string.Empty : "[" + marker.Name + "] ";
                Write(LoggingLevel.Timing, category, null, string.Format("{0}{1}: {2} ms {3}", label, CallerName(), elapsed, text).TrimEnd());
            }
        }

        #endregion

        #region Entries written always

        public static void InfoForce(LoggingCategory category, string format, params object[] args)
        {
            WriteEntry("Info", category, LogManager.FormatText(null, format, args));
        }

        public static void WarnForce(LoggingCategory category, string message)
        {
            WriteEntry("Warn", category, message);
        }

        public static void WarnForce(LoggingCategory category, Exception e, string format, params object[] args)
        {
            WriteEntry("Warn", category, LogManager.FormatText(e, format, args));
        }

        public static void Error(LoggingCategory category, Exception e)
        {
            WriteEntry("Error", category, LogManager.FormatText(e, e == null ? string.Empty : e.Message, null));
        }

        public static void Error(LoggingCategory category, string format, params object[] args)
        {
            WriteEntry("Error", category, LogManager.FormatText(null, format, args));
        }

        public static void Error(LoggingCategory category, Exception e, string format, params object[] args)
        {
            WriteEntry("Error", category, LogManager.FormatText(e, format, args));
        }

        #endregion

        #region Levels and filtering

        public static void EnableLevel(LoggingLevel level, bool enable)
        {
            lock (StateLock)
            {
                LevelEnabled[(int)level] = enable;
            }
        }

        public static void EnableAssemblyFiltering(LoggingLevel level, string assemblyName)
        {
            ChangeFilter(AssemblyFilters, level, assemblyName, true);
        }

        public static void DisableAssemblyFiltering(LoggingLevel level, string assemblyName)
        {
            ChangeFilter(AssemblyFilters, level, assemblyName, false);
        }

        public static void EnableCategoryFiltering(LoggingLevel level, string category)
        {
            ChangeFilter(CategoryFilters, level, category, true);
        }

        public static void DisableCategoryFiltering(LoggingLevel level, string category)
        {
            ChangeFilter(CategoryFilters, level, category, false);
        }

        /// <summary>
        /// Ends assembly filtering on every level.
        /// </summary>
        public static void EnableAllAssembliesLogging()
        {
            lock (StateLock)
            {
                AssemblyFilters.Clear();
            }
        }

        /// <summary>
        /// Ends category filtering on every level.
        /// </summary>
        public static void EnableAllCategoriesLogging()
        {
            lock (StateLock)
            {
                CategoryFilters.Clear();
            }
        }

        /// <summary>
        /// True when the level is on and the assembly passes that level's assembly filter, if any.
        /// </summary>
        public static bool IsAssemblyEnabledToLog(LoggingLevel level, string assemblyName)
        {
            lock (StateLock)
            {
                return LevelEnabled[(int)level] && Passes(AssemblyFilters, level, assemblyName);
            }
        }

        /// <summary>
        /// True when the level is on and the category passes that level's category filter, if any.
        /// </summary>
        public static bool IsCategoryEnabledToLog(LoggingLevel level, string category)
        {
            lock (StateLock)
            {
                return LevelEnabled[(int)level] && Passes(CategoryFilters, level, category);
            }
        }

        public static bool IsCategoryFilteringEnabled
        {
            get { lock (StateLock) { return CategoryFilters.Count > 0; } }
        }

        public static bool IsAssemblyFilteringEnabled
        {
            get { lock (StateLock) { return AssemblyFilters.Count > 0; } }
        }

        public static bool IsInfoLoggingEnabled
        {
            get { return IsLevelEnabled(LoggingLevel.Info); }
        }

        public static bool IsWarnLoggingEnabled
        {
            get { return IsLevelEnabled(LoggingLevel.Warn); }
        }

        public static bool IsTraceLoggingEnabled
        {
            get { return IsLevelEnabled(LoggingLevel.Trace); }
        }

        public static bool IsDebugLoggingEnabled
        {
            get { return IsLevelEnabled(LoggingLevel.Debug); }
        }

        public static bool IsTimingLoggingEnabled
        {
            get { return IsLevelEnabled(LoggingLevel.Timing); }
        }

        public static bool IsFileLoggingEnabled
        {
            get { return FileLogging; }
        }

        public static bool OriginalInfoLevelEnabledValue
        {
            get { return OriginalLevelEnabled[(int)LoggingLevel.Info]; }
        }

        public static bool OriginalDebugLevelEnabledValue
        {
            get { return OriginalLevelEnabled[(int)LoggingLevel.Debug]; }
        }

        public static bool OriginalTimingLevelEnabledValue
        {
            get { return OriginalLevelEnabled[(int)LoggingLevel.Timing]; }
        }

        public static bool OriginalTraceLevelEnabledValue
        {
            get { return OriginalLevelEnabled[(int)LoggingLevel.Trace]; }
        }

        public static bool OriginalWarnLevelEnabledValue
        {
            get { return OriginalLevelEnabled[(int)LoggingLevel.Warn]; }
        }

        #endregion

        #region Remote publishing

        public static void RegisterRemoteConsumer(RemoteConsumer consumer)
        {
            if (consumer == null)
            {
                return;
            }
            lock (Consumers)
            {
                if (!Consumers.Exists(c => ReferenceEquals(c, consumer)))
                {
                    Consumers.Add(consumer);
                }
            }
        }

        /// <summary>
        /// Removes the consumer by reference (a remote consumer arrives as the same proxy each time).
        /// </summary>
        public static void UnregisterRemoteConsumer(RemoteConsumer consumer)
        {
            lock (Consumers)
            {
                Consumers.RemoveAll(c => ReferenceEquals(c, consumer));
            }
        }

        public static void EnableRemotePublishing(bool enable)
        {
            lock (Consumers)
            {
                _remotePublishing = enable;
            }
        }

        public static bool IsRemotePublishingEnabled
        {
            get { lock (Consumers) { return _remotePublishing; } }
        }

        #endregion

        #region Private

        private static bool IsLevelEnabled(LoggingLevel level)
        {
            lock (StateLock)
            {
                return LevelEnabled[(int)level];
            }
        }

        /// <summary>
        /// Level on and, while filtering is on for the level, category or assembly enabled.
        /// </summary>
        private static bool IsEnabled(LoggingLevel level, string category, Assembly caller)
        {
            lock (StateLock)
            {
                if (!LevelEnabled[(int)level])
                {
                    return false;
                }
                bool categoryFiltered = CategoryFilters.ContainsKey(level);
                bool assemblyFiltered = AssemblyFilters.ContainsKey(level);
                if (!categoryFiltered && !assemblyFiltered)
                {
                    return true;
                }
                return (categoryFiltered && category != null && CategoryFilters[level].Contains(category))
                    || (assemblyFiltered && caller != null && AssemblyFilters[level].Contains(caller.GetName().Name + ".dll"));
            }
        }

        private static bool Passes(Dictionary<LoggingLevel, HashSet<string>> filters, LoggingLevel level, string name)
        {
            HashSet<string> names;
            return !filters.TryGetValue(level, out names) || (name != null && names.Contains(name));
        }

        private static void ChangeFilter(Dictionary<LoggingLevel, HashSet<string>> filters, LoggingLevel level, string name, bool enable)
        {
            lock (StateLock)
            {
                HashSet<string> names;
                if (!filters.TryGetValue(level, out names))
                {
                    if (!enable)
                    {
                        return;
                    }
                    names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                    filters.Add(level, names);
                }
                if (name == null)
                {
                    return;
                }
                if (enable)
                {
                    names.Add(name);
                }
                else
                {
                    names.Remove(name);
                }
            }
        }

        /// <summary>
        /// Writes a levelled entry when the level and filters allow it (caller null: already checked).
        /// </summary>
        private static void Write(LoggingLevel level, string category, Assembly caller, string text)
        {
            if (caller == null || IsEnabled(level, category, caller))
            {
                WriteEntry(level.ToString(), category, text);
            }
        }

        private static void WriteEntry(string level, string category, string text)
        {
            string entry = LogManager.FormatEntry(level, category ?? "-", text);
            if (FileLogging)
            {
                Manager.Write(entry);
            }
            Publish(entry);
        }

        /// <summary>
        /// Hands the entry to every registered consumer; one that throws is dropped.
        /// </summary>
        private static void Publish(string entry)
        {
            RemoteConsumer[] consumers;
            lock (Consumers)
            {
                if (!_remotePublishing || Consumers.Count == 0 || _publishing)
                {
                    return;
                }
                consumers = Consumers.ToArray();
            }
            _publishing = true;
            try
            {
                foreach (RemoteConsumer consumer in consumers)
                {
                    try
                    {
                        consumer.Publish(entry);
                    }
                    catch (Exception)
                    {
                        UnregisterRemoteConsumer(consumer);
                    }
                }
            }
            finally
            {
                _publishing = false;
            }
        }

        /// <summary>
        /// Name of the method that called the public Log method.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string CallerName()
        {
            MethodBase method = new StackFrame(2, false).GetMethod();
            return method == null ? "?" : method.DeclaringType == null ? method.Name : method.DeclaringType.Name + "." + method.Name;
        }

        private static bool IsTrue(string value)
        {
            return string.Equals(value == null ? null : value.Trim(), "true", StringComparison.OrdinalIgnoreCase);
        }

        #endregion
    }

    /// <summary>
    /// The Configuration service's own log (setting ConfigurationLogFile); always written.
    /// </summary>
    public static class ConfigurationLog
    {
        private static readonly LogManager Manager = LogManager.FromSetting("ConfigurationLogFile", "logs/Configuration.log");

        public static LogManager ConfigurationLogManager
        {
            get { return Manager; }
        }

        public static void Info(string message)
        {
            Manager.Write(LogManager.FormatEntry("Info", "Configuration", message));
        }

        public static void Error(string message)
        {
            Manager.Write(LogManager.FormatEntry("Error", "Configuration", message));
        }

        public static void Error(Exception e, string message)
        {
            Manager.Write(LogManager.FormatEntry("Error", "Configuration", LogManager.FormatText(e, message, null)));
        }
    }
}
