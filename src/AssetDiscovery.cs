/*
 * Models an asset discovery request that is created without credentials. It adds nothing to the
 * base request file, so Run writes only the shared monitor header.
 */
namespace TrackIt.Core.ServiceManagement.ServiceManagementImpl
{
    using TrackIt.Core.BOM.Inventory;
    using TrackIt.Core.Credential;
    using TrackIt.Utility.Common;
    using TrackIt.Utility.Common.Logging;

    /// <summary>
    /// Represents a Asset Discovery request.
    /// </summary>
    internal class AssetDiscovery : PlugInRequest
    {
        #region properties

        public override PlugInRequestName RequestName
        {
            get { return PlugInRequestName.AssetDiscovery; }
        }

        #endregion

        #region methods

        /// <summary>
        /// The base constructor's Pending progress is swapped for an AssetDiscoveryRequestProgress.
        /// </summary>
        internal AssetDiscovery(int id, PlugInRequestMonitorConfiguration configuration)
            : base(null, id, configuration)
        {
            //create Progress of the appropriate type
            this.Progress = new AssetDiscoveryRequestProgress();
        }

        #endregion
    }
}
