// Stand-in for the sign-in server (TrackIt.Core.Security): a component that presents its name and
// the password derived from that name gets credentials for that name.
using System;
using TrackIt.Core.Credential;
using TrackIt.Utility.Common;
using TrackIt.Utility.Encryption;

namespace TrackIt.Core.Security
{
    /// <summary>
    /// Gives the Security component.
    /// </summary>
    public static class SecurityFactory
    {
        public static Security GetInstance()
        {
            return new Security();
        }
    }

    /// <summary>
    /// Signs components in.
    /// </summary>
    public class Security : IDisposable
    {
        internal Security()
        {
        }

        /// <summary>
        /// Credentials for the component; refuses a password that does not belong to the name.
        /// </summary>
        public SecurityCredentials Authenticate(ComponentName componentName)
        {
            ValueUtility.AssertNotNullObject("componentName", componentName);
            if (ValueUtility.IsEmptyOrNullString(componentName.Name)
                || componentName.Password != ComponentEncryption.CreateComponentPassword(componentName.Name))
            {
                throw new UnauthorizedAccessException("Sign-in refused for component: " + componentName.Name);
            }
            return new SecurityCredentials(componentName.Name);
        }

        public void Dispose()
        {
        }
    }
}
