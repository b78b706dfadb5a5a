// Replacement for the maker's TrackIt.Framework.Component monitor service base: a hosted service
// that runs monitor cycles on a schedule (period from the settings) on its own thread, and on
// request, reporting Starting -> Running -> Stopping -> Down.
using System;
using System.Globalization;
using System.Threading;
using TrackIt.Core.Configuration;
using TrackIt.Utility.Common;
using TrackIt.Utility.Common.Logging;

namespace TrackIt.Framework.Component
{
    /// <summary>
    /// Base of monitor services. The subclass names the service and does one cycle's work in
    /// ExecuteMonitorCycle; cycles never overlap. In server mode Start runs the schedule on the
    /// calling thread until Stop; otherwise on a background thread.
    /// </summary>
    public abstract class MonitorServiceSessionBase : IRemoteServer
    {
        private const int DefaultPeriodSeconds = 300;
        private const int StopTimeoutMilliseconds = 30000;

        private readonly object _stateLock = new object();
        private readonly object _cycleLock = new object();
        private readonly ManualResetEvent _stopEvent = new ManualResetEvent(false);
        private ServiceStatus _runningStatus = ServiceStatus.Down;
        private int _generation;
        private Thread _loopThread;
        private MonitorScheduler _scheduler;
        private LoggingCategory _loggingCategory;
        private int _nonBlockingCycleExecuting;

        public abstract string ServiceName { get; }

        public bool EnableServerMode { get; set; }

        public bool IsRunning
        {
            get { return RunningStatus == ServiceStatus.Running; }
        }

        public string ImplementationAssemblyName
        {
            get { return SystemUtility.GetAssemblyName(this); }
        }

        /// <summary>
        /// The manager's record of this service (set before each start).
        /// </summary>
        public ServiceInfo ServiceInfo { get; set; }

        /// <summary>
        /// Logging category named after the service.
        /// </summary>
        public LoggingCategory LoggingCategory
        {
            get
            {
                lock (_stateLock)
                {
                    if (_loggingCategory == null)
                    {
                        _loggingCategory = new LoggingCategory(ServiceName);
                    }
                    return _loggingCategory;
                }
            }
        }

        /// <summary>
        /// Schedule of the cycles; the period is parameter MonitorCyclePeriodSeconds of the
        /// settings section named after the service (300 when absent).
        /// </summary>
        public MonitorScheduler Scheduler
        {
            get
            {
                lock (_stateLock)
                {
                    if (_scheduler == null)
                    {
                        _scheduler = new MonitorScheduler(ReadPeriodSeconds());
                    }
                    return _scheduler;
                }
            }
        }

        public ServiceStatus RunningStatus
        {
            get
            {
                lock (_stateLock)
                {
                    return _runningStatus;
                }
            }
        }

        /// <summary>
        /// True while a cycle started by BeginMonitorCycle runs.
        /// </summary>
        public bool IsNonBlockingMonitorCycleExecuting
        {
            get { return Volatile.Read(ref _nonBlockingCycleExecuting) != 0; }
        }

        /// <summary>
        /// Licence item the service needs; empty: none.
        /// </summary>
        public virtual string LicenseKey
        {
            get { return string.Empty; }
        }

        public abstract object VerifyConfiguration(object configurationParameters);

        public abstract StatusValueCollection GetStatusValues();

        /// <summary>
        /// One monitor cycle's work; an exception makes the cycle end in Error.
        /// </summary>
        protected abstract void ExecuteMonitorCycle();

        public virtual InstanceInformation GetInstanceInformation()
        {
            Type type = GetType();
            return new InstanceInformation("Local", ServiceName, "MonitorService", "N/A", SystemUtility.GetHostName(), "N/A",
                ServiceName, type.FullName + ", " + type.Assembly.GetName().Name, "Local", SystemUtility.GetAssemblyVersionAsString(this));
        }

        /// <summary>
        /// Rereads the schedule settings when the service is down.
        /// </summary>
        public void Reinitialize(object initData)
        {
            lock (_stateLock)
            {
                if (_runningStatus == ServiceStatus.Down)
                {
                    _scheduler = null;
                }
            }
        }

        /// <summary>
        /// Starts the schedule; the first cycle runs one period later. In server mode this
        /// returns only after Stop.
        /// </summary>
        public void Start()
        {
            int generation;
            lock (_stateLock)
            {
                if (_runningStatus != ServiceStatus.Down)
                {
                    return;
                }
                _runningStatus = ServiceStatus.Starting;
                _stopEvent.Reset();
                generation = ++_generation;
            }

            if (EnableServerMode)
            {
                RunSchedule(generation);
            }
            else
            {
                Thread thread = new Thread(() => RunSchedule(generation));
                thread.IsBackground = true;
                thread.Name = ServiceName + " monitor";
                thread.Start();
            }
        }

        /// <summary>
        /// Ends the schedule, waiting for a cycle in progress to finish.
        /// </summary>
        public void Stop()
        {
            Thread loopThread;
            lock (_stateLock)
            {
                if (_runningStatus == ServiceStatus.Down)
                {
                    return;
                }
                _runningStatus = ServiceStatus.Stopping;
                loopThread = _loopThread;
                _stopEvent.Set();
            }

            if (loopThread != null && loopThread != Thread.CurrentThread)
            {
                loopThread.Join(StopTimeoutMilliseconds);
            }

            lock (_stateLock)
            {
                _runningStatus = ServiceStatus.Down;
                _loopThread = null;
            }
        }

        /// <summary>
        /// Runs one cycle now on the calling thread.
        /// </summary>
        public MonitorCycleEndStatus RequestMonitorCycle()
        {
            return RunCycle();
        }

        /// <summary>
        /// Starts one cycle on another thread.
        /// </summary>
        public MonitorCycleBeginStatus BeginMonitorCycle()
        {
            if (Interlocked.CompareExchange(ref _nonBlockingCycleExecuting, 1, 0) != 0)
            {
                return MonitorCycleBeginStatus.AlreadyExecuting;
            }
            try
            {
                Thread thread = new Thread(() =>
                {
                    try
                    {
                        RunCycle();
                    }
                    finally
                    {
                        Interlocked.Exchange(ref _nonBlockingCycleExecuting, 0);
                    }
                });
                thread.IsBackground = true;
                thread.Name = ServiceName + " cycle";
                thread.Start();
                return MonitorCycleBeginStatus.Started;
            }
            catch (Exception e)
            {
                Interlocked.Exchange(ref _nonBlockingCycleExecuting, 0);
                Log.Error(LoggingCategory, e, "{0} could not begin a monitor cycle.", ServiceName);
                return MonitorCycleBeginStatus.Error;
            }
        }

        private void RunSchedule(int generation)
        {
            MonitorScheduler scheduler = Scheduler;
            lock (_stateLock)
            {
                if (generation != _generation || _runningStatus != ServiceStatus.Starting)
                {
                    return;
                }
                _loopThread = Thread.CurrentThread;
                scheduler.ScheduleFrom(DateTime.Now);
                _runningStatus = ServiceStatus.Running;
            }
            Log.InfoForce(LoggingCategory, "{0} running: {1}.", ServiceName, scheduler.GetDescription().ToLowerInvariant());

            try
            {
                while (true)
                {
                    TimeSpan wait = scheduler.GetNextMonitorCycleDate() - DateTime.Now;
                    wait = wait < TimeSpan.Zero ? TimeSpan.Zero : (wait > TimeSpan.FromHours(1) ? TimeSpan.FromHours(1) : wait);
                    if (_stopEvent.WaitOne(wait) || !IsCurrent(generation))
                    {
                        break;
                    }
                    if (DateTime.Now >= scheduler.GetNextMonitorCycleDate())
                    {
                        RunCycle();
                        scheduler.ScheduleAfterCycle(DateTime.Now);
                    }
                }
            }
            finally
            {
                lock (_stateLock)
                {
                    if (generation == _generation)
                    {
                        _runningStatus = ServiceStatus.Down;
                        _loopThread = null;
                    }
                }
                Log.InfoForce(LoggingCategory, "{0} schedule ended.", ServiceName);
            }
        }

        private bool IsCurrent(int generation)
        {
            lock (_stateLock)
            {
                return generation == _generation && _runningStatus == ServiceStatus.Running;
            }
        }

        private MonitorCycleEndStatus RunCycle()
        {
            lock (_cycleLock)
            {
                MonitorScheduler scheduler = Scheduler;
                scheduler.CycleStarted(DateTime.Now);
                try
                {
                    ExecuteMonitorCycle();
                    return MonitorCycleEndStatus.Completed;
                }
                catch (Exception e) when (!(e is ThreadAbortException))
                {
                    Log.Error(LoggingCategory, e, "{0} monitor cycle failed.", ServiceName);
                    return MonitorCycleEndStatus.Error;
                }
                finally
                {
                    scheduler.CycleCompleted(DateTime.Now);
                }
            }
        }

        private int ReadPeriodSeconds()
        {
            try
            {
                string value = RampComponentConfiguration.GetComponentConfiguration(ServiceName).GetParameter("MonitorCyclePeriodSeconds").Value;
                int seconds;
                if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out seconds) && seconds > 0)
                {
                    return seconds;
                }
            }
            catch (ConfigurationException)
            {
            }
            return DefaultPeriodSeconds;
        }
    }

    /// <summary>
    /// Fixed-period schedule of a monitor service, with the times of the last cycle.
    /// </summary>
    public class MonitorScheduler
    {
        private readonly object _lock = new object();
        private readonly int _periodSeconds;
        private DateTime _lastStart = DateTime.MinValue;
        private DateTime _lastComplete = DateTime.MinValue;
        private DateTime _next = DateTime.MinValue;

        public MonitorScheduler(int periodSeconds)
        {
            if (periodSeconds <= 0)
            {
                throw new ArgumentOutOfRangeException("periodSeconds");
            }
            _periodSeconds = periodSeconds;
        }

        public DateTime LastMonitorCycleStartDate
        {
            get { lock (_lock) { return _lastStart; } }
        }

        public DateTime LastMonitorCycleCompleteDate
        {
            get { lock (_lock) { return _lastComplete; } }
        }

        /// <summary>
        /// When the next scheduled cycle is due (MinValue before the first start).
        /// </summary>
        public DateTime GetNextMonitorCycleDate()
        {
            lock (_lock)
            {
                return _next;
            }
        }

        /// <summary>
        /// The period in words, e.g. "Every 5 minutes".
        /// </summary>
        public string GetDescription()
        {
            if (_periodSeconds % 3600 == 0)
            {
                return Every(_periodSeconds / 3600, "hour");
            }
            if (_periodSeconds % 60 == 0)
            {
                return Every(_periodSeconds / 60, "minute");
            }
            return Every(_periodSeconds, "second");
        }

        internal void ScheduleFrom(DateTime time)
        {
            lock (_lock)
            {
                _next = time.AddSeconds(_periodSeconds);
            }
        }

        /// <summary>
        /// Keeps the cadence; a cycle that overran moves the next one a period past now.
        /// </summary>
        internal void ScheduleAfterCycle(DateTime now)
        {
            lock (_lock)
            {
                _next = _next.AddSeconds(_periodSeconds);
                if (_next <= now)
                {
                    _next = now.AddSeconds(_periodSeconds);
                }
            }
        }

        internal void CycleStarted(DateTime time)
        {
            lock (_lock)
            {
                _lastStart = time;
            }
        }

        /// <summary>
        /// The completion always reads as later than the start it ends.
        /// </summary>
        internal void CycleCompleted(DateTime time)
        {
            lock (_lock)
            {
                _lastComplete = time > _lastStart ? time : _lastStart.AddTicks(1);
            }
        }

        private static string Every(int count, string unit)
        {
            return count == 1 ? "Every " + unit : string.Format(CultureInfo.InvariantCulture, "Every {0} {1}s", count, unit);
        }
    }
}
