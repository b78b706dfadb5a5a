namespace TrackIt.Core.ServiceManagement.ServiceManagementImpl
{
    using System;
    using System.Collections.Generic;
    
    /// <summary>
    /// Dictionary of PlugInRequest objects.
    /// </summary>
    internal class PlugInRequestsDictionary : Dictionary<int, PlugInRequest>
    {
        #region methods

        /// <summary>
        /// Determines whether there is a request of the specified type currently running.
        /// </summary>
        /// <param name="requestType">The request type.</param>
        /// <returns>true if the request is running; false otherwise.</returns>
        internal bool IsRequestRunning(Type requestType)
        {
            //look for a request with the requested type and has a Running or Pending status
            foreach (KeyValuePair<int, PlugInRequest> kvp in this)
            {
                // Matching is on the exact type, so a TestRequest does not count as an Audit.
                if (requestType == kvp.Value.GetType())
                {
                    // GetProgress can throw for a request whose files are gone, which aborts the
                    // whole scan.
                    RequestProgress progress = kvp.Value.GetProgress();

                    if (progress.RequestState == RequestState.Running || progress.RequestState == RequestState.Pending )
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// An unknown id throws rather than returning false, so callers can tell a wrong type from
        /// a missing request.
        /// </summary>
        public bool IsRequestOfType(int requestId, Type requestType)
        {
            if (this.ContainsKey(requestId))
            {
                if (this[requestId].GetType() == requestType)
                {
                    return true;
                }
            }
            else
            {
                throw new ServiceManagementException(ServiceManagementErrorCode.ActionIdNotFound);
            }

            return false;
        }

        #endregion
    }
}
