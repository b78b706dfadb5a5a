// Stand-in for the search server (TrackIt.Core.Search): it only keeps the indexing switch.
using System;
using TrackIt.Core.Credential;

namespace TrackIt.Core.Search
{
    /// <summary>
    /// Gives the Search component.
    /// </summary>
    public static class SearchFactory
    {
        public static Search GetInstance(SecurityCredentials credentials)
        {
            return new Search();
        }
    }

    /// <summary>
    /// Client of the search server.
    /// </summary>
    public class Search : IDisposable
    {
        private static volatile bool _isIndexingEnabled = true;

        internal Search()
        {
        }

        public void EnableIndexing(bool enable)
        {
            _isIndexingEnabled = enable;
        }

        public void Dispose()
        {
        }
    }
}
