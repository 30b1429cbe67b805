/*
 * Runs a background loop that refreshes on-disk Lucene indexes, with one folder per result type
 * under a relative "Index" directory. Each pass gets the type's IIndexDao from the factory and
 * loads its merge-writer items and normal items. It removes stale documents by Id, writes fresh
 * documents, optimizes, and reports each item to the DAO through UpdateIndexFields. GetField
 * converts IndexField descriptions into Lucene fields using GetFieldStore and GetFieldIndex.
 * Whether an index is created or appended to depends on whether its segments.gen file exists.
 * Local app settings switch the loop on or off and set its sleep interval.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using Lucene.Net.Analysis.Standard;
using Lucene.Net.Documents;
using Lucene.Net.Index;
using Lucene.Net.Search;
using Lucene.Net.Store;
using Lucene.Net.Util;
using log4net;
using PELDEBEX.ServerCluster.Calendar;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Opportunity;
using PELDEBEX.ServerCluster.Search;
using PELDEBEX.ServerCluster.Server.Config;
using PELDEBEX.Library.CommonLibrary;
using Document = Lucene.Net.Documents.Document;
using Field = Lucene.Net.Documents.Field;

namespace PELDEBEX.ServerCluster.Index {
    using Document = Lucene.Net.Documents.Document;
    public class IndexBuilder {
        private static readonly ILog m_logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly IIndexDaoFactory m_indexDaoFactory;
        private readonly ILocalAppSettingsDao m_localAppSettingsDao;

        public IndexBuilder(IIndexDaoFactory indexDaoFactory, ILocalAppSettingsDao localAppSettingsDao) {
            m_indexDaoFactory = indexDaoFactory;
            m_localAppSettingsDao = localAppSettingsDao;
        }

        /// <summary>
        /// Opening a writer with create set to true starts a new empty index, replacing any index
        /// in the folder named after the EntityType value.
        /// </summary>
        public void CreateIndex(EntityType entityType) {
            IndexWriter idxWriter = OpenIndex(entityType.ToString(), true);
            idxWriter.Close();
        }

        /// <summary>
        /// The path is relative to the process working directory. MaxFieldLength.LIMITED caps how
        /// many terms of each field get indexed.
        /// </summary>
        private static IndexWriter OpenIndex(string entityType, bool create) {
            FSDirectory directory = FSDirectory.Open(new DirectoryInfo(string.Format("Index/{0}", entityType)));
            var analyzer = new StandardAnalyzer(Lucene.Net.Util.Version.LUCENE_29);
            return new IndexWriter(directory, analyzer, create, IndexWriter.MaxFieldLength.LIMITED);
        }

        /// <summary>
        /// If segments.gen is absent, the index is built from scratch. Exceptions are logged and
        /// swallowed. The one-second sleep always runs, so a full pass over the 23 types in
        /// ProcessIndex takes at least 23 seconds.
        /// </summary>
        public void Index(ResultType resultType) {
            try {
                IIndexDao indexDao = m_indexDaoFactory.GetIndexDao(resultType);
                Index(resultType.ToString(), indexDao, !File.Exists(string.Format("Index/{0}/segments.gen", resultType)));
            }
            catch ( Exception e ) {
                m_logger.Error(string.Format("Error on index {0}", resultType), e);
            }
            finally {
                Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// Merge-writer items are loaded first, and their old documents are removed before the
        /// normal items and delete ids are loaded. An exception from that first delete escapes to
        /// the public Index wrapper, and nothing is written in this pass.
        /// </summary>
        private void Index(string entityType, IIndexDao indexDao, bool create) {
            IList<IndexInfo> allIndexInfosUsingMergeWriter;
            using (
                new MeasureExecutionTime(string.Format("LoadAllIndex({0},{1})", entityType,
                    DBIndexUpdateMethod.MergeWriter))) {
                allIndexInfosUsingMergeWriter = indexDao.LoadAll(DBIndexUpdateMethod.MergeWriter);
            }
            DeleteIfExists(entityType, allIndexInfosUsingMergeWriter);
            IList<IndexInfo> allIndexInfosUsingNormal;
            using (
                new MeasureExecutionTime(string.Format("LoadAllIndex({0},{1})", entityType,
                    DBIndexUpdateMethod.Normal))) {
                allIndexInfosUsingNormal = indexDao.LoadAll(DBIndexUpdateMethod.Normal);
            }
            IList<Guid> allIndexDeleteIds = indexDao.LoadAllDeleteIds();
            IndexWriter idxWriter = null;
            // This flag makes sure that deleted ids are reported through UpdateIndexFields only
            // after their documents were actually removed.
            bool deletesApplied = false;
            try {
                DeleteIfExists(entityType, allIndexDeleteIds);
                deletesApplied = true;
                // create is true only when no index existed at the start. In that case
                // DeleteIfExists returned early, and the writer starts an empty index.
                idxWriter = OpenIndex(entityType, create);
                foreach ( IndexInfo indexInfo in allIndexInfosUsingNormal ) {
                    var document = new Document();
                    foreach ( IndexField indexField in indexInfo.Fields ) {
                        Fieldable field = GetField(indexField);
                        document.Add(field);
                    }
                    idxWriter.AddDocument(document);
                    // Each item is reported right after it is added. If a later item throws, the
                    // loop stops. The writer is still closed in finally, which commits the
                    // documents already added, and those match the items already reported.
                    indexDao.UpdateIndexFields(indexInfo.Id);
                }
                foreach ( IndexInfo indexInfo in allIndexInfosUsingMergeWriter ) {
                    var document = new Document();
                    foreach ( IndexField indexField in indexInfo.Fields ) {
                        Fieldable field = GetField(indexField);
                        document.Add(field);
                    }
                    idxWriter.AddDocument(document);
                    indexDao.UpdateIndexFields(indexInfo.Id);
                }
                // Merges the index into a single segment on every pass, so the cost grows with
                // index size.
                idxWriter.Optimize();
            }
            catch ( Exception e ) {
                m_logger.Error(string.Format("Error on index {0}", entityType), e);
            }
            finally {
                if ( idxWriter != null )
                    idxWriter.Close();
            }
            // Update delete
            if ( deletesApplied ) {
                foreach ( Guid deleteId in allIndexDeleteIds ) {
                    indexDao.UpdateIndexFields(deleteId);
                }
            }
        }

        /// <summary>
        /// Opens the reader with readOnly false so it can delete, and the deletions are committed
        /// when it closes. Matching works because GetValue writes the Id with Guid.ToString(), the
        /// same form used for this Term. indexInfo.Id throws if an item has no Id field.
        /// </summary>
        private static void DeleteIfExists(string entityType, IEnumerable<IndexInfo> indexInfos) {
            if ( !File.Exists(string.Format("Index/{0}/segments.gen", entityType)) ) return;
            IndexReader reader = null;
            try {
                FSDirectory directory = FSDirectory.Open(new DirectoryInfo(string.Format("Index/{0}", entityType)));
                reader = IndexReader.Open(directory, false);
                foreach ( IndexInfo indexInfo in indexInfos ) {
                    reader.DeleteDocuments(new Term("Id", indexInfo.Id.ToString()));
                }
            }
            finally {
                if ( reader != null )
                    reader.Close();
            }
        }

        /// <summary>
        /// Same as the overload above, but takes bare ids. It returns at once when no index exists.
        /// </summary>
        private static void DeleteIfExists(string entityType, IEnumerable<Guid> ids) {
            if ( !File.Exists(string.Format("Index/{0}/segments.gen", entityType)) ) return;
            IndexReader reader = null;
            try {
                FSDirectory directory = FSDirectory.Open(new DirectoryInfo(string.Format("Index/{0}", entityType)));
                reader = IndexReader.Open(directory, false);
                foreach ( Guid id in ids ) {
                    reader.DeleteDocuments(new Term("Id", id.ToString()));
                }
            }
            finally {
                if ( reader != null )
                    reader.Close();
            }
        }

        /// <summary>
        /// Any IndexType value not listed falls back to Field.Index.NO.
        /// </summary>
        private static Field.Index GetFieldIndex(IndexType indexType) {
            Field.Index fieldIndex;
            switch ( indexType ) {
                case IndexType.No:
                    fieldIndex = Field.Index.NO;
                    break;
                case IndexType.Analyzed:
                    fieldIndex = Field.Index.ANALYZED;
                    break;
                case IndexType.NotAnalyzed:
                    fieldIndex = Field.Index.NOT_ANALYZED;
                    break;
                default:
                    fieldIndex = Field.Index.NO;
                    break;
            }
            return fieldIndex;
        }

        private static Field.Store GetFieldStore(bool store) {
            return store ? Field.Store.YES : Field.Store.NO;
        }

        /// <summary>
        /// A null value becomes an empty string, so the field is still added rather than skipped.
        /// Date, Time and DateTime values must be DateTime, or the cast throws. They become
        /// fixed-width yyyyMMddHHmmssfff strings that sort in time order.
        /// </summary>
        private string GetValue(IndexFieldType indexFieldType, object value) {
            if ( value == null ) return string.Empty;
            string displayValue;
            switch ( indexFieldType ) {
                case IndexFieldType.Date:
                case IndexFieldType.Time:
                case IndexFieldType.DateTime:
                    displayValue = DateTools.DateToString((DateTime) value, DateTools.Resolution.MILLISECOND);
                    break;
                case IndexFieldType.String:
                    displayValue = value.ToString();
                    break;
                default:
                    displayValue = value.ToString();
                    break;
            }
            return displayValue;
        }

        /// <summary>
        /// notIndexAction is true whenever the index mode is not NO, and NumericField uses it to
        /// decide whether the value is indexed. For numeric types, Value must be boxed as exactly
        /// int, long, float or double, or the unboxing cast throws. Analyzed versus NotAnalyzed has
        /// no effect on numeric fields.
        /// </summary>
        private Fieldable GetField(IndexField indexField) {
            Fieldable field;
            Field.Store store = GetFieldStore(indexField.Store);
            Field.Index index = GetFieldIndex(indexField.IndexType);
            bool notIndexAction = !(index == Field.Index.NO);
            switch ( indexField.Type ) {
                case IndexFieldType.Int:
                    field = new NumericField(indexField.Name, store, notIndexAction)
                        .SetIntValue((int) indexField.Value);
                    break;
                case IndexFieldType.Long:
                    field = new NumericField(indexField.Name, store, notIndexAction)
                        .SetLongValue((long) indexField.Value);
                    break;
                case IndexFieldType.Float:
                    field = new NumericField(indexField.Name, store, notIndexAction)
                        .SetFloatValue((float) indexField.Value);
                    break;
                case IndexFieldType.Double:
                    field = new NumericField(indexField.Name, store, notIndexAction)
                        .SetDoubleValue((double) indexField.Value);
                    break;
                default:
                    string displayValue = GetValue(indexField.Type, indexField.Value);
                    field = new Field(indexField.Name, displayValue, store, index);
                    break;
            }
            return field;
        }

        /// <summary>
        /// The thread is a background thread, so it does not keep the process alive. Each call
        /// starts another such thread.
        /// </summary>
        public void Start() {
            var thread = new Thread(ProcessIndex) { 
                Name = "Process Index",
                IsBackground = true
            };
            thread.Start();
        }

        /// <summary>
        /// RunIndex and IndexSleepInterval are read on every iteration, so setting changes take
        /// effect without a restart. Index(ResultType) catches its own exceptions. The outer catch
        /// therefore only sees failures from the settings reads or from logging.
        /// </summary>
        private void ProcessIndex() {
            while (true) {
                try {
                    if (!m_localAppSettingsDao.RunIndex) {
                        Thread.Sleep(m_localAppSettingsDao.IndexSleepInterval);
                        continue;
                    }
                    m_logger.Debug("Starting index");
                    Index(ResultType.Category);
                    Index(ResultType.Contact);
                    Index(ResultType.Company);
                    Index(ResultType.Task);
                    Index(ResultType.Project);
                    Index(ResultType.Calendar);
                    Index(ResultType.Opportunity);
                    Index(ResultType.Quote);
                    Index(ResultType.Order);
                    Index(ResultType.Invoice);
                    Index(ResultType.ProductOrService);
                    Index(ResultType.Discount);
                    Index(ResultType.ContractPackage);
                    Index(ResultType.Contract);
                    Index(ResultType.Employee);
                    Index(ResultType.Email);
                    Index(ResultType.Note);
                    Index(ResultType.Recording);
                    Index(ResultType.Document);
                    Index(ResultType.Scan);
                    Index(ResultType.Phone);
                    Index(ResultType.Fax);
                    Index(ResultType.BulkEmail);
                    m_logger.Debug("Index end");
                }
                catch (Exception ex) {
                    m_logger.Error("Error on index", ex);
                }
                Thread.Sleep(m_localAppSettingsDao.IndexSleepInterval);
            }
        }
    }
}
