/*
 * Builds the SQL text and parameter sets that the generic data access runs for [Item] classes.
 * Each query takes its table and columns from TypeInfoCollection, looked up by class name. Each
 * Build…Params method names its parameters to match the placeholders of its queries: "@id" for
 * load and purge, "@from" for sync headers, and "@" plus the column name for insert, update and
 * delete. Because these names differ, each query must be paired with its own builder.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using PELDEBEX.ServerCluster.Common;

namespace PELDEBEX.ServerCluster.Database
{
    /// <summary>Builds the SQL and parameters of the generic load, insert, update, delete and purge of an [Item] class.</summary>
    public static class QueryBuilder
    {
        private const string IdColumn = "CVid";
        /// <summary>
        /// The header queries below require every table to have these four columns.
        /// </summary>
        private const string HeaderColumns = "CVid, CVversion, CVtimestamp, CVisRemoved";

        public static string BuildLoadQuery(string typeName)
        {
            return string.Format("SELECT * FROM [{0}] WHERE CVid=@id", TypeInfoCollection.GetInfo(typeName).TableName);
        }

        public static string BuildLoadAllQuery<T>()
        {
            return string.Format("SELECT * FROM [{0}]", TypeInfoCollection.GetInfo(typeof(T).Name).TableName);
        }

        /// <summary>The sync headers of the rows changed since @from.</summary>
        public static string BuildLoadAllQuery(string typeName)
        {
            // Uses >= so that a row stamped exactly at @from is included.
            // BuildLoadAllObjectBaseQuery uses a strict > on @timestamp instead, and no builder
            // here supplies @timestamp.
            return string.Format("SELECT {0} FROM [{1}] WHERE CVtimestamp>=@from", HeaderColumns, TypeInfoCollection.GetInfo(typeName).TableName);
        }

        /// <summary>The headers of the rows changed after @timestamp.</summary>
        public static string BuildLoadAllObjectBaseQuery<T>()
        {
            return string.Format("SELECT {0} FROM [{1}] WHERE CVtimestamp>@timestamp", HeaderColumns, TypeInfoCollection.GetInfo(typeof(T).Name).TableName);
        }

        public static string BuildInsertQuery(Type type)
        {
            TypeInfo info = TypeInfoCollection.GetInfo(type.Name);
            // Columns and placeholders are appended in the same loop, so they stay aligned in
            // TypeInfo.Members order. Example: members mapped to CVid and CVname give "INSERT INTO
            // [T] (CVid, CVname) VALUES (@CVid, @CVname)".
            StringBuilder columns = new StringBuilder(), values = new StringBuilder();
            foreach (MemberInfo member in info.Members)
            {
                string column = info[member.Name].ColumnName;
                columns.Append(columns.Length == 0 ? "" : ", ").Append(column);
                values.Append(values.Length == 0 ? "@" : ", @").Append(column);
            }
            return string.Format("INSERT INTO [{0}] ({1}) VALUES ({2})", info.TableName, columns, values);
        }

        public static string BuildUpdateQuery(Type type)
        {
            return BuildUpdateQuery(type.Name);
        }

        public static string BuildUpdateQuery(string typeName)
        {
            TypeInfo info = TypeInfoCollection.GetInfo(typeName);
            StringBuilder sets = new StringBuilder();
            foreach (MemberInfo member in info.Members)
            {
                string column = info[member.Name].ColumnName;
                // CVid stays out of SET but is still sent by BuildUpdateParams, where it feeds the
                // WHERE clause.
                if (column != IdColumn)
                    sets.Append(sets.Length == 0 ? "" : ", ").Append(column).Append("=@").Append(column);
            }
            return string.Format("UPDATE [{0}] SET {1} WHERE CVid=@CVid", info.TableName, sets);
        }

        /// <summary>A soft delete: only the header columns change.</summary>
        public static string BuildDeleteQuery(Type type)
        {
            // Writes whatever Version, Timestamp and IsRemoved the object holds, so the caller
            // sets them before building the params.
            return string.Format("UPDATE [{0}] SET CVversion=@CVversion, CVtimestamp=@CVtimestamp, CVisRemoved=@CVisRemoved WHERE CVid=@CVid",
                TypeInfoCollection.GetInfo(type.Name).TableName);
        }

        public static string BuildPurgeQuery(string typeName)
        {
            // Unlike BuildDeleteQuery, this removes the row itself.
            return string.Format("DELETE FROM [{0}] WHERE CVid=@id", TypeInfoCollection.GetInfo(typeName).TableName);
        }

        public static Parameters BuildLoadParams(Guid id)
        {
            // Produces the same "@id" parameter as BuildIdParams; both fit BuildLoadQuery and
            // BuildPurgeQuery.
            return BuildIdParams(id);
        }

        public static Parameters BuildIdParams(Guid id)
        {
            Parameters ps = new Parameters();
            ps.Add("@id", id);
            return ps;
        }

        public static Parameters BuildLoadAllParams(DateTime from)
        {
            Parameters ps = new Parameters();
            ps.Add("@from", from);
            return ps;
        }

        public static Parameters BuildInsertParams(IObjectBase obj)
        {
            return BuildColumnParams(obj);
        }

        public static Parameters BuildUpdateParams(IObjectBase obj)
        {
            return BuildColumnParams(obj);
        }

        public static Parameters BuildDeleteParams(IObjectBase obj)
        {
            Parameters ps = new Parameters();
            ps.Add("@CVid", obj.Id);
            ps.Add("@CVversion", obj.Version);
            ps.Add("@CVtimestamp", obj.Timestamp);
            ps.Add("@CVisRemoved", obj.IsRemoved);
            return ps;
        }

        /// <summary>Every stored member as @column; enums are stored by name.</summary>
        private static Parameters BuildColumnParams(IObjectBase obj)
        {
            // The lookup uses the object's runtime class name, so the members and columns are
            // those of the concrete class.
            TypeInfo info = TypeInfoCollection.GetInfo(obj.GetType().Name);
            Parameters ps = new Parameters();
            foreach (MemberInfo member in info.Members)
            {
                object value = info.GetValue(member, obj);
                ps.Add("@" + info[member.Name].ColumnName, value is Enum ? value.ToString() : value);
            }
            return ps;
        }
    }
}
