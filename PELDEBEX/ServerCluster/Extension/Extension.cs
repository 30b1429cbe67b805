using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Database;

namespace PELDEBEX.ServerCluster.Extension
{
    /// <summary>The custom-field values of one contact, company or project: a row of its extension table
    /// (same CVid as the entity), one column per custom field, kept by column name in Extensions.</summary>
    [Serializable]
    public abstract class ObjectExtension : ObjectBase
    {
        private readonly Hashtable extensions = new Hashtable();

        /// <summary>The value of each custom field by name; null when it has none.</summary>
        public Hashtable Extensions { get { return extensions; } }
    }

    [Serializable] public class ContactExtension : ObjectExtension { }
    [Serializable] public class CompanyExtension : ObjectExtension { }
    [Serializable] public class ProjectExtension : ObjectExtension { }

    /// <summary>Loads the extension row of an entity from the table named like T.</summary>
    public class ExtensionDao<T> where T : ObjectExtension, new()
    {
        /// <summary>The columns of the table, read once (custom fields may be added later: see Reset).</summary>
        private IList<string> m_columns;

        internal void Reset() { m_columns = null; }

        /// <summary>Writes the row as given, added or overwritten, with the custom fields that this table has.</summary>
        public void Replicate(T extension)
        {
            using (Access access = Access.NewAccess("ExtensionDao"))
            {
                if (m_columns == null)
                {
                    access.Query(string.Format("SELECT * FROM [{0}] WHERE 1=0", typeof(T).Name));
                    using (IDataReader reader = access.Connection.ADOReader)
                        m_columns = Enumerable.Range(0, reader.FieldCount).Select(reader.GetName).ToList();
                }
                bool exists = Load(access, extension.Id) != null;
                Parameters parameters = new Parameters();
                parameters.Add("@CVid", extension.Id);
                parameters.Add("@CVversion", extension.Version);
                parameters.Add("@CVtimestamp", extension.Timestamp);
                parameters.Add("@CVisRemoved", extension.IsRemoved);
                List<string> names = new List<string> { "CVversion", "CVtimestamp", "CVisRemoved" };
                foreach (string column in m_columns.Where(c => extension.Extensions.ContainsKey(c)))
                {
                    names.Add(column);
                    parameters.Add("@" + column, extension.Extensions[column] ?? DBNull.Value);
                }
                access.ExecuteCommand(exists
                    ? string.Format("UPDATE [{0}] SET {1} WHERE CVid=@CVid", typeof(T).Name, string.Join(", ", names.Select(n => "[" + n + "]=@" + n)))
                    : string.Format("INSERT INTO [{0}] (CVid, {1}) VALUES (@CVid, {2})", typeof(T).Name,
                        string.Join(", ", names.Select(n => "[" + n + "]")), string.Join(", ", names.Select(n => "@" + n))), parameters);
            }
        }

        /// <summary>The extension of an entity, or null when it has none.</summary>
        public T Load(Guid id)
        {
            using (Access access = Access.NewAccess("ExtensionDao"))
                return Load(access, id);
        }

        public T Load(Access access, Guid id)
        {
            Parameters parameters = new Parameters();
            parameters.Add("@id", id);
            access.Query(string.Format("SELECT * FROM [{0}] WHERE CVid=@id", typeof(T).Name), parameters);
            using (IDataReader reader = access.Connection.ADOReader)
            {
                if (!reader.Read())
                    return null;
                T extension = new T();
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    object value = reader.IsDBNull(i) ? null : reader.GetValue(i);
                    switch (reader.GetName(i))
                    {
                        case "CVid": extension.Id = (Guid)value; break;
                        case "CVversion": extension.Version = Convert.ToInt32(value); break;
                        case "CVtimestamp": extension.Timestamp = Convert.ToDateTime(value); break;
                        case "CVisRemoved": extension.IsRemoved = Convert.ToBoolean(value); break;
                        default: extension.Extensions[reader.GetName(i)] = value; break;
                    }
                }
                return extension;
            }
        }
    }

    public static class ExtensionDaoFactory
    {
        public static readonly ExtensionDao<ContactExtension> ContactExtensionDao = new ExtensionDao<ContactExtension>();
        public static readonly ExtensionDao<CompanyExtension> CompanyExtensionDao = new ExtensionDao<CompanyExtension>();
        public static readonly ExtensionDao<ProjectExtension> ProjectExtensionDao = new ExtensionDao<ProjectExtension>();

        /// <summary>Makes the DAOs read their tables' columns again.</summary>
        public static void Reset()
        {
            ContactExtensionDao.Reset();
            CompanyExtensionDao.Reset();
            ProjectExtensionDao.Reset();
        }
    }
}
