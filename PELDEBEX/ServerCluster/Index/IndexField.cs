/*
 * Plain data holder for one field of an index entry: its name, an untyped value, the value's field
 * type, whether it is analyzed, and whether it is stored. The index DAOs create one per field and
 * add it to IndexInfo.Fields.
 */
using System;
using PELDEBEX.ServerCluster.Database;
using Lucene.Net.Documents;
using PELDEBEX.ServerCluster.Common;

namespace PELDEBEX.ServerCluster.Index
{
    public partial class IndexField
    {
        #region Property

        private string m_name;

        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        private object m_value;

        public object Value
        {
            get { return m_value; }
            set { m_value = value; }
        }

        private IndexType m_indexType;

        public IndexType IndexType
        {
            get { return m_indexType; }
            set { m_indexType = value; }
        }

        private bool m_store;

        public bool Store
        {
            get { return m_store; }
            set { m_store = value; }
        }

        private IndexFieldType m_indexFieldType;

        public IndexFieldType Type
        {
            get { return m_indexFieldType; }
            set { m_indexFieldType = value; }
        }

        #endregion Property

        #region Constructors

        /// <summary>
        /// Sets all five properties from the arguments; the value is kept as given, including null.
        /// </summary>
        public IndexField(string name, object value, IndexFieldType indexFieldType, IndexType indexType, bool store)
        {
            Name = name;
            Value = value;
            Type = indexFieldType;
            IndexType = indexType;
            Store = store;
        }

        #endregion Constructors
    }
}
