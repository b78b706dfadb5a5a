// Replacement for the maker's TrackIt.Core.Configuration library: reads the one XML settings file
// (TrackIt.Settings.xml next to the program) and gives its sections and parameters to the callers.
// The Configuration service itself (ConfigurationServer) is a stand-in in its own file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;
using TrackIt.Framework.Component;
using TrackIt.Framework.ErrorHandling;

namespace TrackIt.Core.Configuration
{
    /// <summary>
    /// Entry point to the settings file: &lt;settings&gt; holds &lt;section name=...&gt; elements.
    /// </summary>
    public static class RampComponentConfiguration
    {
        /// <summary>
        /// Name of the settings file in the application base directory.
        /// </summary>
        public const string SettingsFileName = "TrackIt.Settings.xml";

        internal static readonly object SyncRoot = new object();
        private static XmlElement _root;

        /// <summary>
        /// Full path of the settings file.
        /// </summary>
        public static string SettingsFilePath
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, SettingsFileName); }
        }

        /// <summary>
        /// The top-level section "ComponentFramework".
        /// </summary>
        public static ConfigurationSection GetComponentFrameworkConfigurationSection()
        {
            return GetComponentConfiguration("ComponentFramework");
        }

        /// <summary>
        /// The top-level section with the given name.
        /// </summary>
        public static ConfigurationSection GetComponentConfiguration(string name)
        {
            lock (SyncRoot)
            {
                XmlElement section = ConfigurationSection.FindChild(Root, "section", name);
                if (section == null)
                {
                    throw new ConfigurationException(ErrorCode.InvalidConfigurationValue,
                        string.Format("No section '{0}' in {1}", name, SettingsFilePath));
                }
                return new ConfigurationSection(section);
            }
        }

        /// <summary>
        /// The &lt;settings&gt; element, loaded on first use. Call while holding SyncRoot.
        /// </summary>
        private static XmlElement Root
        {
            get
            {
                if (_root == null)
                {
                    try
                    {
                        XmlDocument document = new XmlDocument();
                        document.Load(SettingsFilePath);
                        _root = document.DocumentElement;
                    }
                    catch (Exception e)
                    {
                        throw new ConfigurationException(ErrorCode.InvalidConfigurationValue,
                            string.Format("Could not read settings file {0}: {1}", SettingsFilePath, e.Message));
                    }
                }
                return _root;
            }
        }
    }

    /// <summary>
    /// A &lt;section&gt; of the settings file: parameters and nested sections.
    /// </summary>
    public class ConfigurationSection
    {
        private readonly XmlElement _element;

        internal ConfigurationSection(XmlElement element)
        {
            _element = element;
        }

        public ConfigurationSection GetSubsection(string name)
        {
            lock (RampComponentConfiguration.SyncRoot)
            {
                XmlElement section = FindChild(_element, "section", name);
                if (section == null)
                {
                    throw new ConfigurationException(ErrorCode.InvalidConfigurationValue,
                        string.Format("No subsection '{0}' in section '{1}'", name, Name));
                }
                return new ConfigurationSection(section);
            }
        }

        /// <summary>
        /// The section's parameters by name, in document order.
        /// </summary>
        public ConfigurationParametersDictionary GetParameters()
        {
            ConfigurationParametersDictionary parameters = new ConfigurationParametersDictionary();
            lock (RampComponentConfiguration.SyncRoot)
            {
                foreach (XmlNode node in _element.ChildNodes)
                {
                    XmlElement child = node as XmlElement;
                    if (child != null && child.Name == "parameter" && !parameters.ContainsKey(child.GetAttribute("name")))
                    {
                        parameters.Add(child.GetAttribute("name"), new ConfigurationParameter(child));
                    }
                }
            }
            return parameters;
        }

        public ConfigurationParameter GetParameter(string name)
        {
            lock (RampComponentConfiguration.SyncRoot)
            {
                XmlElement parameter = FindChild(_element, "parameter", name);
                if (parameter == null)
                {
                    throw new ConfigurationException(ErrorCode.InvalidConfigurationValue,
                        string.Format("No parameter '{0}' in section '{1}'", name, Name));
                }
                return new ConfigurationParameter(parameter);
            }
        }

        /// <summary>
        /// Value of an attribute of a parameter; null when missing and not required.
        /// </summary>
        public string GetAttributeValue(string parameterName, string attributeName, bool required)
        {
            lock (RampComponentConfiguration.SyncRoot)
            {
                XmlElement parameter = FindChild(_element, "parameter", parameterName);
                XmlAttribute attribute = parameter == null ? null : parameter.GetAttributeNode(attributeName);
                if (attribute == null && required)
                {
                    throw new ConfigurationException(ErrorCode.InvalidConfigurationValue,
                        string.Format("No attribute '{0}' for parameter '{1}' in section '{2}'", attributeName, parameterName, Name));
                }
                return attribute == null ? null : attribute.Value;
            }
        }

        private string Name
        {
            get { return _element.GetAttribute("name"); }
        }

        internal static XmlElement FindChild(XmlElement parent, string elementName, string name)
        {
            foreach (XmlNode node in parent.ChildNodes)
            {
                XmlElement child = node as XmlElement;
                if (child != null && child.Name == elementName && child.GetAttribute("name") == name)
                {
                    return child;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// A &lt;parameter name=... value=... /&gt; element with any further attributes.
    /// </summary>
    public class ConfigurationParameter
    {
        private readonly XmlElement _element;

        internal ConfigurationParameter(XmlElement element)
        {
            _element = element;
        }

        public string Name
        {
            get { return _element.GetAttribute("name"); }
        }

        /// <summary>
        /// The "value" attribute, null if absent.
        /// </summary>
        public string Value
        {
            get
            {
                XmlAttribute attribute = GetAttribute("value");
                return attribute == null ? null : attribute.Value;
            }
        }

        /// <summary>
        /// The named attribute, null if absent.
        /// </summary>
        public XmlAttribute GetAttribute(string name)
        {
            lock (RampComponentConfiguration.SyncRoot)
            {
                return _element.GetAttributeNode(name);
            }
        }
    }

    /// <summary>
    /// Parameters of a section by name.
    /// </summary>
    public class ConfigurationParametersDictionary : Dictionary<string, ConfigurationParameter>
    {
    }

    /// <summary>
    /// A missing or invalid setting.
    /// </summary>
    [Serializable]
    public class ConfigurationException : BaseException
    {
        public ConfigurationException(ErrorCode errorCode, string message)
            : base(errorCode + ": " + message)
        {
        }

        protected ConfigurationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Where and how a component is deployed; filled from the settings by the component.
    /// </summary>
    public class ComponentDeploymentSpec
    {
        public ComponentInstanceType InstanceType { get; set; }

        public string ImplementationClass { get; set; }

        public string InterceptorClass { get; set; }

        public InstanceCreationStrategyType InstanceCreationStrategy { get; set; }

        public string RemotingChannel { get; set; }

        public string RemotingHost { get; set; }

        public int RemotingPort { get; set; }

        public string RemotingName { get; set; }
    }

    /// <summary>
    /// Gives the Configuration component.
    /// </summary>
    public static class ConfigurationFactory
    {
        public static Configuration GetInstance()
        {
            return new Configuration();
        }
    }

    /// <summary>
    /// The Configuration component: describes where the configuration comes from.
    /// </summary>
    public class Configuration : IDisposable
    {
        internal Configuration()
        {
        }

        /// <summary>
        /// Uri is the settings file (file:// URI).
        /// </summary>
        public InstanceInformation GetInstanceInformation()
        {
            return new InstanceInformation(
                "N/A",
                "Configuration",
                "Component",
                new Uri(RampComponentConfiguration.SettingsFilePath).AbsoluteUri,
                Environment.MachineName,
                "N/A",
                "N/A",
                typeof(Configuration).AssemblyQualifiedName,
                ComponentInstanceType.Local.ToString(),
                typeof(Configuration).Assembly.GetName().Version.ToString());
        }

        public void Dispose()
        {
        }
    }
}
