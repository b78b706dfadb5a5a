// Replacement for the maker's TrackIt.Utility.Common library: stopwatch, remote log consumer base,
// and the small system, value and error helpers the component calls.
using System;
using System.Text;
using System.Threading;

namespace TrackIt.Utility.Common
{
    /// <summary>
    /// Measures elapsed time from its creation until Stop.
    /// </summary>
    public class Stopwatch
    {
        private readonly System.Diagnostics.Stopwatch _watch = System.Diagnostics.Stopwatch.StartNew();

        public void Stop()
        {
            _watch.Stop();
        }

        public long ElapsedMilliseconds
        {
            get { return _watch.ElapsedMilliseconds; }
        }
    }

    /// <summary>
    /// Receives log entries published by the Log; lives in the caller's process.
    /// </summary>
    public abstract class RemoteConsumer : MarshalByRefObject
    {
        public abstract void Publish(string entry);

        /// <summary>
        /// Lives until its process ends.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }
    }

    /// <summary>
    /// Thread, host and assembly helpers.
    /// </summary>
    public static class SystemUtility
    {
        public static int CurrentThreadId
        {
            get { return Thread.CurrentThread.ManagedThreadId; }
        }

        public static void Sleep(int milliseconds)
        {
            Thread.Sleep(milliseconds);
        }

        /// <summary>
        /// File name of the assembly defining the object's type, e.g. "TrackIt.Stubs.dll".
        /// </summary>
        public static string GetAssemblyName(object instance)
        {
            ValueUtility.AssertNotNullObject("instance", instance);
            return instance.GetType().Assembly.GetName().Name + ".dll";
        }

        public static string GetAssemblyVersionAsString(object instance)
        {
            ValueUtility.AssertNotNullObject("instance", instance);
            return instance.GetType().Assembly.GetName().Version.ToString();
        }

        public static string GetHostName()
        {
            return Environment.MachineName;
        }
    }

    /// <summary>
    /// Value checks.
    /// </summary>
    public static class ValueUtility
    {
        public static bool IsEmptyOrNullString(string value)
        {
            return string.IsNullOrEmpty(value);
        }

        public static bool IsNotEmptyOrNullString(string value)
        {
            return !string.IsNullOrEmpty(value);
        }

        public static void AssertNotNullObject(string name, object value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(name);
            }
        }
    }

    /// <summary>
    /// Exception text helpers.
    /// </summary>
    public static class ErrorUtility
    {
        public static string GetInnerMostExceptionMessage(Exception e)
        {
            if (e == null)
            {
                return string.Empty;
            }
            while (e.InnerException != null)
            {
                e = e.InnerException;
            }
            return e.Message;
        }

        /// <summary>
        /// Type, message and stack trace of the exception and of each inner exception.
        /// </summary>
        public static string GetExceptionReport(Exception e)
        {
            StringBuilder builder = new StringBuilder();
            for (int depth = 0; e != null; depth++, e = e.InnerException)
            {
                if (depth > 0)
                {
                    builder.AppendLine("--- Inner exception:");
                }
                builder.AppendLine(e.GetType().FullName + ": " + e.Message);
                if (e.StackTrace != null)
                {
                    builder.AppendLine(e.StackTrace);
                }
            }
            return builder.ToString();
        }
    }
}
