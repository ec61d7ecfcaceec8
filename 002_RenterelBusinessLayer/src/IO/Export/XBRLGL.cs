using System.Xml;
using Renterel.BusinessLayer.RenterelObjects;
using CommonTypes;
using CommonTypes.Entities;
using MelriNor.Xml;

namespace Renterel.BusinessLayer.IO.Export
{
	internal class XBRLGL : AuditFileBase
	{
		#region Namespaces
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
		/// Returns false without writing a file when no fiscal year is loaded for jaar; true only
		/// after the document has been saved to fileName.
		/// </summary>
		public override bool MaakAuditFile(string fileName, int jaar)
		{
			BL.OpenProgressFeedback("Bezit met maken van auditfile", false);
			Reset();

			LoadBasicData(jaar);
			if (Boekjaar == null)
			{
				return false;
			}

			Document doc = CreateBasicDocument();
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

			// The root element carries every xmlns declaration itself so that the prefixed
			// elements added later resolve against declarations on the saved root.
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

			node = (Node)doc.CreateElement("xbrll:schemaRef", XbrllNs);
			// The cast to XmlElement exposes the namespace-aware SetAttribute overload, which puts
			// type, arcrole and href in the xlink namespace.
			XmlElement schemaRef = (XmlElement)(XmlNode)node;
			schemaRef.SetAttribute("type", XlinkNs, "simple");
			schemaRef.SetAttribute("arcrole", XlinkNs, "http://www.w3.org/1999/xlink/properties/linkbase");
			schemaRef.SetAttribute("href", XlinkNs, "http://www.xbrl.org/taxonomy/int/gl/2006-10-25/plt/case-c-b-m-u-t/gl-plt-2006-10-25.xsd");
			doc.Root.AppendChild(node);

			return doc;
		}

		/// <summary>
		/// Onbekend and Systeem share "gj" with the other general account types; any enum value not
		/// listed here falls through to "ot".
		/// </summary>
		protected override string _ToJournalType(RekeningkaartType rekType)
		{
			switch (rekType)
			{
				// Balans is the only type mapped to "gi".
				case RekeningkaartType.Balans:
					return "gi";
				case RekeningkaartType.Onbekend:
				case RekeningkaartType.Kosten:
				case RekeningkaartType.Opbrengsten:
				case RekeningkaartType.Memoriaal:
				case RekeningkaartType.Tussenrekening:
				case RekeningkaartType.Resultaat:
				case RekeningkaartType.Systeem:
					return "gj";
				case RekeningkaartType.Inkoop:
				case RekeningkaartType.Creditor:
					return "pj";
				case RekeningkaartType.Verkoop:
				case RekeningkaartType.Debiteur:
					return "sj";
				default:
					return "ot";
			}
		}
	}
}
