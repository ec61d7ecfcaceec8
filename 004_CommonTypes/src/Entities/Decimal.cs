using System;
using System.Globalization;
using CommonTypes.Format;

namespace CommonTypes.Entities
{
    /// <summary>
    /// Nullable wrapper for quantities, percentages and rates. Converts implicitly to and from
    /// decimal; the arithmetic operators return a Decimal and equality compares the values.
    /// </summary>
    [Serializable]
    public class Decimal : BaseEntity, IComparable
    {
        public decimal Value;

        public Decimal(decimal value)
        {
            Value = value;
        }

        /// <summary>
        /// False for zero, so a percentage of 0 counts as not set.
        /// </summary>
        public bool HasValue
        {
            get { return Value != decimal.Zero; }
        }

        /// <summary>
        /// Invariant text, e.g. "12.5", so Conversions.StringToDecimal reads it back.
        /// </summary>
        public override string ToString()
        {
            return Value.ToString(CultureInfo.InvariantCulture);
        }

        public override string ToString(DataFormat df)
        {
            return df.Format(Value);
        }

        #region compare
        public new int CompareTo(object obj)
        {
            // Null sorts before every value; any other type is rejected, as in B36.
            if (obj == null)
            {
                return 1;
            }
            Decimal other = obj as Decimal;
            if ((object)other == null)
            {
                throw new ArgumentException("Can only compare with Decimal", "obj");
            }
            return Value.CompareTo(other.Value);
        }

        public override bool Equals(object obj)
        {
            Decimal other = obj as Decimal;
            return (object)other != null && Value == other.Value;
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }
        #endregion

        #region operators
        public static implicit operator decimal(Decimal d)
        {
            return d.Value;
        }

        public static implicit operator Decimal(decimal d)
        {
            return new Decimal(d);
        }

        public static Decimal operator +(Decimal left, Decimal right)
        {
            return new Decimal(left.Value + right.Value);
        }

        public static Decimal operator -(Decimal left, Decimal right)
        {
            return new Decimal(left.Value - right.Value);
        }

        public static Decimal operator *(Decimal left, Decimal right)
        {
            return new Decimal(left.Value * right.Value);
        }

        public static Decimal operator /(Decimal left, Decimal right)
        {
            return new Decimal(left.Value / right.Value);
        }

        /// <summary>
        /// Two nulls are equal; null never equals a value.
        /// </summary>
        public static bool operator ==(Decimal left, Decimal right)
        {
            if ((object)left == null)
            {
                return (object)right == null;
            }
            return left.Equals(right);
        }

        public static bool operator !=(Decimal left, Decimal right)
        {
            return !(left == right);
        }
        #endregion
    }
}
