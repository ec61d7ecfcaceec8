using System;
using System.Globalization;
using MelriNor.Xml;
using CommonTypes.Format;

namespace CommonTypes.Entities
{
    /// <summary>
    /// An amount with its currency code. Comparisons and equality look at the amount only; the
    /// result of arithmetic keeps the code of the left operand.
    /// </summary>
    [Serializable]
    public class Money : BaseEntity, IComparable
    {
        public decimal Value;
        /// <summary>
        /// Currency code, e.g. "EUR"; null when the amount was made without one.
        /// </summary>
        public string Code;

        public Money()
        {
        }

        public Money(decimal value)
        {
            Value = value;
        }

        public Money(decimal value, string code)
        {
            Value = value;
            Code = code;
        }

        public Money(Money source)
        {
            Value = source.Value;
            Code = source.Code;
        }

        /// <summary>
        /// Bookkeeping rounding to cents, halves away from zero: 2.345 gives 2.35 and -2.345 gives
        /// -2.35. The result is a new Money with the same code.
        /// </summary>
        public Money Round()
        {
            return new Money(Math.Round(Value, 2, MidpointRounding.AwayFromZero), Code);
        }

        public Money Clone()
        {
            return new Money(this);
        }

        #region Xml
        /// <summary>
        /// The amount is written as invariant text in "value", the code in "code" when there is
        /// one. No id is written: an amount is not a stored row.
        /// </summary>
        protected override string FieldsToXml(Node root)
        {
            string value = Value.ToString(CultureInfo.InvariantCulture);
            if ((object)root != null)
            {
                root.AppendChild("value", value);
                if (Code != null)
                {
                    root.AppendChild("code", Code);
                }
                return root.InnerXml;
            }
            return Utils.TaggedXmlValue("value", value) + Utils.TaggedXmlValue2("code", Code);
        }

        /// <summary>
        /// Missing elements keep the current amount and code.
        /// </summary>
        public override void FromXml(Node n)
        {
            if ((object)n != null)
            {
                Value = n.GetDecimal("value", Value);
                Code = n.GetText("code", Code);
            }
        }
        #endregion

        /// <summary>
        /// "bedrag" gives the amount and "valuta" the code, so "verkoopprijs.bedrag" works on an
        /// entity that passes its dotted names on.
        /// </summary>
        public override object this[string entityName]
        {
            get
            {
                switch (entityName)
                {
                    case "bedrag":
                        return Value;
                    case "valuta":
                        return Code;
                }
                return base[entityName];
            }
        }

        #region ToString
        /// <summary>
        /// Invariant amount with two decimals, e.g. "1234.50", so Conversions.StringToDecimal reads
        /// it back; the code is left out.
        /// </summary>
        public override string ToString()
        {
            return MelriNor.Conversions.DecimalToString(Value);
        }

        public override string ToString(DataFormat df)
        {
            return ToString(df, false);
        }

        /// <summary>
        /// The amount in the given format, followed by a space and the code when includeCurrency
        /// is set.
        /// </summary>
        public string ToString(DataFormat df, bool includeCurrency)
        {
            string s = df.Format(Value);
            if (includeCurrency)
            {
                s += " " + Code;
            }
            return s;
        }
        #endregion

        #region compare
        public new int CompareTo(object obj)
        {
            // Null sorts before every amount; any other type is rejected, as in B36.
            if (obj == null)
            {
                return 1;
            }
            Money other = obj as Money;
            if ((object)other == null)
            {
                throw new ArgumentException("Can only compare with Money", "obj");
            }
            return Value.CompareTo(other.Value);
        }

        public override bool Equals(object obj)
        {
            Money other = obj as Money;
            return (object)other != null && Value == other.Value;
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }
        #endregion

        #region operators
        public static Money operator +(Money left, Money right)
        {
            return new Money(left.Value + right.Value, left.Code ?? right.Code);
        }

        public static Money operator -(Money left, Money right)
        {
            return new Money(left.Value - right.Value, left.Code ?? right.Code);
        }

        public static Money operator -(Money m)
        {
            return new Money(-m.Value, m.Code);
        }

        public static Money operator *(Money left, decimal right)
        {
            return new Money(left.Value * right, left.Code);
        }

        public static Money operator *(Money left, Money right)
        {
            return new Money(left.Value * right.Value, left.Code);
        }

        public static Money operator /(Money left, decimal right)
        {
            return new Money(left.Value / right, left.Code);
        }

        public static Money operator /(Money left, Money right)
        {
            return new Money(left.Value / right.Value, left.Code);
        }

        /// <summary>
        /// Two nulls are equal; null never equals an amount.
        /// </summary>
        public static bool operator ==(Money left, Money right)
        {
            if ((object)left == null)
            {
                return (object)right == null;
            }
            return left.Equals(right);
        }

        public static bool operator !=(Money left, Money right)
        {
            return !(left == right);
        }

        public static bool operator ==(Money left, decimal right)
        {
            return left.Value == right;
        }

        public static bool operator !=(Money left, decimal right)
        {
            return left.Value != right;
        }

        public static bool operator <(Money left, Money right)
        {
            return left.Value < right.Value;
        }

        public static bool operator >(Money left, Money right)
        {
            return left.Value > right.Value;
        }

        public static bool operator <(Money left, decimal right)
        {
            return left.Value < right;
        }

        public static bool operator >(Money left, decimal right)
        {
            return left.Value > right;
        }

        /// <summary>
        /// Keeps the amount and drops the code.
        /// </summary>
        public static explicit operator Decimal(Money m)
        {
            return new Decimal(m.Value);
        }
        #endregion
    }
}
