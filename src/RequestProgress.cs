using System;

namespace TrackIt.Core.ServiceManagement
{
    /// <summary>
    /// State of a plug-in request, from its request file's stage.
    /// </summary>
    public enum RequestState
    {
        Pending,
        Running,
        Done,
        Stopping,
        Stopped,
        Completed,
        Closed
    }

    /// <summary>
    /// Kinds of plug-in request; the name is written into request files and their names.
    /// </summary>
    public enum PlugInRequestName
    {
        AssetDiscovery,
        AuditMerge,
        MailMonitor,
        Merge,
        Receive
    }

    /// <summary>
    /// Progress of a plug-in request, as its request files and the monitor's response report it.
    /// </summary>
    [Serializable]
    public class RequestProgress
    {
        public RequestState RequestState { get; set; }
        public string Description { get; set; }
        public ServiceManagementException Exception { get; set; }
        public int FilesMerged { get; set; }
        public int FilesFailed { get; set; }
        public int FilesSkipped { get; set; }
    }

    [Serializable]
    public class AuditRequestProgress : RequestProgress
    {
    }

    [Serializable]
    public class AssetDiscoveryRequestProgress : RequestProgress
    {
    }

    [Serializable]
    public class MergeRequestProgress : RequestProgress
    {
        public int NumberOfFilesLeftToMerge { get; set; }
        public string LogFile { get; set; }
        public string FileBeingMerged { get; set; }
    }
}
