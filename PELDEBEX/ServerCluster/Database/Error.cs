/*
 * Logs a caught exception and turns it into a DatabaseException with a matching ErrorCode. Callers
 * get the shared instance through InstanceOf and pass the exception to Load, which never returns
 * normally because every path throws. Load looks up the exception's exact runtime type name in a
 * table of indices and throws the code for the index it finds. A SqlException is split further by
 * GetErrorCode according to its error number.
 */
using System;
using PELDEBEX.ServerCluster.CustomException;
using log4net;
using System.Data.SqlClient;
using System.Collections.Generic;
using MethodBase = System.Reflection.MethodBase;

namespace PELDEBEX.ServerCluster.Database
{
    public class Error
    {
        #region Fields

        /// <summary>
        /// One logger, named for the declaring type, shared by every call to Load.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// The instance InstanceOf hands out; it stays null until the first call.
        /// </summary>
        private static Error mInstance;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Error"/> class.
        /// </summary>
        internal Error()
        {
        }

        /// <summary>
        /// Returns the cached instance, creating it on the first call, so later calls get the same
        /// object.
        /// </summary>
        public static Error InstanceOf()
        {
            return (mInstance ?? (mInstance = new Error()));
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Loads the specified message.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="exception">The exception.</param>
        public void Load(string message, Exception exception)
        {
            // Logging comes first so the original exception is recorded even though every branch
            // below throws.
            Log.Error(message, exception);

            // This is the full type name, such as "System.ArgumentNullException". Matching is by
            // exact name, so a derived exception whose own name is not a key gets Unknown rather
            // than its base type's code.
            var exceptionType = exception.GetType().ToString();

            // The table is rebuilt on each call. Its keys are full type names, some from typeof
            // and others from the helper call, and its values are the case labels below. Keys must
            // be distinct, or the collection initializer throws while adding them.
            Dictionary<string, int> dict = new Dictionary<string,int>() { { typeof(SqlException).ToString(), 0 }, { typeof(System.Data.DBConcurrencyException).ToString(), 1 }, { typeof(System.Data.DataException).ToString(), 2 } ,
                { Utilities.DecodeBase64("UwB5AHMAdABlAG0ALgBEAGEAdABhAC4ARABlAGwAZQB0AGUAZABSAG8AdwBJAG4AYQBjAGMAZQBzAHMAaQBiAGwAZQBFAHgAYwBlAHAAdABpAG8AbgA="),3},
                { Utilities.DecodeBase64("UwB5AHMAdABlAG0ALgBEAGEAdABhAC4ARAB1AHAAbABpAGMAYQB0AGUATgBhAG0AZQBFAHgAYwBlAHAAdABpAG8AbgA="),4 },
                {Utilities.DecodeBase64("UwB5AHMAdABlAG0ALgBEAGEAdABhAC4ASQBuAFIAbwB3AEMAaABhAG4AZwBpAG4AZwBFAHYAZQBuAHQARQB4AGMAZQBwAHQAaQBvAG4A"),5},
                {Utilities.DecodeBase64("UwB5AHMAdABlAG0ALgBEAGEAdABhAC4ASQBuAHYAYQBsAGkAZABDAG8AbgBzAHQAcgBhAGkAbgB0AEUAeABjAGUAcAB0AGkAbwBuAA=="),6},
                {Utilities.DecodeBase64("UwB5AHMAdABlAG0ALgBEAGEAdABhAC4ASQBuAHYAYQBsAGkAZABFAHgAcAByAGUAcwBzAGkAbwBuAEUAeABjAGUAcAB0AGkAbwBuAA=="),7},
                {Utilities.DecodeBase64("UwB5AHMAdABlAG0ALgBEAGEAdABhAC4ATQBpAHMAcwBpAG4AZwBQAHIAaQBtAGEAcgB5AEsAZQB5AEUAeABjAGUAcAB0AGkAbwBuAA=="),8},
                {typeof(ArgumentNullException).ToString(),9 },
                {Utilities.DecodeBase64("UwB5AHMAdABlAG0ALgBEAGEAdABhAC4AUgBlAGEAZABPAG4AbAB5AEUAeABjAGUAcAB0AGkAbwBuAA=="),10 },
                {typeof(System.Data.RowNotInTableException).ToString(),11 },
                {Utilities.DecodeBase64("UwB5AHMAdABlAG0ALgBEAGEAdABhAC4AUwB0AHIAbwBuAGcAVAB5AHAAaQBuAGcARQB4AGMAZQBwAHQAaQBvAG4A"),12 },
                {Utilities.DecodeBase64("UwB5AHMAdABlAG0ALgBEAGEAdABhAC4AVAB5AHAAZQBkAEQAYQB0AGEAUwBlAHQARwBlAG4AZQByAGEAdABvAHIARQB4AGMAZQBwAHQAaQBvAG4A"),13 },
                {Utilities.DecodeBase64("UwB5AHMAdABlAG0ALgBEAGEAdABhAC4AVgBlAHIAcwBpAG8AbgBOAG8AdABGAG8AdQBuAGQARQB4AGMAZQBwAHQAaQBvAG4A"),14 },
                {typeof(SystemException).ToString(),15 }};
                int value = 10000;
            // A type name missing from the table goes to the else branch and throws Unknown.
            if (dict.TryGetValue(exceptionType, out value))
                switch (value)
                {
                    case 0:
                        // The cast holds because index 0 comes only from SqlException's exact
                        // name, so the runtime type is SqlException itself.
                        throw new DatabaseException(this.GetErrorCode((SqlException)exception), exception);
                    case 1:
                        throw new DatabaseException(ErrorCode.RowNotFoundOrChanged, exception);
                    case 2:
                        throw new DatabaseException(ErrorCode.RowNotFound, exception);
                    case 3:
                        throw new DatabaseException(ErrorCode.DeleteRowInaccessible, exception);
                    case 4:
                        throw new DatabaseException(ErrorCode.DuplicateName, exception);
                    case 5:
                        throw new DatabaseException(ErrorCode.InRowChangingEvent, exception);
                    case 6:
                        throw new DatabaseException(ErrorCode.InvalidDataConstraint, exception);
                    case 7:
                        throw new DatabaseException(ErrorCode.InvalidExpression, exception);
                    case 8:
                        throw new DatabaseException(ErrorCode.MissingPrimaryKey, exception);
                    case 9:
                        throw new DatabaseException(ErrorCode.ArgumentNull, exception);
                    case 10:
                        throw new DatabaseException(ErrorCode.ReadOnly, exception);
                    case 11:
                        throw new DatabaseException(ErrorCode.RowNotInTable, exception);
                    case 12:
                        throw new DatabaseException(ErrorCode.StrongTyping, exception);
                    case 13:
                        throw new DatabaseException(ErrorCode.TypedDataSetGenerator, exception);
                    case 14:
                        throw new DatabaseException(ErrorCode.VersionNotFound, exception);
                    case 15:
                        throw new DatabaseException(ErrorCode.SystemException, exception);
                    // Reached only if the table maps a name to an index that has no case here.
                    default:
                        throw new DatabaseException(ErrorCode.Unknown, exception);
                }
            else
                throw new DatabaseException(ErrorCode.Unknown, exception);
        }

        /// <summary>
        /// Sorts a SqlException by its Number, for the index 0 case of Load.
        /// </summary>
        public ErrorCode GetErrorCode(SqlException ex)
        {
            // 2627: a unique or primary key constraint; 2601: a unique index.
            if (ex.Number == 2627 || ex.Number == 2601)
                return ErrorCode.UniqueKeyViolation;
            // Any number other than those two yields Default.
            return ErrorCode.Default;
        }

        #endregion
    }
}
