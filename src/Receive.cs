/*
 * Represents a mail monitor request whose state comes from the plug-in monitor's running flags
 * rather than from request files. GetProgress reports Running while the flag for this request's
 * COM GUID is set, and Done otherwise. Stop writes a cancel marker file into the requests folder
 * instead of a cancel request.
 */
namespace TrackIt.Core.ServiceManagement.ServiceManagementImpl
{
    using System;
    using System.Configuration;
    using System.IO;

    using TrackIt.Core.BOM.Inventory;
    using TrackIt.Core.Credential;
    using TrackIt.Utility.Common.Logging;

    /// <summary>
    /// Represents a Mail Monitor request
    /// </summary>
    internal class Receive : PlugInRequest
    {
        private const string CancelMailMonitorFile = "CancelMailMonitor.tmp";

        #region properties

        public override PlugInRequestName RequestName
        {
            get { return PlugInRequestName.MailMonitor; }
        }

        #endregion

        #region methods

        /// <summary>
        /// Initializes a new instance of the Receive class.
        /// </summary>
        internal Receive(SecurityCredentials credentials, int id, PlugInRequestMonitorConfiguration configuration)
            : base(credentials, id, configuration)
        {
            // The base progress is replaced with a fresh object. Its state is set on every
            // GetProgress call.
            this.Progress = new RequestProgress();
        }

        /// <summary>
        /// Stops the current MailMonitor.
        /// </summary>
        public override void Stop()
        {
            // The folder comes from the global service configuration, not from the configuration
            // passed to the constructor.
            string monitorRequestFolder = ServiceManagement.ConfigurationManager.PlugInRequestMonitorConfiguration.RequestsFolder;
            string cancelFile = Path.Combine(monitorRequestFolder, CancelMailMonitorFile);

            try
            {
                // The marker is created empty and closed at once. If this fails, only a warning is
                // logged and the mail monitor keeps running.
                FileStream cancelFileStream = File.Create(cancelFile);
                cancelFileStream.Close();
            }
            catch (Exception e)
            {
                Log.WarnForce(ServiceManagement.ServiceLoggingCategory, e, "Could not cancel the Mail Monitor request. Mail Monitor will continue.");
            }
        }

        /// <summary>
        /// Gets the progress of the current request
        /// </summary>
        /// <returns>RequestProgress</returns>
        public override RequestProgress GetProgress()
        {
            //look up running state from PlugInRequestMonitor.
            Guid comObjectGuid = ServiceManagement.ConfigurationManager.PlugInRequestMonitorConfiguration.GetGUIDForRequestName(this.RequestName);
            // No Pending or Stopped state is produced here. Any flag value other than running is
            // reported as Done.
            if (PlugInRequestMonitor.PlugInRunningStates[comObjectGuid])
            {
                this.Progress.RequestState = RequestState.Running;
            }
            else
            {
                this.Progress.RequestState = RequestState.Done;
            }
            return this.Progress;
        }
        #endregion
    }
}
