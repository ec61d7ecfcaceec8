namespace CommonTypes.Entities {
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Text.RegularExpressions;

    [SuppressMessage("StyleCopPlus.StyleCopPlusRules", "SP2118:DocumentationMustBeginWithSummaryCloneReturnsCorrectText", Justification = "Reviewed.")]
    [Serializable]
    public class B36 : IComparable, IComparable<B36> {
        /// <summary>
        ///  absolute value
        /// </summary>
        public long Value;

        /// <summary>
        /// check if the string is valid to be converted to B36
        /// </summary>

        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "string", Justification = "Reviewed.")]
        public static bool IsValid(string s) {
            string ss = s.Trim().ToUpper(CultureInfo.InvariantCulture);
            // Twelve characters always fit: 36^12 is about 4.7e18, below Int64.MaxValue of about
            // 9.2e18.
            if (ss.Length > 12) {
                return false;
            }
            return Regex.IsMatch(ss, "^[A-Z0-9]+$");
        }

        /// <summary>
        /// A new instance is made on each read.
        /// </summary>
        public static B36 MaxValue => new B36(Int64.MaxValue);

        /// <summary>
        /// Constructor from a number
        /// </summary>
        public B36(long v) => this.Value = v;

        /// <summary>
        ///  constructor from a string
        /// </summary>
        public B36(string v) => this.FromString(v);

        /// <summary>
        /// Get the next B36 in sequence
        /// The B36's in the same thickness are sequential
        /// </summary>
        [SuppressMessage(
            "Microsoft.Globalization",
            "CA1304:SpecifyCultureInfo",
            MessageId = "System.Int32.ToString",
            Justification = "Reviewed. We can't use culture here")]
        public B36 Next() {
            // Work on the text form: only the trailing decimal digits are incremented as a decimal
            // number and padded back to their old width, so "AB09" becomes "AB10" and "A99"
            // becomes "A100". The new text is then read back as base 36.
            string thick = this.ToString();
            int paddding = 0;
            int index;
            // count the numbers at the end
            for (index = thick.Length - 1; index >= 0; index--) {
                if (thick[index] < '0' || thick[index] > '9') {
                    break;
                }
                paddding++;
            }
            // With no trailing digits the substring is empty, TryParse fails and the value itself
            // is incremented, so "Z" becomes "10".
            if (Int64.TryParse(thick.Substring(index + 1), out long result)) {
                // successful
                result++;
                // An index of -1 means the whole text was digits, so there is no prefix to keep.
                if (index >= 0) {
                    return new B36(thick.Substring(0, index + 1) + result.ToString(CultureInfo.InvariantCulture).PadLeft(paddding, '0'));
                } else {
                    return new B36(result.ToString(CultureInfo.InvariantCulture));
                }
            } else {
                return new B36(this.Value + 1);
            }
        }

        /// <summary>
        /// Set the B36 from the string, as a base 36
        /// </summary>
        public void FromString(string value) {
            long localvalue = 0;
            // Characters outside 0-9 and A-Z are skipped rather than rejected, so "A-1" reads as
            // "A1". Digits map to 0-9 and letters to 10-35; "1Z" is 1*36 + 35 = 71.
            string slot = value.ToUpper(CultureInfo.InvariantCulture);
            for (int i = 0; i < slot.Length; i++) {
                char c = slot[i];
                long cvalue = 0;
                if (c >= '0' && c <= '9') {
                    cvalue = c - 48; //the value of the char
                }
                else if (c >= 'A' && c <= 'Z') {
                    //must be a charater between A and Z (inclusive)
                    cvalue = (c - 65) + 10; //the value of the char
                }
                else {
                    continue;
                }
                //move everything over one decimal place and add the next number
                localvalue *= 36;
                localvalue += cvalue;
            }
            this.Value = localvalue;
        }

        /// <summary>
        /// Return the B36 as a string
        /// </summary>
        public override string ToString() {
            long copyvalue = this.Value;
            string result = "";
            // The loop below yields no digit for zero, so zero is returned directly.
            if (copyvalue == 0) {
                return "0";
            }
            // The cast to ulong means a negative Value is written from its unsigned bit pattern
            // and never gets a minus sign.
            for (ulong i = (ulong)copyvalue; i != 0; i /= 36) {
                ulong remainder = i % 36;
                if (remainder < 10) {
                    result = ((char)(48 + remainder)).ToString() + result;
                }
                else {
                    result = ((char)(65 + (remainder - 10))).ToString() + result;
                }
            }
            return result;
        }

        /// <summary>
        ///  get the hash for this object
        /// </summary>
        public override int GetHashCode () => this.Value.GetHashCode();

        #region IComparable Members

        /// <summary>
        ///  compare with another object
        /// </summary>
        public int CompareTo(object obj) {
            // Null sorts before every B36; any other type is rejected.
            if (obj == null) {
                return 1;
            }

            B36 other = obj as B36;
            if (other == (B36)null) {
                throw new ArgumentException("Can only compare with B36 and its derived clases", "obj");
            }
            else {
                return this.CompareTo(other);
            }
        }
        #endregion

        /// <summary>
        /// Compare with another <see cref="CommonTypes.Entities.B36"/>. <see cref="IComparable{T}.CompareTo(T)"/>
        /// </summary>
        public int CompareTo(B36 other) {
            if (other == null) {
                return 1;
            }
            return this.Value.CompareTo(other.Value);
        }

        /// <summary>
        /// Check if the obj is a B36 equal to this one
        /// </summary>
        public override bool Equals(object obj) {
            // Equality follows Value only, matching GetHashCode.
            if (!(obj is B36 that)) {
                return false;
            }
            return this.CompareTo(that) == 0;
        }

        #region operators
        /// <summary>
        /// Check if two B36 are equal
        /// </summary>
        public static bool operator ==(B36 left, B36 right) {
            // Two nulls are equal; a non-null left against a null right goes to Equals, which
            // returns false.
            if (left is null) {
                return right is null;
            }

            return left.Equals(right);
        }

        /// <summary>
        /// Check if two B36 are different/different from
        /// </summary>
        public static bool operator !=(B36 left, B36 right) {
            return !(left == right);
        }

        /// <summary>
        /// Check if left B36 is less than(before) the right one
        /// </summary>
        public static bool operator <(B36 left, B36 right) {
            return B36.Compare(left, right) < 0;
        }

        /// <summary>
        /// Check if left B36 is greater than (after) the right one
        /// </summary>
        public static bool operator >(B36 left, B36 right) {
            return B36.Compare(left, right) > 0;
        }
        #endregion
        /// <summary>
        /// Compare two B36
        /// </summary>
        public static int Compare(B36 left, B36 right) {
            // This check also covers two nulls, so only a null left needs handling here; a null
            // right gets 1 from CompareTo.
            if (left == right) {
                return 0;
            }

            if (left is null) {
                return -1;
            }
            return left.CompareTo(right);
        }
    }
}
