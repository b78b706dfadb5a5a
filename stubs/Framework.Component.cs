// Replacement for the maker's TrackIt.Framework.Component library: instance information, the
// remote server contract, service information and status types, and the instance creation
// strategies. MonitorServiceSessionBase, MonitorScheduler and WindowsServiceControlManager are
// stand-ins in their own files.
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Threading;
using TrackIt.Utility.Common.Logging;

namespace TrackIt.Framework.Component
{
    /// <summary>
    /// Describes a running component or service instance.
    /// </summary>
    [Serializable]
    public class InstanceInformation
    {
        private readonly string _context;
        private readonly string _serviceName;
        private readonly string _componentType;
        private readonly string _uri;
        private readonly string _host;
        private readonly string _port;
        private readonly string _uniqueObjectPath;
        private readonly string _implementationClassName;
        private readonly string _instanceType;
        private readonly string _implementationAssemblyVersion;
        private readonly string _operatingSystem;

        public InstanceInformation(string context, string serviceName, string componentType, string uri, string host,
            string port, string uniqueObjectPath, string implementationClassName, string instanceType,
            string implementationAssemblyVersion)
        {
            _context = context;
            _serviceName = serviceName;
            _componentType = componentType;
            _uri = uri;
            _host = host;
            _port = port;
            _uniqueObjectPath = uniqueObjectPath;
            _implementationClassName = implementationClassName;
            _instanceType = instanceType;
            _implementationAssemblyVersion = implementationAssemblyVersion;
            _operatingSystem = Environment.OSVersion.ToString();
        }

        public string ImplementationClassName
        {
            get { return _implementationClassName; }
        }

        public string ImplementationAssemblyVersion
        {
            get { return _implementationAssemblyVersion; }
        }

        public string Uri
        {
            get { return _uri; }
        }

        /// <summary>
        /// Assembly part of an assembly-qualified class name plus ".dll"; empty when there is none.
        /// </summary>
        public string ImplementationAssemblyName
        {
            get
            {
                string name = _implementationClassName ?? string.Empty;
                int depth = 0;
                for (int i = 0; i < name.Length; i++)
                {
                    if (name[i] == '[')
                    {
                        depth++;
                    }
                    else if (name[i] == ']')
                    {
                        depth--;
                    }
                    else if (name[i] == ',' && depth == 0)
                    {
                        string assembly = name.Substring(i + 1).Split(',')[0].Trim();
                        return assembly.Length == 0 ? string.Empty : assembly + ".dll";
                    }
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Operating system of the process that created this object.
        /// </summary>
        public string OperatingSystem
        {
            get { return _operatingSystem; }
        }
    }

    /// <summary>
    /// A service hosted by a server process.
    /// </summary>
    public interface IRemoteServer
    {
        string ServiceName { get; }

        bool EnableServerMode { get; set; }

        bool IsRunning { get; }

        string ImplementationAssemblyName { get; }

        InstanceInformation GetInstanceInformation();

        void Start();

        void Stop();

        void Reinitialize(object initData);
    }

    public enum ServiceStatus
    {
        Unknown,
        Down,
        Running,
        Starting,
        Stopping
    }

    public enum MonitorCycleEndStatus
    {
        Completed,
        Error
    }

    public enum MonitorCycleBeginStatus
    {
        Started,
        AlreadyExecuting,
        Error
    }

    public enum ComponentInstanceType
    {
        Local,
        Registered
    }

    public enum InstanceCreationStrategyType
    {
        SingleInstancePerHost,
        AlwaysCreate
    }

    /// <summary>
    /// Gives an instance of an implementation class.
    /// </summary>
    public interface IInstanceCreationStrategy
    {
        object GetInstance(string implementationClassName);
    }

    /// <summary>
    /// One instance per class name for the whole process.
    /// </summary>
    public class SingletonInstanceCreationStrategy : IInstanceCreationStrategy
    {
        private static readonly Dictionary<string, object> Instances = new Dictionary<string, object>();

        public object GetInstance(string implementationClassName)
        {
            lock (Instances)
            {
                object instance;
                if (!Instances.TryGetValue(implementationClassName, out instance))
                {
                    instance = AlwaysCreateInstanceCreationStrategy.Create(implementationClassName);
                    Instances.Add(implementationClassName, instance);
                }
                return instance;
            }
        }
    }

    /// <summary>
    /// A new instance on every call.
    /// </summary>
    public class AlwaysCreateInstanceCreationStrategy : IInstanceCreationStrategy
    {
        public object GetInstance(string implementationClassName)
        {
            return Create(implementationClassName);
        }

        internal static object Create(string implementationClassName)
        {
            return Activator.CreateInstance(Type.GetType(implementationClassName, true), true);
        }
    }

    /// <summary>
    /// Marks a component implementation.
    /// </summary>
    public interface IServiceImpl
    {
    }

    /// <summary>
    /// Marks a framework component.
    /// </summary>
    public interface IFrameworkComponent
    {
    }

    /// <summary>
    /// State and description of a hosted service.
    /// </summary>
    [Serializable]
    public class ServiceInfo
    {
        private readonly string _serviceName;
        private readonly string _hostName;
        private readonly List<LoggingLevel> _loggingLevels = new List<LoggingLevel>();

        public ServiceInfo(string serviceName, string hostName)
        {
            _serviceName = serviceName;
            _hostName = hostName;
        }

        public string ServiceName
        {
            get { return _serviceName; }
        }

        public string HostName
        {
            get { return _hostName; }
        }

        public bool IsLicensed { get; set; }

        public bool IsMonitorTypeService { get; set; }

        public List<LoggingLevel> LoggingLevels
        {
            get { return _loggingLevels; }
        }

        public ServiceStatus Status { get; set; }

        public ThreadPriority ThreadPriority { get; set; }

        public DateTime? StartDateTime { get; set; }

        public DateTime? StopDateTime { get; set; }

        public InstanceInformation InstanceInformation { get; set; }

        public DateTime? LastMonitorCycleStartedDateTime { get; set; }

        public DateTime? LastMonitorCycleCompletedDateTime { get; set; }

        public DateTime? NextMonitorCycleStartDateTime { get; set; }

        public string ScheduleDescription { get; set; }

        public StatusValueCollection StatusValues { get; set; }
    }

    /// <summary>
    /// Service information by service name.
    /// </summary>
    [Serializable]
    public class ServiceInfoDictionary : Dictionary<string, ServiceInfo>
    {
        public ServiceInfoDictionary()
        {
        }

        protected ServiceInfoDictionary(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Service status by service name.
    /// </summary>
    [Serializable]
    public class ServiceStatusDictionary : Dictionary<string, ServiceStatus>
    {
        public ServiceStatusDictionary()
        {
        }

        protected ServiceStatusDictionary(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// A named status value reported by a service.
    /// </summary>
    [Serializable]
    public class StatusValue
    {
        private readonly string _name;
        private readonly string _value;

        public StatusValue(string name, string value)
        {
            _name = name;
            _value = value;
        }

        public string Name
        {
            get { return _name; }
        }

        public string Value
        {
            get { return _value; }
        }
    }

    [Serializable]
    public class StatusValueCollection : List<StatusValue>
    {
    }
}
