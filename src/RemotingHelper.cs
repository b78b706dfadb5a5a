/*
 * Builds the .NET Remoting endpoint settings for the service management component from the
 * deployment spec, and creates or reuses a server channel for them. Port, host, registration name
 * and channel type are each read from the deployment spec on first access and then cached, with
 * defaults used where the spec leaves host, name or type empty. RemotingServerChannel picks TCP or
 * HTTP from the channel type and reuses any registered channel with the same port-based name;
 * otherwise it builds a new channel and registers it. GetRemoteURI and GetLocalURI combine the
 * same cached values into URIs. The deployment spec and the channel type are static and shared by
 * all instances, while the other values are cached per instance.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Http;
using System.Runtime.Remoting.Channels.Tcp;
using TrackIt.Framework.ErrorHandling;
using TrackIt.Core.Configuration;
using TrackIt.Utility.Common;
using TrackIt.Core.Licensing;
namespace TrackIt.Core.ServiceManagement.ServiceManagementImpl
{
    [DebuggerNonUserCode()]
    internal sealed class RemotingHelper
    {
        private const string DefaultRegistrationName = "TrackIt.Core.ServiceManagementService";

        private const string TCPChannelTypeValue = "tcp";
        private const string HTTPChannelTypeValue = "http";
        private const string DefaultChannelTypeValue = TCPChannelTypeValue;

        /// <summary>
        /// Evaluated once, when the type is initialized, and used only when the spec gives no host.
        /// </summary>
        private static string DefaultRemotingHost = System.Environment.MachineName;

        private static ComponentDeploymentSpec _deploymentSpec;
        /// <summary>
        /// The field stays null if the configuration manager returns null, so each later access
        /// retries the lookup and throws again until a spec is available.
        /// </summary>
        private static ComponentDeploymentSpec DeploymentSpec
        {
            get
            {
                if (_deploymentSpec == null)
                {
                    _deploymentSpec = ServiceManagement.ConfigurationManager.DeploymentSpec;
                    if (_deploymentSpec == null)
                    {
                        throw new ServiceManagementException(ErrorCode.ComponentInitializationError, "Deployment Spec is null");
                    }
                }
                return _deploymentSpec;
            }
        }

        private int _remotingPort;
        public int RemotingPort
        {
            get
            {
                // Zero or less means not loaded yet, so assigning zero or a negative number
                // through the setter makes the next read reload the port from the spec.
                if (_remotingPort <= 0)
                {
                    // A value that cannot be parsed is wrapped as InvalidConfigurationValue. A
                    // parsed value of zero or less is kept in the field, so every later read
                    // retries and throws again.
                    string strRemotingPort = DeploymentSpec.RemotingPort.ToString();
                    try { _remotingPort = int.Parse(strRemotingPort); }
                    catch (Exception e) { throw new ServiceManagementException(e, ErrorCode.InvalidConfigurationValue, "Remoting Port = " + strRemotingPort); }
                    if (_remotingPort <= 0)
                    {
                        throw new ServiceManagementException(ErrorCode.InvalidConfigurationValue, "Remoting Port = " + _remotingPort);
                    }
                }
                return _remotingPort;
            }
            set { _remotingPort = value; }
        }

        private string _remotingHost;
        public string RemotingHost
        {
            get
            {
                if (_remotingHost == null)
                {
                    _remotingHost = DeploymentSpec.RemotingHost;
                    if (ValueUtility.IsEmptyOrNullString(_remotingHost))
                    {
                        _remotingHost = DefaultRemotingHost;
                    }
                }
                return _remotingHost;
            }
            set
            {
                // Storing null rather than an empty string makes the next read fall back to the
                // spec and then to the machine name.
                if (ValueUtility.IsEmptyOrNullString(value))
                {
                    _remotingHost = null;
                }
                else
                {
                    _remotingHost = value;
                }
            }
        }

        private string _remotingRegistrationName;
        public string RemotingRegistrationName
        {
            get
            {
                // There is no setter, so once this name is resolved it stays fixed for the life of
                // the instance.
                if (_remotingRegistrationName == null)
                {
                    _remotingRegistrationName = DeploymentSpec.RemotingName;
                    if (ValueUtility.IsEmptyOrNullString(_remotingRegistrationName))
                    {
                        _remotingRegistrationName = DefaultRegistrationName;
                    }
                }
                return _remotingRegistrationName;
            }
        }

        private static string _channelTypeValue;
        /// <summary>
        /// Because the value is static, the first instance to read it fixes the channel type for
        /// all instances. Lowercasing lets a configured "TCP" match the checks below.
        /// </summary>
        public static string ChannelTypeValue
        {
            get
            {
                if (_channelTypeValue == null)
                {
                    _channelTypeValue = DeploymentSpec.RemotingChannel;
                    if (ValueUtility.IsEmptyOrNullString(_channelTypeValue))
                    {
                        _channelTypeValue = DefaultChannelTypeValue;
                    }
                    else
                    {
                        _channelTypeValue = _channelTypeValue.ToLower();
                    }
                }
                return _channelTypeValue;
            }
        }

        private IChannel _remotingServerChannel;
        public IChannel RemotingServerChannel
        {
            get
            {
                if (_remotingServerChannel == null)
                {
                    string channelName = null;
                    bool tcpChannel = true;

                    string channelType = ChannelTypeValue;
                    // These are prefix checks, so any value starting with "tcp" selects TCP. For
                    // example, TCP on port 9000 yields the channel name
                    // "TrackItServerTcpChannel-9000".
                    if (channelType.StartsWith(TCPChannelTypeValue))
                    {
                        channelName = string.Format("TrackItServerTcpChannel-{0}", RemotingPort);
                    }
                    else if (channelType.StartsWith(HTTPChannelTypeValue))
                    {
                        channelName = string.Format("TrackItServerHttpChannel-{0}", RemotingPort);
                        tcpChannel = false;
                    }
                    else
                    {
                        throw new ServiceManagementException(ErrorCode.InvalidConfigurationValue, channelType);
                    }

                    // Matching on the port-based name lets a second instance on the same port
                    // reuse the existing channel instead of registering a second channel with the
                    // same name.
                    bool alreadyRegistered = false;
                    IChannel[] arrChannels = ChannelServices.RegisteredChannels;
                    for (int i = 0; i < arrChannels.Length; i++)
                    {
                        if (arrChannels[i].ChannelName == channelName)
                        {
                            _remotingServerChannel = arrChannels[i];
                            alreadyRegistered = true;
                            break;
                        }
                    }

                    // The channel is still null only when no registered channel had the computed
                    // name.
                    if (_remotingServerChannel == null)
                    {
                        IDictionary props = new Hashtable();
                        props["name"] = channelName;
                        props["port"] = RemotingPort.ToString();
                        IDictionary sinkProvProps = new Hashtable();
                        //  typeFilterLevel 	Full enables remote activation (remote server-objects). High (the default) inhibits remote activation requests and lets .NET Remoting respond only to remote calls on server-activated singletons and previously issued remote object references.
                        sinkProvProps["typeFilterLevel"] = "Full";

                        // Both branches use the binary server formatter with the sink properties
                        // above.
                        if(tcpChannel)
                        {
                            _remotingServerChannel = new TcpChannel(props, null,
                                new BinaryServerFormatterSinkProvider(sinkProvProps, null));
                        }
                        else if (channelType.StartsWith(HTTPChannelTypeValue))
                        {
                            _remotingServerChannel = new HttpChannel(props, null,
                                new BinaryServerFormatterSinkProvider(sinkProvProps, null));
                        }
                    }

                    if (!alreadyRegistered)
                    {
                        // With CustomErrorsModes.Off, remoting returns full exception details to
                        // every caller. The mode is set before the channel is registered.
                        if (RemotingConfiguration.CustomErrorsMode != CustomErrorsModes.Off)
                            RemotingConfiguration.CustomErrorsMode = CustomErrorsModes.Off;
                        ChannelServices.RegisterChannel(_remotingServerChannel, false);
                    }
                }
                return _remotingServerChannel;
            }
            // Assigning a channel here neither registers the new channel nor unregisters the old
            // one.
            set { _remotingServerChannel = value; }
        }

        public string GetRemoteURI()
        {
            return string.Format("{0}://{1}:{2}/{3}", ChannelTypeValue, RemotingHost, RemotingPort, RemotingRegistrationName);
        }
        public string GetLocalURI()
        {
            // Unlike the remote URI, this always uses this machine's name and ignores the
            // configured host.
            return string.Format("{0}://{1}:{2}/{3}", ChannelTypeValue, System.Environment.MachineName, RemotingPort, RemotingRegistrationName);
        }
        public void Dispose()
        {
            // Only the cached reference is dropped and the channel stays registered, so the next
            // read of RemotingServerChannel finds it by name and reuses it.
            _remotingServerChannel = null;
        }
    }
}
