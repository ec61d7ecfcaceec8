using System;
using MelriNor;
using CommonTypes.Format;

namespace CommonTypes.Entities
{
    /// <summary>
    /// Nullable date without a time of day: the constructors drop the time, so two Dates made
    /// on the same day are equal.
    /// </summary>
    [Serializable]
    public class Date : BaseEntity, IComparable
    {
        public System.DateTime Value;

        public Date(System.DateTime value)
        {
            Value = value.Date;
        }

        public Date(int year, int month, int day)
        {
            Value = new System.DateTime(year, month, day);
        }

        /// <summary>
        /// "year", "month" and "day" give the parts as ints, so "startdatum.year" works on an
        /// entity that passes its dotted names on.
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
        /// yyyy-MM-dd, which Conversions.StringToDate reads back.
        /// </summary>
        public override string ToString()
        {
            return Conversions.ToXmlDate(Value).Substring(0, 10);
        }

        public override string ToString(DataFormat df)
        {
            return df.Format(Value, false);
        }

        #region compare
        public new int CompareTo(object obj)
        {
            // Null sorts before every date; any other type is rejected, as in B36.
            if (obj == null)
            {
                return 1;
            }
            Date other = obj as Date;
            if ((object)other == null)
            {
                throw new ArgumentException("Can only compare with Date", "obj");
            }
            return Value.CompareTo(other.Value);
        }

        public override bool Equals(object obj)
        {
            Date other = obj as Date;
            return (object)other != null && Value == other.Value;
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }

        /// <summary>
        /// Two nulls are equal; null never equals a date.
        /// </summary>
        public static bool operator ==(Date left, Date right)
        {
            if ((object)left == null)
            {
                return (object)right == null;
            }
            return left.Equals(right);
        }

        public static bool operator !=(Date left, Date right)
        {
            return !(left == right);
        }
        #endregion
    }
}
