/*
 * Factuur entity built on FactuurBase that derives its totals from its Regels lines and exposes
 * them by name. Every total starts at zero in the Valuta currency and sums one line amount over
 * all lines whose Type is not 2. The per-code variants further filter on BTWCode or OmzetKaartNr.
 * The string indexer maps dotted names such as "btwgroepbedrag.X" to these totals. XML
 * serialisation adds NummerLocked and the Valuta code on top of the base fields, and ClearIDs
 * resets identifiers.
 */
using System.Collections.Generic;

namespace CommonTypes.Entities {
	#region Using Directives
	using System;
	using MelriNor;
	using MelriNor.Data;
	using MelriNor.Xml;

	#endregion Using Directives

	[Serializable]
	public class Factuur : FactuurBase {

		#region public membercollections
        /// <summary>
        /// Reached through the "rekeningkaart" indexer entry. DBTotaal and DBBtw are returned as
        /// stored by "dbtotaal" and "dbtotaalbtw", not recomputed from Regels.
        /// </summary>
        public Rekeningkaart Rekeningkaart;
		public Money DBTotaal;
		public Money DBBtw;

		/// <summary>
		/// Written to and read from XML as "nummerlocked"; ClearIDs resets it to false.
		/// </summary>
		public bool NummerLocked;

		/// <summary>
		/// Distinct non-null OmzetKaartNr values of the lines, in order of first appearance;
		/// BtwCodes does the same for BTWCode. Unlike the totals, these include lines of Type 2.
		/// </summary>
		public System.Collections.Generic.List<B36> Omzetkaarten {
			get {
				System.Collections.Generic.List<B36> codes = new System.Collections.Generic.List<B36>();
				foreach (FactuurRegel fr in Regels) {
					if ((fr.OmzetKaartNr != null) && ! codes.Contains(fr.OmzetKaartNr))
						codes.Add(fr.OmzetKaartNr);
				}
				return codes;
			}
		}
		public System.Collections.Generic.List<B36> BtwCodes {
			get {
				System.Collections.Generic.List<B36> codes = new System.Collections.Generic.List<B36>();
				foreach (FactuurRegel fr in Regels) {
					if ((fr.BTWCode != null) && ! codes.Contains(fr.BTWCode))
						codes.Add(fr.BTWCode);
				}
				return codes;
			}
		}
		#endregion public membercollections

		#region Xml
		/// <summary>
		/// With a root node, the extra fields are appended to root and its InnerXml is returned,
		/// with valuta written only when Valuta is set. Without one, the base fields and both extra
		/// tags are concatenated as a string.
		/// </summary>
		protected override string FieldsToXml(Node root) {
			if (root != null) {
				base.FieldsToXml(root);
				root.AppendChild("nummerlocked", this.NummerLocked.ToString());
				if (Valuta != null)
					root.AppendChild("valuta", Valuta.Code3);
				return root.InnerXml;
			}
			else {
				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				sb.Append(base.FieldsToXml(root));
				sb.Append(MelriNor.Xml.Utils.TaggedXmlValue("nummerlocked", NummerLocked));
				sb.Append(MelriNor.Xml.Utils.TaggedXmlValue("valuta", Valuta.Code3));
				return sb.ToString();
			}
		}
		#endregion Xml

		public Money Totaal {
			get {
				return this.TotaalInclKortingInclBtw;
			}
		}
		override public CommonTypes.Clauses.ClauseEntity GetClauseEntity(string tag) {
			switch (tag) {
			case "debiteur.code":
				return Clauses.ClauseEntity.Code;
			case "debiteur.naam":
				return Clauses.ClauseEntity.Naam;
			case "totaal":
				return Clauses.ClauseEntity.Totaal;
			default:
				return base.GetClauseEntity(tag);
			}

		}
		/// <summary>
		/// A null node leaves the object untouched. Otherwise Valuta is always replaced with one
		/// built from the valuta text, whatever was there before.
		/// </summary>
		override public void FromXml(MelriNor.Xml.Node n) {
			if (n != null) {
				base.FromXml(n);
				this.NummerLocked = n.GetBool("nummerlocked", this.NummerLocked);
				this.Valuta = new Valuta(n.GetText("valuta", ""));
			}
		}

		#region Totalen

		/// <summary>
		/// Returns 1 when there is no Debiteur or it has no KortingPercentage; otherwise returns
		/// (100 - KortingPercentage) / 100.
		/// </summary>
		protected decimal KortingFactor {
			get {
				if (Debiteur == null)
					return 1;
				if (!Debiteur.KortingPercentage.HasValue)
					return 1;
				else
					return (100 - Debiteur.KortingPercentage.Value) / 100;
			}
		}
		/// <summary>
		/// Starts from zero in the invoice currency and adds each line's
		/// RegelTotaalExclKortingExclBtw, skipping Type 2 lines. The totals below follow the same
		/// pattern, each with a different line amount.
		/// </summary>
		public Money TotaalExclKortingExclBtw {
			get {
				Money t = new Money(0M, Valuta.Code3);
				foreach (FactuurRegel item in Regels) {
					if (item.Type != 2)
						t += item.RegelTotaalExclKortingExclBtw;
				}

				return t;
			}
		}

		public Money TotaalInclKortingExclBtw {
			get {
				Money t = new Money(0M, Valuta.Code3);
				foreach (FactuurRegel item in Regels) {
					if (item.Type != 2)
						t += item.RegelTotaalInclKortingExclBtw;
				}

				return t;
			}
		}
		public Money TotaalInclKortingInclBtw {
			get {
				Money t = new Money(0M, Valuta.Code3);
				foreach (FactuurRegel item in Regels) {
					if (item.Type != 2)
						t += item.RegelTotaalInclKortingInclBtw;
				}

				return t;
			}
		}

		public Money TotaalKortingExclBtw {
			get {
				Money t = new Money(0M, Valuta.Code3);
				foreach (FactuurRegel item in Regels) {
					if (item.Type != 2)
						t += item.KortingExclBtw;
				}

				return t;
			}
		}

		public Money TotaalKortingInclBtw {
			get {
				Money t = new Money(0M, Valuta.Code3);
				foreach (FactuurRegel item in Regels) {
					if (item.Type != 2)
						t += item.KortingInclBtw;
				}

				return t;
			}
		}

		public Money TotaalBtw {
			get {
				Money t = new Money(0M, Valuta.Code3);
				foreach (FactuurRegel item in Regels) {
					if (item.Type != 2)
						t += item.RegelBtw;
				}

				return t;
			}
		}

		/// <summary>
		/// Sums the net amount (RegelTotaalInclKortingExclBtw) of non-Type-2 lines whose BTWCode
		/// equals code. Lines without a BTWCode never match, and an unknown code gives zero.
		/// BtwGroepBtwBedrag sums RegelBtw over the same lines.
		/// </summary>
		public Money BtwGroepBedrag(B36 code) {
			Money x = new Money(0M, Valuta.Code3);
			foreach (FactuurRegel fr in Regels) {
				if (fr.Type != 2) {
					if ((fr.BTWCode != null) && (fr.BTWCode == code))
						x += fr.RegelTotaalInclKortingExclBtw;
				}
			}
			return x;
		}

		public Money BtwGroepBtwBedrag(B36 code) {
			Money x = new Money(0M, Valuta.Code3);
			foreach (FactuurRegel fr in Regels) {
				if (fr.Type != 2) {
					if ((fr.BTWCode != null) && (fr.BTWCode == code))
						x += fr.RegelBtw;
				}
			}
			return x;
		}

		/// <summary>
		/// Same filter as BtwGroepBedrag but on OmzetKaartNr; OmzetkaartBtwBedrag sums RegelBtw
		/// over the same lines.
		/// </summary>
		public Money OmzetkaartBedrag(B36 code) {
			Money x = new Money(0M, Valuta.Code3);
			foreach (FactuurRegel fr in Regels) {
				if (fr.Type != 2) {
					if ((fr.OmzetKaartNr != null) && (fr.OmzetKaartNr == code))
						x += fr.RegelTotaalInclKortingExclBtw;
				}
			}
			return x;
		}
		public Money OmzetkaartBtwBedrag(B36 code) {
			Money x = new Money(0M, Valuta.Code3);
			foreach (FactuurRegel fr in Regels) {
				if (fr.Type != 2) {
					if ((fr.OmzetKaartNr != null) && (fr.OmzetKaartNr == code))
						x += fr.RegelBtw;
				}
			}
			return x;
		}

		#endregion Totalen

		override public object this[string entityName] {
			get {
				// Splits on '.', switches on the first part and uses the second part as a code.
				// For example, "omzetkaartbedrag.8000" becomes OmzetkaartBedrag(new B36("8000")).
				// Without a second part, the per-code entries fall back to the invoice-wide total,
				// and parts after the second are ignored.
				string[] names = entityName.Split(".".ToCharArray());
				switch (names[0]) {
				case "totaalexclkortingexclbtw":
					return TotaalExclKortingExclBtw;
				case "totaalinclkortingexclbtw":
					return TotaalInclKortingExclBtw;
				case "totaalinclkortinginclbtw":
					return TotaalInclKortingInclBtw;
				case "totaalkortingexclbtw":
					return TotaalKortingExclBtw;
				case "totaalkortinginclbtw":
					return TotaalKortingInclBtw;
				case "totaalbtw":
					return TotaalBtw;
				case "totaal":
					return Totaal;
				case "dbtotaal":
					return DBTotaal;
				case "dbtotaalbtw":
					return DBBtw;
				case "btwgroepbtwbedrag":
					if (names.Length < 2)
						return TotaalBtw;
					return this.BtwGroepBtwBedrag(new B36(names[1]));
				case "btwgroepbedrag":
					if (names.Length < 2)
						return TotaalInclKortingExclBtw;
					return this.BtwGroepBedrag(new B36(names[1]));
				case "omzetkaartbtwbedrag":
					if (names.Length < 2)
						return TotaalBtw;
					return this.OmzetkaartBtwBedrag(new B36(names[1]));
				case "omzetkaartbedrag":
					if (names.Length < 2)
						return TotaalInclKortingExclBtw;
					return this.OmzetkaartBedrag(new B36(names[1]));
                // Without a second part, the Rekeningkaart itself is returned. With one, the name
                // is looked up on Rekeningkaart, or null is returned when none is attached.
                case "rekeningkaart":
                    if (names.Length < 2)
                        return this.Rekeningkaart;
                    if (this.Rekeningkaart != null)
                        return this.Rekeningkaart[names[1]];
                    return null;
				// Unknown first parts go to the base indexer with the full dotted name, not just
				// the first part.
				default:
					return base[entityName];
				}
			}
		}

		/// <summary>
		/// Resets the invoice, its lines and its Debiteur addresses to fresh identifiers. Lines get
		/// distinct negative IDs from their index, so three lines become -1, -2 and -3.
		/// </summary>
		public void ClearIDs() {
			this.ID = 0;
			this.NummerLocked = false;
			this.Doorgeboekt = 0;
			this.Nummer = 0;
			for (int i = 0; i < Regels.Count; i++)
				Regels[i].ID = -1 - i;
			if (Debiteur != null) {
				Debiteur.AdresFactuurID = 0;
				if (Debiteur.AdresFactuur != null)
					Debiteur.AdresFactuur.ID = 0;
				if (Debiteur.AdresVerzend != null)
					Debiteur.AdresVerzend.ID = 0;
				if (Debiteur.AdresVestiging != null)
					Debiteur.AdresVestiging.ID = 0;
			}
		}
		/// <summary>
		/// Matches only through Debiteur.FindText; without a Debiteur the result is false.
		/// </summary>
		public bool FindText(string text) {
			if (Debiteur != null) {
				if (Debiteur.FindText(text))
					return true;
			}
			return false;
		}

		#region Constructors
		public Factuur() {
		}
		public Factuur(int id)
			: base(id) {
		}
		#endregion Constructors

	}
}
