/*
 * Defines the error codes of database failures and two exceptions. DatabaseException puts the
 * code's name in Message and keeps the code in ErrorCode. LargeQueryException carries only the
 * name of the file that holds an oversized result.
 */
using System;

namespace PELDEBEX.ServerCluster.CustomException
{
    public enum ErrorCode
    {
        Default,
        Unknown,
        UniqueKeyViolation,
        RowNotFoundOrChanged,
        RowNotFound,
        DeleteRowInaccessible,
        DuplicateName,
        InRowChangingEvent,
        InvalidDataConstraint,
        InvalidExpression,
        MissingPrimaryKey,
        ArgumentNull,
        ReadOnly,
        RowNotInTable,
        StrongTyping,
        TypedDataSetGenerator,
        VersionNotFound,
        SystemException,
        DatabaseConcurrentModification,
        DatabaseUpdateIdMismatch,
        ConcurrentUserError,
        OperationConflictWithConcurrentUser
    }

    [Serializable]
    public class DatabaseException : Exception
    {
        /// <summary>
        /// Message becomes the code's name, for example "RowNotFound".
        /// </summary>
        public DatabaseException(ErrorCode errorCode) : this(errorCode, null) { }

        public DatabaseException(ErrorCode errorCode, Exception innerException)
            : base(errorCode.ToString(), innerException)
        {
            ErrorCode = errorCode;
        }

        /// <summary>
        /// Lets this [Serializable] exception be rebuilt from serialized data.
        /// </summary>
        protected DatabaseException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context) { }

        public ErrorCode ErrorCode { get; private set; }
    }

    /// <summary>A query result too large to return directly; Message names the file that holds it.</summary>
    [Serializable]
    public class LargeQueryException : Exception
    {
        /// <summary>
        /// The file name travels as Message, so callers read it from there.
        /// </summary>
        public LargeQueryException(string resultFileName) : base(resultFileName) { }

        protected LargeQueryException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context) { }
    }
}
