/*
 * Defines the immutable record that the log stores: a key, whether it inserts or deletes, and the
 * value. Entries compare by value, so Key, Type and Obj must all match, and a null is equal only
 * to another null. The Equals(object) overrides also require the exact runtime type, so an entry
 * never equals one of a different generic shape through them. The == and != operators settle
 * reference identity and null on either side first, then forward to Equals. LogEntry<T> fixes the
 * key type to string and repeats the same comparison rules for its own type.
 */
using System;

namespace PELDEBEX.Library.LogList
{
    /// <summary>
    /// Required because LogList writes and reads entries with BinaryFormatter, which refuses types
    /// that lack this attribute.
    /// </summary>
    [Serializable]
    public class LogEntry<TKey, TValue> : IEquatable<LogEntry<TKey, TValue>>
    {
        private readonly TKey m_key;

        private readonly TValue m_obj;

        private readonly LogType m_type;
        /// <summary>
        /// The fields are readonly and set only here, so an entry cannot change after it is written
        /// to the log or held in a replay dictionary.
        /// </summary>
        public LogEntry(TKey key, LogType type, TValue obj)
        {
            m_key = key;
            m_type = type;
            m_obj = obj;
        }

        public TKey Key
        {
            get
            {
                return m_key;
            }
        }

        public LogType Type
        {
            get
            {
                return m_type;
            }
        }

        public TValue Obj
        {
            get
            {
                return m_obj;
            }
        }

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <returns>
        /// true if the current object is equal to the <paramref name="other" /> parameter; otherwise, false.
        /// </returns>
        /// <param name="other">An object to compare with this object.</param>
        public bool Equals(LogEntry<TKey, TValue> other)
        {
            if (ReferenceEquals(other, this))
                return true;

            if (other == null)
                return false;

            // Key and Obj go through IsObjectEqual so that a null on either side does not throw,
            // while Type is an enum and is compared directly.
            return IsObjectEqual(Key, other.Key) && Type.Equals(other.Type) && IsObjectEqual(Obj, other.Obj);

        }

        /// <summary>
        /// Determines whether the specified <see cref="T:System.Object" /> is equal to the current <see cref="T:System.Object" />.
        /// </summary>
        /// <returns>
        /// true if the specified object  is equal to the current object; otherwise, false.
        /// </returns>
        /// <param name="obj">The <see cref="T:System.Object" /> to compare with the current <see cref="T:System.Object" />. </param><filterpriority>2</filterpriority>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(obj, this))
                return true;

            if (obj == null)
                return false;
            // This is an exact type check, so a LogEntry<T> passed to a base-typed entry is
            // rejected here even when its fields match, because GetType differs.
            if (obj.GetType() != this.GetType())
                return false;

            var to = (LogEntry<TKey, TValue>)obj;
            return Equals(to);
        }

        /// <summary>
        /// Serves as a hash function for a particular type. 
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object" />.
        /// </returns>
        /// <filterpriority>2</filterpriority>
        public override int GetHashCode()
        {
            return GetObjectHashCode(Key) ^ Type.GetHashCode() ^ GetObjectHashCode(Key);
        }

        /// <summary>
        /// Reference identity covers the case where both sides are null, and a single null returns
        /// false before Equals could dereference it.
        /// </summary>
        public static bool operator ==(LogEntry<TKey, TValue> obj1, LogEntry<TKey, TValue> obj2)
        {
            if (ReferenceEquals(obj1, obj2))
                return true;

            if (ReferenceEquals(obj1, null) || ReferenceEquals(obj2, null))
                return false;

            return obj1.Equals(obj2);
        }

        public static bool operator !=(LogEntry<TKey, TValue> obj1, LogEntry<TKey, TValue> obj2)
        {
            return !(obj1 == obj2);
        }

        /// <summary>
        /// This mixed overload lets an entry be compared with any object and routes to
        /// Equals(object), so it is true only for an object of the identical runtime type with
        /// equal fields.
        /// </summary>
        public static bool operator ==(LogEntry<TKey, TValue> obj1, object obj2)
        {
            if (ReferenceEquals(obj1, obj2))
                return true;

            if (ReferenceEquals(obj1, null) || ReferenceEquals(obj2, null))
                return false;

            return obj1.Equals(obj2);
        }

        public static bool operator !=(LogEntry<TKey, TValue> obj1, object obj2)
        {
            return !(obj1 == obj2);
        }

        /// <summary>
        /// This mirrors the overload above with the operands swapped, so Equals is called on obj2,
        /// the side known to be an entry.
        /// </summary>
        public static bool operator ==(object obj1, LogEntry<TKey, TValue> obj2)
        {
            if (ReferenceEquals(obj1, obj2))
                return true;

            if (ReferenceEquals(obj1, null) || ReferenceEquals(obj2, null))
                return false;

            return obj2.Equals(obj1);
        }

        public static bool operator !=(object obj1, LogEntry<TKey, TValue> obj2)
        {
            return !(obj1 == obj2);
        }

        /// <summary>
        /// For a value-type T, ReferenceEquals boxes each side separately and returns false, so
        /// value types always fall through to Equals, while two null references count as equal.
        /// </summary>
        private static bool IsObjectEqual<T>(T obj1, T obj2)
        {
            if (ReferenceEquals(obj1, obj2))
                return true;

            if (ReferenceEquals(obj1, null) || ReferenceEquals(obj2, null))
                return false;

            return obj1.Equals(obj2);
        }

        /// <summary>
        /// Null maps to 0, so a null key or value can still be hashed without throwing.
        /// </summary>
        private static int GetObjectHashCode(object obj)
        {
            return obj == null ? 0 : obj.GetHashCode();
        }

    }

    /// <summary>
    /// String-keyed form that LogList&lt;T&gt; uses, with its own copies of the comparison helpers
    /// because the base ones are private.
    /// </summary>
    [Serializable]
    public class LogEntry<T> : LogEntry<string, T>, IEquatable<LogEntry<T>>
    {
        public LogEntry(string key, LogType type, T obj)
            : base(key, type, obj)
        {
        }

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <returns>
        /// true if the current object is equal to the <paramref name="other" /> parameter; otherwise, false.
        /// </returns>
        /// <param name="other">An object to compare with this object.</param>
        public bool Equals(LogEntry<T> other)
        {
            if (ReferenceEquals(other, this))
                return true;

            if (other == null)
                return false;

            // Same rule as the base class: Key, Type and Obj must all match, with nulls handled by
            // IsObjectEqual.
            return IsObjectEqual(Key, other.Key) && Type.Equals(other.Type) && IsObjectEqual(Obj, other.Obj);

        }

        private static bool IsObjectEqual<TEqual>(TEqual obj1, TEqual obj2)
        {
            if (ReferenceEquals(obj1, obj2))
                return true;

            if (ReferenceEquals(obj1, null) || ReferenceEquals(obj2, null))
                return false;

            return obj1.Equals(obj2);
        }

        /// <summary>
        /// Determines whether the specified <see cref="T:System.Object" /> is equal to the current <see cref="T:System.Object" />.
        /// </summary>
        /// <returns>
        /// true if the specified object  is equal to the current object; otherwise, false.
        /// </returns>
        /// <param name="obj">The <see cref="T:System.Object" /> to compare with the current <see cref="T:System.Object" />. </param><filterpriority>2</filterpriority>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(obj, this))
                return true;

            if (obj == null)
                return false;
            // An exact runtime type match is required, just as in the base override.
            if (obj.GetType() != GetType())
                return false;

            var to = (LogEntry<T>)obj;
            return Equals(to);
        }

        /// <summary>
        /// Serves as a hash function for a particular type. 
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object" />.
        /// </returns>
        /// <filterpriority>2</filterpriority>
        public override int GetHashCode()
        {
            return GetObjectHashCode(Key) ^ Type.GetHashCode() ^ GetObjectHashCode(Key);
        }

        /// <summary>
        /// Operators follow the base pattern, settling identity and null before calling Equals, so
        /// no null is dereferenced.
        /// </summary>
        public static bool operator ==(LogEntry<T> obj1, LogEntry<T> obj2)
        {
            if (ReferenceEquals(obj1, obj2))
                return true;

            if (ReferenceEquals(obj1, null) || ReferenceEquals(obj2, null))
                return false;

            return obj1.Equals(obj2);
        }

        public static bool operator !=(LogEntry<T> obj1, LogEntry<T> obj2)
        {
            return !(obj1 == obj2);
        }

        public static bool operator ==(LogEntry<T> obj1, object obj2)
        {
            if (ReferenceEquals(obj1, obj2))
                return true;

            if (ReferenceEquals(obj1, null) || ReferenceEquals(obj2, null))
                return false;

            return obj1.Equals(obj2);
        }

        public static bool operator !=(LogEntry<T> obj1, object obj2)
        {
            return !(obj1 == obj2);
        }

        public static bool operator ==(object obj1, LogEntry<T> obj2)
        {
            if (ReferenceEquals(obj1, obj2))
                return true;

            if (ReferenceEquals(obj1, null) || ReferenceEquals(obj2, null))
                return false;

            return obj2.Equals(obj1);
        }

        public static bool operator !=(object obj1, LogEntry<T> obj2)
        {
            return !(obj1 == obj2);
        }

        private static int GetObjectHashCode(object obj)
        {
            return obj == null ? 0 : obj.GetHashCode();
        }
    }
}
