// Stand-in for the licence server (TrackIt.Core.Licensing): there is none on these machines, so it
// always refuses. GetLicense() throws; no key, setting or class can obtain a License.
using System;
using TrackIt.Core.Credential;

namespace TrackIt.Core.Licensing
{
    /// <summary>
    /// Gives the Licensing component.
    /// </summary>
    public static class LicensingFactory
    {
        public static Licensing GetInstance(SecurityCredentials credentials)
        {
            return new Licensing();
        }
    }

    /// <summary>
    /// Client of the licence server; the stand-in server refuses every request.
    /// </summary>
    public class Licensing : IDisposable
    {
        internal Licensing()
        {
        }

        /// <summary>
        /// Always throws: the licence server refuses.
        /// </summary>
        public License GetLicense()
        {
            throw new InvalidOperationException("The licence server refused the request: no product licence is available.");
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Product licence. It can never be obtained from the stand-in; were one to exist it would
    /// count as expired and license nothing.
    /// </summary>
    public sealed class License
    {
        private License()
        {
        }

        public bool IsLicenseExpired()
        {
            return true;
        }

        public bool IsItemLicensed(string licenseKey)
        {
            return false;
        }
    }
}
