/*
 * Adds lookup, search, merge and display behaviour to the DebCred entity on top of DebCredBase.
 * The string indexer resolves keys such as "adres.x", "nummer", "subtype" or "memo/x" against the
 * address, code, subtype and memo document before falling back to the base indexer, and
 * GetClauseEntity maps similar dotted tags onto ClauseEntity values. The Adres property picks one
 * of three addresses in a fixed order, and both the indexer and FindText go through it. Merge
 * copies present values from another DebCred, and SetAdresIDs pushes the stored address IDs onto
 * the loaded address objects. ProtectedDebCredCollection plugs DebCredCollection in as the
 * collection its base creates.
 */
using System;
using System.Globalization;
using MelriNor;
using MelriNor.Data;
using MelriNor.Xml;

namespace CommonTypes.Entities
{
	/// <summary>
	/// Summary description for DebCred
	/// </summary>
	[Serializable]
	public class DebCred : DebCredBase
	{
        #region Members
        /// <summary>
        /// Read by the "subtype" indexer key and by SubtypeShort; Merge overwrites it from the
        /// source every time.
        /// </summary>
        public RekeningkaartSubtype SubType;
        #endregion
        #region Properties

        /// <summary>
        /// Gathers the factuur, verzend and vestiging address IDs, in that order, into a
        /// UniqueIntCollection returned as an IntCollection.
        /// </summary>
        public IntCollection AdresIDs
        {
            get
            {
                IntCollection ck = new UniqueIntCollection();
                ck.Add(AdresFactuurID);
                ck.Add(AdresVerzendID);
                ck.Add(AdresVestigingID);
                return ck;
            }
        }

        #endregion
        #region Methods
        public override object this[string entityName]
        {
            get
            {
                // Only the first dot-separated segment picks the case: "adres.plaats" gives
                // parts[0] "adres", while a key with no dot, such as "memo/naam", keeps the whole
                // string in parts[0] and reaches the default branch.
                string[] parts = entityName.Split(".".ToCharArray());
                switch (parts[0])
                {
                    case "adres":
                        // Substring(6) strips the six characters of "adres." so "adres.plaats"
                        // forwards "plaats" to the chosen address's own indexer; with no sub-part,
                        // or when Adres is null, the Adres value itself is returned.
                        if (parts.Length > 1 && Adres != null)
                            return Adres[entityName.Substring(6)];
                        return Adres;
                    case "nummer":
                        return Code;
                    case "subtype":
                        return SubType;
                    case "subtypeshort":
                        return SubtypeShort;
                    default:
                        // A "memo/field" key reads that element's text from the Memo document,
                        // with Substring(5) removing the five characters of "memo/"; with no Memo
                        // an empty string is returned rather than null.
                        if (entityName.StartsWith("memo/"))
                        {
                            if (Memo == null)
                                return "";
                            else
                                return Memo.Root.GetText(entityName.Substring(5));
                        }
                        break;
                }
                // Every key not handled above, including unknown dotted names, is resolved by
                // DebCredBase.
                return base[entityName];
            }
        }

        /// <summary>
        /// Maps the three listed subtypes to display text; any other SubType value yields an empty
        /// string.
        /// </summary>
        public string SubtypeShort
        {
            get
            {
                switch (SubType)
                {
                    case RekeningkaartSubtype.BinnenEU:
                        return "Binnen EU";
                    case RekeningkaartSubtype.Binnenland:
                        return "Binnenland";
                    case RekeningkaartSubtype.BuitenEU:
                        return "Buiten EU";
                }
                return "";
            }
        }
        /// <summary>
        /// Returns the first address that is non-null and not IsEmpty, in the order factuur,
        /// vestiging, verzend, or null when none qualifies.
        /// </summary>
        public Adres Adres
        {
            get
            {
                if (AdresFactuur != null && !AdresFactuur.IsEmpty)
                    return AdresFactuur;
                if (AdresVestiging != null && !AdresVestiging.IsEmpty)
                    return AdresVestiging;
                if (AdresVerzend != null && !AdresVerzend.IsEmpty)
                    return AdresVerzend;
                return null;
            }
        }
        /// <summary>
        /// Maps dotted tags to ClauseEntity values; here the generic "adres." prefix maps to the
        /// vestiging entities, whereas the Adres property prefers the factuur address. Tags not
        /// listed go to the base implementation.
        /// </summary>
        public override CommonTypes.Clauses.ClauseEntity GetClauseEntity(string tag)
        {
            switch (tag)
            {
                case "adres.naam1":
                case "adresvestiging.naam1":
                    return CommonTypes.Clauses.ClauseEntity.AdresVestigingNaam1;
                case "adresverzend.naam1":
                    return CommonTypes.Clauses.ClauseEntity.AdresVerzendNaam1;
                case "adresfactuur.naam1":
                    return CommonTypes.Clauses.ClauseEntity.AdresFactuurNaam1;
                case "adres.naam2":
                case "adresvestiging.naam2":
                    return CommonTypes.Clauses.ClauseEntity.AdresVestigingNaam2;
                case "adresverzend.naam2":
                    return CommonTypes.Clauses.ClauseEntity.AdresVerzendNaam2;
                case "adresfactuur.naam2":
                    return CommonTypes.Clauses.ClauseEntity.AdresFactuurNaam2;
                case "adres.adres1":
                case "adresvestiging.adres1":
                // For the vestiging address both "adres1" and "adres" map to the same entity; the
                // verzend and factuur cases accept only "adres".
                case "adres.adres":
                case "adresvestiging.adres":
                    return CommonTypes.Clauses.ClauseEntity.AdresVestigingAdres;
                case "adresverzend.adres":
                    return CommonTypes.Clauses.ClauseEntity.AdresVerzendAdres;
                case "adresfactuur.adres":
                    return CommonTypes.Clauses.ClauseEntity.AdresFactuurAdres;
                case "adres.postcode":
                case "adresvestiging.postcode":
                    return CommonTypes.Clauses.ClauseEntity.AdresVestigingPostcode;
                case "adresverzend.postcode":
                    return CommonTypes.Clauses.ClauseEntity.AdresVerzendPostcode;
                case "adresfactuur.postcode":
                    return CommonTypes.Clauses.ClauseEntity.AdresFactuurPostcode;
                case "adres.plaats":
                case "adresvestiging.plaats":
                    return CommonTypes.Clauses.ClauseEntity.AdresVestigingPlaats;
                case "adresverzend.plaats":
                    return CommonTypes.Clauses.ClauseEntity.AdresVerzendPlaats;
                case "adresfactuur.plaats":
                    return CommonTypes.Clauses.ClauseEntity.AdresFactuurPlaats;
                case "adres.staat":
                case "adresvestiging.staat":
                    return CommonTypes.Clauses.ClauseEntity.AdresVestigingStaat;
                case "adresverzend.staat":
                    return CommonTypes.Clauses.ClauseEntity.AdresVerzendStaat;
                case "adresfactuur.staat":
                    return CommonTypes.Clauses.ClauseEntity.AdresFactuurStaat;
                case "adres.land":
                case "adresvestiging.land":
                    return CommonTypes.Clauses.ClauseEntity.AdresVestigingLand;
                case "adresverzend.land":
                    return CommonTypes.Clauses.ClauseEntity.AdresVerzendLand;
                case "adresfactuur.land":
                    return CommonTypes.Clauses.ClauseEntity.AdresFactuurLand;
            }
            return base.GetClauseEntity(tag);
        }
        /// <summary>
        /// Copies each ID field onto its matching address object so the loaded objects carry the
        /// IDs held by this entity; addresses that are null are skipped.
        /// </summary>
        public void SetAdresIDs()
        {
            if (AdresFactuur != null)
                AdresFactuur.ID = AdresFactuurID;
            if (AdresVerzend != null)
                AdresVerzend.ID = AdresVerzendID;
            if (AdresVestiging != null)
                AdresVestiging.ID = AdresVestigingID;
        }

        /// <summary>
        /// With Code 1001 and Naam "Test" this yields "D/C: 1001 Test"; without a Code it yields "
        /// Test", with a leading space.
        /// </summary>
        public override string ToString()
        {
            string s = "";
            if (this.Code != null)
            {
                s += "D/C: " + Code.ToString();
            }
            s += " " + Naam;
            return s;
        }
        /// <summary>
        /// Code must equal text exactly, while Naam, ZoekCode and Extra1 through Extra10 match on a
        /// case-insensitive substring, each null field being skipped. The first hit returns true;
        /// text must not be null.
        /// </summary>
        public bool FindText(string text)
        {
            if (Code != null && Code.ToString() == text)
                return true;

            if (Naam != null && Naam.ToUpper(CultureInfo.InvariantCulture).Contains(text.ToUpper(CultureInfo.InvariantCulture)))
                return true;
            if (ZoekCode != null && ZoekCode.ToUpper(CultureInfo.InvariantCulture).Contains(text.ToUpper(CultureInfo.InvariantCulture)))
                return true;
            if (Extra1 != null && Extra1.ToUpper(CultureInfo.InvariantCulture).Contains(text.ToUpper(CultureInfo.InvariantCulture)))
                return true;
            if (Extra2 != null && Extra2.ToUpper(CultureInfo.InvariantCulture).Contains(text.ToUpper(CultureInfo.InvariantCulture)))
                return true;
            if (Extra3 != null && Extra3.ToUpper(CultureInfo.InvariantCulture).Contains(text.ToUpper(CultureInfo.InvariantCulture)))
                return true;
            if (Extra4 != null && Extra4.ToUpper(CultureInfo.InvariantCulture).Contains(text.ToUpper(CultureInfo.InvariantCulture)))
                return true;
            if (Extra5 != null && Extra5.ToUpper(CultureInfo.InvariantCulture).Contains(text.ToUpper(CultureInfo.InvariantCulture)))
                return true;
            if (Extra6 != null && Extra6.ToUpper(CultureInfo.InvariantCulture).Contains(text.ToUpper(CultureInfo.InvariantCulture)))
                return true;
            if (Extra7 != null && Extra7.ToUpper(CultureInfo.InvariantCulture).Contains(text.ToUpper(CultureInfo.InvariantCulture)))
                return true;
            if (Extra8 != null && Extra8.ToUpper(CultureInfo.InvariantCulture).Contains(text.ToUpper(CultureInfo.InvariantCulture)))
                return true;
            if (Extra9 != null && Extra9.ToUpper(CultureInfo.InvariantCulture).Contains(text.ToUpper(CultureInfo.InvariantCulture)))
                return true;
            if (Extra10 != null && Extra10.ToUpper(CultureInfo.InvariantCulture).Contains(text.ToUpper(CultureInfo.InvariantCulture)))
                return true;
            bool found = false;
            // Only the address chosen by the Adres property is searched, through its own FindText
            // with true as the second argument.
            if (this.Adres != null)
                found = Adres.FindText(text, true);
            if (found)
                return true;

            return false;
        }
        /// <summary>
        /// Takes from mergeSource only values that are present. Each non-empty source address is
        /// merged into the matching address here, which is created first if missing. Strings
        /// overwrite only when they are non-null and non-empty, so blanks in the source never erase
        /// data on this entity. mergeSource must not be null.
        /// </summary>
        public void Merge(DebCred mergeSource)
        {
            if (mergeSource.AdresFactuur != null && !mergeSource.AdresFactuur.IsEmpty)
            {
                if (this.AdresFactuur == null)
                    this.AdresFactuur = new Adres();
                this.AdresFactuur.Merge(mergeSource.AdresFactuur);
            }
            if (mergeSource.AdresVerzend != null && !mergeSource.AdresVerzend.IsEmpty)
            {
                if (this.AdresVerzend == null)
                    this.AdresVerzend = new Adres();
                this.AdresVerzend.Merge(mergeSource.AdresVerzend);
            }
            if (mergeSource.AdresVestiging != null && !mergeSource.AdresVestiging.IsEmpty)
            {
                if (this.AdresVestiging == null)
                    this.AdresVestiging = new Adres();
                this.AdresVestiging.Merge(mergeSource.AdresVestiging);
            }
            if (mergeSource.BTWNummer != null && mergeSource.BTWNummer.Length > 0)
                this.BTWNummer = mergeSource.BTWNummer;
            if (mergeSource.Extra1 != null && mergeSource.Extra1.Length > 0)
                this.Extra1 = mergeSource.Extra1;
            if (mergeSource.Extra2 != null && mergeSource.Extra2.Length > 0)
                this.Extra2 = mergeSource.Extra2;
            if (mergeSource.Extra3 != null && mergeSource.Extra3.Length > 0)
                this.Extra3 = mergeSource.Extra3;
            if (mergeSource.Extra4 != null && mergeSource.Extra4.Length > 0)
                this.Extra4 = mergeSource.Extra4;
            if (mergeSource.Extra5 != null && mergeSource.Extra5.Length > 0)
                this.Extra5 = mergeSource.Extra5;
            if (mergeSource.Extra6 != null && mergeSource.Extra6.Length > 0)
                this.Extra6 = mergeSource.Extra6;
            if (mergeSource.Extra7 != null && mergeSource.Extra7.Length > 0)
                this.Extra7 = mergeSource.Extra7;
            if (mergeSource.Extra8 != null && mergeSource.Extra8.Length > 0)
                this.Extra8 = mergeSource.Extra8;
            if (mergeSource.Extra9 != null && mergeSource.Extra9.Length > 0)
                this.Extra9 = mergeSource.Extra9;
            if (mergeSource.Extra10 != null && mergeSource.Extra10.Length > 0)
                this.Extra10 = mergeSource.Extra10;
            // Copied whenever it is not null, with no length check, unlike the string fields.
            if (mergeSource.KortingPercentage != null)
                this.KortingPercentage = mergeSource.KortingPercentage;
            if (mergeSource.Naam != null && mergeSource.Naam.Length > 0)
                this.Naam = mergeSource.Naam;
            if (mergeSource.RekeningNr != null && mergeSource.RekeningNr.Length > 0)
                this.RekeningNr = mergeSource.RekeningNr;
            // SubType and Type are copied without any check, so the source always wins for these
            // two even when it holds a default value.
            this.SubType = mergeSource.SubType;
            this.Type = mergeSource.Type;
            // ZoekCode is rebuilt from the trimmed Naam after the merge, so it follows the merged
            // name; Naam must be non-null at this point.
            this.ZoekCode = StringOps.MaakZoekCode(this.Naam.Trim());
        }
        #endregion
        #region Constructors

        public DebCred() : base()
        {
        }

        public DebCred(int id) : base(id)
        {
        }

        #endregion
    }
    /// <summary>
    /// Makes DebCredCollection the concrete collection that ProtectedBaseEntityCollection obtains
    /// through CreateNewCollection.
    /// </summary>
    public class ProtectedDebCredCollection : ProtectedBaseEntityCollection
    {
        protected override BaseEntityCollection CreateNewCollection()
        {
            return new DebCredCollection();
        }

    }
}
