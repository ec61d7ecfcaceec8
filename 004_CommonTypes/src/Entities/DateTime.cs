using System;
using MelriNor;
using CommonTypes.Format;

namespace CommonTypes.Entities
{
    /// <summary>
    /// Nullable date and time, as used for Modified, Created and timestamps. Converts implicitly
    /// to and from System.DateTime.
    /// </summary>
    [Serializable]
    public class DateTime : BaseEntity, IComparable
    {
        public System.DateTime Value;

        public DateTime(System.DateTime value)
        {
            Value = value;
        }

        /// <summary>
        /// Marks the value with the given kind without converting it; the database layer uses
        /// this for the UTC times it reads.
        /// </summary>
        public DateTime(System.DateTime value, DateTimeKind kind)
        {
            Value = System.DateTime.SpecifyKind(value, kind);
        }

        /// <summary>
        /// A new instance is made on each read.
        /// </summary>
        public static DateTime Now
        {
            get { return new DateTime(System.DateTime.Now); }
        }

        /// <summary>
        /// A new instance is made on each read.
        /// </summary>
        public static DateTime MinValue
        {
            get { return new DateTime(System.DateTime.MinValue); }
        }

        /// <summary>
        /// "year", "month" and "day" give the date parts as ints.
        /// </summary>
        public override object this[string entityName]
        {
            get
            {
                switch (entityName)
                {
                    case "year":
                        return Value.Year;
                    case "month":
                        return Value.Month;
                    case "day":
                        return Value.Day;
                }
                return base[entityName];
            }
        }

        /// <summary>
        /// yyyy-MM-ddTHH:mm:ss, which Conversions.StringToDate reads back.
        /// </summary>
        public override string ToString()
        {
            return Conversions.ToXmlDate(Value);
        }

        public override string ToString(DataFormat df)
        {
            return df.Format(Value, true);
        }

        #region compare
        public new int CompareTo(object obj)
        {
            // Null sorts before every value; any other type is rejected, as in B36.
            if (obj == null)
            {
                return 1;
            }
            DateTime other = obj as DateTime;
            if ((object)other == null)
            {
                throw new ArgumentException("Can only compare with DateTime", "obj");
            }
            return Value.CompareTo(other.Value);
        }

        public override bool Equals(object obj)
        {
            DateTime other = obj as DateTime;
            return (object)other != null && Value == other.Value;
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }
        #endregion

        public static implicit operator System.DateTime(DateTime dt)
        {
            return dt.Value;
        }

        public static implicit operator DateTime(System.DateTime dt)
        {
            return new DateTime(dt);
        }
    }
}
