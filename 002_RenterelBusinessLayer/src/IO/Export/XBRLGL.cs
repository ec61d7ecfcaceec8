/*
 * Builds an XBRL GL instance document from one booking year of the administration and saves it to
 * the given file. MaakAuditFile loads the year through the base class, then CreateBasicDocument
 * creates the root element with its namespace declarations and schema reference, and AddEntries
 * appends the context, the units, the document and entity information, and the entry headers.
 * AddEntryHeader writes one entryDetail per mutation and advances a line counter shared through a
 * ref parameter. Fact creates each leaf element tied to context "now". XBRLUtils turns the
 * application's dates and enum values into XBRL GL code strings.
 */
using System.Xml;
using Renterel.BusinessLayer.RenterelObjects;
using CommonTypes;
using CommonTypes.Entities;
using MelriNor.Xml;

namespace Renterel.BusinessLayer.IO.Export
{
	/// <summary>
	/// BL, Admin, Boekjaar, RegistratieData and the mutation collections are not declared here and
	/// come from AuditFileBase; LoadBasicData fills them and this class only lays them out as XBRL
	/// GL.
	/// </summary>
	internal class XBRLGL : AuditFileBase
	{
		#region Namespaces
		/// <summary>
		/// Each URI below is used in three places: doc.AddNamespace, the xmlns attribute on the
		/// root, and every CreateElement call, so a prefix and its URI must stay paired in all
		/// three.
		/// </summary>
		private const string XbrliNs = "http://www.xbrl.org/2003/instance";
		private const string XbrllNs = "http://www.xbrl.org/2003/linkbase";
		private const string XlinkNs = "http://www.w3.org/1999/xlink";
		private const string XsiNs = "http://www.w3.org/2001/XMLSchema-instance";
		private const string GlCorNs = "http://www.xbrl.org/int/gl/cor/2015-03-25";
		private const string GlMucNs = "http://www.xbrl.org/int/gl/muc/2015-03-25";
		private const string GlBusNs = "http://www.xbrl.org/int/gl/bus/2015-03-25";
		private const string GlPltNs = "http://www.xbrl.org/int/gl/plt/2015-03-25";
		private const string Iso4217Ns = "http://www.xbrl.org/2003/iso4217";
		private const string Iso639Ns = "http://www.xbrl.org/2005/iso639";
		#endregion

		public XBRLGL(IxviVio bl, Administratie admin)
			: base(bl, admin)
		{
		}

		/// <summary>
		/// Returns false and writes no file when LoadBasicData leaves Boekjaar null for the
		/// requested year; progress feedback is closed on both the failure and the success path.
		/// </summary>
		public override bool MaakAuditFile(string fileName, int jaar)
		{
			BL.OpenProgressFeedback("Bezit met maken van auditfile", false);
			Reset();

			LoadBasicData(jaar);
			if (Boekjaar == null)
			{
				BL.CloseProgressFeedback();
				return false;
			}

			// The root has to exist before AddEntries runs, because every element it adds is
			// appended under doc.Root.
			Document doc = CreateBasicDocument();
			AddEntries(doc);
			doc.Save(fileName);
			BL.CloseProgressFeedback();
			return true;
		}

		protected override Document CreateBasicDocument()
		{
			Document doc = new Document();
			doc.CreateXmlDeclaration("1.0", "UTF-8", "");
			doc.AddNamespace("xbrli", XbrliNs);
			doc.AddNamespace("xbrll", XbrllNs);
			doc.AddNamespace("xlink", XlinkNs);
			doc.AddNamespace("xsi", XsiNs);
			doc.AddNamespace("gl-cor", GlCorNs);
			doc.AddNamespace("gl-muc", GlMucNs);
			doc.AddNamespace("gl-bus", GlBusNs);
			doc.AddNamespace("gl-plt", GlPltNs);
			doc.AddNamespace("iso4217", Iso4217Ns);
			doc.AddNamespace("iso639", Iso639Ns);

			// The root xbrli:xbrl carries the xbrli namespace through its own qualified name, so
			// only the other nine prefixes get explicit xmlns attributes.
			Node node = (Node)doc.CreateElement("xbrli", "xbrl", XbrliNs);
			node.SetAttribute("xmlns:xbrll", XbrllNs);
			node.SetAttribute("xmlns:xlink", XlinkNs);
			node.SetAttribute("xmlns:xsi", XsiNs);
			node.SetAttribute("xmlns:gl-cor", GlCorNs);
			node.SetAttribute("xmlns:gl-muc", GlMucNs);
			node.SetAttribute("xmlns:gl-bus", GlBusNs);
			node.SetAttribute("xmlns:gl-plt", GlPltNs);
			node.SetAttribute("xmlns:iso4217", Iso4217Ns);
			node.SetAttribute("xmlns:iso639", Iso639Ns);
			((Node)doc).AppendChild(node);

			node = (Node)doc.CreateElement("xbrll", "schemaRef", XbrllNs);
			// The node is cast to XmlElement to reach the SetAttribute overload that takes a
			// namespace URI, which places type, arcrole and href in the xlink namespace.
			XmlElement schemaRef = (XmlElement)(XmlNode)node;
			schemaRef.SetAttribute("type", XlinkNs, "simple");
			schemaRef.SetAttribute("arcrole", XlinkNs, "http://www.w3.org/1999/xlink/properties/linkbase");
			schemaRef.SetAttribute("href", XlinkNs, "http://www.xbrl.org/taxonomy/int/gl/2006-10-25/plt/case-c-b-m-u-t/gl-plt-2006-10-25.xsd");
			// schemaRef is appended first, so it comes before the context, units and entries that
			// AddEntries appends after it.
			doc.Root.AppendChild(node);

			return doc;
		}

		/// <summary>
		/// Writes the context, the units and the accounting entries: an entry header for the
		/// opening balance (when there is one) and one for the other mutations of the year, with
		/// one entryDetail per mutation. Every fact refers to context "now" and every amount to
		/// unit "currency1"; line numbers run on from 1 over both headers.
		/// </summary>
		private void AddEntries(Document doc)
		{
			// The timestamp is taken once and reused for the context instant, creationDate,
			// entriesComment and the transaction header's description, so those values all show
			// the same date.
			string now = XBRLUtils.ToXBRLDate(System.DateTime.Now);
			Node context = doc.Root.AppendChild(doc.CreateElement("xbrli", "context", XbrliNs));
			context.SetAttribute("id", "now");
			// The entity identifier and its scheme are fixed text here and are not taken from the
			// administration.
			Node node = context.AppendChild(doc.CreateElement("xbrli", "entity", XbrliNs)).AppendChild(doc.CreateElement("xbrli", "identifier", XbrliNs));
			node.Text = "SAMPLE";
			node.SetAttribute("scheme", "http://www.xbrl.org/xbrlgl/sample");
			context.AppendChild(doc.CreateElement("xbrli", "period", XbrliNs)).AppendChild(doc.CreateElement("xbrli", "instant", XbrliNs)).Text = now;
			node = doc.Root.AppendChild(doc.CreateElement("xbrli", "unit", XbrliNs));
			node.SetAttribute("id", "currency1");
			// With AdminValuta "EUR" the measure becomes "iso4217:EUR"; defaultCurrency below is
			// built the same way.
			node.AppendChild(doc.CreateElement("xbrli", "measure", XbrliNs)).Text = "iso4217:" + Admin.AdminValuta;
			// The "NotUsed" unit is declared with measure pure, but no element written by this
			// class refers to it; every amount points to "currency1".
			node = doc.Root.AppendChild(doc.CreateElement("xbrli", "unit", XbrliNs));
			node.SetAttribute("id", "NotUsed");
			node.AppendChild(doc.CreateElement("xbrli", "measure", XbrliNs)).Text = "pure";

			Node entries = doc.Root.AppendChild(doc.CreateElement("gl-cor", "accountingEntries", GlCorNs));
			node = entries.AppendChild(doc.CreateElement("gl-cor", "documentInfo", GlCorNs));
			Fact(doc, node, "gl-cor", GlCorNs, "entriesType", "journal");
			Fact(doc, node, "gl-cor", GlCorNs, "uniqueID", "001");
			Fact(doc, node, "gl-cor", GlCorNs, "language", "iso639:en");
			Fact(doc, node, "gl-cor", GlCorNs, "creationDate", now);
			Fact(doc, node, "gl-bus", GlBusNs, "creator", "Renterel-4 XBRL Export");
			Fact(doc, node, "gl-cor", GlCorNs, "entriesComment", "Renterel-4 XBRL Export generated on " + now);
			Fact(doc, node, "gl-cor", GlCorNs, "periodCoveredStart", XBRLUtils.ToXBRLDate(Boekjaar.StartDatum.Value));
			Fact(doc, node, "gl-cor", GlCorNs, "periodCoveredEnd", XBRLUtils.ToXBRLDate(Boekjaar.EindDatum.Value));
			Fact(doc, node, "gl-bus", GlBusNs, "sourceApplication", "Renterel 4 4.x");
			Fact(doc, node, "gl-muc", GlMucNs, "defaultCurrency", "iso4217:" + Admin.AdminValuta);

			node = entries.AppendChild(doc.CreateElement("gl-cor", "entityInformation", GlCorNs)).AppendChild(doc.CreateElement("gl-bus", "organizationIdentifiers", GlBusNs));
			// The company name fills both the identifier and the description.
			Fact(doc, node, "gl-bus", GlBusNs, "organizationIdentifier", RegistratieData.BedrijfsNaam);
			Fact(doc, node, "gl-bus", GlBusNs, "organizationDescription", RegistratieData.BedrijfsNaam);

			// entryNumber is pre-incremented, so the first header gets 1. When opening balance
			// mutations exist, the opening header is 1 and the transaction header 2; otherwise the
			// transaction header is 1. lineNumber goes by ref, so with three opening mutations the
			// opening lines are 1–3 and the transaction lines go on from 4.
			int entryNumber = 0;
			int lineNumber = 1;
			if (OpeningsBalansMutaties.Count > 0)
			{
				AddEntryHeader(doc, entries, ++entryNumber, _ToJournalType(RekeningkaartType.Openingsbalans), "Openingsbalans " + Boekjaar.Jaar, OpeningsBalansMutaties, ref lineNumber);
			}
			// The transaction header is written even when TransactieMutaties is empty, which gives
			// a header with no entryDetail.
			AddEntryHeader(doc, entries, ++entryNumber, _ToJournalType(RekeningkaartType.Grootboek), "Mutatieverslag DD " + now, TransactieMutaties, ref lineNumber);
		}

		/// <summary>
		/// The amount is written without a sign; debitCreditCode carries the side. A missing
		/// account or contra account falls back to its number and to "account" or "other".
		/// </summary>
		private void AddEntryHeader(Document doc, Node entries, int entryNumber, string journalID, string description, MutatieCollection muts, ref int lineNumber)
		{
			Node header = entries.AppendChild(doc.CreateElement("gl-cor", "entryHeader", GlCorNs));
			Fact(doc, header, "gl-cor", GlCorNs, "enteredBy", "Renterel export proces");
			// enteredDate reads the clock again rather than reusing the timestamp from AddEntries.
			Fact(doc, header, "gl-cor", GlCorNs, "enteredDate", XBRLUtils.ToXBRLDate(System.DateTime.Now));
			Fact(doc, header, "gl-cor", GlCorNs, "sourceJournalID", journalID);
			Fact(doc, header, "gl-bus", GlBusNs, "sourceJournalDescription", description);
			Fact(doc, header, "gl-cor", GlCorNs, "entryType", "standard");
			Fact(doc, header, "gl-cor", GlCorNs, "entryNumber", entryNumber.ToString(System.Globalization.CultureInfo.InvariantCulture));
			Fact(doc, header, "gl-cor", GlCorNs, "entryComment", "Automatic export");
			foreach (CommonTypes.Entities.Mutatie mut in muts)
			{
				Node detail = header.AppendChild(doc.CreateElement("gl-cor", "entryDetail", GlCorNs));
				// The post-increment writes the current value and then advances the caller's
				// counter, so the next detail, in this header or the next, gets the following
				// number.
				Fact(doc, detail, "gl-cor", GlCorNs, "lineNumber", (lineNumber++).ToString(System.Globalization.CultureInfo.InvariantCulture));
				Node account = detail.AppendChild(doc.CreateElement("gl-cor", "account", GlCorNs));
				Fact(doc, account, "gl-cor", GlCorNs, "accountMainID", mut.RekNr.ToString());
				Fact(doc, account, "gl-cor", GlCorNs, "accountMainDescription", mut.Rek == null ? mut.RekNr.ToString() : mut.Rek.Description);
				Fact(doc, account, "gl-cor", GlCorNs, "accountPurposeCode", "primary");
				Fact(doc, account, "gl-cor", GlCorNs, "accountType", mut.Rek == null ? "account" : XBRLUtils.RekTypeToAccountType(mut.Rek.Type));
				// Fact returns the amount node so that decimals and unitRef can be added; "2"
				// declares precision to cents.
				Node amount = Fact(doc, detail, "gl-cor", GlCorNs, "amount", MelriNor.Conversions.ToXmlDecimal(mut.AbsBedrag.Value));
				amount.SetAttribute("decimals", "2");
				amount.SetAttribute("unitRef", "currency1");
				// The side depends only on whether Debet is non-null, so a mutation with a null
				// Debet is always written as credit.
				Fact(doc, detail, "gl-cor", GlCorNs, "debitCreditCode", mut.Debet != null ? "D" : "C");
				Fact(doc, detail, "gl-cor", GlCorNs, "postingDate", XBRLUtils.ToXBRLDate(mut.Datum.Value));
				Node reference = detail.AppendChild(doc.CreateElement("gl-cor", "identifierReference", GlCorNs));
				// The identifierReference block describes the contra account Tgr, while the
				// account block above describes Rek.
				Fact(doc, reference, "gl-cor", GlCorNs, "identifierCode", mut.TgrNr.ToString());
				Fact(doc, reference, "gl-cor", GlCorNs, "identifierDescription", mut.Tgr == null ? mut.TgrNr.ToString() : mut.Tgr.Description);
				Fact(doc, reference, "gl-cor", GlCorNs, "identifierType", mut.Tgr == null ? "other" : XBRLUtils.RekTypeToIdentifierType(mut.Tgr.Type));
				Fact(doc, detail, "gl-cor", GlCorNs, "documentType", XBRLUtils.MutTypeToDocumentType(mut.Type));
				Fact(doc, detail, "gl-cor", GlCorNs, "postingStatus", "posted");
				Fact(doc, detail, "gl-cor", GlCorNs, "detailComment", mut.Description);
			}
		}

		/// <summary>
		/// Sets contextRef "now" on every element it makes, leaf or not, and replaces any text with
		/// the given value. Callers that need more attributes, such as unitRef, add them to the
		/// node it returns.
		/// </summary>
		private static Node Fact(Document doc, Node parent, string prefix, string ns, string name, string text)
		{
			Node node = parent.AppendChild(doc.CreateElement(prefix, name, ns));
			node.SetAttribute("contextRef", "now");
			node.Text = text;
			return node;
		}

		/// <summary>
		/// Grootboek shares "gj" with the other general account types; any enum value not
		/// listed here falls through to "ot".
		/// </summary>
		protected override string _ToJournalType(RekeningkaartType rekType)
		{
			switch (rekType)
			{
				// Openingsbalans is the only type mapped to "gi".
				case RekeningkaartType.Openingsbalans:
					return "gi";
				case RekeningkaartType.Grootboek:
				case RekeningkaartType.Mutatieverslag:
				case RekeningkaartType.Overboek:
					return "gj";
				// Purchase and creditor both give "pj", and sales and debtor both give "sj".
				case RekeningkaartType.Inkoop:
				case RekeningkaartType.Crediteur:
					return "pj";
				case RekeningkaartType.Verkoop:
				case RekeningkaartType.Debiteur:
					return "sj";
				default:
					return "ot";
			}
		}
	}

	internal static class XBRLUtils
	{
		/// <summary>
		/// Formats a date as yyyy-MM-dd with invariant digits; the time of day is dropped.
		/// </summary>
		public static string ToXBRLDate(System.DateTime dt)
		{
			// InvariantCulture also fixes the Gregorian calendar, so the year does not change with
			// the thread culture's calendar.
			return dt.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Invoices become invoice, payments payment-other and every other kind other.
		/// </summary>
		public static string MutTypeToDocumentType(MutatieType mt)
		{
			switch (mt)
			{
				case MutatieType.Factuur:
					return "invoice";
				case MutatieType.Betaling:
					return "payment-other";
				default:
					return "other";
			}
		}

		/// <summary>
		/// Creditor becomes vendor, debtor customer, bank bank and anything else account.
		/// </summary>
		public static string RekTypeToAccountType(RekeningkaartType rt)
		{
			switch (rt)
			{
				case RekeningkaartType.Crediteur:
					return "vendor";
				case RekeningkaartType.Debiteur:
					return "customer";
				// KBG maps to "bank" only for the account type; the identifier type mapping below
				// has no case for it.
				case RekeningkaartType.KBG:
					return "bank";
				default:
					return "account";
			}
		}

		/// <summary>
		/// Debtor becomes customer, creditor vendor and anything else (bank too) other.
		/// </summary>
		public static string RekTypeToIdentifierType(RekeningkaartType rt)
		{
			switch (rt)
			{
				case RekeningkaartType.Debiteur:
					return "customer";
				case RekeningkaartType.Crediteur:
					return "vendor";
				default:
					return "other";
			}
		}
	}
}
