/*
 * Builds an Audit with an empty asset list. No queue entries are written, and the request file
 * holds the header plus an empty WS_NUM= line.
 */
namespace TrackIt.Core.ServiceManagement.ServiceManagementImpl
{
    using System.Collections.Generic;
    using System.IO;

    using TrackIt.Core.Credential;


    //subclass Audit becasue it uses a formatting we want to shadow
    internal class TestRequest : Audit
    {
        internal TestRequest(SecurityCredentials credentials, int id, PlugInRequestMonitorConfiguration configuration) : 
            base (credentials, new List<int>(), id, configuration)
        {
        }

        /// <summary>
        /// Deletes the request, in-progress and completed files for this request.
        /// </summary>
        internal void PurgeTestRequestFiles()
        {

            File.Delete(MonitorRequestRequestFile);
            File.Delete(MonitorRequestInProgressFile);
            File.Delete(MonitorRequestCompletedFile);
        }
    }
}
