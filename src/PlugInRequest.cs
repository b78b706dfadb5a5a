namespace TrackIt.Core.ServiceManagement.ServiceManagementImpl
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Threading;

    using TrackIt.Core.BOM.Inventory;
    using TrackIt.Core.Credential;
    using TrackIt.Utility.Common;
    using TrackIt.Utility.Common.Logging;

    /// <summary>
    /// Generic Plug-in Request abstraction.
    /// </summary>
    internal abstract class PlugInRequest
    {
        // Keywords
        private const string Monitor = "[Monitor]";
        /// <summary>
        /// Each keyword is written on its own line of the request file after the [Monitor] header,
        /// in the order used by CreatePlugInRequestFile.
        /// </summary>
        private const string RequestString = "Request={0}";
        private const string ComputerNameString = "ComputerName={0}";
        private const string ObjectString = "Object={0}";
        private const string CancelString = "Cancel=1";

        // File extensions
        private const string MonitorRequestExtension = ".MAF";
        /// <summary>
        /// The three extensions mark the request's stage: the request file is first written with
        /// .MAF, and GetProgress infers state from which of the three files currently exists.
        /// </summary>
        private const string MonitorDoneExtension = ".MRF";
        private const string MonitorInProgressExtension = ".MIP";

        //keywords to watch for when reading
        private const string DescriptionString = "Description=";
        private const string ExceptionString = "Exception=";
        private const string MergedString = "Merged=";
        private const string FailedString = "Failed=";
        private const string SkippedString = "Skipped=";

        /// <summary>
        /// With 10 attempts and 500 ms between them, a reader waits up to about 5 seconds for the
        /// file to become readable before giving up.
        /// </summary>
        private const int CreateReaderRetryLimit = 10;
        private const int CreateReaderRetrySleepLength = 500;

        /// <summary>
        /// Writer to the PlugInRequest file.
        /// </summary>
        private StreamWriter _mafFileWriter = null;

        private string _computerName = "";

        /// <summary>
        /// Credentials to use for the request
        /// </summary>
        private SecurityCredentials _credentials;

        /// <summary>
        /// Progress of the current request
        /// </summary>
        private RequestProgress _progress;

        /// <summary>
        /// COM GUID of the COM object to invoke
        /// </summary>
        private Guid _comObjectGuid;

        /// <summary>
        /// Id of the Request
        /// </summary>
        private int _id;

        /// <summary>
        /// PlugInRequestMonitor runtime related configuration
        /// </summary>
        private PlugInRequestMonitorConfiguration _configuration;

        #region properties

        public abstract PlugInRequestName RequestName { get; }

        /// <summary>
        /// Gets or sets Credentials to use for the request
        /// </summary>
        protected SecurityCredentials Credentials
        {
            get { return this._credentials; }
            set { this._credentials = value; }
        }

        /// <summary>
        /// Gets the PlugInRequest file writer.
        /// Creates the writer, if necessary, and returns it.
        /// </summary>
        protected StreamWriter MafFileWriter
        {
            get
            {
                // The writer is created lazily, so reading this property creates or overwrites the
                // request file; callers close it and reset it to null so the next use starts a
                // fresh file.
                if (this._mafFileWriter == null)
                {
                    this._mafFileWriter = new StreamWriter(this.MonitorRequestRequestFile);
                    // With AutoFlush off, nothing reaches disk until Close, so the file is seen
                    // with its full content only after the writer is closed.
                    this._mafFileWriter.AutoFlush = false;
                }
                return this._mafFileWriter;
            }
            set { this._mafFileWriter = value; }
        }

        /// <summary>
        /// Gets or sets the state of the PlugInRequest.
        /// </summary>
        protected RequestState RequestState
        {
            get
            {
                return this._progress.RequestState;
            }

            set
            {
                this._progress.RequestState = value;
            }
        }

        /// <summary>
        /// Gets or sets Progress of the Request
        /// </summary>
        protected RequestProgress Progress
        {
            get { return this._progress; }
            set { this._progress = value; }
        }

        /// <summary>
        /// Gets or sets COM GUID of the COM object to invoke
        /// </summary>
        protected Guid ComObjectGuid
        {
            get { return this._comObjectGuid; }
            set { this._comObjectGuid = value; }
        }

        /// <summary>
        /// Gets Id of the Request
        /// </summary>
        public int Id
        {
            get { return this._id; }
            protected set { this._id = value; }
        }

        public string ComputerName
        {
            get
            {
                return this._computerName;
            }
            set
            {
                this._computerName = value;
            }
        }

        /// <summary>
        /// Gets PlugInRequestMonitor runtime related configuration
        /// </summary>
        protected PlugInRequestMonitorConfiguration Configuration
        {
            get { return this._configuration; }
            private set { this._configuration = value; }
        }

        /// <summary>
        /// Gets the MonitorRequestFile.
        /// </summary>
        public string MonitorRequestRequestFile
        {
            get
            {
                // The path comes out as folder\RequestName_Id.MAF, for example Merge_7.MAF, so two
                // requests share a file only if both name and Id match.
                return this.MonitorFolder + @"\" + this.RequestName + "_" + this.Id +
                       MonitorRequestExtension;
            }
        }

        /// <summary>
        /// Gets the MonitorRequestCompletedFile.
        /// </summary>
        public string MonitorRequestCompletedFile
        {
            get
            {
                // Replace swaps every occurrence of ".MAF", so a monitor folder whose path itself
                // contains ".MAF" would also be changed.
                return this.MonitorRequestRequestFile.Replace(MonitorRequestExtension, MonitorDoneExtension);
            }
        }
        /// <summary>
        /// Gets the MonitorRequestInProgressFile.
        /// </summary>
        public string MonitorRequestInProgressFile
        {
            get
            {
                return this.MonitorRequestRequestFile.Replace(MonitorRequestExtension, MonitorInProgressExtension);
            }
        }

        /// <summary>
        /// Gets the MonitorFolder.
        /// </summary>
        public string MonitorFolder
        {
            get { return this.Configuration.RequestsFolder; }
        }

        #endregion

        #region public methods

        public PlugInRequest(SecurityCredentials credentials, int id, PlugInRequestMonitorConfiguration configuration)
        {
            this.Credentials = credentials;
            this.Id = id;

            this.Configuration = configuration;

            // RequestName is abstract and is called here from the base constructor, so overrides
            // must not depend on fields that the subclass constructor sets.
            this.ComObjectGuid = configuration.GetGUIDForRequestName(this.RequestName);

            this._progress = new RequestProgress();
            this._progress.RequestState = RequestState.Pending;
        }

        /// <summary>
        /// Runs the plug-in request.
        /// </summary>
        public virtual void Run()
        {
            try
            {
                this.CreatePlugInRequestFile();
            }
            finally
            {
                // Reading MafFileWriter creates the writer when it is null, so this check is
                // always true; if request creation failed, the close can reopen the request file.
                if (this.MafFileWriter != null)
                {
                    this.MafFileWriter.Close();
                    this.MafFileWriter = null;
                }
            }
        }

        /// <summary>
        /// Gets the progress of the current plugInRequest.
        /// </summary>
        /// <returns>RequestProgress.</returns>
        public virtual RequestProgress GetProgress()
        {
            // Done and Stopped are final, so once reached, the files are no longer checked.
            if (this.RequestState == RequestState.Done || this.RequestState == RequestState.Stopped)
            {
                return this._progress;
            }
            else if(this.RequestState == RequestState.Stopping)
            {
                // While stopping, only the completed file ends the state; the request and
                // in-progress files are ignored.
                if (File.Exists(this.MonitorRequestCompletedFile))
                    this.RequestState = RequestState.Stopped;

                return this._progress;
            }
            else if (File.Exists(this.MonitorRequestRequestFile))
            {
                this.RequestState = RequestState.Pending;
                return this._progress;
            }
            else if (File.Exists(this.MonitorRequestInProgressFile))
            {
                this.RequestState = RequestState.Running;
                return this._progress;
            }
            else if (File.Exists(this.MonitorRequestCompletedFile))
            {
                this.RequestState = RequestState.Done;
                this.UpdateCompletedProgress();
                return this._progress;
            }
            else
            {
                // No file in any stage means the request was never written or its files were
                // removed, for example by StopProgressTracking.
                throw new ServiceManagementException(ServiceManagementErrorCode.ActionInUnknownState, this.Id, this.GetType());
            }
        }

        /// <summary>
        /// Stops the current PlugInRequest.
        /// </summary>
        public virtual void StopProgressTracking()
        {
            // Deleting the completed file means a later GetProgress in a non-final state finds no
            // file and throws.
            File.Delete(this.MonitorRequestCompletedFile);
        }

        /// <summary>
        /// Stops the current PlugInRequest completely.
        /// </summary>
        /// <remarks>If not currently running, itt will wait ResponseWaitMillis before throwing an exception.</remarks>
        public virtual void Stop()
        {
            // Call GetProgress at least twice before giving up
            this.GetProgress();

            // A pending request may not yet have been picked up by the monitor, so it is given one
            // wait of ResponseWaitMillis before the second check.
            if (this.RequestState == RequestState.Pending)
            {
                //wait before asking again
                SystemUtility.Sleep(this.Configuration.ResponseWaitMillis);
            }

            this.GetProgress();
            if (this.RequestState == RequestState.Pending)
            {
                throw new ServiceManagementException(ServiceManagementErrorCode.ActionNotInProgress, this.RequestName);
            }

            // The state is set before the cancel file is written, so GetProgress then waits only
            // for the completed file.
            this.RequestState = RequestState.Stopping;
            this.CreateMonitorStopRequestRequestFile();
        }


        #endregion

        #region protected methods

        /// <summary>
        /// This writes the same header as a normal request, followed by Cancel=1, to the same .MAF
        /// path, replacing any pending request file.
        /// </summary>
        protected void CreateMonitorStopRequestRequestFile()
        {
            try
            {
                this.CreatePlugInRequestFile();
                this.MafFileWriter.WriteLine(CancelString);
            }
            finally
            {
                if (this.MafFileWriter != null)
                {
                    this.MafFileWriter.Close();
                    this.MafFileWriter = null;
                }
            }
        }

        /// <summary>
        /// Creates the PlugInRequestFile.
        /// </summary>
        protected virtual void CreatePlugInRequestFile()
        {
            LoggingCategory category = this.Configuration.PlugInRequestMonitorServiceLoggingCategory;
            string format = "Creating request: {0} [{1}]";
            Log.Debug(
                category,
                format,
                this.RequestName,
                ComputerName);

            // The GUID is upper-cased so the Object line uses a single casing no matter how
            // Guid.ToString formats it.
            string requestHeader =
                       Monitor + Environment.NewLine +
                       string.Format(CultureInfo.InvariantCulture, RequestString, this.RequestName.ToString()) + Environment.NewLine +
                       string.Format(CultureInfo.InvariantCulture, ComputerNameString, ComputerName) + Environment.NewLine +
                       string.Format(CultureInfo.InvariantCulture, ObjectString, this.ComObjectGuid.ToString().ToUpper()) ;

            this.MafFileWriter.WriteLine(requestHeader);
        }

        /// <summary>
        /// Updates the Progress information according to the reported status.
        /// </summary>
        private void UpdateCompletedProgress()
        {
            // CreateReader may return null after all retries; the progress then keeps its Done
            // state without the details.
            using (StreamReader reader = CreateReader(MonitorRequestCompletedFile, this.Configuration))
            {
                string line;
                while (reader != null && (line = reader.ReadLine()) != null)
                {
                    // Matching uses Contains, but Remove strips from position 0, so the key must
                    // begin the line; a line matching several keys is handled by the first branch
                    // only.
                    if (line.Contains(DescriptionString))
                    {
                        Progress.Description = line.Remove(0, DescriptionString.Length);
                    }
                    else if (line.Contains(ExceptionString))
                    {
                        Progress.Exception = new ServiceManagementException(ServiceManagementErrorCode.PlugInException, line.Remove(0, ExceptionString.Length));
                    }
                    else if (line.Contains(MergedString))
                    {
                        try
                        {
                            // Counts are parsed as Int32, so values beyond int's range or
                            // non-numeric text fall back to 0 rather than failing the read.
                            Progress.FilesMerged = Convert.ToInt32(line.Remove(0, MergedString.Length));
                        }
                        catch
                        {
                            Progress.FilesMerged = 0;
                        }
                    }
                    else if (line.Contains(FailedString))
                    {
                        try
                        {
                            Progress.FilesFailed = Convert.ToInt32(line.Remove(0, FailedString.Length));
                        }
                        catch
                        {
                            Progress.FilesFailed = 0;
                        }
                    }
                    else if (line.Contains(SkippedString))
                    {
                        try
                        {
                            Progress.FilesSkipped = Convert.ToInt32(line.Remove(0, SkippedString.Length));
                        }
                        catch
                        {
                            Progress.FilesSkipped = 0;
                        }
                    }
                }
            }
        }

        #endregion

        #region private methods

        /// <summary>
        /// Creates a reader for the specified file.
        /// </summary>
        /// <remarks>If there is sharing violation exceptions, the call sleeps and retries up to the retry limit.</remarks>
        /// <param name="fileName">An absolute file name.</param>
        /// <returns>A <see cref="StreamReader">StreamReader</see> or null if it fails.</returns>
        private static StreamReader CreateReader(string fileName, PlugInRequestMonitorConfiguration monitorConfiguration)
        {
            int createReaderRetryCount = 0;
            StreamReader reader = null;

            // Only IOException, such as a sharing violation while the monitor is still writing, is
            // retried; other exceptions propagate at once.
            while (reader == null && createReaderRetryCount < CreateReaderRetryLimit)
            {
                try
                {
                    reader = new StreamReader(fileName);
                }
                catch (IOException e)
                {
                    Log.WarnForce(monitorConfiguration.PlugInRequestMonitorServiceLoggingCategory,
                        e, "Creating PlugInRequest reader for '{0}', attempt {1} of {2}. Will sleep for {3}",
                        fileName, (createReaderRetryCount + 1), CreateReaderRetryLimit, CreateReaderRetrySleepLength);
                    Thread.Sleep(CreateReaderRetrySleepLength);
                    ++createReaderRetryCount;
                }
            }
            if (reader == null)
            {
                Log.Error(monitorConfiguration.PlugInRequestMonitorServiceLoggingCategory, "Could not create PlugInRequest reader for '{0}'", fileName);
            }
            return reader;
        }

        #endregion

    }
}
