// Replacement for the maker's TrackIt.Utility.Encryption library: derives a component's password
// from its name with the framework's SHA-256.
using System;
using System.Security.Cryptography;
using System.Text;

namespace TrackIt.Utility.Encryption
{
    /// <summary>
    /// Password derivation for components.
    /// </summary>
    public static class ComponentEncryption
    {
        /// <summary>
        /// Base64 of the SHA-256 hash of the UTF-8 component name.
        /// </summary>
        public static string CreateComponentPassword(string componentName)
        {
            if (componentName == null)
            {
                throw new ArgumentNullException("componentName");
            }
            using (SHA256 sha = SHA256.Create())
            {
                return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(componentName)));
            }
        }
    }
}
