namespace PELDEBEX.ServerCluster.Index
{
    /// <summary>The names of the index fields that queries are built on, and the 4-argument form (stored).</summary>
    public partial class IndexField
    {
        public const string Id = "Id", Permission = "Permission", Relations = "Relations", Content = "Content";
        public const string Date = "Date", DateAdded = "DateAdded", DateModified = "DateModified";
        public const string StartTime = "StartTime", StartDate = "StartDate", ExpiryDate = "ExpiryDate";

        public IndexField(string name, object value, IndexFieldType indexFieldType, IndexType indexType)
            : this(name, value, indexFieldType, indexType, true)
        {
        }
    }
}
