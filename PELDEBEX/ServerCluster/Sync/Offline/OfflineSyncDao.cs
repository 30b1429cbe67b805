/*
 * Reads the sync headers (id, version, timestamp, removed flag) of rows changed after a given
 * time. Three routes are used: a direct SQL query for extension tables, a per-user query found by
 * name on Queries, and DataBroker.LoadAllSync as the fallback. GetQueryString resolves a table to
 * its per-user query once and caches the result, including a miss, in a static map shared by every
 * caller.
 */
namespace PELDEBEX.ServerCluster.Sync.Offline
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Data;
    using System.Reflection;

    using PELDEBEX.ServerCluster.Common;
    using PELDEBEX.ServerCluster.Database;
    using PELDEBEX.ServerCluster.Sync;

    public class OfflineSyncDao
    {
        /// <summary>
        /// Keyed by table name. A null value records that Queries has no per-user field for that
        /// table, so later calls skip the reflection lookup and return null straight away.
        /// </summary>
        private static readonly IDictionary<string, string> m_queries = new ConcurrentDictionary<string, string>();

        public static IList<ObjectSyncHeader> LoadAll(Access access, string tablename, DateTime from)
        {
            if (Constants.ExtensionTables.Contains(tablename))
            {
                // The table name is written into the text and only the timestamp is a parameter.
                // The strict comparison leaves out rows whose timestamp equals from.
                const string query = @"SELECT CVid, CVversion, CVtimestamp, CVisRemoved FROM {0} WHERE CVtimestamp>@timestamp";
                var queryString = string.Format(query, tablename);
                var parameters = new Parameters();
                parameters.Add("@timestamp", from);
                return EntityDao.LoadAll<ObjectSyncHeader>(access, queryString, parameters, commandTimeout: 120);
            }

            return DataBroker.LoadAllSync(access, tablename, from);
        }

        public static IList<ObjectSyncHeader> LoadAll(Access access, string tablename, Guid userId, DateTime from)
        {
            var queryString = GetQueryString(tablename);
            // Tables with no per-user query fall back to the unfiltered load, so userId has no
            // effect on their result.
            if (string.IsNullOrEmpty(queryString))
                return DataBroker.LoadAllSync(access, tablename, from);

            var parameters = new Parameters();
            parameters.Add("@userId", userId);
            parameters.Add("@timestamp", from);

            return EntityDao.LoadAll<ObjectSyncHeader>(access, queryString, parameters, commandTimeout: 120);
        }

        public static string GetQueryString(string tablename)
        {
            // For a table named X the field sought is LoadAllXByUserId, while the cache below is
            // keyed by X itself.
            var newQueryListName = $"LoadAll{tablename}ByUserId";

            string queryString;
            var found = m_queries.TryGetValue(tablename, out queryString);
            if (found)
                return queryString;

            // GetField with no binding flags finds only public fields, and GetValue(null) then
            // reads that field as a static one.
            var fieldInfo = typeof(Queries).GetField(newQueryListName);
            if (fieldInfo != null)
            {
                queryString = (string)fieldInfo.GetValue(null);
                // Two threads missing the cache at once can both store the entry, and both store
                // the same value.
                m_queries[tablename] = queryString;
            }
            else
            {
                m_queries[tablename] = null;
            }

            return queryString;
        }
    }
}
