using System;
using System.Collections.Generic;
using Common.CommonLibrary;
using PELDEBEX.ServerCluster.Common;

namespace PELDEBEX.ServerCluster.Database
{
    public class EntityDao
    {
        #region Public Methods

        /// <summary>
        /// Loads a single entity.
        /// </summary>
        /// <param name="access">The resource.</param>
        /// <param name="command">The command.</param>
        /// <param name="param">The param.</param>
        /// <param name="commandTimeout">The command timeout</param>
        public static TReturn Load<TReturn>(Access access, string command, Parameters param = null, int commandTimeout = 30)
        {
            access.Query(command, param,commandTimeout);

            return DataBroker.LoadListOne<TReturn>(access);
        }

        /// <summary>
        /// Loads all entities.
        /// </summary>
        /// <param name="access">The resource.</param>
        /// <param name="command">The command.</param>
        /// <param name="param">The param.</param>
        /// <param name="commandTimeout">The command timeout</param>
        public static IList<TReturn> LoadAll<TReturn>(Access access, string command,Parameters param= null,int commandTimeout = 120)
        {
            access.Query(command, param, commandTimeout);

            return DataBroker.LoadList<TReturn>(access);
        }

        /// <summary>
        /// Loads all entities.
        /// </summary>
        /// <param name="access">The resource.</param>
        /// <param name="size">Max num of return Loading.</param>
        /// <param name="command">The command.</param>
        /// <param name="param">The param.</param>
        /// <param name="commandTimeout">The command timeout</param>
        public static IList<TReturn> LoadAll<TReturn>(Access access, int size, string command,Parameters param =null, int commandTimeout = 120)
        {
            access.Query(command, param, commandTimeout);
            int resultSize;
            return DataBroker.LoadList<TReturn>(access, true, 0, size, out resultSize);
        }

        /// <summary>
        /// query a list of Guid-represented objects by given ids
        /// </summary>
        /// <param name="queryTemplate">the base query with {0} formater, so the ids could be concatenated</param>
        public static IList<T> LoadAllByIds<T>(Access access, string queryTemplate, IList<Guid> ids,
                                                              Parameters parameters = null)
        {
            if (ids == null || ids.Count == 0)
                return new List<T>();

            // Using reference clone
            // In order to not change the original parameters
            if (parameters == null)
                parameters = new Parameters();

            var items = new List<T>();

            var idsBuilder = new System.Text.StringBuilder();

            var tempParameters = parameters.Clone();

            string query;
            IList<T> tempItems;
            int step = 2098 - parameters.Total;
            for (int i = 0; i < ids.Count; i++)
            {
                var paramName = string.Format(Const.QueryInPreParam, i % step);
                tempParameters.Add(paramName, ids[i]);
                idsBuilder.Append(paramName);
                idsBuilder.Append(Utilities.DecodeBase64("LAA="));
                if (i % step == step - 1)
                {
                    query = string.Format(queryTemplate, idsBuilder.ToString(0, idsBuilder.Length - 1));
                    tempItems = LoadAll<T>(access, query, tempParameters);
                    items.AddRange(tempItems);
                    tempParameters = parameters.Clone();
                    idsBuilder.Remove(0, idsBuilder.Length);
                }
            }
            if (tempParameters.Total > parameters.Total)
            {
                query = string.Format(queryTemplate, idsBuilder.ToString(0, idsBuilder.Length - 1));
                tempItems = LoadAll<T>(access, query, tempParameters);
                items.AddRange(tempItems);
            }

            return items;
        }

        #endregion
    }

    public class EntityDao<T> : EntityDao
        where T : class , IObjectBase
    {
        #region Public Methods

        /// <summary>
        /// Loads an entity.
        /// </summary>
        /// <param name="access">The access.</param>
        /// <param name="command">The command.</param>
        /// <param name="param">The param.</param>
        public static T Load(Access access, string command, Parameters param= null)
        {
            access.Query(command, param, 30);

            return DataBroker.LoadListOne<T>(access);
        }

        /// <summary>
        /// Loads all entities.
        /// </summary>
        /// <param name="access">The resource.</param>
        /// <param name="command">The command.</param>
        /// <param name="param">The param.</param>
        /// <param name="commandTimeout">The command timeout</param>
        public static IList<T> LoadAll(Access access, string command, Parameters param =null,int commandTimeout = 120)
        {
            access.Query(command,param, commandTimeout);

            return DataBroker.LoadList<T>(access);
        }

        /// <summary>
        /// Loads all entities.
        /// </summary>
        /// <param name="access">The resource.</param>
        /// <param name="size">Max num of return loadding.</param>
        /// <param name="command">The command.</param>
        /// <param name="param">The param.</param>
        /// <param name="commandTimeout">The command timeout</param>
        public static IList<T> LoadAll(Access access, int size, string command,Parameters param = null, int commandTimeout = 120)
        {
            access.Query(command,param, commandTimeout);
            int resultSize;
            return DataBroker.LoadList<T>(access, true, 0, size, out resultSize);
        }

        /// <summary>
        /// Loads the objects whose modified time later then the given timestamp
        /// </summary>
        public static IList<ObjectBase> LoadAllObjectBase(Access access, DateTime timestamp, int commandTimeout = 120)
        {
            string query = QueryBuilder.BuildLoadAllObjectBaseQuery<T>();
            Parameters param = new Parameters();
            param.Add("@timestamp", timestamp);
            return LoadAll<ObjectBase>(access, query, param, commandTimeout);
        }

        /// <summary>
        /// Loads all the entities.
        /// </summary>
        public static IList<T> LoadAll(Access access, int commandTimeout = 120)
        {
            string query = QueryBuilder.BuildLoadAllQuery<T>();
            return LoadAll(access, query, null, commandTimeout);
        }

        /// <summary>
        /// Read a specific entity.
        /// </summary>
        /// <param name="access">The access.</param>
        /// <param name="id">The id.</param>
        public static T Read(Access access, Guid id)
        {
            return DataBroker.Load<T>(access, id);
        }

        /// <summary>
        /// Inserts the specified entity.
        /// </summary>
        /// <param name="access">The access.</param>
        /// <param name="obj">The obj.</param>
        public static Guid Insert(Access access, T obj)
        {
            IIndexItem indexObj = obj as IIndexItem;
            if (indexObj != null)
                indexObj.IndexUpdate = DBIndexUpdateMethod.None;

            return DataBroker.Insert(access, obj);
        }

        /// <summary>
        /// Updates the specified entity.
        /// </summary>
        /// <param name="access">The access.</param>
        /// <param name="obj">The obj.</param>
        public static void Update(Access access, T obj)
        {
            IIndexItem indexObj = obj as IIndexItem;
            var isRemoved = indexObj == null || obj.IsRemoved;
            if (!isRemoved)
            {
                indexObj.IndexUpdate = DBIndexUpdateMethod.UpdateOrInsert;
            }
            DataBroker.Update(access, obj);
        }

        /// <summary>
        /// Deletes the specified entity.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="access">The access.</param>
        public static void Delete(Access access, Guid id)
        {
            DataBroker.Delete<T>(access, id);
        }

        /// <summary>
        /// Delete the specified entity
        /// </summary>
        /// <param name="access">The access.</param>
        /// <param name="obj">The obj.</param>
        public static void Delete(Access access, T obj)
        {
            DataBroker.Delete(access, obj);
        }

        /// <summary>
        /// purge the specified row from database
        /// </summary>
        /// <param name="access">The Access.</param>
        /// <param name="id">The ID.</param>
        public static void Purge(Access access, Guid id)
        {
            DataBroker.Purge(access, typeof(T).Name, id);
        }

        /// <summary>
        /// Replicates the specified entity.
        /// </summary>
        /// <param name="access">The access.</param>
        /// <param name="obj">The obj.</param>
        public static void Replicate(Access access, T obj)
        {
            DataBroker.Replicate(access, obj);
        }

        #endregion
    }
}
