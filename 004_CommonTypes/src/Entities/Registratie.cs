/*
 * Holds registration details as strings, with equality and a string-key lookup over those fields.
 * SerieNummer is parsed as an integer with two values interleaved in its bits. HasModule reads the
 * odd bit positions, and VolgNr collects the even ones.
 */
using System;

namespace CommonTypes.Entities
{
  [Serializable]
  public class Registratie : IEquatable<Registratie>
  {
    public string SofiNr;
    public string BedrijfsNaam;
    public string Adres;
    public string Postcode;
    public string Plaats;
    public string Land;
    public string SerieNummer;
    public string BtwNr;

    /// <summary>
    /// Compares company name, address, postcode, place, country and BtwNr, ignoring SofiNr and
    /// SerieNummer; other is dereferenced, so it must not be null.
    /// </summary>
    public bool Equals(Registratie other)
    {
      return
        this.BedrijfsNaam == other.BedrijfsNaam &&
        this.Adres == other.Adres &&
        this.Postcode == other.Postcode &&
        this.Plaats == other.Plaats &&
        this.Land == other.Land &&
        this.BtwNr == other.BtwNr;
    }

    /// <summary>
    /// The five checked fields must be non-null, or reading Length throws.
    /// </summary>
    public bool IsEmpty
    {
      get
      {
        return
          this.BedrijfsNaam.Length == 0 &&
          this.Adres.Length == 0 &&
          this.Postcode.Length == 0 &&
          this.Plaats.Length == 0 &&
          this.Land.Length == 0;
      }
    }

    public object this[string key]
    {
      get
      {
        switch (key)
        {
          case "bedrijfsnaam": return this.BedrijfsNaam;
          case "adres": return this.Adres;
          case "postcode": return this.Postcode;
          case "plaats": return this.Plaats;
          case "land": return this.Land;
          case "btwnr": return this.BtwNr;
          case "sofinr": return this.SofiNr;
          default: return null;
        }
      }
    }

    /// <summary>
    /// Tests bit 2*testVal+1 of SerieNummer: testVal 2 checks bit 5, mask 32.
    /// </summary>
    public bool HasModule(int testVal)
    {
      testVal *= 2;
      testVal++;
      int testValue = 1 << testVal;
      if ((MelriNor.Conversions.StringToInt(this.SerieNummer) & testValue) == 0)
        return false;
      return true;
    }

    /// <summary>
    /// Moves even bits 0, 2, …, 30 into bits 0 to 15. Example: SerieNummer 5 (binary 101) has bits
    /// 0 and 2 set, giving 3.
    /// </summary>
    public int VolgNr
    {
      get
      {
        int val = MelriNor.Conversions.StringToInt(this.SerieNummer);
        int odd = 0;
        for (int i = 0; i < 16; i++)
        {
          if ((val & (1 << (i * 2))) != 0)
            odd |= (1 << i);
        }
        return odd;
      }
    }
  }
}
