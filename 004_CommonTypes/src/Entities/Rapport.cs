/*
 * Extends RapportBase into a report node within a tree of rapporten and account cards. It holds
 * money totals, a currency, a DebCred, linked items and a container. RecalculateSaldo and Mutaties
 * walk Children recursively, getting each Rekeningkaart's or nested Rapport's own result before
 * combining them, and Depth walks the same tree. The string indexer resolves dotted paths such as
 * "container.code" by matching the first segment and handing the rest to the named member, falling
 * back to RapportBase. Totaal, Saldo and SaldoBTW are recomputed from the stored Debet, Credit and
 * BTW amounts on each read.
 */
using System;
using System.Text;
using System.Xml;
using System.Globalization;
using MelriNor.Data;
using MelriNor.Xml;

namespace CommonTypes.Entities
{
    #region Rapport
    #region class Rapport
    /// <summary>
    /// Rapport class
    /// </summary>
    [Serializable]
    public class Rapport : RapportBase
    {
        /// <summary>
        /// Container rapport member
        /// </summary>
        public Rapport Container = null;

        /// <summary>
        /// Use children instead of linked items property
        /// </summary>
        public bool UseChildrenInsteadOfLinkedItems = false;

        /// <summary>
        /// Valuta member
        /// </summary>
        public Valuta Valuta = null;
 
        /// <summary>
        /// Debcred member
        /// </summary>
        public DebCred DebCred = null;

        /// <summary>
        /// ProcessHierarchy option
        /// </summary>
        public bool ProcessHierarchy = true;

        /// <summary>
        /// Linked items collection
        /// </summary>
        public RapportLinkCollection LinkedItems = new RapportLinkCollection();

        /// <summary>
        /// Criteria member
        /// </summary>
        public string Criteria = "";
        
        /// <summary>
        /// Saldo 0dg member
        /// </summary>
        public Money Saldo0 = new Money(0);
        
        /// <summary>
        /// Saldo 30 dg member
        /// </summary>
        public Money Saldo30 = new Money(0);
        
        /// <summary>
        /// Saldo 60 dg member
        /// </summary>
        public Money Saldo60 = new Money(0);
        
        /// <summary>
        /// Saldo 90 dg member
        /// </summary>
        public Money Saldo90 = new Money(0);

        /// <summary>
        /// Debet member
        /// </summary>
        public Money Debet = new Money(0);

        /// <summary>
        /// Credit member
        /// </summary>
        public Money Credit = new Money(0);

        /// <summary>
        /// Debet BTW member
        /// </summary>
        public Money DebetBTW = new Money(0);

        /// <summary>
        /// Credit BTW member
        /// </summary>
        public Money CreditBTW = new Money(0);
        
        /// <summary>
        /// Default constructor
        /// </summary>
        public Rapport()
        {
        }

        /// <summary>
        /// Constructor by database id
        /// </summary>
        /// <param name="id">Database id</param>
        /// <exception cref="System.Data.RecordNotFoundException">Record not found</exception>
        public Rapport(int id) : base(id)
        {
        }

        /// <summary>
        /// Totaal (readonly)
        /// </summary>
        public Money Totaal
        {
            get
            {
                // Debet 100 and Credit 40 give 60. Saldo below is the same difference with the
                // sign flipped, so it gives -60.
                return Debet - Credit;
            }
        }

        /// <summary>
        /// Saldo (readonly)
        /// </summary>
        public Money Saldo
        {
            get
            {
                return Credit - Debet;
            }
        }

        /// <summary>
        /// Saldo BTW (readonly)
        /// </summary>
        public Money SaldoBTW
        {
            get
            {
                // Like Saldo, this is credit minus debit, here over the BTW amounts.
                return CreditBTW - DebetBTW;
            }
        }

        /// <summary>
        /// Get entity by given name
        /// </summary>
        /// <param name="entityName">Name of entity</param>
        /// <returns>Entity</returns>
        public override object this[string entityName]
        {
            get
            {
                // The prefix check ignores case and Substring(7) drops "valuta.", so "Valuta.code"
                // asks Valuta for "code". With no Valuta the path falls through to the switch,
                // where "valuta" reaches the base indexer.
                if (entityName.StartsWith("valuta.", StringComparison.OrdinalIgnoreCase) && Valuta != null)
                {
                    return Valuta[entityName.Substring(7)];
                }

                // Only the first dot-separated segment picks the case. The switch compares it
                // case-sensitively, so "Debet" goes to the base indexer.
                string[] p = entityName.Split(".".ToCharArray());
                string start = p[0];
                switch (start)
                {
                    case "criteria":
                        return Criteria;

                    case "debet":
                        return Debet;

                    case "credit":
                        return Credit;

                    case "saldo":
                        return Saldo;

                    case "kaarten":
                        // Gathers the codes of Kaart links that have a code, in LinkedItems order,
                        // and returns the collection's ToString result. The rapporten case does
                        // the same for Rapport links.
                        StringCollection kaarten = new StringCollection();
                        foreach (RapportLink kaart in LinkedItems)
                        {
                            if (kaart.Type == RapportLinkType.Kaart && kaart.Code != null)
                            {
                                kaarten.Add(kaart.Code.ToString());
                            }
                        }

                        return kaarten.ToString();

                    case "rapporten":
                        StringCollection rapporten = new StringCollection();
                        foreach (RapportLink rapport in LinkedItems)
                        {
                            if (rapport.Type == RapportLinkType.Rapport && rapport.Code != null)
                            {
                                rapporten.Add(rapport.Code.ToString());
                            }
                        }

                        return rapporten.ToString();

                    case "saldodebet":
                        // A positive Saldo is returned as is, and anything else gives null.
                        // saldocredit is the complement: Saldo -25 gives null here and 25 there,
                        // and Saldo 0 gives a zero Money there.
                        if (Saldo.Value > 0)
                        {
                            return Saldo;
                        }
                        else
                        {
                            return null;
                        }

                    case "saldocredit":
                        if (Saldo.Value > 0)
                        {
                            return null;
                        }
                        else
                        {
                            return new Money(Saldo.Value * -1);
                        }

                    case "totaal":
                        return Totaal;

                    case "totaaldebet":
                    case "totaalcredit":
                        // Both names give the larger of the two values, carrying Debet's Code:
                        // Debet 100 and Credit 40 give 100 for either.
                        return new Money(Math.Max(Debet.Value, Credit.Value), Debet.Code);

                    case "depth":
                        return Depth;

                    case "saldo0":
                        return Saldo0;

                    case "saldo30":
                        return Saldo30;

                    case "saldo60":
                        return Saldo60;

                    case "saldo90":
                        return Saldo90;

                    case "mutaties":
                        if (p.Length > 1)
                        {
                            // The rest of the path after "mutaties." goes to the collection's own
                            // indexer, so "mutaties.count" passes "count".
                            return this.Mutaties[entityName.Substring(p[0].Length + 1)];
                        }
                        else
                        {
                            return this.Mutaties;
                        }


                    case "container":
                        // Substring(10) drops "container." and asks the container for the rest.
                        // With no container, or no dot, Container itself is returned, which may be
                        // null. The debcred case below works the same way with an 8-character
                        // prefix.
                        if (p.Length > 1 && Container != null)
                        {
                            return Container[entityName.Substring(10)];
                        }
                        else
                        {
                            return Container;
                        }


                    case "debcred":
                        if (p.Length > 1 && DebCred != null)
                        {
                            return DebCred[entityName.Substring(8)];
                        }
                        else
                        {
                            return DebCred;
                        }

                    default:
                        return base[entityName];
                }
            }
        }

        /// <summary>
        /// Depth
        /// </summary>
        public int Depth
        {
            get
            {
                // Children that are not Rapport add no depth. A leaf is 1, a rapport over a leaf
                // is 2, and one level higher is 3. Every nested Rapport is visited on each read.
                int maxMaxDepth = 0;
                foreach (BaseEntity be in Children)
                {
                    Rapport rapport = be as Rapport;
                    if (rapport != null)
                    {
                        maxMaxDepth = Math.Max(maxMaxDepth, rapport.Depth);
                    }
                }

                return 1 + maxMaxDepth;
            }
        }

        /// <summary>
        /// Override of FieldsToXml
        /// </summary>
        /// <returns>Xml</returns>
        protected override string FieldsToXml(Node root)
        {
            if (root != null)
            {
                base.FieldsToXml(root);
                // The root branch writes amounts with the invariant culture and a decimal point;
                // the string branch passes the raw values to TaggedXmlValue. Saldo gets its own
                // element even though it is derived from Debet and Credit.
                if (Debet != null)
                {
                    root.AppendChild("debet", Debet.Value.ToString(CultureInfo.InvariantCulture).Replace(',', '.'));
                }
                if (Credit != null)
                {
                    root.AppendChild("credit", Credit.Value.ToString(CultureInfo.InvariantCulture).Replace(',', '.'));
                }
                if (Saldo != null)
                {
                    root.AppendChild("saldo", Saldo.Value.ToString(CultureInfo.InvariantCulture).Replace(',', '.'));
                }
                
                return root.InnerXml;
            }
            else
            {
                StringBuilder fields = new StringBuilder();
                fields.Append(base.FieldsToXml(root));
                if (Debet != null)
                {
                    fields.Append(Utils.TaggedXmlValue("debet", Debet.Value));
                }
                if (Credit != null)
                {
                    fields.Append(Utils.TaggedXmlValue("credit", Credit.Value));
                }
                if (Saldo != null)
                {
                    fields.Append(Utils.TaggedXmlValue("saldo", Saldo.Value));
                }
                
                return fields.ToString();
            }
        }

        /// <summary>
        /// Recalculate saldo
        /// </summary>
        public void RecalculateSaldo()
        {
            // Totals start from zero, so each call rebuilds them from the children rather than
            // adding to earlier results. The BTW totals are reset as well.
            Debet = new Money(0);
            DebetBTW = new Money(0);
            Credit = new Money(0);
            CreditBTW = new Money(0);

            foreach (BaseEntity e in Children)
            {
                if (e is Rekeningkaart)
                {
                    Rekeningkaart r = e as Rekeningkaart;
                    // Children are recalculated before their Saldo is read, so the tree is summed
                    // bottom-up. Children with Saldo 50 and -30 give Credit 50 and Debet 30, so
                    // this Saldo is 20.
                    r.RecalculateSaldo();

                    // A child whose Saldo is above zero adds to Credit. A zero or negative Saldo is
                    // subtracted from Debet, so a child Saldo of -30 raises Debet by 30.
                    if (r.Saldo > 0)
                    {
                        Credit += r.Saldo;
                    }
                    else
                    {
                        Debet -= r.Saldo;
                    }
                }

                if (e is Rapport)
                {
                    Rapport r = e as Rapport;
                    // A nested Rapport is recalculated recursively, and its Saldo is sorted by the
                    // same sign rule as a card's.
                    r.RecalculateSaldo();

                    if (r.Saldo > 0)
                    {
                        Credit += r.Saldo;
                    }
                    else
                    {
                        Debet -= r.Saldo;
                    }
                }
            }
        }

        /// <summary>
        /// Translates  el name into Clause entity name
        /// </summary>
        /// <param name="tag">tag name</param>
        /// <returns>Clause entity</returns>
        public override CommonTypes.Clauses.ClauseEntity GetClauseEntity(string tag)
        {
            // Tags not listed fall to RapportBase, which maps the rapport's own fields and
            // otherwise returns Always.
            switch (tag)
            {
                case "reknr":
                    return CommonTypes.Clauses.ClauseEntity.RekNr;
 
                case "tgrnr":
                    return CommonTypes.Clauses.ClauseEntity.TgrNr;

                case "boeknr":
                    return CommonTypes.Clauses.ClauseEntity.BoekNr;

                case "bedrag":
                    return CommonTypes.Clauses.ClauseEntity.Bedrag;

                case "btw":
                    return CommonTypes.Clauses.ClauseEntity.Btw;

                case "datum":
                    return CommonTypes.Clauses.ClauseEntity.Datum;

                case "afschriftnr":
                    return CommonTypes.Clauses.ClauseEntity.AfschriftNr;

                case "originalbedrag":
                    return CommonTypes.Clauses.ClauseEntity.OriginalBedrag;

                case "originalvaluta":
                    return CommonTypes.Clauses.ClauseEntity.OriginalValuta;

                case "boekjaar":
                    return CommonTypes.Clauses.ClauseEntity.Boekjaar;

                case "periode":
                    return CommonTypes.Clauses.ClauseEntity.Periode;

                case "status":
                    return CommonTypes.Clauses.ClauseEntity.Status;

                case "openingsbalans":
                    return CommonTypes.Clauses.ClauseEntity.Openingsbalans;

                case "created":
                    return CommonTypes.Clauses.ClauseEntity.Created;
            }

            return base.GetClauseEntity(tag);
        }

        /// <summary>
        /// Mutations collection
        /// </summary>
        public MutatieCollection Mutaties
        {
            get
            {
                // A new collection is built on each read. It takes the mutations of cards and,
                // recursively, of nested rapporten, in Children order; other child types
                // contribute nothing.
                MutatieCollection mutaties = new MutatieCollection();
                foreach (BaseEntity be in Children)
                {
                    if (be is Rekeningkaart)
                    {
                        mutaties.Add(((Rekeningkaart)(be)).Mutaties);
                    }

                    if (be is Rapport)
                    {
                        mutaties.Add(((Rapport)(be)).Mutaties);
                    }
                }

                return mutaties;
            }
        }

        /// <summary>
        /// Clones the rapport and its linked items. The children are the original's own objects.
        /// </summary>
        /// <returns>cloned rapport</returns>
        public Rapport CloneDeep()
        {
            // Clone fills the copy from XML, and the FieldsToXml overrides here write no element
            // for these two flags, so they are copied by hand.
            Rapport result = this.Clone();
            result.ProcessHierarchy = this.ProcessHierarchy;
            result.UseChildrenInsteadOfLinkedItems = this.UseChildrenInsteadOfLinkedItems;

            foreach (RapportLink li in LinkedItems)
            {
                // Each link becomes a new RapportLink object with the same Type, Code, RapportId
                // and Rank, so adding or removing links on the copy leaves the original's list
                // alone.
                RapportLink copy = new RapportLink(li.Type, li.Code);
                copy.RapportId = li.RapportId;
                copy.Rank = li.Rank;
                result.LinkedItems.Add(copy);
            }

            foreach (BaseEntity be in Children)
            {
                result.Children.Add(be);
            }

            return result;
        }
    }
    #endregion de clasa Rapport
	#endregion
}
