/*
 * Value type pairing FacID with Boekjaar, equal and hashed by those two fields together.
 */
namespace CommonTypes.Entities
{
    public struct FactUpdate
    {
        public int FacID;
        public int Boekjaar;

        public override bool Equals(object obj)
        {
            // Returns false for null or any non-FactUpdate object before unboxing.
            if (!(obj is FactUpdate))
            {
                return false;
            }
            return Equals((FactUpdate) obj);
        }

        public bool Equals(FactUpdate other)
        {
            if (FacID != other.FacID)
            {
                return false;
            }
            return !(Boekjaar != other.Boekjaar);
        }

        public static bool operator ==(FactUpdate fu1, FactUpdate fu2)
        {
            return fu1.Equals(fu2);
        }

        public static bool operator !=(FactUpdate fu1, FactUpdate fu2)
        {
            return !fu1.Equals(fu2);
        }

        public override int GetHashCode()
        {
            // XOR lets different pairs collide: (1, 2) and (2, 1) both hash to 3, though unequal.
            return FacID ^ Boekjaar;
        }
    }
}
