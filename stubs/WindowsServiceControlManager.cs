// Stand-in for the Windows Service Control Manager of the default host and of named hosts: every
// host knows the Windows services named in settings section "WindowsServices", all Running at
// first; start, stop and restart set Running / Down, status and info report it.
using System;
using System.Collections.Generic;
using TrackIt.Core.Configuration;
using TrackIt.Utility.Common;

namespace TrackIt.Framework.Component
{
    /// <summary>
    /// Controls the Windows services of a host. A null or empty host is the default host; a name
    /// the host does not know reports ServiceStatus.Unknown; the overloads without service names
    /// act on all the services of the host.
    /// </summary>
    public static class WindowsServiceControlManager
    {
        private const string SettingsSectionName = "WindowsServices";

        private static readonly object _lock = new object();
        private static readonly Dictionary<string, Dictionary<string, ServiceInfo>> _hosts =
            new Dictionary<string, Dictionary<string, ServiceInfo>>(StringComparer.OrdinalIgnoreCase);

        private enum Operation
        {
            Start,
            Stop,
            Restart,
            Query
        }

        public static ServiceInfoDictionary RestartServices()
        {
            return Apply(null, null, Operation.Restart);
        }

        public static ServiceInfoDictionary RestartServices(string hostName)
        {
            return Apply(null, hostName, Operation.Restart);
        }

        public static ServiceInfoDictionary RestartServices(IEnumerable<string> windowsServicesNames)
        {
            return Apply(windowsServicesNames, null, Operation.Restart);
        }

        public static ServiceInfoDictionary RestartServices(IEnumerable<string> windowsServicesNames, string hostName)
        {
            return Apply(windowsServicesNames, hostName, Operation.Restart);
        }

        public static ServiceInfoDictionary RestartServices(ServiceInfoDictionary serviceInfoDictionary)
        {
            return Apply(serviceInfoDictionary, Operation.Restart);
        }

        public static ServiceStatus RestartService(string windowsServiceName)
        {
            return ApplyOne(windowsServiceName, null, Operation.Restart);
        }

        public static ServiceStatus RestartService(string windowsServiceName, string hostName)
        {
            return ApplyOne(windowsServiceName, hostName, Operation.Restart);
        }

        public static ServiceStatus StartService(string windowsServiceName)
        {
            return ApplyOne(windowsServiceName, null, Operation.Start);
        }

        public static ServiceStatus StartService(string windowsServiceName, string hostName)
        {
            return ApplyOne(windowsServiceName, hostName, Operation.Start);
        }

        public static ServiceInfoDictionary StartServices(IEnumerable<string> windowsServicesNames)
        {
            return Apply(windowsServicesNames, null, Operation.Start);
        }

        public static ServiceInfoDictionary StartServices(IEnumerable<string> windowsServicesNames, string hostName)
        {
            return Apply(windowsServicesNames, hostName, Operation.Start);
        }

        public static ServiceInfoDictionary StartServices(ServiceInfoDictionary serviceInfoDictionary)
        {
            return Apply(serviceInfoDictionary, Operation.Start);
        }

        public static ServiceStatus StopService(string windowsServiceName)
        {
            return ApplyOne(windowsServiceName, null, Operation.Stop);
        }

        public static ServiceStatus StopService(string windowsServiceName, string hostName)
        {
            return ApplyOne(windowsServiceName, hostName, Operation.Stop);
        }

        public static ServiceInfoDictionary StopServices(IEnumerable<string> windowsServicesNames)
        {
            return Apply(windowsServicesNames, null, Operation.Stop);
        }

        public static ServiceInfoDictionary StopServices(IEnumerable<string> windowsServicesNames, string hostName)
        {
            return Apply(windowsServicesNames, hostName, Operation.Stop);
        }

        public static ServiceInfoDictionary StopServices(ServiceInfoDictionary serviceInfoDictionary)
        {
            return Apply(serviceInfoDictionary, Operation.Stop);
        }

        public static ServiceStatus GetServiceStatus(string windowsServiceName)
        {
            return ApplyOne(windowsServiceName, null, Operation.Query);
        }

        public static ServiceStatus GetServiceStatus(string windowsServiceName, string hostName)
        {
            return ApplyOne(windowsServiceName, hostName, Operation.Query);
        }

        public static ServiceInfoDictionary GetServicesInfo(IEnumerable<string> windowsServicesNames)
        {
            return Apply(windowsServicesNames, null, Operation.Query);
        }

        public static ServiceInfoDictionary GetServicesInfo(IEnumerable<string> windowsServicesNames, string hostName)
        {
            return Apply(windowsServicesNames, hostName, Operation.Query);
        }

        public static ServiceInfoDictionary GetServicesInfo(string windowsServicesName)
        {
            return Apply(new[] { windowsServicesName }, null, Operation.Query);
        }

        public static ServiceInfoDictionary GetServicesInfo(string windowsServiceName, string hostName)
        {
            return Apply(new[] { windowsServiceName }, hostName, Operation.Query);
        }

        private static ServiceStatus ApplyOne(string windowsServiceName, string hostName, Operation operation)
        {
            lock (_lock)
            {
                return Execute(windowsServiceName, hostName, operation).Status;
            }
        }

        /// <summary>
        /// Null names: every service of the host.
        /// </summary>
        private static ServiceInfoDictionary Apply(IEnumerable<string> windowsServicesNames, string hostName, Operation operation)
        {
            ServiceInfoDictionary result = new ServiceInfoDictionary();
            lock (_lock)
            {
                IEnumerable<string> names = windowsServicesNames ?? new List<string>(GetHost(hostName).Keys);
                foreach (string name in names)
                {
                    ServiceInfo info = Execute(name, hostName, operation);
                    result[info.ServiceName] = info;
                }
            }
            return result;
        }

        /// <summary>
        /// Each entry names a service and its host; the result is keyed as the input.
        /// </summary>
        private static ServiceInfoDictionary Apply(ServiceInfoDictionary serviceInfoDictionary, Operation operation)
        {
            ValueUtility.AssertNotNullObject("serviceInfoDictionary", serviceInfoDictionary);
            ServiceInfoDictionary result = new ServiceInfoDictionary();
            lock (_lock)
            {
                foreach (KeyValuePair<string, ServiceInfo> entry in serviceInfoDictionary)
                {
                    string name = entry.Value != null ? entry.Value.ServiceName : entry.Key;
                    string host = entry.Value != null ? entry.Value.HostName : null;
                    result[entry.Key] = Execute(name, host, operation);
                }
            }
            return result;
        }

        /// <summary>
        /// Applies the operation and returns a copy of the service's record. Caller holds _lock.
        /// </summary>
        private static ServiceInfo Execute(string name, string hostName, Operation operation)
        {
            string host = ValueUtility.IsEmptyOrNullString(hostName) ? SystemUtility.GetHostName() : hostName;
            ServiceInfo state;
            if (name == null || !GetHost(host).TryGetValue(name, out state))
            {
                ServiceInfo unknown = new ServiceInfo(name ?? string.Empty, host);
                unknown.Status = ServiceStatus.Unknown;
                return unknown;
            }

            if ((operation == Operation.Stop || operation == Operation.Restart) && state.Status == ServiceStatus.Running)
            {
                state.Status = ServiceStatus.Down;
                state.StartDateTime = null;
                state.StopDateTime = DateTime.Now;
            }
            if ((operation == Operation.Start || operation == Operation.Restart) && state.Status == ServiceStatus.Down)
            {
                state.Status = ServiceStatus.Running;
                state.StartDateTime = DateTime.Now;
                state.StopDateTime = null;
            }

            ServiceInfo copy = new ServiceInfo(state.ServiceName, state.HostName);
            copy.Status = state.Status;
            copy.StartDateTime = state.StartDateTime;
            copy.StopDateTime = state.StopDateTime;
            return copy;
        }

        /// <summary>
        /// The services of the host, created from the settings on first use. Caller holds _lock.
        /// </summary>
        private static Dictionary<string, ServiceInfo> GetHost(string hostName)
        {
            string host = ValueUtility.IsEmptyOrNullString(hostName) ? SystemUtility.GetHostName() : hostName;
            Dictionary<string, ServiceInfo> services;
            if (!_hosts.TryGetValue(host, out services))
            {
                services = new Dictionary<string, ServiceInfo>(StringComparer.OrdinalIgnoreCase);
                DateTime now = DateTime.Now;
                foreach (ConfigurationParameter parameter in RampComponentConfiguration.GetComponentConfiguration(SettingsSectionName).GetParameters().Values)
                {
                    ServiceInfo info = new ServiceInfo(parameter.Name, host);
                    info.Status = ServiceStatus.Running;
                    info.StartDateTime = now;
                    services[parameter.Name] = info;
                }
                _hosts[host] = services;
            }
            return services;
        }
    }
}
