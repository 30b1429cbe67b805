/*
 * Creates provider parameters from a command for SQL Server or OLE DB, and can set the database
 * type from a CLR type.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;

namespace PELDEBEX.ServerCluster.Database
{
    /// <summary>
    /// Class Parameter
    /// </summary>
    public class Parameter
    {
        #region Public Methods

        /// <summary>
        /// CreateParameter only builds the object and does not add it to cmd.Parameters, so the
        /// caller must add it.
        /// </summary>
        public static SqlParameter GetSqlParameter(SqlCommand cmd)
        {
            SqlParameter sqlParameter;

            sqlParameter = cmd.CreateParameter();

            return sqlParameter;
        }

        public static SqlParameter GetSqlParameter(SqlCommand cmd, Type type)
        {
            SqlParameter sqlParameter;

            sqlParameter = cmd.CreateParameter();

            // Only int, string and DateTime get an explicit type; any other type keeps the
            // provider default, which is inferred later from the assigned value.
            if (type == typeof(int))
                sqlParameter.SqlDbType = SqlDbType.Int;
            else if (type == typeof(string))
                sqlParameter.SqlDbType = SqlDbType.NVarChar;
            else if (type == typeof(DateTime))
                sqlParameter.SqlDbType = SqlDbType.DateTime;

            return sqlParameter;
        }

        public static OleDbParameter GetOleDbParameter(OleDbCommand cmd)
        {
            OleDbParameter oleDbParameter;

            oleDbParameter = cmd.CreateParameter();
            return oleDbParameter;
        }

        public static OleDbParameter GetOleDbParameter(Connection connection, OleDbCommand cmd, Type type)
        {
            OleDbParameter oleDbParameter;

            oleDbParameter = cmd.CreateParameter();

            // These are the same three cases as the SqlClient overload, mapped to OLE DB types:
            // string becomes VarWChar and DateTime becomes Date.
            if (type == typeof(int))            
                oleDbParameter.OleDbType = OleDbType.Integer;
            else if (type == typeof(string))
                oleDbParameter.OleDbType = OleDbType.VarWChar;
            else if (type == typeof(DateTime))
                oleDbParameter.OleDbType = OleDbType.Date;
            
            return oleDbParameter;
        }

        #endregion

    }
}
