using System;
using System.Collections.Generic;
using System.Reflection;
using System.Data;
using log4net;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.CustomException;
using PELDEBEX.Library.CommonLibrary;

namespace PELDEBEX.ServerCluster.Database
{
    /// <summary>
    /// This class holds static helpers only. Every query is cached per type or table name for the
    /// life of the process, and no cache entry is ever removed.
    /// </summary>
    public class DataBroker
    {
        /// <summary>
        /// Time provider.
        /// </summary>
        private static readonly PELDEBEX.Library.CommonLibrary.IDateTime dateTime = new PELDEBEX.Library.CommonLibrary.DateTimeProxy();

        /// <summary>
        /// Timeout for DB locks.
        /// </summary>
        private static readonly System.TimeSpan lockTimeout = new System.TimeSpan(0, 0, 60);

        /// <summary>
        /// Queries for retrieving sync headers.
        /// </summary>
        private static readonly IDictionary<string, string> syncHeaderQueries = new Dictionary<string, string>() { };

        /// <summary>
        /// Queries for returning one object back.
        /// </summary>
        private static readonly IDictionary<string, string> loadQueries = new Dictionary<string, string>() { };

        /// <summary>
        /// Queries for inserting regular items.
        /// </summary>
        private static readonly IDictionary<string, string> insertQueries = new Dictionary<string, string>() { };

        /// <summary>
        /// Queries for updating regular items.
        /// </summary>
        private static readonly IDictionary<string, string> updateQueries = new Dictionary<string, string>() { };

        /// <summary>
        /// Queries for updating deleted items.
        /// </summary>
        private static readonly IDictionary<string, string> deleteQueries = new Dictionary<string, string>() { };

        /// <summary>
        /// Queries for purging objects.
        /// </summary>
        private static readonly IDictionary<string, string> purgeQueries = new Dictionary<string, string>() { };

        /// <summary>
        /// Locks for queries.
        /// </summary>
        private static readonly object loadAllLock = new Dictionary<string, string>(); // LoadAllSync
        /// <summary>
        /// Each cache has its own lock, so building one kind of query never waits on another.
        /// Updates and deletes share one lock.
        /// </summary>
        private static readonly object loadLock = new object(); // Load
        private static readonly object insertLock = new object(); // Insert
        private static readonly object updateLock = new object(); // Update and delete
        private static readonly object purgeLock = new object(); // Purge

        /// <summary>
        /// Loads all items of a given type into an array.
        /// </summary>
        /// <typeparam name="T">The type of objects to load.</typeparam>
        /// <param name="access">Database access instance.</param>
        /// <returns>A new array of requested items.</returns>
        public static IList<T> LoadList<T>(Access access)
        {
            int total;
            return LoadList<T>(access, false, -1, -1, out total);
        }

        /// <summary>
        /// Loads all items of a given type into an array.
        /// </summary>
        /// <typeparam name="T">The type of objects to load.</typeparam>
        /// <param name="access">Database access instance.</param>
        /// <param name="restrictSize">True if query size should be restricted.</param>
        /// <param name="startIndex">The starting index to retrieve (0 based).</param>
        /// <param name="size">The size of the query.</param>
        /// <param name="total">The total size of the query.</param>
        /// <returns>A new array of requested items.</returns>
        public static IList<T> LoadList<T>(Access access, bool restrictSize, int startIndex, int size, out int total)
        {
            List<T> results = new List<T>();
            int total2 = 0;
            int size2 = 0;

            // Load all records and create new instances
            using (IDataReader reader = access.Connection.ADOReader)
            {
                while (reader.Read())
                {
                    // Paging skips the first startIndex rows, counting them in total, then takes
                    // at most size rows. For example, startIndex 10 and size 5 over 40 rows
                    // returns rows 10 to 14, and total is 40, because the rows past the page are
                    // counted too.
                    if (restrictSize && total2 < startIndex)
                    {
                        total2++;
                        continue;
                    }

                    // Rows past the page are only counted. With restrictSize false, every row is
                    // read and total equals the row count.
                    if (restrictSize && size2 >= size)
                    {
                        total2++;
                        continue;
                    }

                    // For primitive result types only the first column is used. A null or a
                    // missing column yields default(T), which is 0 for numbers, not the -1 used by
                    // the typed overload.
                    if (typeof(Guid) == typeof(T) || typeof(int) == typeof(T) || typeof(long) == typeof(T)
                        || typeof(string) == typeof(T) || typeof(DateTime) == typeof(T) ||
                        typeof(double) == typeof(T))
                    {
                        // native types
                        if (reader.FieldCount == 0 || reader[0] == DBNull.Value)
                            results.Add(default(T));
                        else
                            results.Add((T)reader[0]);
                    }
                    else
                    {
                        TypeInfo info = TypeInfoCollection.GetInfo(typeof(T).Name);
                        Type type = info.Type;

                        IList<FieldInfo> fields = Helper.GetFields(type);
                        // T needs a public parameterless constructor.
                        T obj = (T)Activator.CreateInstance(typeof(T));

                        // Load fields
                        foreach (FieldInfo field in fields)
                        {
                            // Only members that have a column mapping in the type info are loaded.
                            // Others keep whatever the constructor set.
                            FieldAttribute fa = info[field.Name];
                            if (fa == null)
                                continue;

                            // Null columns map to sentinel values: an empty Guid, -1 for int and
                            // long, DateTime.MinValue for dates, and null otherwise. Callers must
                            // test for these sentinels and not for zero.
                            if (reader[fa.ColumnName] == DBNull.Value)
                            {
                                // A non-nullable value type not listed here receives null, which
                                // reflection turns into that type's default value.
                                if (field.FieldType == typeof(Guid))
                                    field.SetValue(obj, Guid.Empty);
                                else if (field.FieldType == typeof(int))
                                    field.SetValue(obj, -1);
                                else if (field.FieldType == typeof(long))
                                    field.SetValue(obj, -1L);
                                else if (field.FieldType == typeof(string))
                                    field.SetValue(obj, null);
                                else if (field.FieldType == typeof(DateTime))
                                    field.SetValue(obj, DateTime.MinValue);
                                else
                                    field.SetValue(obj, null);

                                continue;
                            }

                            // Convert.ChangeType throws if the column type cannot be converted to
                            // the member type, for example a non-numeric string into an int.
                            field.SetValue(obj, Convert.ChangeType(reader[fa.ColumnName], field.FieldType));
                        }

                        // Load properties
                        IList<PropertyInfo> properties = Helper.GetProperties(type);
                        foreach (PropertyInfo property in properties)
                        {
                            FieldAttribute fa = info[property.Name];
                            if (fa == null)
                                continue;

                            if (reader[fa.ColumnName] == DBNull.Value)
                            {
                                if (property.PropertyType == typeof(Guid))
                                    property.SetValue(obj, Guid.Empty, null);
                                else if (property.PropertyType == typeof(int))
                                    property.SetValue(obj, -1, null);
                                else if (property.PropertyType == typeof(long))
                                    property.SetValue(obj, -1L, null);
                                else if (property.PropertyType == typeof(string))
                                    property.SetValue(obj, null, null);
                                else if (property.PropertyType == typeof(DateTime))
                                    property.SetValue(obj, DateTime.MinValue, null);
                                else
                                    property.SetValue(obj, null, null);

                                continue;
                            }

                            property.SetValue(obj, Convert.ChangeType(reader[fa.ColumnName], property.PropertyType), null);
                        }

                        results.Add(obj);
                    }

                    size2++;
                    total2++;
                }
            }

            total = total2;
            return results;
        }

        /// <summary>
        /// Loads all items of a given type into an array.
        /// </summary>
        /// <param name="access">Database access instance.</param>
        /// <param name="typeName">The type of objects to load.</param>
        /// <returns>A new array of requested items.</returns>
        public static IList<object> LoadList(Access access, string typeName)
        {
            int total;
            return LoadList(access, typeName, false, -1, -1, out total);
        }

        /// <summary>
        /// Loads all items of a given type into an array.
        /// </summary>
        /// <param name="access">Database access instance.</param>
        /// <param name="typeName">The type of objects to load.</param>
        /// <param name="restrictSize">True if query size should be restricted.</param>
        /// <param name="startIndex">The starting index to retrieve (0 based).</param>
        /// <param name="size">The size of the query.</param>
        /// <param name="total">The total size of the query.</param>
        /// <returns>A new array of requested items.</returns>
        public static IList<object> LoadList(Access access, string typeName,
            bool restrictSize, int startIndex, int size, out int total)
        {
            List<object> results = new List<object>();
            int total2 = 0;
            int size2 = 0;

            // Load all records and create new instances
            using (IDataReader reader = access.Connection.ADOReader)
            {
                while (reader.Read())
                {
                    if (restrictSize && total2 < startIndex)
                    {
                        total2++;
                        continue;
                    }

                    if (restrictSize && size2 >= size)
                    {
                        total2++;
                        continue;
                    }

                    // Primitive results are matched by CLR type name, such as "Int32" and not
                    // "int". Double has no branch here, so it falls into the mapped-type path,
                    // unlike in the generic overload.
                    if (typeof(Guid).Name == typeName)
                    {
                        if (reader.FieldCount == 0 || reader[0] == DBNull.Value)
                            results.Add(Guid.Empty);
                        else
                            results.Add((Guid)reader[0]);
                    }
                    else if (typeof(int).Name == typeName)
                    {
                        if (reader.FieldCount == 0 || reader[0] == DBNull.Value)
                            results.Add(-1);
                        else
                            results.Add((int)reader[0]);
                    }
                    else if (typeof(long).Name == typeName)
                    {
                        if (reader.FieldCount == 0 || reader[0] == DBNull.Value)
                            results.Add(-1L);
                        else
                            results.Add((long)reader[0]);
                    }
                    else if (typeof(string).Name == typeName)
                    {
                        if (reader.FieldCount == 0 || reader[0] == DBNull.Value)
                            results.Add(null);
                        else
                            results.Add(reader[0]);
                    }
                    else if (typeof(DateTime).Name == typeName)
                    {
                        if (reader.FieldCount == 0 || reader[0] == DBNull.Value)
                            results.Add(DateTime.MinValue);
                        else
                            results.Add((DateTime)reader[0]);
                    }
                    else
                    {
                        TypeInfo info = TypeInfoCollection.GetInfo(typeName);
                        Type type = info.Type;

                        IList<FieldInfo> fields = Helper.GetFields(type);
                        object obj = Activator.CreateInstance(type);

                        // Load fields
                        foreach (FieldInfo field in fields)
                        {
                            FieldAttribute fa = info[field.Name];
                            if (fa == null)
                                continue;

                            if (reader[fa.ColumnName] == DBNull.Value)
                            {
                                if (field.FieldType == typeof(Guid))
                                    field.SetValue(obj, Guid.Empty);
                                else if (field.FieldType == typeof(int))
                                    field.SetValue(obj, -1);
                                else if (field.FieldType == typeof(long))
                                    field.SetValue(obj, -1L);
                                else if (field.FieldType == typeof(string))
                                    field.SetValue(obj, null);
                                else if (field.FieldType == typeof(DateTime))
                                    field.SetValue(obj, DateTime.MinValue);
                                else
                                    field.SetValue(obj, null);

                                continue;
                            }

                            field.SetValue(obj, Convert.ChangeType(reader[fa.ColumnName], field.FieldType));
                        }

                        // Load properties
                        IList<PropertyInfo> properties = Helper.GetProperties(type);
                        foreach (PropertyInfo property in properties)
                        {
                            FieldAttribute fa = info[property.Name];
                            if (fa == null)
                                continue;

                            if (reader[fa.ColumnName] == DBNull.Value)
                            {
                                if (property.PropertyType == typeof(Guid))
                                    property.SetValue(obj, Guid.Empty, null);
                                else if (property.PropertyType == typeof(int))
                                    property.SetValue(obj, -1, null);
                                else if (property.PropertyType == typeof(long))
                                    property.SetValue(obj, -1L, null);
                                else if (property.PropertyType == typeof(string))
                                    property.SetValue(obj, null, null);
                                else if (property.PropertyType == typeof(DateTime))
                                    property.SetValue(obj, DateTime.MinValue, null);
                                else
                                    property.SetValue(obj, null, null);

                                continue;
                            }

                            property.SetValue(obj, Convert.ChangeType(reader[fa.ColumnName], property.PropertyType), null);
                        }

                        results.Add(obj);
                    }

                    size2++;
                    total2++;
                }
            }

            total = total2;
            // The array is returned through the IList interface, so callers cannot add to or
            // remove from it.
            return results.ToArray();
        }

        /// <summary>
        /// Loads a single type of object from a query.
        /// </summary>
        /// <typeparam name="T">The type to load.</typeparam>
        /// <param name="access">Database access instance.</param>
        /// <returns>A new object instance.</returns>
        public static T LoadListOne<T>(Access access)
        {
            IList<T> results = LoadList<T>(access);

            // An empty result gives default(T), which is null for classes. For value types it is
            // indistinguishable from a stored default.
            if (results == null || results.Count == 0)
                return default(T);

            return results[0];
        }

        /// <summary>
        /// Loads a single type of object from a query.
        /// </summary>
        /// <param name="access">Database access instance.</param>
        /// <param name="typeName">The type to load.</param>
        /// <returns>A new object instance.</returns>
        public static object LoadListOne(Access access, string typeName)
        {
            IList<object> results = LoadList(access, typeName);

            if (results == null || results.Count == 0)
                return null;

            return results[0];
        }

        /// <summary>
        /// Load the object by the identifier.
        /// </summary>
        /// <typeparam name="T">The type to load.</typeparam>
        /// <param name="access">Database access instance.</param>
        /// <param name="id">The identifier of the object.</param>
        /// <returns>The instance of object if possible.</returns>
        public static T Load<T>(Access access, Guid id)
        {
            string query;
            string name = typeof(T).Name;

            // Prepare query
            using (TimedLock.Lock(loadLock, lockTimeout))
            {
                if (!loadQueries.TryGetValue(name, out query))
                {
                    query = QueryBuilder.BuildLoadQuery(name);
                    // Load caches by the short type name, so two types with the same name in
                    // different namespaces share one query.
                    loadQueries.Add(name, query);
                }
            }

            // Prepare params
            Parameters ps = QueryBuilder.BuildLoadParams(id);

            // Query
            access.Query(query, ps, 30);
            // The reader left open by the query above is consumed here, so the query must be run
            // just before this call on the same access.
            return LoadListOne<T>(access);
        }

        /// <summary>
        /// Load the object by the identifier.
        /// </summary>
        /// <param name="access">Database access instance.</param>
        /// <param name="typeName">The type to load.</param>
        /// <param name="id">The identifier of the object.</param>
        /// <returns>The instance of object if possible.</returns>
        public static IObjectBase Load(Access access, string typeName, Guid id)
        {
            string query;

            // Prepare query
            using (TimedLock.Lock(loadLock, lockTimeout))
            {
                if (!loadQueries.TryGetValue(typeName, out query))
                {
                    query = QueryBuilder.BuildLoadQuery(typeName);
                    loadQueries.Add(typeName, query);
                }
            }

            // Prepare params
            Parameters ps = QueryBuilder.BuildLoadParams(id);

            // Query
            access.Query(query, ps, 30);
            return (IObjectBase)LoadListOne(access, typeName);
        }

        /// <summary>
        /// Inserts an object into the database.
        /// </summary>
        /// <typeparam name="T">The type of the object.</typeparam>
        /// <param name="obj">The object instance.</param>
        /// <param name="access">Database access instance.</param>
        /// <returns>The identifier.</returns>
        public static Guid Insert<T>(Access access, T obj)
            where T : class, IObjectBase
        {
            string type = typeof(T).Name;

            // Prepare object
            obj.Id = Guid.NewGuid();
            obj.Version = 1;
            // The time is trimmed, presumably so that the value read back compares equal in later
            // concurrency checks.
            obj.Timestamp = dateTime.UtcNowTrimed;
            obj.IsRemoved = false;

            // Prepare query
            string query;
            using (TimedLock.Lock(insertLock, lockTimeout))
            {
                if (!insertQueries.TryGetValue(type, out query))
                {
                    // The query is built from the runtime type but cached under the name of T. A
                    // subclass passed as its base type reuses the base query.
                    query = QueryBuilder.BuildInsertQuery(obj.GetType());
                    insertQueries.Add(type, query);
                }
            }

            // Prepare params
            Parameters ps = QueryBuilder.BuildInsertParams(obj);

            // Perform query
            access.Insert(query, ps);

            return obj.Id;
        }

        /// <summary>
        /// Replicate an object into the database.
        /// </summary>
        /// <typeparam name="T">The type of the object.</typeparam>
        /// <param name="obj">The object instance.</param>
        /// <param name="access">Database access instance.</param>
        public static void Replicate<T>(Access access, T obj)
            where T : class, IObjectBase
        {
            string type = typeof(T).Name;
            // A copy without the local check is applied as an update when the id already exists,
            // otherwise as an insert. Its version and timestamp are kept as given.
            T obj2 = Load<T>(access, obj.Id);

            if (obj2 != null)
            {
                // Prepare query
                string query;
                using (TimedLock.Lock(updateLock, lockTimeout))
                {
                    if (!updateQueries.TryGetValue(type, out query))
                    {
                        query = QueryBuilder.BuildUpdateQuery(obj.GetType());
                        updateQueries.Add(type, query);
                    }
                }

                // Prepare params
                Parameters ps = QueryBuilder.BuildUpdateParams(obj);

                // Perform query
                access.Update(query, ps);
            }
            else
            {
                // Prepare query
                string query;
                using (TimedLock.Lock(insertLock, lockTimeout))
                {
                    if (!insertQueries.TryGetValue(type, out query))
                    {
                        query = QueryBuilder.BuildInsertQuery(obj.GetType());
                        insertQueries.Add(type, query);
                    }
                }

                // Prepare params
                Parameters ps = QueryBuilder.BuildInsertParams(obj);

                // Perform query
                access.Insert(query, ps);
            }
        }

        /// <summary>
        /// Updates an object into the database. Makes a check for concurrent modifications.
        /// </summary>
        /// <typeparam name="T">The type of the item.</typeparam>
        /// <param name="access">Database access instance.</param>
        /// <param name="obj">The instance of the object.</param>
        public static void Update<T>(Access access, T obj)
            where T : class, IObjectBase
        {
            // Check for concurrent modifications
            T obj2 = Load<T>(access, obj.Id);

            // The stored row must match both the version and the timestamp the caller last saw.
            // Either one differing means another writer changed the row in between, and nothing is
            // written.
            if (!(obj2.Version == obj.Version && obj2.Timestamp == obj.Timestamp))
                throw new DatabaseException(ErrorCode.DatabaseConcurrentModification);

            // Prepare object
            obj.Version++;
            obj.Timestamp = dateTime.UtcNowTrimed;

            // Prepare query
            string type = obj.GetType().Name;
            string query;

            using (TimedLock.Lock(updateLock, lockTimeout))
            {
                if (!updateQueries.TryGetValue(type, out query))
                {
                    query = QueryBuilder.BuildUpdateQuery(obj.GetType());
                    updateQueries.Add(type, query);
                }
            }

            // Prepare params
            Parameters ps = QueryBuilder.BuildUpdateParams(obj);

            // Perform query
            access.Update(query, ps);
        }

        /// <summary>
        /// Deletes an object from the database. Makes a check for concurrent modification.
        /// </summary>
        /// <typeparam name="T">The type of the item.</typeparam>
        /// <param name="access">Database access instance.</param>
        /// <param name="obj">The instance of the object.</param>
        public static void Delete<T>(Access access, T obj)
            where T : class, IObjectBase
        {
            // Null check
            if (obj == null)
                return;

            // Check for concurrent modifications
            T obj2 = Load<T>(access, obj.Id);

            // An object that is missing or already removed needs no delete.
            if (obj2 == null || obj2.IsRemoved)
                return;

            // The same check applies to deletes. It runs only after a missing or already removed
            // row has returned quietly, so deleting twice is a no-op rather than a conflict.
            if (!(obj2.Version == obj.Version && obj2.Timestamp == obj.Timestamp))
                throw new DatabaseException(ErrorCode.DatabaseConcurrentModification);

            // Prepare object
            obj.Version = obj2.Version + 1;
            obj.Timestamp = dateTime.UtcNowTrimed;
            // Delete is a soft delete: the row stays, flagged as removed with a new version, so it
            // can still be replicated. Purge removes the row itself.
            obj.IsRemoved = true;

            // Prepare query
            string type = obj.GetType().Name;
            string query;

            using (TimedLock.Lock(updateLock, lockTimeout))
            {
                // Deletes use their own query cache but share the update lock.
                if (!deleteQueries.TryGetValue(type, out query))
                {
                    query = QueryBuilder.BuildDeleteQuery(obj.GetType());
                    deleteQueries.Add(type, query);
                }
            }

            // Prepare params
            Parameters ps = QueryBuilder.BuildDeleteParams(obj);

            // Perform query
            access.Update(query, ps);
        }

        /// <summary>
        /// Deletes an object from the database. Does not make concurrent modification check.
        /// </summary>
        /// <typeparam name="T">The type of the item.</typeparam>
        /// <param name="access">Database access instance.</param>
        /// <param name="id">The object identifier.</param>
        public static void Delete<T>(Access access, Guid id)
            where T : class, IObjectBase
        {
            // Load
            T obj = Load<T>(access, id);

            if (obj == null)
                return;

            // Prepare object
            obj.Version++;
            obj.Timestamp = dateTime.UtcNowTrimed;
            obj.IsRemoved = true;

            // Prepare query
            string type = typeof(T).Name;
            string query;

            using (TimedLock.Lock(updateLock, lockTimeout))
            {
                if (!deleteQueries.TryGetValue(type, out query))
                {
                    query = QueryBuilder.BuildDeleteQuery(typeof(T));
                    deleteQueries.Add(type, query);
                }
            }

            // Prepare params
            Parameters ps = QueryBuilder.BuildDeleteParams(obj);

            // Perform query
            access.Update(query, ps);
        }

        /// <summary>
        /// Permanently (and irreversibly) removes an object from the database.
        /// </summary>
        /// <param name="access">Database access instance.</param>
        /// <param name="obj">The object instance.</param>
        public static void Purge(Access access, IObjectBase obj)
        {
            // The runtime class name is used as the table key.
            Purge(access, obj.GetType().Name, obj.Id);
        }

        /// <summary>
        /// Permanently (and irreversibly) removes an object from the database.
        /// </summary>
        /// <param name="access">Database access instance.</param>
        /// <param name="typeName">The name of object type.</param>
        /// <param name="id">The object identifier.</param>
        public static void Purge(Access access, string typeName, Guid id)
        {
            // Prepare query
            string query;
            // A purge is permanent, with no version check and no load first. A missing id deletes
            // nothing.
            using (TimedLock.Lock(purgeLock, lockTimeout))
            {
                if (!purgeQueries.TryGetValue(typeName, out query))
                {
                    query = QueryBuilder.BuildPurgeQuery(typeName);
                    purgeQueries.Add(typeName, query);
                }
            }

            // Prepare params
            Parameters ps = QueryBuilder.BuildIdParams(id);

            // Perform query
            access.Delete(query, ps);
        }

        /// <summary>
        /// Loads all object headers of a given type into an array.
        /// </summary>
        /// <param name="access">Database access instance.</param>
        /// <param name="typeName">The type of objects to load.</param>
        /// <param name="from">Load headers from given date.</param>
        /// <returns>A new array of requested items.</returns>
        public static IList<ObjectSyncHeader> LoadAllSync(Access access, string typeName, DateTime from)
        {
            // Prepare query
            string query;
            // The wider 120 second timeout below allows for scanning a whole table for headers
            // changed since the given date.
            using (TimedLock.Lock(loadAllLock, lockTimeout))
            {
                if (!syncHeaderQueries.TryGetValue(typeName, out query))
                {
                    query = QueryBuilder.BuildLoadAllQuery(typeName);
                    syncHeaderQueries.Add(typeName, query);
                }
            }

            // Prepare params
            Parameters ps = QueryBuilder.BuildLoadAllParams(from);

            // Perform query
            access.Query(query, ps, 120);
            // Headers go through the generic mapped-type path, so ObjectSyncHeader must be
            // registered in the type info collection.
            return LoadList<ObjectSyncHeader>(access);
        }

        /// <summary>
        /// Loads an object from the database.
        /// </summary>
        /// <param name="access">Database access instance.</param>
        /// <param name="typeName">The word indicating type name, or table name.</param>
        /// <param name="id">The object identifier.</param>
        public static IObjectBase LoadSync(Access access, string typeName, Guid id)
        {
            return Load(access, typeName, id);
        }

        /// <summary>
        /// Inserts the given object for replication. Updates the object instead if it already exists.
        /// </summary>
        /// <param name="access">Database access instance.</param>
        /// <param name="tableName">The table name or type of the object.</param>
        /// <param name="obj">The object instance.</param>
        /// <returns>Identifier of the inserted object.</returns>
        public static Guid InsertSync(Access access, string tableName, IObjectBase obj)
        {
            IList<Guid> ids = InsertSync(access, tableName, new List<IObjectBase>() { obj });

            // A failure throws inside the list overload, so an empty id is returned only if
            // nothing was returned for the single object.
            if (ids == null || ids.Count == 0)
                return Guid.Empty;

            return ids[0];
        }

        /// <summary>
        /// Inserts a list of objects to database for replication.
        /// </summary>
        /// <param name="access">Database access instance.</param>
        /// <param name="tableName">The table name or object type.</param>
        /// <param name="list">The list of objects with full indications.</param>
        /// <returns>List of identifiers that were actually inserted.</returns>
        public static IList<Guid> InsertSync(Access access, string tableName, IList<IObjectBase> list)
        {
            // Empty check
            if (list.Count == 0)
                return new List<Guid>();

            // Prepare query
            string query;
            using (TimedLock.Lock(insertLock, lockTimeout))
            {
                // The replication caches are keyed by the table name passed in, while the typed
                // methods key by class name. They share entries only when the two names are equal.
                if (!insertQueries.TryGetValue(tableName, out query))
                {
                    // The query is built from the first object's type, so every object in the list
                    // must map to the same table.
                    query = QueryBuilder.BuildInsertQuery(list[0].GetType());
                    insertQueries.Add(tableName, query);
                }
            }

            // Process each object
            Exception error = null;
            List<Guid> list2 = new List<Guid>();
            // A failure on one object does not stop the rest. The returned ids cover only the
            // objects that were written, and if any object failed, the last exception is thrown
            // instead of the list.
            foreach (IObjectBase obj in list)
            {
                try
                {
                    // Check for existence
                    IObjectBase obj2 = Load(access, tableName, obj.Id);

                    // An object that already exists locally is overwritten without a version
                    // check. Replication treats the incoming copy as authoritative.
                    if (obj2 != null)
                    {
                        // Perform update instead
                        DataBroker.UpdateExisting(access, tableName, obj);
                        list2.Add(obj.Id);
                        continue;
                    }

                    // Prepare object
                    IIndexItem index = obj as IIndexItem;
                    if (index != null)
                        index.IndexUpdate = DBIndexUpdateMethod.Insert;

                    // Prepare params
                    Parameters ps = QueryBuilder.BuildInsertParams(obj);

                    // Perform query
                    access.Insert(query, ps);
                    list2.Add(obj.Id);
                }
                catch (Exception ex)
                {
                    error = ex;
                }
            }

            // Propagate error
            if (error != null)
                throw error;

            // Return actually inserted
            return list2;
        }

        /// <summary>
        /// Updates an object in database for replication.
        /// </summary>
        /// <param name="access">Database access instance.</param>
        /// <param name="tableName">The table name or type of object.</param>
        /// <param name="obj">The object instance.</param>
        /// <param name="oldHeader">The old sync header of the object.</param>
        public static void UpdateSync(Access access, string tableName, IObjectBase obj, ObjectSyncHeader oldHeader)
        {
            DataBroker.UpdateSync(access, tableName, new List<Tuple<IObjectBase, ObjectSyncHeader>>() { new Tuple<IObjectBase, ObjectSyncHeader>(obj, oldHeader) });
        }

        /// <summary>
        /// Updates a list of objects in database for replication.
        /// </summary>
        /// <param name="access">Database access instance.</param>
        /// <param name="tableName">The table name or type of object.</param>
        /// <param name="list">The list of objects and previous sync headers.</param>
        public static void UpdateSync(Access access, string tableName, IList<Tuple<IObjectBase, ObjectSyncHeader>> list)
        {
            // Empty check
            if (list.Count == 0)
                return;

            // Prepare query
            string query;
            using (TimedLock.Lock(updateLock, lockTimeout))
            {
                if (!updateQueries.TryGetValue(tableName, out query))
                {
                    query = QueryBuilder.BuildUpdateQuery(tableName);
                    updateQueries.Add(tableName, query);
                }
            }

            // Process each object
            Exception error = null;
            // Every item is attempted even after one fails. Only the last exception is rethrown,
            // once the loop has finished, so earlier items that succeeded stay written.
            foreach (var tt in list)
            {
                try
                {
                    // Prepare
                    IObjectBase obj = tt.Item1;
                    ObjectSyncHeader oldHeader = tt.Item2;

                    // The incoming object and the old header must refer to the same row. A
                    // mismatch is reported as its own error instead of a conflict.
                    if (obj.Id != oldHeader.Id)
                        throw new DatabaseException(ErrorCode.DatabaseUpdateIdMismatch);

                    // Check for existence
                    IObjectBase obj2 = Load(access, tableName, oldHeader.Id);

                    // Replicated updates are checked against the sender's old header, including
                    // the removed flag, rather than against the incoming object. The local row
                    // must be in exactly the state the sender changed from.
                    if (obj2.Version != oldHeader.Version || obj2.Timestamp != oldHeader.Timestamp || obj2.IsRemoved != oldHeader.IsRemoved)
                        throw new DatabaseException(ErrorCode.DatabaseConcurrentModification);

                    // Prepare object
                    IIndexItem index = obj as IIndexItem;
                    if (index != null)
                        index.IndexUpdate = DBIndexUpdateMethod.Update;

                    // Prepare params
                    Parameters ps = QueryBuilder.BuildUpdateParams(obj);

                    // Perform query
                    access.Update(query, ps);
                }
                catch (Exception ex)
                {
                    error = ex;
                }
            }

            // Throw error
            if (error != null)
                throw error;
        }

        /// <summary>
        /// Replication overwrite with no concurrency check, used when an inserted object already
        /// exists. It marks index items for an update.
        /// </summary>
        private static void UpdateExisting(Access access, string tableName, IObjectBase obj)
        {
            // Prepare query
            string query;
            using (TimedLock.Lock(updateLock, lockTimeout))
            {
                if (!updateQueries.TryGetValue(tableName, out query))
                {
                    query = QueryBuilder.BuildUpdateQuery(tableName);
                    updateQueries.Add(tableName, query);
                }
            }

            // Prepare object
            IIndexItem index = obj as IIndexItem;
            if (index != null)
                index.IndexUpdate = DBIndexUpdateMethod.Update;

            // Prepare params
            Parameters ps = QueryBuilder.BuildUpdateParams(obj);

            // Perform query
            access.Update(query, ps);
        }

        /// <summary>
        /// Deletes an object in database to match the sync header.
        /// </summary>
        /// <param name="access">Database access instance.</param>
        /// <param name="tableName">The table name or type of object.</param>
        /// <param name="newHeader">New object header.</param>
        /// <param name="oldHeader">The old object header.</param>
        public static void DeleteSync(Access access, string tableName, IObjectBase newHeader, IObjectBase oldHeader)
        {
            DataBroker.DeleteSync(access, tableName, new List<Tuple<IObjectBase, IObjectBase>>() { new Tuple<IObjectBase, IObjectBase>(newHeader, oldHeader) });
        }

        /// <summary>
        /// Deletes a list of objects in database to match sync headers.
        /// </summary>
        /// <param name="access">Database access instance.</param>
        /// <param name="tableName">The table name or type of object.</param>
        /// <param name="list">The list of new object headers and old object headers.</param>
        public static void DeleteSync(Access access, string tableName, IList<Tuple<IObjectBase, IObjectBase>> list)
        {
            // Empty check
            if (list.Count == 0)
                return;

            // Prepare query
            string query;
            using (TimedLock.Lock(updateLock, lockTimeout))
            {
                if (!updateQueries.TryGetValue(tableName, out query))
                {
                    query = QueryBuilder.BuildUpdateQuery(tableName);
                    updateQueries.Add(tableName, query);
                }
            }

            // Process each object
            Exception error = null;
            foreach (var tt in list)
            {
                try
                {
                    // Prepare
                    IObjectBase obj = tt.Item1;
                    IObjectBase oldHeader = tt.Item2;

                    if (obj.Id != oldHeader.Id)
                        throw new DatabaseException(ErrorCode.DatabaseUpdateIdMismatch);

                    // Check for existence
                    IObjectBase obj2 = Load(access, tableName, oldHeader.Id);

                    // The check is the same as for replicated updates. Only the header values of
                    // the incoming object are applied; the rest of the stored row is written back
                    // unchanged.
                    if (obj2.Version != oldHeader.Version || obj2.Timestamp != oldHeader.Timestamp || obj2.IsRemoved != oldHeader.IsRemoved)
                        throw new DatabaseException(ErrorCode.DatabaseConcurrentModification);

                    // Prepare object
                    obj2.Version = obj.Version;
                    obj2.Timestamp = obj.Timestamp;
                    obj2.IsRemoved = obj.IsRemoved;

                    IIndexItem index = obj2 as IIndexItem;
                    if (index != null)
                        index.IndexUpdate = DBIndexUpdateMethod.Delete;

                    // Prepare params
                    Parameters ps = QueryBuilder.BuildUpdateParams(obj2);

                    // Perform query
                    access.Update(query, ps);
                }
                catch (Exception ex)
                {
                    error = ex;
                }
            }

            // Throw error
            if (error != null)
                throw error;
        }
    }
}
