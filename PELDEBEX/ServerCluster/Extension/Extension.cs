using System;
using System.Collections;
using System.Data;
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
    }
}
