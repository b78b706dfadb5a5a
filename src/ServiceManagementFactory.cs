using TrackIt.Core.Credential;
using TrackIt.Core.ServiceManagement.ServiceManagementImpl;
using TrackIt.Framework.Component;

namespace TrackIt.Core.ServiceManagement
{
    /// <summary>
    /// Gives callers the component: the Local wrapper where the deployment settings host it in this process,
    /// else the Remote wrapper bound to the configured host and port.
    /// </summary>
    public static class ServiceManagementFactory
    {
        public static ServiceManagement GetInstance(SecurityCredentials credentials)
        {
            ServiceManagement serviceManagement;
            if (ServiceManagement.ConfigurationManager.DeploymentSpec.InstanceType == ComponentInstanceType.Local)
            {
                serviceManagement = new ServiceManagementLocal();
            }
            else
            {
                serviceManagement = new ServiceManagementRemote();
            }
            serviceManagement.OnInit(credentials);
            return serviceManagement;
        }

        /// <summary>
        /// Describes the implementation: its class name from the settings and its assembly version.
        /// </summary>
        public static InstanceInformation GetInstanceInformation()
        {
            using (ServiceManagement serviceManagement = GetInstance(null))
            {
                return serviceManagement.GetInstanceInformation();
            }
        }
    }
}
