/*
 * Bundles a result type, a Lucene query and search options, all set once in the constructor and
 * read-only afterwards.
 */
using Lucene.Net.Search;
using PELDEBEX.ServerCluster.Search;

namespace PELDEBEX.ServerCluster.Index {
    internal class SearchQuery {
        public SearchQuery(ResultType type, Query query, SearchOptions searchOptions) {
            Query = query;
            SearchOptions = searchOptions;
            Type = type;
        }

        public Query Query { get; private set; }
        public SearchOptions SearchOptions { get; private set; }

        public ResultType Type { get; private set; }
    }
}
