/*
 * Tracks a merge by watching a data folder. The constructor ensures the folder exists and records
 * an initial count of pending xml files along with the log file path. Each GetProgress call first
 * lets the base class update the state from the request files. It then recounts the xml files and
 * reports the name of a lck file as the one being merged. Stop drops a cancel marker into the data
 * folder instead of writing a cancel request.
 */
namespace TrackIt.Core.ServiceManagement.ServiceManagementImpl
{
    using System.IO;

    /// <summary>
    /// Represents a Merge request.
    /// </summary>
    internal class Merge:PlugInRequest
    {
        #region constants
        /// <summary>
        /// Matches files still waiting to be merged. The number of matches is the files-left
        /// figure.
        /// </summary>
        private const string MergeFilesExtension = "*.xml";
        /// <summary>
        /// Matches a file that is currently being merged. Only the first match is reported.
        /// </summary>
        private const string MergingFileExtension = "*.lck";
        private const string CancelMergeFile = "CancelMerge.maf";
        #endregion

        #region data

        /// <summary>
        /// Folder containing the data files
        /// </summary>
        private string _dataFolder;

        #endregion

        #region properties

        /// <summary>
        /// Gets or sets folder containing the data files
        /// </summary>
        private string DataFolder
        {
            get
            {
                return _dataFolder;
            }

            set
            {
                _dataFolder = value;
            }
        }

        public override PlugInRequestName RequestName
        {
            get { return PlugInRequestName.Merge; }
        }

        #endregion

        #region public methods

        internal Merge(int id, PlugInRequestMonitorConfiguration configuration)
            : base(null, id, configuration)
        {
            DataFolder = configuration.MergeDataFolder;

            // The folder is created up front so that counting files does not fail on a missing
            // directory.
            if (!Directory.Exists(DataFolder))
            {
                Directory.CreateDirectory(DataFolder);
            }
            
            //create Progress of the appropriate type
            this.Progress = new MergeRequestProgress();
            ((MergeRequestProgress)Progress).NumberOfFilesLeftToMerge = GetNumberOfFilesToMerge();
            ((MergeRequestProgress)Progress).LogFile = configuration.MergeLogFile;
        }

        public override void Stop()
        {
            string cancelFilePath = Path.Combine(DataFolder, CancelMergeFile);

            try
            {
                // Creates an empty marker file and closes it immediately, since only its presence
                // matters. If it cannot be created, a warning is logged and the merge keeps
                // running.
                using (File.Create(cancelFilePath))
                {
                }
            }
            catch (System.Exception e)
            {
                Utility.Common.Logging.Log.WarnForce(ServiceManagement.ServiceLoggingCategory, e, "Could not cancel the merge request. Merge process will continue.");
            }
        }

        public override RequestProgress GetProgress()
        {
            // The return value is ignored. The call is made to update RequestState and, for a
            // finished request, the completed details.
            base.GetProgress();
            //update Progress with fresh file count
            ((MergeRequestProgress)this.Progress).NumberOfFilesLeftToMerge = GetNumberOfFilesToMerge();
            //update Progress with merging file
            ((MergeRequestProgress)this.Progress).FileBeingMerged = GetFileBeingMerged();
            return this.Progress;
        }

        #endregion

        #region private methods
        private int GetNumberOfFilesToMerge()
        {
            DirectoryInfo directoryInfo = new DirectoryInfo(DataFolder);
            FileInfo[] files = directoryInfo.GetFiles(MergeFilesExtension);
            if (files != null)
            {
                return files.Length;
            }
            return 0;
        }

        private string GetFileBeingMerged()
        {
            DirectoryInfo directoryInfo = new DirectoryInfo(DataFolder);
            FileInfo[] files = directoryInfo.GetFiles(MergingFileExtension);
            if (files != null && files.Length > 0)
            {
                return files[0].Name;
            }
            else
            {
                // An empty name means no file is being merged at the moment.
                return "";
            }
        }
        #endregion
    }


}
