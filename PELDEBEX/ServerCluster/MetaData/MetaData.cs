using System;
using System.Collections.Generic;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Database;

namespace PELDEBEX.ServerCluster.MetaData
{
    /// <summary>The SQL type of a custom field; stored by name.</summary>
    public enum DataType { NVarChar, Text, NText, TinyInt, Int, BigInt, Float, Real, Money, Date, Time, DateTime, SmallDateTime,
        String, StringChoice, Char, Boolean, Int16, Int32, Int64, Single, Double, Decimal, Guid, TimeSpan, DateTimeLocal, DateTimeUtc, Custom }

    /// <summary>The definition of one custom field: its name (the extension column) and type.</summary>
    public interface IEntityMeta
    {
        string Name { get; }
        DataType DataType { get; }
        /// <summary>The label the detail windows show.</summary>
        string Description { get; }
        /// <summary>The choices of a StringChoice field, separated by ';'.</summary>
        string DataValues { get; }
        /// <summary>The longest text the column takes.</summary>
        int ColumnLength { get; }
    }

    [Serializable]
    public abstract class EntityMeta<T> : ObjectBase<T>, IEntityMeta where T : EntityMeta<T>
    {
        [Field("CVname")] private string name;
        [Field("CVdataType")] private string dataType = DataType.NVarChar.ToString();

        public string Name { get { return name; } set { name = value; } }
        public DataType DataType { get { return (DataType)Enum.Parse(typeof(DataType), dataType); } set { dataType = value.ToString(); } }
        [Field("CVdescription")] public string Description { get; set; }
        [Field("CVdataValues")] public string DataValues { get; set; }
        [Field("CVcolumnLength")] public int ColumnLength { get; set; }
    }

    [Serializable] [Item("ContactMeta")] public class ContactMeta : EntityMeta<ContactMeta> { }
    [Serializable] [Item("CompanyMeta")] public class CompanyMeta : EntityMeta<CompanyMeta> { }
    [Serializable] [Item("ProjectMeta")] public class ProjectMeta : EntityMeta<ProjectMeta> { }

    public interface IContactMetaDao { IList<ContactMeta> LoadAll(bool includeRemoved); }
    public interface ICompanyMetaDao { IList<CompanyMeta> LoadAll(bool includeRemoved); }
    public interface IProjectMetaDao { IList<ProjectMeta> LoadAll(bool includeRemoved); }

    /// <summary>Loads the custom field definitions from the table named like T.</summary>
    public class MetaDao<T> where T : EntityMeta<T>
    {
        public IList<T> LoadAll(bool includeRemoved)
        {
            using (Access access = Access.NewAccess("MetaDao"))
                return EntityDao<T>.LoadAll(access, string.Format("SELECT * FROM [{0}]{1}", typeof(T).Name, includeRemoved ? "" : " WHERE CVisRemoved=0"));
        }
    }

    public class ContactMetaDao : MetaDao<ContactMeta>, IContactMetaDao { }
    public class CompanyMetaDao : MetaDao<CompanyMeta>, ICompanyMetaDao { }
    public class ProjectMetaDao : MetaDao<ProjectMeta>, IProjectMetaDao { }
}
