/*
 * Finds ids that are still stored in the on-disk Lucene index for a result type but are no longer
 * required, so callers can remove them. A subclass supplies the type and the required ids, and
 * LoadAllDeleteIds compares them with every live document in the index.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Lucene.Net.Documents;
using Lucene.Net.Index;
using Lucene.Net.Store;
using PELDEBEX.Library.CommonLibrary;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Database;
using PELDEBEX.ServerCluster.Entity;
using PELDEBEX.ServerCluster.Search;
using Directory = Lucene.Net.Store.Directory;

namespace PELDEBEX.ServerCluster.Index
{
    using Document = Lucene.Net.Documents.Document;
    public abstract class IndexDao : IIndexDao
    {
        /// <summary>
        /// Selects the index folder "Index/{Type}" and labels the timing scope.
        /// </summary>
        protected abstract ResultType Type { get; }

        public abstract IList<IndexInfo> LoadAll(DBIndexUpdateMethod indexUpdate);

        public virtual IList<Guid> LoadAllDeleteIds()
        {
            IList<Guid> deleteIds = new List<Guid>();

            IList<Guid> allRequireIndexIds;
            using (new MeasureExecutionTime(string.Format("GetAllRequireIndexIds({0})", Type)))
            {
                allRequireIndexIds = GetAllRequireIndexIds();
            }
            // Used as a set for constant-time lookups. Add throws ArgumentException if
            // GetAllRequireIndexIds returns the same id twice.
            IDictionary<Guid, Guid> dictAllIDs = new Dictionary<Guid, Guid>();
            foreach (Guid id in allRequireIndexIds)
            {
                dictAllIDs.Add(id, id);
            }

            //get all deleted id from index file, foreach document in index file.
            string indexPath = String.Format("Index/{0}", Type);
            // With no index folder, nothing is scanned and an empty list is returned.
            if (System.IO.Directory.Exists(indexPath))
            {
                // The path is relative, so it resolves against the process's current directory.
                // The reader is opened read-only.
                using (var fsDirectory = Lucene.Net.Store.FSDirectory.Open(new DirectoryInfo(indexPath)))
                using (var reader = IndexReader.Open(fsDirectory, true))
                {
                    // Document(i) is indexed by maxDoc, so deleted slots are skipped while scanning
                    // up to MaxDoc.
                    int docNumber = reader.MaxDoc();
                    for (int i = 0; i < docNumber; i++)
                    {
                        if (reader.IsDeleted(i))
                            continue;
                        Document doc = reader.Document(i);
                        // Guid.Parse throws if a document lacks the Id field or holds a malformed
                        // value.
                        var id = Guid.Parse(doc.Get(IndexField.Id));
                        // If the index holds A, B and C and A and C are required, the result is
                        // [B].
                        if (!dictAllIDs.ContainsKey(id))
                            deleteIds.Add(id);
                    }
                }
            }
            return deleteIds;
        }

        public abstract void UpdateIndexFields(Guid entityId);

        protected void Sleep()
        {
            Thread.Sleep(20);
        }

        /// <summary>
        /// With this default, every live id in the index is reported for deletion.
        /// </summary>
        protected virtual IList<Guid> GetAllRequireIndexIds()
        {
            return new List<Guid>();
        }
    }
}
