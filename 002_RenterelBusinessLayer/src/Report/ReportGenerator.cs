/*
 * Turns an XML report template and named entity collections into drawing calls on an IReportView.
 * After LoadTemplate and SetDataSet, Draw expands includes and shorthand style attributes. It then
 * clones each template page, repeats table rows for each collection element, builds pivot groups,
 * replaces bracketed codes, drops elements whose conditions fail and splits pagebreakable content
 * over extra pages. Sizes and positions are computed on demand and cached as attributes on the
 * nodes, so the order of lookups matters. Draw finally walks each generated page once per layer,
 * with every position relative to its parent.
 */
using System;
using System.Xml;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using CommonTypes;
using CommonTypes.Interfaces;
using CommonTypes.Entities;
using CommonTypes.Format;
using CommonTypes.Printing;
using MelriNor;
using MelriNor.Data;
using MelriNor.Xml;
using Renterel.BusinessLayer.RenterelObjects;
using System.Globalization;
using Decimal = CommonTypes.Entities.Decimal;
using DateTime = CommonTypes.Entities.DateTime;

namespace Renterel.BusinessLayer.Report
{
	/// <summary>
	/// Holds one loaded template plus the data sets and evaluation state used while generating it.
	/// It is disposable because it owns the GDI+ bitmap, graphics and fonts used for text
	/// measurement.
	/// </summary>
	public class ReportGenerator : AdministratieBase, IDisposable
	{
		/// <summary>
		/// Graphics of a 1x1 bitmap, used only to measure wrapped text and to read DpiY for the
		/// millimetre to pixel conversions in CreateFont and CalcTextHeight; nothing is drawn on
		/// it.
		/// </summary>
		protected Graphics FontCalcGraphics;
		protected Bitmap FontCalcBitmap;
		protected Document xmlTemplate = null;
		/// <summary>
		/// Measurement fonts keyed by template font id, created lazily by GetCY for wrapped text
		/// and disposed in Dispose.
		/// </summary>
		protected Dictionary<int, Font> Fonts = new Dictionary<int, Font>();
		/// <summary>
		/// May be null; every use below is guarded, and when present it receives progress text and
		/// is polled for cancellation.
		/// </summary>
		protected IFeedback feedback = null;		
		/// <summary>
		/// Kept so DrawNode can resolve image file names against the template; set even when
		/// loading its text fails.
		/// </summary>
		protected Template Template = null;
		
		internal ReportGenerator(Administratie admin, IFeedback feedback)
			: base(admin)
		{
			this.feedback = feedback;
			// The bitmap must exist before the Graphics is created from it; both live until
			// Dispose.
			FontCalcBitmap = new Bitmap(1, 1);
			FontCalcGraphics = Graphics.FromImage(FontCalcBitmap);
		}

		/// <summary>
		/// Dispose(false) leaves the GDI+ objects alone, because a finalizer must not touch other
		/// managed objects that may already be finalized.
		/// </summary>
		~ReportGenerator()
		{
			this.Dispose(false);
		}

		/// <summary>
		/// Gets the template text from Administratie.Templates; empty text returns false without
		/// parsing, otherwise the string overload decides the result.
		/// </summary>
		public bool LoadTemplate(Template t)
		{
			this.Template = t;
			string xml = Administratie.Templates.LoadTemplate(t);
			if (xml.Length == 0)
				return false;
			return LoadTemplate(xml);
		}
		
		/// <summary>
		/// Only replaces xmlTemplate and xmldoc when the text parses, so a failed load keeps the
		/// previous template; an XmlException is logged when the business layer is reachable and
		/// reported as false.
		/// </summary>
		public bool LoadTemplate(string xml)
		{
			try
			{
				xmlTemplate = new Document(xml);
				xmldoc = xml;
				return true;
			}
			catch(XmlException xe)
			{
				if (Administratie != null && Administratie.BusinessLayer != null)
					Administratie.BusinessLayer.WriteErrorLog(xe);
				return false;
			}
		}
		
		/// <summary>
		/// grid draws light grey lines every 10 units and block outlines every container element,
		/// both as overlays on the generated pages. Returns false only when the user cancelled
		/// during data generation; otherwise the viewer is always initialised and finished, even
		/// when no pages were produced.
		/// </summary>
		public bool Draw(IReportView Viewer, DataFormat df, bool grid, bool block)
		{
			DrawGrid = grid;
			ShowBlockElements = block;
			this.df = df;
			
			if (feedback != null)
				feedback.SetProgressFeedbackAction( 99999, "Template verwerken");
			
			// Does all data work before any viewer call, so a cancelled run never starts the
			// viewer.
			Node DataNode = ProcessTemplate();
			
			// if processing data was cancelled, quit
			if (feedback != null && feedback.GetProgressFeedbackCancelRequest())
				return false;
			
			// Every distinct @layer value in the generated data, sorted ascending, so lower layers
			// are drawn first and higher layers paint over them.
			UniqueIntCollection Layers = new UniqueIntCollection(0);
			if (DataNode != null)
				foreach(Node n in DataNode.SelectNodes("//@layer"))
					Layers.Add( Conversions.StringToInt(n.Value));
			Layers.Sort();
			
			// The report title comes from the first page element of the template, trimmed, not
			// from the generated pages.
			Viewer.Init(true, xmlTemplate.GetText(".//page/@title").Trim());
			
			if (feedback != null)
				feedback.SetProgressFeedbackAction( 99999, "Afdrukvoorbeeld opbouwen");

			// add fonts to Viewer
			foreach(Node n in xmlTemplate.SelectNodes(".//fonts/font"))
				Viewer.AddFont(	n.GetInt("@id"), 
								n.GetText("@name"),
								Conversions.StringToFloat( n.GetText("@height")),
								0, // add to viewer font gets bogus width
								n.GetBool("@bold", false),
								n.GetBool("@italic", false),
								n.GetBool("@underline", false),
								n.GetBool("@strikethrough", false),
								n.GetText("@medium", true, "")
							  );
			
			// Each generated page element becomes one viewer page; paginated content has already
			// been split into separate page elements by GeneratePage.
			if (DataNode != null)
				foreach(Node page in DataNode.SelectNodes(".//page"))
				{
					// update printer, if pagehasspecialprinter
					string printer = page.GetAttribute("printer", true);
					// Only a non-empty printer attribute calls SetPrinter; pages without one make
					// no printer call.
					if (printer.Length > 0)
						Viewer.SetPrinter(printer);

					// The formfeed value reaches the viewer through this dictionary rather than as
					// a StartPage parameter.
					Dictionary<string, string> Extra = new Dictionary<string,string>();
					Extra.Add("formfeed", page.GetText("@formfeed"));
					Viewer.StartPage( page.GetInt("@cx"), 
							 page.GetInt("@cy"), 
							 GetPageOrientation( page.GetText( "@orientation") ), 
							 page.GetText("@title"),
							 page.GetText("@medium", true, ""),
							 Extra
							);
					// The page is the origin; DrawNode adds each element's x and y to its parent's
					// offset on the way down.
					float x = 0;
					float y = 0;

 					// Visualise blocks
                    if (ShowBlockElements)
					    HighlightBlock(Viewer, page, x, y);
				
					// draw grid
					if (DrawGrid)
					{
						// Reads @cx and @cy on every iteration; 10-unit steps up to, but not
						// including, the page width and height.
						for (int vline = 0 ; vline < page.GetInt("@cx"); vline += 10)
							Viewer.DrawLine(vline, 0, vline, page.GetInt("@cy"), Color.LightGray, 0.5f, "", false);
		
						for (int hline = 0 ; hline < page.GetInt("@cy") ; hline += 10)
							Viewer.DrawLine(0, hline, page.GetInt("@cx"), hline, Color.LightGray, 0.5f, "", false);
					}

					// draw page
					foreach(int layer in Layers)
						DrawNode(Viewer, page, x, y, layer);

					// end page for viewer
					Viewer.EndPage(page.GetText("@medium", true, ""));
				}
			
			// end report for viewer
			Viewer.Done(true);
			return true;
		}
			
		/// <summary>
		/// Matching ignores case with the invariant culture; null and any other word give
		/// Undefined.
		/// </summary>
		protected PageOrientation GetPageOrientation(string orientation)
		{
			if (orientation == null)
				return PageOrientation.Undefined;
			
			if (orientation.ToLower(CultureInfo.InvariantCulture) == "landscape")
				return PageOrientation.Landscape;
			
			if (orientation.ToLower(CultureInfo.InvariantCulture) == "portrait")
				return PageOrientation.Portrait;
			
			return PageOrientation.Undefined;
		}
		
		/// <summary>
		/// Order matters: includes are expanded first so that copied content also gets its
		/// shorthand attributes exploded, and both happen on the template before GenerateData
		/// clones pages from it. Returns null when generation was cancelled.
		/// </summary>
		protected Node ProcessTemplate()
		{
			// explode includes
			ExplodeIncludes();

			if (feedback != null)
				feedback.SetProgressFeedbackAction( 99999, "Opmaak verwerken");

			// explode attributen
			ExplodeAttributes();

			// combine template and data
			if (feedback != null)
				feedback.SetProgressFeedbackAction( 99999, "Data opbouwen");

			Node DataNode = GenerateData();
			if (DataNode != null)
			{
				// A text consisting exactly of [rownumber] is replaced by its grandparent's rn and
				// tn attributes joined with a dot.
				foreach(Node n in DataNode.SelectNodes(".//text"))
					if (n.InnerText == "[rownumber]")
						n.InnerText = n.ParentNode.ParentNode.GetAttribute("rn") + "." + n.ParentNode.ParentNode.GetAttribute("tn");

				// Pass 1 evaluates @condition2, after GenerateData's final code pass, so these
				// conditions can see page numbers and var values.
				ProcessConditions(DataNode, 1);
			}
			
			return DataNode;
		}
		
		/// <summary>
		/// Rewrites shorthand attributes into the per-side attributes that layout and drawing read.
		/// The border loop must run first, because it creates borderwidth, borderstyle and
		/// bordercolor, which the later loops then split into sides. For example, border="1 solid
		/// #000000" gives bwt..bwl=1, bst..bsl=solid and bct..bcl=#000000FF. The value parent
		/// copies the parent's raw attribute text.
		/// </summary>
		private void ExplodeAttributes()
		{
			//					<page border="1 solid #000000" 
			//						padding="0,2,4"
			//						margin="8%,8%,4%,5%"
			//						borderwidth="1,3" 
			//						borderstyle="solid,dashed" 
			//						bordercolor="#a00000,#000000"
			//						>

			// explose border into borderwidth, borderstyle, bordercolor
			foreach(Node n1 in xmlTemplate.SelectNodes(".//*[@border]"))
			{
				string val = n1.GetText("@border");
				if (val == "parent" && n1.ParentNode != null)
					val = n1.ParentNode.GetText("@border");
				// Space separated: width, then style, then colour; missing parts leave those
				// attributes unset.
				string[] vals = val.Split(" ".ToCharArray());
				n1.SetAttribute("borderwidth", vals[0]);
				if (vals.Length > 1)
					n1.SetAttribute("borderstyle", vals[1]);
				if (vals.Length > 2)
					n1.SetAttribute("bordercolor", vals[2]);
			}
			
			// explose padding into individual sides
			foreach(Node n2 in xmlTemplate.SelectNodes(".//*[@padding]"))
			{
				string val = n2.GetText("@padding");
				if (val == "parent" && n2.ParentNode != null)
					val = n2.ParentNode.GetText("@padding");
				ExplodeMultiValAttribute(n2, val, "pt", "pr", "pb", "pl");
			}

			// explose margin into individual sides
			foreach(Node n3 in xmlTemplate.SelectNodes(".//*[@margin]"))
			{
				string val = n3.GetText("@margin");
				if (val == "parent" && n3.ParentNode != null)
					val = n3.ParentNode.GetText("@margin");
				ExplodeMultiValAttribute(n3, val, "mt", "mr", "mb", "ml");
			}

			// explose borderwidth into individual sides
			foreach(Node n in xmlTemplate.SelectNodes(".//*[@borderwidth]"))
			{
				string val = n.GetText("@borderwidth");
				if (val == "parent" && n.ParentNode != null)
					val = n.ParentNode.GetText("@borderwidth");
				ExplodeMultiValAttribute(n, val, "bwt", "bwr", "bwb", "bwl");
			}

			// explose borderstyle into individual sides
			foreach(Node n in xmlTemplate.SelectNodes(".//*[@borderstyle]"))
			{
				string val = n.GetText("@borderstyle");
				if (val == "parent" && n.ParentNode != null)
					val = n.ParentNode.GetText("@borderstyle");
				ExplodeMultiValAttribute(n, val, "bst", "bsr", "bsb", "bsl");
			}

			// explose bordercolor into individual sides
			foreach(Node n in xmlTemplate.SelectNodes(".//*[@bordercolor]"))
			{
				string val = n.GetText("@bordercolor");
				if (val == "parent" && n.ParentNode != null)
					val = n.ParentNode.GetText("@bordercolor");
				ExplodeMultiValAttribute(n, val, "bct", "bcr", "bcb", "bcl");
			}
			
			// All colour attributes are normalised to #RRGGBBAA here, which StringToColor
			// requires.
			foreach(Node n in xmlTemplate.SelectNodes(".//@color"))
	 			n.Value = ExplodeColor(n.Value);
			
			foreach(Node n in xmlTemplate.SelectNodes(".//@backgroundcolor|.//@bcl|.//@bct|.//@bcr|.//@bcb"))
	 			n.Value = ExplodeColor(n.Value);
		}
		
		/// <summary>
		/// Fills the four named attributes (top, right, bottom, left in every caller) from a comma
		/// list, with each missing value repeating the one before it. For example, "0,2,4" gives 0,
		/// 2, 4, 4 and "5" gives 5 on all sides, so a missing left copies bottom rather than right.
		/// </summary>
		protected void ExplodeMultiValAttribute(Node n, string s, string a1, string a2, string a3, string a4)
		{
			string[] vals = s.Split(",".ToCharArray());
			string val1 = vals[0];
			string val2 = (vals.Length > 1 ? vals[1] : val1);
			string val3 = (vals.Length > 2 ? vals[2] : val2);
			string val4 = (vals.Length > 3 ? vals[3] : val3);
			n.SetAttribute(a1, val1);
			n.SetAttribute(a2, val2);
			n.SetAttribute(a3, val3);
			n.SetAttribute(a4, val4);
		}			
		
		/// <summary>
		/// Any value not starting with # becomes transparent black. Short forms are widened by
		/// doubling each digit, and missing alpha becomes FF, so "#a05" gives "#AA0055FF" and
		/// "#12345" gives "#11223344FF"... a 5 character value like "#a05f" gives "#AA0055FF".
		/// Seven characters get FF appended, and any other length is returned unchanged. The # test
		/// runs before Trim, so a leading space also yields transparent.
		/// </summary>
		private String ExplodeColor(String color)
		{
			if (!color.StartsWith("#", StringComparison.OrdinalIgnoreCase))
				return "#00000000";	// "#RRGGBBAA";
			
			color = color.ToUpper(CultureInfo.InvariantCulture).Trim();
			
			if (color.Length == 4) // x RGB
				return "#" + color.Substring(1,1) + color.Substring(1,1) + color.Substring(2,1) + color.Substring(2,1) + color.Substring(3,1) + color.Substring(3,1) + "FF";

			if (color.Length == 5) // x RGBA
				return "#" + color.Substring(1,1) + color.Substring(1,1) + color.Substring(2,1) + color.Substring(2,1) + color.Substring(3,1) + color.Substring(3,1) + color.Substring(4,1) + color.Substring(4,1);

			if (color.Length == 7) // xx RR GG BB
				return color + "FF";

			return color; //  xx RR GG BB AA;
		}

		/// <summary>
		/// A ref include copies the non-comment children of the nearest element named by ref,
		/// searched within ever higher ancestors, in front of the include element. A template
		/// include loads another template file and appends its pages and fonts to this template's
		/// pages and fonts elements. The list is selected once, so include elements that arrive
		/// inside copied content are not expanded, but the final removal deletes them too.
		/// </summary>
		protected void ExplodeIncludes()
		{
			foreach(Node n in xmlTemplate.SelectNodes(".//include"))
			{
				// look for reference sections to include
				if (n.HasAttribute("ref"))
				{
					Node includenode = null;
					// Starts at the include's parent and climbs, so the first ancestor whose
					// subtree holds a matching @name wins.
					for(Node ans = n.ParentNode; includenode == null && ans != null; ans = ans.ParentNode)
						includenode = ans.SelectSingleNode(".//*[@name='" + n.GetText("@ref") + "']");
					if (includenode != null)
					{
						foreach(Node include in includenode.SelectNodes("*"))
							if (include.NodeType != XmlNodeType.Comment)
								n.ParentNode.InsertBefore( include.Clone(), n);
					}
				}
				
				// include whole template or template portions
				if ( n.HasAttribute("template") && Administratie.AdministratieInfo.SpecialPath != null && Administratie.AdministratieInfo.SpecialPath.AdministratieDirectory != null )
				{
					// locate file
					string fname = n.GetAttribute("template");
					// A relative name is tried in the administration directory first and then in
					// the business layer's data directory; an absolute name is used as given, and
					// a file that is not found is skipped.
					if ( Misc.IsPathRelative(fname) )
					{
						string shortfname = fname;
						fname = Misc.AddBS(Administratie.AdministratieInfo.SpecialPath.AdministratieDirectory) + shortfname;
						if ( !System.IO.File.Exists(fname) )
							fname = Misc.AddBS(Administratie.BusinessLayer.DataDirectory) + shortfname;
					}
					if (System.IO.File.Exists(fname))
					{
						Document d = new Document();
						d.Load(fname);
						
						// pages?
						NodeList pages = d.SelectNodes("template/pages/page");
						Node pp = xmlTemplate.Root.CreatePath("pages");
						foreach (Node p in pages)
						{
							Node ip = xmlTemplate.ImportNode(p, true);
							// An include-level printer overrides the printer of every imported
							// page.
							if (n.HasAttribute("printer"))
							  ip.SetAttribute("printer", n.GetAttribute("printer"));
							pp.AppendChild(ip);
						}
						
						// fonts? 
						NodeList fonts = d.SelectNodes("template/fonts/font");
						if (fonts.Count > 0)
						{
							Node fp = xmlTemplate.Root.CreatePath("fonts");
							foreach (Node font in fonts)
							{
								Node fi = xmlTemplate.ImportNode(font, true);
								fp.AppendChild(fi);
							}
						}
					}
				}
			}
            // Runs after the loop so that inserting before each include element does not disturb
            // the iteration.
            xmlTemplate.SelectNodes(".//include").RemoveAll();
		}
		
		/// <summary>
		/// Computes width, height, x and y for a node and then recurses into its children. Width
		/// comes before height because wrapped text needs cx, and x and y come after so that '*'
		/// can use the sizes of earlier siblings. Values already cached as attributes are reused,
		/// so a node is only computed once.
		/// </summary>
		protected void ProcessSizePosition(Node n)
		{
			GetCX(n);
			GetCY(n);
			GetX(n);
			GetY(n);
			
			foreach(Node n2 in n.SelectNodes("*"))
				if (n2.NodeType != XmlNodeType.Comment)
					ProcessSizePosition(n2);
		}

        protected float GetX(Node n)
		{
			if (!n.HasAttribute("x"))
			{
				float offsetx = (n.ParentNode != null) ? GetPL(n.ParentNode) : 0;
				SizePosition x = new SizePosition(0);
				
				// if no position, set it to all to the right of the previous element, even if it might overlap (next)
				if (!n.HasAttribute("left"))
					switch(n.Name)
					{
						case "text" :
						case "barcode" :
							n.SetAttribute("left", "*");
							break;
							
						default :
							n.SetAttribute("left", "0");
							break;
					}
				
				// iterate left expression
				Match m = Regex.Match(n.GetText("@left", "0"), "(?:[\\+\\-]|^)[^\\+\\-]*");
				while(m.Success)
				{
					string s = m.Value;
					// * is replaced by "end of previous element"
					if (s == "*")
					{
						s = "0";
						// Skips lines and siblings without a computed x, such as comments; with no
						// match the term is 0.
						for( Node n2 = n.PreviousSibling; n2 != null; n2 = n2.PreviousSibling)
							if (n2.Name != "line" && n2.HasAttribute("x"))
							{
								// The sibling's x already contains the parent padding, so offsetx
								// is subtracted here and added back once at the end.
								s = Conversions.FloatToString (GetX(n2) + ( GetCX(n2) + GetMR(n2) ) - offsetx);
								break;
							}
					}
					else if (s == "$")
					{
						s = "0";
						for( Node n2 = n.PreviousSibling; n2 != null; n2 = n2.PreviousSibling)
							if (n2.HasAttribute("x"))
							{
								s = Conversions.FloatToString (GetX(n2) - offsetx);
								break;
							}
					}
					
					SizePosition sp = new SizePosition(s);
					// Percent terms are taken of the parent's inner width (cx minus its left and
					// right padding).
					if (sp.unit == SizePosition.Unit.percent)
						sp = new SizePosition(GetParentWidth(n) * sp.value / 100f);
					
					x.value += sp.value;
					m = m.NextMatch();
				}
				
				// add offsets
				x.value += offsetx;
				x.value += GetML(n);
				
				n.SetAttribute("x", Conversions.FloatToString(x.value));
				return x.value;
			}
			
			float fx = Conversions.StringToFloat(n.GetAttribute("x"));
			return fx;
		}

		protected float GetCX(Node n)
		{
			if (!n.HasAttribute("cx"))
			{
				SizePosition cx = new SizePosition(0);
				
				if (n.Name == "var")
					cx = new SizePosition(0);	// don't need to show vars
				else				
				{
					if (!n.HasAttribute("width"))
						switch(n.Name)
						{
							case "text" : // filled by code below..
							case "barcode" : 
								switch(xmlTemplate.GetText("template/@target", "all"))
								{
									case "xls": n.SetAttribute("width", "1"); break;
									case "raw": n.SetAttribute("width", n.InnerText.Length.ToString()); break;
									default: n.SetAttribute("width", "auto"); break;
								}
								break;
							case "image" : n.SetAttribute("width", "0"); break;
							default : n.SetAttribute("width", "100%"); break;
						}
					
					Match m = Regex.Match(n.GetText("@width", "100%"), "(?:[\\+\\-]|^)[^\\+\\-]*");
					while(m.Success)
					{
						string s = m.Value;
						SizePosition sp = new SizePosition(0);
						if (s == "auto")
						{
							// auto means as wide as the right-most child edge, starting from the
							// left padding, plus the right padding; child x values already include
							// the left padding.
							float r = GetPL(n);

							// determine width on content
							foreach(Node n2 in n.SelectNodes("*"))
								if (n2.NodeType != XmlNodeType.Comment)
									r = Math.Max(r, GetX(n2) + GetCX(n2));

							r += GetPR(n);
								
							s = Conversions.FloatToString(r);
							sp = new SizePosition(s);
						}
						else if (s == "*")
						{
							// '*' shares what is left of the parent's inner width equally among
							// the siblings whose width contains '*', this node included. For
							// example, with inner width 100, fixed siblings of 20 and 30 and two
							// star siblings, each gets 25; margins are not subtracted here.
							float minusWidth = 0;
							int nStars = 0;
							
							// count fixed width elements in siblings + count stars
							foreach(Node n2 in n.ParentNode.SelectNodes("*"))
								if (n2.NodeType != XmlNodeType.Comment)
								{
									if (n2.GetText("@width").Contains("*"))
										nStars++;
									else
										minusWidth += GetCX(n2);
								}
							
							// substract from parent width and divide by nr. of stars
							minusWidth = GetParentWidth(n) - minusWidth;
							minusWidth /= nStars;
							sp = new SizePosition(minusWidth);
						}
						else
							sp = new SizePosition(s);
						
						// Percent widths lose the node's own left and right margins. For example,
						// with inner width 200, 50%, ml=5 and mr=5, cx is 90; plain numbers and
						// '*' keep their margins.
						if (sp.unit == SizePosition.Unit.percent)
						{
							sp = new SizePosition(GetParentWidth(n) * sp.value / 100f);
							sp.value -= GetML(n) + GetMR(n);
						}
						
						cx.value += sp.value;
						m = m.NextMatch();
					}
				}
				
				n.SetAttribute("cx", Conversions.FloatToString(cx.value));
				return cx.value;
			}
			return Conversions.StringToFloat(n.GetAttribute("cx"));
		}
		
		protected float GetY(Node n)
		{
			if (!n.HasAttribute("y"))
			{
				float offsety = (n.ParentNode != null) ? GetPT(n.ParentNode) : 0;
				SizePosition y = new SizePosition(0);
				
				// if no position, set it below the previous element, even if it might overlap (next)
				if (!n.HasAttribute("top"))
					switch(n.Name)
					{
						case "text" :
						case "barcode" :
							n.SetAttribute("top", "0");
							break;
							
						default :
							n.SetAttribute("top", "*");
							break;
					}
				
				// iterate top expression
				Match m = Regex.Match(n.GetText("@top", "0"), "(?:[\\+\\-]|^)[^\\+\\-]*");
				while(m.Success)
				{
					string s = m.Value;
					// * is replaced by "end of previous element"
					if (s == "*")
					{
						s = "0";
						for( Node n2 = n.PreviousSibling; n2 != null; n2 = n2.PreviousSibling)
							if (n2.Name != "line" && n2.HasAttribute("y"))
							{
								s = Conversions.FloatToString (GetY(n2) + ( GetCY(n2) + GetMB(n2) ) - offsety);
								break;
							}
					}
					else if (s == "$")
					{
						s = "0";
						for( Node n2 = n.PreviousSibling; n2 != null; n2 = n2.PreviousSibling)
							if (n2.HasAttribute("y"))
							{
								s = Conversions.FloatToString (GetY(n2) - offsety);
								break;
							}
					}
						
					SizePosition sp = new SizePosition(s);
					if (sp.unit == SizePosition.Unit.percent)
						sp = new SizePosition(GetParentHeight(n) * sp.value / 100f);
					
					y.value += sp.value;
					m = m.NextMatch();
				}
				
				// add offsets
				y.value += offsety;
				y.value += GetMT(n);				
				
				n.SetAttribute("y", Conversions.FloatToString(y.value));
				return y.value;
			}
			return Conversions.StringToFloat(n.GetAttribute("y"));
		}

		protected float GetCY(Node n)
		{
			if (!n.HasAttribute("cy"))
			{
				SizePosition cy = new SizePosition(0);
				
				if (n.Name == "var")
					cy = new SizePosition(0);	// don't need to show vars
				else				
				{
					if (!n.HasAttribute("height"))
						switch(n.Name)
						{
							case "text" : // see below
								switch(xmlTemplate.GetText("template/@target", "all"))
								{
									case "xls": n.SetAttribute("height", "1"); break;
									case "raw": n.SetAttribute("height", "1"); break;
									default: 
										// Width is computed first because the wrap measurement
										// needs it; a zero width skips measuring.
										float cx = GetCX(n);
										int font = n.GetInt("@font", true, 0);
										float fontheight = xmlTemplate.GetFloat("template/fonts//font[@id='" + font + "']/@height", 4f); 
										if (n.GetAttributeBool("wrap") && cx != 0)
										{
											Node FontNode = xmlTemplate.SelectSingleNode("template/fonts//font[@id='" + font + "']");
											if (FontNode != null && !Fonts.ContainsKey(font))
												Fonts.Add(font, CreateFont(FontNode));
											n.SetAttribute("height", Conversions.FloatToString( Math.Max(fontheight * 1.3f, Fonts.ContainsKey(font) ? CalcTextHeight(font, n.InnerText, cx) : 0f ) ) );
										}
										else
											n.SetAttribute("height", Conversions.FloatToString(fontheight*1.3f));
										break;
								}
								break;
							case "image" : 
								n.SetAttribute("height", "0"); 
								break;
							default : 
								n.SetAttribute("height", "auto"); 
								break;
						}
					
					cy = new SizePosition(0);
					Match m = Regex.Match(n.GetText("@height", "auto"), "(?:[\\+\\-]|^)[^\\+\\-]*");
					while(m.Success)
					{
						SizePosition sp = new SizePosition(0);
						string s = m.Value;
						if (s == "auto")
						{
							// Unlike auto width, auto height includes the node's own top and
							// bottom margins as well as its padding.
							float r = GetPT(n) + GetMT(n);

							// determine height on content
							foreach(Node n2 in n.SelectNodes("*"))
								if (n2.NodeType != XmlNodeType.Comment)
									r = Math.Max(r, GetY(n2) + GetCY(n2));

							r += GetPB(n) + GetMB(n);

							s = Conversions.FloatToString(r);
							sp = new SizePosition(s);
						}
						else if (s == "*")
						{
							// Only siblings whose height contains no '*' count as fixed; the rest,
							// this node included, share what remains after the node's top and
							// bottom margins are also subtracted. For example, with inner height
							// 100, fixed siblings of 40 and no margins, two star siblings get 30
							// each.
							float minusHeight = 0;
							int nStars = 0;
							
							// count fixed height elements in siblings + count stars
							foreach(Node n2 in n.ParentNode.SelectNodes("*"))
								if (n2.NodeType != XmlNodeType.Comment)
								{
									if (!n2.GetText("@height").Contains("*"))
										minusHeight += GetCY(n2);
									else
										nStars++;
								}
							
							// substract from parent height and divide by nr. of stars
							minusHeight = GetParentHeight(n) - minusHeight;
							minusHeight -= GetMT(n) + GetMB(n);
							minusHeight /= nStars;
							sp = new SizePosition(minusHeight);
						}
						else
							sp = new SizePosition(s);
						
						if (sp.unit == SizePosition.Unit.percent)
						{
							sp = new SizePosition(GetParentHeight(n) * sp.value / 100f);
							sp.value -= GetMT(n) + GetMB(n);
						}
	
						cy.value += sp.value;
						m = m.NextMatch();
					}
					
					// maxheight is a little bit different because we need to take the smallest value, * means FILL
					if (n.HasAttribute("maxheight"))
					{
						float maxheight = 0;
						m = Regex.Match(n.GetText("@maxheight", "0"), "(?:[\\+\\-]|^)[^\\+\\-]*");
						while(m.Success)
						{
							string s = m.Value;
							// * is replaced by "end of previous element"
							if (s == "*")
							{
								maxheight = 0;
								foreach(Node n2 in n.ParentNode.SelectNodes("*"))
									if (n2.NodeType != XmlNodeType.Comment)
										if (n2.GetText("@height") != "*")
											if (n2.GetText("@maxheight") != "*")
												maxheight += GetCY(n2);
								
								maxheight = GetParentHeight(n) - maxheight;
								maxheight -= GetMT(n) + GetMB(n);
								
							}
							else
							{
								SizePosition sp = new SizePosition(s);
								if (sp.unit == SizePosition.Unit.percent)
								{
									sp = new SizePosition(GetParentHeight(n) * sp.value / 100f);
									sp.value -= GetMT(n) + GetMB(n);
								}
								
								maxheight += sp.value;
							}
							m = m.NextMatch();
						}						
						
						cy.value = Math.Min(cy.value, maxheight);
					}
				}
				
				n.SetAttribute("cy", Conversions.FloatToString(cy.value));
				return cy.value;
			}
			return Conversions.StringToFloat(n.GetAttribute("cy"));
		}
		
		/// <summary>
		/// Template font heights are millimetres; dividing by 25.4 and multiplying by DpiY gives
		/// pixels, so a height of 4 at 96 dpi is about 15.1 pixels.
		/// </summary>
		private Font CreateFont(Node font)
		{
			FontStyle style = FontStyle.Regular;
			if (font.GetAttributeBool("bold"))
				style |= FontStyle.Bold;
			if (font.GetAttributeBool("italic"))
				style |= FontStyle.Italic;
			if (font.GetAttributeBool("strikethrough"))
				style |= FontStyle.Strikeout;
			if (font.GetAttributeBool("underline"))
				style |= FontStyle.Underline;

			float fontheight = font.GetAttributeFloat("height");
			fontheight /= 25.4f;
			fontheight *= FontCalcGraphics.DpiY;

			return new Font(font.GetAttribute("name"), fontheight, style, GraphicsUnit.Pixel );
		}
		
		/// <summary>
		/// Converts the width in millimetres to whole pixels, using DpiY for the horizontal
		/// direction too, measures the wrapped text and converts the height back to millimetres.
		/// For example, a width of 50 at 96 dpi gives 188 pixels after flooring.
		/// </summary>
		private float CalcTextHeight(int fontIdx, string text, float width)
		{
			Font font = Fonts[fontIdx];
			StringFormat sf = new StringFormat();
			sf.FormatFlags |= StringFormatFlags.FitBlackBox;
			sf.FormatFlags |= StringFormatFlags.NoClip;
			float fwidth = width;
			fwidth /= 25.4f;
			fwidth *= FontCalcGraphics.DpiY;
			SizeF size = FontCalcGraphics.MeasureString(text, font, (int)Math.Floor(fwidth), sf);
			return size.Height / FontCalcGraphics.DpiY * 25.4f;
		}

		
		/// <summary>
		/// The parent's cx minus its left and right padding, computing the parent's cx if needed; a
		/// node without a parent gets 0.
		/// </summary>
		protected float GetParentWidth(Node n)
		{
			Node nParent = n.ParentNode;
			if (nParent == null)
				return 0;
			return GetCX(nParent) - GetPL(nParent) - GetPR(nParent);
		}

		protected float GetParentHeight(Node n)
		{
			Node nParent = n.ParentNode;
			if (nParent == null)
				return 0;
			SizePosition parentHeight = new SizePosition(nParent.GetText("@cy", "100%"));
			if (parentHeight.unit == SizePosition.Unit.percent)
				parentHeight = new SizePosition(GetParentHeight(nParent) * parentHeight.value / 100f);
			return parentHeight.value - GetPT(nParent) - GetPB(nParent);
		}
		
		protected float GetPL(Node n)
		{
			if (n == null)
				return 0;
			SizePosition val = new SizePosition(n.GetText("@pl", "0"));
			if (val.unit == SizePosition.Unit.percent)
				val = new SizePosition(GetParentWidth(n) * val.value / 100f);
			return val.value;
		}

		protected float GetPR(Node n)
		{
			if (n == null)
				return 0;
			SizePosition val = new SizePosition(n.GetText("@pr", "0"));
			if (val.unit == SizePosition.Unit.percent)
				val = new SizePosition(GetParentWidth(n) * val.value / 100f);
			return val.value;
		}

		protected float GetPT(Node n)
		{
			if (n == null)
				return 0;
			SizePosition val = new SizePosition(n.GetText("@pt", "0"));
			if (val.unit == SizePosition.Unit.percent)
				val = new SizePosition(GetParentHeight(n) * val.value / 100f);
			return val.value;
		}

		protected float GetPB(Node n)
		{
			if (n == null)
				return 0;
			SizePosition val = new SizePosition(n.GetText("@pb", "0"));
			if (val.unit == SizePosition.Unit.percent)
				val = new SizePosition(GetParentHeight(n) * val.value / 100f);
			return val.value;
		}

		protected float GetML(Node n)
		{
			if (n == null)
				return 0;
			SizePosition val = new SizePosition(n.GetText("@ml", "0"));
			if (val.unit == SizePosition.Unit.percent)
				val = new SizePosition(GetParentWidth(n) * val.value / 100f);
			return val.value;
		}

		protected float GetMR(Node n)
		{
			if (n == null)
				return 0;
			SizePosition val = new SizePosition(n.GetText("@mr", "0"));
			if (val.unit == SizePosition.Unit.percent)
				val = new SizePosition(GetParentWidth(n) * val.value / 100f);
			return val.value;
		}

		protected float GetMT(Node n)
		{
			if (n == null)
				return 0;
			SizePosition val = new SizePosition(n.GetText("@mt", "0"));
			if (val.unit == SizePosition.Unit.percent)
				val = new SizePosition(GetParentHeight(n) * val.value / 100f);
			return val.value;
		}

		protected float GetMB(Node n)
		{
			if (n == null)
				return 0;
			SizePosition val = new SizePosition(n.GetText("@mb", "0"));
			if (val.unit == SizePosition.Unit.percent)
				val = new SizePosition(GetParentHeight(n) * val.value / 100f);
			return val.value;
		}

		
		/// <summary>
		/// A number with a unit parsed from template text. Callers only act on percent, so em and
		/// pt values arrive as plain numbers with no conversion.
		/// </summary>
		private class SizePosition 
		{
			public SizePosition() { }
			
			public SizePosition(float value)
				: this(value, Unit.pixels) { }
			
			public SizePosition(float value, Unit unit)
			{
				this.value = value; 
				this.unit = unit; 
			}
			
			/// <summary>
			/// Whitespace is removed and the text lowercased before the unit suffix is read; then
			/// everything except digits, dots and signs is stripped. For example, " 12.5 % "
			/// becomes percent 12.5 and "-3pt" becomes point -3.
			/// </summary>
			public SizePosition(string s)
			{
				// unify string
				s = Regex.Replace(s, @"\s+", "").ToLower(CultureInfo.InvariantCulture);
				
				// process unit
				unit = Unit.pixels;
				if (s.EndsWith("%", StringComparison.OrdinalIgnoreCase)) unit = Unit.percent;
				else if (s.EndsWith("em", StringComparison.OrdinalIgnoreCase)) unit = Unit.em;
				else if (s.EndsWith("pt", StringComparison.OrdinalIgnoreCase)) unit = Unit.point;
				s = Regex.Replace(s, @"[^0-9\.\-\+]+", "");
				value = Conversions.StringToFloat(s);
            }

			public enum Unit { pixels, point, em, percent };
			public float value;
			public Unit unit;
		}
		
		#region processing data to nodes
		
		/// <summary>
		/// Named collections that codes like [name.field] read; filled by SetDataSet and by pivot
		/// table generation with pivot0, pivot1 and so on.
		/// </summary>
		private Dictionary<string, DataSet> DataSets = new Dictionary<string, DataSet>();
		/// <summary>
		/// Draw overwrites this and ShowBlockElements with its arguments.
		/// </summary>
		public bool DrawGrid = true;
		public bool ShowBlockElements = true;

		/// <summary>
		/// SetDataSet leaves Name empty, since the dictionary key is what lookups use; the pivot
		/// code fills it in.
		/// </summary>
		public class DataSet 
		{ 
			public string Name = "";
			public BaseEntityCollection bec;
			public DataSet() { }
			public DataSet(string Name, BaseEntityCollection bec) 
				{ this.Name = Name; this.bec = bec; }
		}
		
		/// <summary>
		/// A second call with the same name replaces the earlier collection.
		/// </summary>
		public void SetDataSet(string name, BaseEntityCollection data)
		{
			DataSet ds = new DataSet();
			ds.bec = data;
			if (DataSets.ContainsKey(name))
				DataSets.Remove(name);
			DataSets.Add(name, ds);
		}
				
		/// <summary>
		/// Matches one bracketed code with no ']' inside; group 1 holds the text between the
		/// brackets, for example "debtor.Name" from "[debtor.Name]".
		/// </summary>
		private Regex reCode = new Regex(@"\[([^\]]+)]");
		/// <summary>
		/// A MatchEvaluator only receives the match, so ParseCode stores the node and pass here
		/// just before running reCode.Replace.
		/// </summary>
		private Node NodeForEval;
		private int PassForEval;

		protected Node GenerateData()
		{
			Document doc = new Document("<pages/>");
			
			int pageidx = 0;
			foreach(Node page in xmlTemplate.SelectNodes(".//page"))
			{
				pageidx = GeneratePage(page, doc.Root, pageidx);
				if (pageidx < 0)
					return null;
			}
				
			// Reset because node numbering changed since the per-page caches were built.
			VarCache = new Dictionary<string, NodeList>();	// speeds up processing for vars
			ParseCodes(doc.Root, 1);
			return doc.Root;
		}
		
		protected void ParseCodes(Node n, int pass)
		{
			if (feedback != null)
				feedback.SetProgressFeedbackAction(99999, "Codes vertalen... ");
			
			switch(n.Name)
			{
				case "text":
				case "barcode":
				case "var":
					ParseCode(n, pass);
					break;
			}

			NodeList texts = n.SelectNodes(".//text");
			NodeList barcodes = n.SelectNodes(".//barcode");
			NodeList vars = n.SelectNodes(".//var");
			
			int lastPercentage = -1;
			int idx = 0;
			// The extra 1 keeps the total above zero and the percentage below 100 until the final
			// message.
			int total = texts.Count + vars.Count + barcodes.Count + 1;
			
			for(int i = 0; i < texts.Count; i++)
			{
				// progress feedback
				if (feedback != null)
				{
					int percentage = idx * 100 / total;
					if (percentage != lastPercentage)
					{		
						lastPercentage = percentage;
						if (feedback != null)
							feedback.SetProgressFeedbackAction(-1, "Codes vertalen (" + lastPercentage.ToString(CultureInfo.InvariantCulture) + "%)");
					}
				}

				// process node
				ParseCode(texts[i], pass);
				idx++;
			}

			for(int i = 0; i < barcodes.Count; i++)
			{
				// progress feedback
				if (feedback != null)
				{
					int percentage = idx * 100 / total;
					if (percentage != lastPercentage)
					{		
						lastPercentage = percentage;
						if (feedback != null)
							feedback.SetProgressFeedbackAction(-1, "Codes vertalen (" + lastPercentage.ToString(CultureInfo.InvariantCulture) + "%)");
					}
				}

				// process node
				ParseCode(barcodes[i], pass);
				idx++;
			}

			for(int i = 0; i < vars.Count; i++)
			{
				// progress feedback
				if (feedback != null)
				{
					int percentage = idx * 100 / total;
					if (percentage != lastPercentage)
					{		
						lastPercentage = percentage;
						if (feedback != null)
							feedback.SetProgressFeedbackAction(-1, "Codes vertalen (" + lastPercentage.ToString() + "%)");
					}
				}
				
				// process node
				ParseCode(vars[i], pass);
				idx++;
			}
			
			// process variables - AFTER we've changed [] to the actual data
			Dictionary<string, object> sums = new Dictionary<string, object>();
			for(int i = 0; i < vars.Count; i++)
			{
				string name = vars[i].GetText("@name");
				switch(vars[i].GetText("@operation"))
				{
					case "SUM":
						Decimal runningtotal = new Decimal(0);
						if (sums.ContainsKey(name))
							runningtotal = (Decimal)sums[name];
						runningtotal += new Decimal(Conversions.StringToDecimal(vars[i].GetText("@tv")));
						sums[name] = runningtotal;
						vars[i].SetAttribute("value", runningtotal.ToString());
						break;
					
					case "SET":
						sums[name] = new Decimal(Conversions.StringToDecimal(vars[i].GetText("@value")));
						break;
					
					case "STRINGSET":
						sums[name] = vars[i].GetText("@value");
						break;
					
					case "CONCATENATE":
						string conc = "";
						if (sums.ContainsKey(name) && sums[name] != null)
							conc = sums[name].ToString();
						conc += vars[i].GetText("@value");
						sums[name] = conc;
						vars[i].SetAttribute("value", conc);
						break;
					
				}
			}
			
			if (feedback != null)
				feedback.SetProgressFeedbackAction(-1, "Codes vertalen (100%)");
		}
		
		protected void ParseCode(Node n, int pass)
		{
			// process a var node by filling in the data value
			if (n.Name == "var")
			{
				if ( !(n.GetText("@parse") == "fast" && n.GetText("@value").Length > 0)  )	// <var parse="fast" value="[tally:5][debtor.Column]" />
				{
					string code = n.GetText("@src");
					conditionNode = n;
					object result = this.ConditionParser.ParseFormula(code, new ConditionParser2.GetValue(GetConditionValue));
					switch(n.GetAttribute("operation"))			// <var src="[send-percentage] * 100" operation="SUM" name="TotalPercentageDiscount" />
					{
						case "SUM":
							// SUM results become Decimal, or Money for a Money, and are stored in
							// @tv only; ParseCodes turns them into running totals in @value.
							if (result == null)
								result = new Decimal(0);
							else if (result is String)
								result = new Decimal(Conversions.StringToDecimal((String)result));
							if (result is Decimal)
								result = new Decimal(((Decimal)result).Value);
							if (result is Money)
								result = new Money(((Money)result).Value, ((Money)result).Code);
							
							// the per-node value for the running total
							n.SetAttribute("type", "decimal");
							n.SetAttribute("tv", result.ToString());
							return;
						case "SET":
						case "STRINGSET":
						case "CONCATENATE":
						default:
							if (result == null)
								result = "";
							break;
					}
					
					// @type is what FindVar later uses to turn @value back into a Date, DateTime,
					// Decimal, int or bool.
					if (result is BaseEntity)
					{
						if (result is Date)
						{
							code = ((Date)result).ToString();
							n.SetAttribute("type", "date");
						}
						if (result is DateTime)
						{
							code = ((DateTime)result).ToString();
							n.SetAttribute("type", "datetime");
						}
						if (result is Decimal)
						{
							code = ((Decimal)result).ToString();
							n.SetAttribute("type", "decimal");
						}
						else if (result is Money)
						{
							code = ((Money)result).ToString();
							n.SetAttribute("type", "decimal");
						}
						else
							code = ((BaseEntity)result).ToString();
					}
					else if (result is Int32)
					{
						code = result.ToString();
						n.SetAttribute("type", "int");
					}
					else if (result is Boolean)
					{
						code = ((Boolean)result) ? "true" : "false";
						n.SetAttribute("type", "bool");
					}
					else
						code = result.ToString();
					
					// set this evaluated value as an attribute, because we need its native value for later <vars>
					n.SetAttribute("value", code);
					return;
				}
			}
			else
			{
				// process inline codes (and [tally], etc.)
				string c = n.InnerText;
				NodeForEval = n;
				PassForEval = pass;
				c = reCode.Replace(c, new MatchEvaluator(ParseCodeEvaluator));
				n.InnerText = c;
			}
		}
		
		/// <summary>
		/// Splits off the modifier after the first ':' ("[a.b:m]" gives code a.b and modifier m)
		/// and applies it once here. When the value and modifier result stay null, as page codes do
		/// in pass 0, the bracketed text is left in place for a later pass.
		/// </summary>
		protected string ParseCodeEvaluator(Match m)
		{
			string code = m.Groups[1].Value;
			string operation = "";
			int coli = code.IndexOf(":", StringComparison.OrdinalIgnoreCase);
			if (coli >=0)
			{
				// handle modifier
				operation = code.Substring(coli+1);
				code = code.Substring(0, coli);
			}

			object resultObj = ParseCode(NodeForEval, code, PassForEval);
			resultObj = ConditionParser2.ParseModifiers(resultObj, operation, df);
			if (resultObj != null)
				return resultObj.ToString();

			// the (xxx:modifier) failed, return to the orignal value
			return m.Groups[0].Value;
		}
		
		/// <summary>
		/// Used by conditions and formulas (pass 1) and by table data lookups (pass 0). Pass 1
		/// turns an unresolved code into an empty string, while pass 0 keeps null so the caller can
		/// tell the value is not known yet.
		/// </summary>
		protected object ParseCode(Node n, string code, int pass)
		{
			// handle modifier
			string operation = "";
			int coli = code.IndexOf(":", StringComparison.OrdinalIgnoreCase);
			if (coli >= 0)
			{
				operation = code.Substring(coli+1);
				code = code.Substring(0, coli);
			}
			
			// get value
			object resultObj = ParseCode2(n, code, pass);
			
			// first pass, err on empty string rather than null
			if (resultObj == null && pass == 1)
				resultObj = "";
			
			// process modifier
			if (resultObj != null)
				resultObj = ConditionParser2.ParseModifiers(resultObj, operation, df);
			return resultObj;
		}


		private Dictionary<string, NodeList> VarCache = new Dictionary<string, NodeList>();
		
		/// <summary>
		/// Prefills entries for every var name under pages; names already cached keep their earlier
		/// lists.
		/// </summary>
		protected void BuildVarCache(Node pages)
		{
			foreach(Node nv in pages.SelectNodes(".//var"))
			{
				string var = nv.GetText("@name");
				if (!VarCache.ContainsKey(var))
					VarCache[var] = pages.SelectNodes(".//var[@name='" + var + "']");
			}
		}
		
		protected Node FindVar(Node current, string name)
		{
			if (!VarCache.ContainsKey(name))
			{
				Node xp = current.FindAncestor("pages");
				if (xp == null)
					xp = current.FindAncestor("page");
				if (xp != null)
					VarCache[name] = xp.SelectNodes(".//var[@name='" + name + "']");
				else
					return null;
			}
			
			int nn = current.GetAttributeInt("nn", 0);
			Node found = null;
			foreach(Node n in VarCache[name])
			{
				if (n.GetAttributeInt("nn") >= nn)
					break;
				found = n;
			}
			return found;
		}
		
		protected object ParseCode2(Node n, string code, int pass)
		{
			Node np = n;

			string parentblock = "";
			while(code.StartsWith(".", StringComparison.OrdinalIgnoreCase))
			{
				parentblock += ".";
				code = code.Substring(1);
			}
			if (parentblock.Length > 0)
			{
				// find data attribute
				string d;
				while ( (d = np.GetText("@data")).Length == 0 && np.ParentNode != null)
					np = np.ParentNode;
				
				// work upwards until we encounter other than .
				while(d.StartsWith(".", StringComparison.OrdinalIgnoreCase) && np.ParentNode != null)
				{	
					np = np.ParentNode;
					d = np.GetText("@data") + d;
				}
				
				// we may need to do this 1 more time if we encountered a @sel with different selection
				parentblock = parentblock.Substring(1);
				while(d.Length > 0 && parentblock.Length > 0)
				{
					int p = d.LastIndexOf(".", StringComparison.OrdinalIgnoreCase);
					if (p >= 0)
						d = d.Substring(0, p);
					parentblock = parentblock.Substring(1);
				}
				if (d.Length > 0)
					code = d + "." + code;
			}
			
			string[] codes = code.Split(".".ToCharArray());
			switch(codes[0])
			{
				// Substring(14) drops "administratie." and passes the rest of the path to the
				// administration's indexer.
				case "administratie" : return Administratie[code.Substring(14)];
				case "datum" :
					if (codes.Length > 1)
						switch (codes[1])
						{
							case "vandaag" : return Administratie.BusinessLayer.GetProgramDate();
						}
					return null;
				case "table" :
					if (codes.Length > 1)
						switch (codes[1])
						{
							// determine if we're at the top of the table
							case "bot" :
								Node Table = n.FindAncestor("table");
								if (Table != null && Table.SelectSingleNode(".//*[@ti='" + Table.GetText("@ti") + "' and @bot='true']") != null)
									return true;
								return false;
								
							// determine if we're at the end of the ( or maybe a specific )table
							case "eot" :
								// With a third segment, the last table in the whole document with
								// that @id is checked instead of the enclosing one.
								Node Table2 = null;
								if (codes.Length > 2)
								{
									NodeList l = n.SelectNodes("//table[@id='" + codes[2] + "']");
									if (l.Count > 0)
										Table2 = l[l.Count-1];
								}
								else
									Table2 = n.FindAncestor("table");
								if (Table2 != null && Table2.SelectSingleNode(".//*[@ti='" + Table2.GetText("@ti") + "' and @eot='true']") != null)
									return true;
								return false;
						}
					return null;
					
				case "page" :
					if (codes.Length > 1)
						switch(codes[1])
						{
							// determine if we're at the beginning of the document
							case "first" :
								// @n is the report-wide 0-based page number set by GeneratePage.
								Node page1 = n.FindAncestor("page");
								if (page1 != null && page1.GetAttributeInt("n") == 0)
									return true;
								return false;
								
							// determine if we're at the end of the document
							case "last" :
								int total = 0;
								Node pages2 = n.FindAncestor("pages");
								if (pages2 != null)
									total = pages2.SelectNodes("page").Count;
								
								if (total > 0)
								{
									Node page3 = n.FindAncestor("page");
									if (page3 != null && ((page3.GetAttributeInt("n")+1) == total))
										return true;
									return false;
								}

								return false;
							
							// return number of current page (NOT pagenr. which was already used by a dataitem)
							case "current" :
								// These page codes return null in pass 0, so the bracket survives
								// until GenerateData's pass 1, when all pages exist and are
								// numbered. Current is n+1, previous is n, next is n+2, and "-" is
								// used outside a page.
								if (pass > 0)
								{
									Node page4 = n.FindAncestor("page");
									if (page4 != null)
										return page4.GetAttributeInt("n")+1;
									return "-";            
								}
								return null;
       
							case "previous" :
								if (pass > 0)
								{
									Node page5 = n.FindAncestor("page");
									if (page5 != null)
										return page5.GetAttributeInt("n");
									return "-";            
								}
								return null;
       
							case "next" :
								if (pass > 0)
								{
									Node page6 = n.FindAncestor("page");
									if (page6 != null)
										return page6.GetAttributeInt("n")+2;
									return "-";            
								}
								return null;
       
							case "total" :
								if (pass > 0)
								{
									Node pages1 = n.FindAncestor("pages");
									if (pages1 != null)
										return pages1.SelectNodes("page").Count;
									return "-";
								}
								return null;
						}
					return null;
			}
			
			DataSet ds = null;
			// An empty first segment takes whichever data set the dictionary enumerates first.
			if (codes[0].Length == 0)  // [.accountincode== ]
			{
				foreach(DataSet ds2 in DataSets.Values)
				{
					ds = ds2;
					break;
				}
			}
			else if (DataSets.ContainsKey(codes[0]))
				ds = DataSets[codes[0]];
			else if (pass > 0)
			{
				Node xn = null;
				
				// look for var
				xn = FindVar(n, codes[0]);
				
				if (xn != null)
				{
					switch(xn.GetText("@type"))
					{
						case "date" : 
						case "datetime" :
							// @value is preferred, and @tv is used for SUM vars that have no
							// running total yet.
							System.DateTime? dt = Conversions.StringToDate(xn.GetText("@value", xn.GetText("@tv")));
							if (dt.HasValue)
							{
								if (xn.GetText("@type") == "date")
									return new Date(dt.Value);
								else
									return new DateTime(dt.Value);
							}
							break;
						
						case "decimal" :
							return new Decimal(Conversions.StringToDecimal(xn.GetText("@value", xn.GetText("@tv"))));
						
						case "int" :
							return xn.GetInt("@value", xn.GetInt("@tv"));
						
						case "bool" :
							return xn.GetBool("@value", xn.GetBool("@tv"));
						
						default :
							return xn.GetText("@value", xn.GetText("@tv"));
					}
				}
				
				// can't find var, return empty string
				return "";
			}
			
			if (ds != null)
			{
				// The rest of the path after "name." goes to the collection's indexer; without it
				// the whole collection is returned, which is what tables iterate.
				string subcod = "";
				if (code.Length > (codes[0].Length+1) )
					subcod = code.Substring(codes[0].Length+1);
					
				if (subcod.Length > 0 && ds.bec != null)
					return ds.bec[ subcod ];

				// no subcode, return the entire collection
				return ds.bec;
			}
			return null;
		}
		
		/// <summary>
		/// Node whose condition or formula is being evaluated; GetConditionValue resolves codes
		/// relative to it.
		/// </summary>
		private Node conditionNode = null;
		
		protected void ProcessConditions(Node p, int pass)
		{
			// select conditionals
			NodeList nl;
			if (pass == -1) 
				nl = p.SelectNodes(".//*[@condition0]");
			else if (pass == 0)
				nl = p.SelectNodes(".//*[@condition]");
			else
				nl = p.SelectNodes(".//*[@condition2]");
			
			if (pass == -1 && feedback != null)
				feedback.SetProgressFeedbackAction(99999, "Condititionele elementen werwerken...");
			
			int lastPercentage = -1;
			int idx = 0;
			int total = nl.Count;
			
			foreach(Node n in nl)
			{
				if (pass == -1)
				{
				// progress feedback
					int percentage = idx * 100 / total;
					if (percentage != lastPercentage)
					{		
						lastPercentage = percentage;
						if (feedback != null)
							feedback.SetProgressFeedbackAction(-1, "Condititionele elementen verwerken (" + lastPercentage.ToString(CultureInfo.InvariantCulture) + "%)");
					}
				}
				
				if (!CheckCondition(n, pass))
					n.Remove();
				idx++;
			}
			
			if (pass == -1 && feedback != null)
				feedback.SetProgressFeedbackAction(-1, "Condititionele elementen verwerken (100%)");
		}		

		
		/// <summary>
		/// An empty condition counts as true.
		/// </summary>
		protected bool CheckCondition(Node n, int pass)
		{
			conditionNode = n;
			if (pass == -1)
				return (n.GetText("@condition0").Length == 0) || this.ConditionParser.ParseCondition(n.GetText("@condition0"), new ConditionParser2.GetValue(GetConditionValue));
			else if (pass == 0)
				return (n.GetText("@condition").Length == 0) || this.ConditionParser.ParseCondition(n.GetText("@condition"), new ConditionParser2.GetValue(GetConditionValue));
			else 
				return (n.GetText("@condition2").Length == 0) || this.ConditionParser.ParseCondition(n.GetText("@condition2"), new ConditionParser2.GetValue(GetConditionValue));
		}
		
		/// <summary>
		/// Always uses pass 1, so unknown codes become empty strings and vars and page numbers are
		/// available.
		/// </summary>
		protected object GetConditionValue(string key)
		{
			return ParseCode(conditionNode, key, 1);
		}

		protected int GeneratePage(Node page, Node dest, int currentPage)
		{
			Node result = dest.OwnerDocument.ImportNode(page, true);
			
			// get rid of \rs and triming
			foreach(Node n in result.SelectNodes(".//text[@trim='true']"))
			{
				string s = n.Text.Replace("\r", "");
				string[] vals = s.Split("\n".ToCharArray());
				if (vals.Length > 1)
				{
					s = "";
					foreach(string s2 in vals)
						s += s2.Trim() + "\n";
					s = s.Trim("\n".ToCharArray());
					n.Text = s.Replace("\n", "\r\n");
				}
			}
			
			if (feedback != null)
				feedback.SetProgressFeedbackAction(99999, "Tabellen verwerken");
			
			// table processing
			int tableIndex = 0;
			// All tables are marked first and the first unmarked one is fetched again after each
			// expansion, because rows cloned from a body template carry nested tables whose
			// processed='false' marker is copied with them.
			foreach(Node nn in result.SelectNodes(".//table"))
				nn.SetAttribute("processed", "false");
			for(Node n = result.SelectSingleNode(".//table[@processed='false']"); n != null; n = result.SelectSingleNode(".//table[@processed='false']"))
			{
				n.SetAttribute("processed", "true");
				n.SetAttribute("ti", tableIndex.ToString(CultureInfo.InvariantCulture));
				
				// expand table body templates for each collection element
				BaseEntityCollection bec = ParseCode(n.ParentNode, n.GetText("@data"), 0) as BaseEntityCollection;
				if (bec != null)
				{
					n.SetAttributeInt("rows", bec.Count);
					NodeList bodytemplate = n.SelectNodes("body/*");
					
					if (bodytemplate.Count > 0)
					{
						if (feedback != null)
							feedback.SetProgressFeedbackAction(99999, "Tabellen vullen...");
					
						for(int i = 0; i < bec.Count; i++)
						{
							if (feedback != null)
								feedback.SetProgressFeedbackAction(-1, "Tabellen vullen... " + (i+1).ToString() + "/" + bec.Count.ToString() );
							
							// clone original fragment
							Node n2 = bodytemplate[i % bodytemplate.Count].Clone();
							
							// add index to data (starting at the first table as .)
							string datastring = n2.GetText("@data");
							if (datastring.Length > 0 && !datastring.StartsWith(".", StringComparison.OrdinalIgnoreCase))
								datastring = "." + datastring;
							n2.SetAttribute("ti", tableIndex.ToString());
							// A row's data becomes "." plus its index, plus the template's own
							// data made relative; for example, i=3 and data "lines" give
							// ".3.lines", which ParseCode2 joins with the table's data.
							n2.SetAttribute("data", "." + i.ToString() + datastring);
							if (i == 0)
								n2.SetAttribute("bot", "true");	// this is the first item BEFORE the table
							if (i == bec.Count - 1)
								n2.SetAttribute("eot", "true");	// this is the last item AFTER the table, but BEFORE any subtables
							n.SelectSingleNode("body").AppendChild(n2);
							
							// check abort input
							if (feedback != null && feedback.GetProgressFeedbackCancelRequest())
								return -1;
						}
					}
					// remove old children
					bodytemplate.RemoveAll();
				}
				tableIndex++;
			}
			
			// check abort input
			if (feedback != null && feedback.GetProgressFeedbackCancelRequest())
				return -1;

			// pivot table processing
			tableIndex = 0;
			foreach(Node nn in result.SelectNodes(".//pivottable"))
				nn.SetAttribute("processed", "false");
			for(Node n = result.SelectSingleNode(".//pivottable[@processed='false']"); n != null; n = result.SelectSingleNode(".//pivottable[@processed='false']"))
			{
				// generate name
				string dataname = "pivot";
				// Picks the first name pivot0 to pivot99 not yet used as a data set, so each pivot
				// table gets its own collection.
				for(int i = 0; i < 100; i++)
				{
					string test = dataname + i.ToString();
					if (!DataSets.ContainsKey(test))
					{
						dataname += i.ToString();
						break;
					}
				}
				
				n.SetAttribute("processed", "true");
				n.SetAttribute("ti", tableIndex.ToString(CultureInfo.InvariantCulture));
				
				// expand table body templates for each collection element
				BaseEntityCollection bec = ParseCode(n.ParentNode, n.GetText("@data"), 0) as BaseEntityCollection;
				if (bec != null)
				{
					PivotData Result = new PivotData();
					
					UniqueStringCollection RowKeys = new UniqueStringCollection();
					// A row key is the sortable strings of the @rows fields joined with spaces;
					// entities with equal keys share a row, and keys are sorted. Column keys are
					// built the same way from @columns.
					StringCollection RowFields = new StringCollection(n.GetText("@rows"));
					foreach(BaseEntity be in bec)
					{
						string strValue = "";
						foreach(string column in RowFields)
						{
							object o = be[column];
							if (o != null)
								strValue += " " + StringOps.ToSortableString(o);
						}
						RowKeys.Add(strValue.Trim());
					}
					RowKeys.Sort();
					
					
					UniqueStringCollection ColKeys = new UniqueStringCollection();
					StringCollection ColFields = new StringCollection(n.GetText("@columns"));
					foreach(BaseEntity be in bec)
					{
						string strValue = "";
						foreach(string column in ColFields)
						{
							object o = be[column];
							if (o != null)
								strValue += " " + StringOps.ToSortableString(o);
						}
						ColKeys.Add(strValue.Trim());
					}
					ColKeys.Sort();
					
					
					// at this point, we have RowKeys and ColKeys
					// which gives us a simple 2d grid
					// now then, lets start filling our datastructure for the pivot table
					
					// bodyrows
					int newdatastructure = 0;
					// The first row fragment is searched inside the pivot table's first child
					// element; later ones anywhere in the pivot table. Each expanded clone gets
					// new data, so it no longer matches.
					Node RowFragment = n.SelectSingleNode("*").SelectSingleNode(".//*[@data='pivottable.rows']");
					while(RowFragment != null)
					{
						// One clone per row key. Its data points to a collection of the entities
						// with that key in the new pivot data set; entities with an empty key are
						// left out of every row.
						for(int i = 0; i < RowKeys.Count; i++)
						{
							// init collection (first element specific, rest generic with same class-name
							BaseEntityCollection bc = bec.Count > 0 && bec[0] != null ? bec[0].CreateCollection() : new BaseEntityCollection();
							// fill collection
							for(int j = 0; j < bec.Count; j++)
							{
								string strValue = "";
								foreach(string column in RowFields)
								{
									object val = bec[j][column];
									if (val != null)
										strValue += " " + StringOps.ToSortableString(val);
								}	
								strValue = strValue.Trim();
								if (strValue.Length > 0 && strValue == RowKeys[i])
									bc.Add(bec[j]);
							}
							
							// expand node
							Node RowTemplateClone = RowFragment.Clone();
							// newdatastructure is the index into Result. For example, with rows A
							// and B and header columns X and Y, pivot0.0 and pivot0.1 are the rows
							// and pivot0.2 and pivot0.3 are the columns.
							RowTemplateClone.SetAttribute("data", dataname + "." + newdatastructure.ToString());
							Result.Add(bc);
							newdatastructure++;
							
							// save rowkey
							RowTemplateClone.SetAttribute("rowidx", i.ToString());

							// copy to tree
							RowFragment.ParentNode.InsertBefore(RowTemplateClone, RowFragment);
						}
						RowFragment.Remove();
						RowFragment = n.SelectSingleNode(".//*[@data='pivottable.rows']");
					}
					
					// header & footer columns
					NodeList ColumnFragments = n.SelectNodes(".//*[@data='pivottable.columns']");
					Node ColumnTemplate = n.SelectSingleNode(".//*[@data='pivottable.columns']");
					int p = 0;
					if (feedback != null) feedback.SetProgressFeedbackAction(99999, "Kolommen vullen...");
					while(ColumnTemplate != null)
					{
						// A column fragment without its own @rowidx (-1) collects over all rows;
						// otherwise only entities of that row key are used.
						int rowidx = ColumnTemplate.GetAttributeInt("rowidx", true, -1);
						if (feedback != null) feedback.SetProgressFeedbackAction(-1, "Kolommen vullen... " + (p+1).ToString() + "/" + ColumnFragments.Count.ToString() );
						for(int i = 0; i < ColKeys.Count; i++)
						{
							BaseEntityCollection bc = new BaseEntityCollection();
							for(int j = 0; j < bec.Count; j++)
							{
								string strValue = "";
								foreach(string column in RowFields)
								{
									object val = bec[j][column];
									if (val != null)
										strValue += " " + StringOps.ToSortableString(val);
								}	
								strValue = strValue.Trim();
								if (rowidx == -1 || strValue == RowKeys[rowidx])
								{
									string strValue2 = "";
									foreach(string column in ColFields)
									{
										object val = bec[j][column];
										if (val != null)
											strValue2 += " " + StringOps.ToSortableString(val);
									}	
									strValue2 = strValue2.Trim();
									if (strValue2 == ColKeys[i])
										bc.Add(bec[j]);
								}
							}
							
							// expand node
							Node ColumnTemplateClone = ColumnTemplate.Clone();
							ColumnTemplateClone.SetAttribute("data", dataname + "." + newdatastructure.ToString());
							Result.Add(bc);
							newdatastructure++;
							
							// copy to tree
							ColumnTemplate.ParentNode.InsertBefore(ColumnTemplateClone, ColumnTemplate);
						}
						ColumnTemplate.Remove();
						ColumnTemplate = n.SelectSingleNode(".//*[@data='pivottable.columns']");
						p++;
					}
				
					// Registered here so codes in the clones, such as [pivot0.3...], resolve to
					// these groups.
					DataSets.Add(dataname, new DataSet(dataname, Result));
				}
				tableIndex++;
			}
			
			// auto-number nodes
			if (feedback != null)
				feedback.SetProgressFeedbackAction(99999, "Nodes nummeren...");
			// Numbers every descendant element in document order from 0 into @nn, which FindVar
			// uses to decide which var comes before a node.
			NodeList cache = result.SelectNodes(".//*");
			for(int i = 0; i < cache.Count; i++)
				cache[i].SetAttribute("nn", i.ToString());
			VarCache = new Dictionary<string, NodeList>();	// speeds up processing for vars
			
			// run conditionals
			if (feedback != null)
				feedback.SetProgressFeedbackAction(99999, "Condities verwerken...");
			ProcessConditions(result, -1);
			if (feedback != null && feedback.GetProgressFeedbackCancelRequest())
				return -1;
			
			// replace codes
			if (feedback != null)
				feedback.SetProgressFeedbackAction(99999, "Codes vertalen...");
			ParseCodes(result, 0);
			if (feedback != null && feedback.GetProgressFeedbackCancelRequest())
				return -1;
			
			// second go on conditions
			if (feedback != null)
				feedback.SetProgressFeedbackAction(99999, "Condities verwerken...");
			ProcessConditions(result, -1);
			if (feedback != null && feedback.GetProgressFeedbackCancelRequest())
				return -1;
            
			// pagination - we're going to pull out nodes to force a page break at these spots
			if (feedback != null)
				feedback.SetProgressFeedbackAction(99999, "Pagineren...");
			int cp = currentPage;			
			// Only the first direct child element with pagebreakable='true' is paginated.
			Node pagebreakable = result.SelectSingleNode("*[@pagebreakable='true']");
			if (pagebreakable != null)
			{
				SetBreakerNodes(pagebreakable);
				if (pagebreakable.SelectNodes(".//*[@bb]").Count > 0)
				{
					int nPages = 0;
					// Probe clones carry the same @nn numbers as result, so vars found among
					// result's cached nodes match them.
					BuildVarCache(result);
					// Each round renumbers the remaining breakers from 0, finds how many fit on
					// one page, emits that page and removes the breakers used; at least breaker 0
					// is removed each time, so the loop ends.
					while(true)
					{
						// how many breakpoints are there? start at 0
						if (feedback != null)
							feedback.SetProgressFeedbackAction(-1, "Pagineren, pagina " + (cp+1).ToString() + "...");
						if (feedback != null && feedback.GetProgressFeedbackCancelRequest())
							return -1;
							
						NodeList breakers = pagebreakable.SelectNodes(".//*[@bb]");
						int forcebreakat = -1;
						if (breakers.Count == 0)
							break;
						for(int i = 0; i < breakers.Count; i++)
						{
							breakers[i].SetAttribute("bb", i.ToString() );
							// A forced break limits the search to breakers 0..i, so the page ends
							// at the latest with the breaker marked bbf.
							if (forcebreakat < 0 && breakers[i].GetBool("@bbf"))
								forcebreakat = i+1;
						
						}
						if (forcebreakat < 0)
							forcebreakat = breakers.Count;
							
						// do test
						int optimalpagelength = TestPaging(result, Math.Min(forcebreakat, breakers.Count));
						
						// create page
						Node c = MakePageClone(result, optimalpagelength);
						c.SetAttributeInt("n", cp++);
						nPages++;
						
						// copy page to new dom
						dest.AppendChild(c);
						
						// remove cut-out nodes from current page (actually none below bb should exist, but we do this for consistentcy/safety sake)
						if (optimalpagelength < breakers.Count)
						{
							foreach(Node b in breakers)
								if (b.GetAttributeInt("bb") <= optimalpagelength)
									b.Remove();
							
							// now remove masters
							breakers = pagebreakable.SelectNodes(".//*[@bbp='true']");
							foreach(Node m in breakers)
								if (m.SelectNodes(".//*[@bb]").Count == 0)
									m.Remove();
						}
					}

					// if we made some page-copies, we need to re-number the nodes on the current page
					if (nPages > 1)
					{
						// Renumbers across everything in dest, all pages produced so far, then
						// clears VarCache.
						cache = dest.SelectNodes(".//*");
						for(int i = 0; i < cache.Count; i++)
							cache[i].SetAttribute("nn", i.ToString());
						VarCache = new Dictionary<string, NodeList>();	// speeds up processing for vars
					}
				}
				else
				{
					ProcessConditions(result, 0);
					result.SetAttributeInt("n", cp++);
					ProcessSizePosition(result);
					dest.AppendChild(result);
				}
			}
	 		else	// @pagebrakable
			{
	 			ProcessConditions(result, 0);
				result.SetAttributeInt("n", cp++);
				ProcessSizePosition(result);
				dest.AppendChild(result);
			}
			return cp;
		}
		
		/// <summary>
		/// Children that are or contain pagebreakable elements are marked bbp and visited
		/// recursively; other children of a pagebreakable element that are not fixed become
		/// breakers (bb). For each child of a breakalways element, its last breaker, or else the
		/// breakalways element itself, gets bbf, forcing a page end after it.
		/// </summary>
		protected void SetBreakerNodes(Node n)
		{
			// protection for /html or main element having a pagebreakable attribute and ringing the bell?
			foreach(Node n2 in n.SelectNodes("*"))
				if (n2.NodeType != XmlNodeType.Comment)
				{
					if (n2.GetAttribute("pagebreakable") == "true" || n2.SelectSingleNode(".//*[@pagebreakable='true']") != null)
					{
						n2.SetAttribute("bbp", "true");
						SetBreakerNodes(n2);
					}
					else if (!n2.GetAttributeBool("fixed") && n2.ParentNode.GetAttributeBool("pagebreakable"))
						n2.SetAttribute("bb", "true");
				}
			
			// check for forced breaks
			foreach(Node n3 in n.SelectNodes(".//*[@breakalways='true']"))
			{
				foreach(Node n4 in n3.SelectNodes("*"))
				{
					NodeList nodes = n4.SelectNodes(".//*[@bb]");
					if (nodes.Count > 0)
						nodes[nodes.Count-1].SetAttribute("bbf", "true");
					else
						n3.SetAttribute("bbf", "true");
				}
			}
			
		}
		
		// NOTE: this algorithm assumes that there is no increasing size after a decring size
		//       hence it implements a binary search through an imaginery 1d array of (possible) optimal pagebreaks
		protected int TestPaging(Node p, int nBreakers)
		{
			// important note: we're assuming that there can't be any decreasing length going from left to right of p.
			// meaning we can do a binary string
			
			// do this binary-tree style, first do a cut-off at the midpoint,
			int lower = 0; 
			// A binary search for the largest breaker index whose page still fits, assuming that
			// keeping more breakers never makes content shorter. maxbreakitems caps the range and
			// startbreakitem sets the first probe, which defaults to half. For example, 10
			// breakers probe 5 (fits), 7 (too tall) and 6 (fits), returning 6, so breakers 0 to 6
			// go on the page. Returns 0 when nothing larger fits.
			int upper = nBreakers;
			int tlower = Math.Min(upper, p.GetAttributeInt("maxbreakitems", upper));
			int initupper = Math.Min(tlower-1, p.GetAttributeInt("startbreakitem", tlower/2));
			upper = tlower;
			
			int lastLow = 0;
			int test = -1;
			int nTests = 0;
			while(upper - lower > 1)
			{
				nTests++;
				
				// create a new document - or - reuse the content of the previous test attempt
				if (test < 0)
				{
					// start at initupper
					if (upper > 150)
						test = 100;
					else
						test = initupper;
				}
				else
					test = (lower + upper) / 2;

				// Each probe lays out a fresh clone, so cached x, y, cx and cy from earlier probes
				// do not leak into the test.
				NodeList docnodes = MakePageClone(p, test).SelectNodes(".//*[@pagebreakable='true']");
				bool hasProblems = false;
				foreach(Node n1 in docnodes)
				{
					// Fits when no child's bottom (y + cy) exceeds the height of its pagebreakable
					// parent.
					float h = n1.GetFloat("@cy");	// height
					float t = 0;					// test y

					foreach(Node n in n1.ChildNodes)
					{
						t = Math.Max(t, n.GetFloat("@y") + n.GetFloat("@cy"));
						if (t > h + 0.0001f)		// imprecision in c# returns 247.000015 when it's actually 247
						{
							hasProblems = true;
							break;
						}
					}

					if (t > h + 0.0001f)			// imprecision in c# returns 247.000015 when it's actually 247
					{
						// super problem, exit loop!
						hasProblems = true;
						break;
					}
				}		

				if (hasProblems)
				{
					//reduce range, use the current value as the new max
					upper = test;
				}
				else
				{
					// raise the lower constraint
					lastLow = test;
					lower = test;
				} 
			}
			return lastLow;
		}
		
		private Node MakePageClone(Node page, int h)
		{
			Node c = page.Clone();

			// h = 0; => remove all
			// h = 1; => remove all - 1 nodes with bb
			// h = 2; => remove at most 2 nodes with bb, but not beyond a node with bb1
			foreach(Node m in c.SelectNodes(".//*[@bb]"))
				if (m.GetAttributeInt("bb") > h)
					m.Remove();

			foreach(Node m2 in c.SelectNodes(".//*[@bbp='true']"))
				if (m2.SelectSingleNode(".//*[@bb]") == null)
					m2.Remove();

			ProcessConditions(c, 0);
			ProcessSizePosition(c);
			return c;
		}
		
		#endregion
		#region drawing
		
		/// <summary>
		/// Outlines every element except text, line, var and page in opaque red; children get the
		/// parent's x and y added, because positions are stored relative to the parent.
		/// </summary>
		private void HighlightBlock(IReportView Viewer, Node n, float px, float py)
		{
			float x = Conversions.StringToFloat(n.GetText("@x"));
			float y = Conversions.StringToFloat(n.GetText("@y"));
			float cx = Conversions.StringToFloat(n.GetText("@cx"));
			float cy = Conversions.StringToFloat(n.GetText("@cy"));
			
			switch(n.Name)
			{
				case "text" :
				case "line" :
				case "var" :
				case "page" :
					break;
				
				default :
					Viewer.DrawLine(px+x		, py+y+cy	, px+x			, py+y		, StringToColor("#FF0000FF"), .5f, "", false);
					Viewer.DrawLine(px+x		, py+y		, px+x+cx		, py+y		, StringToColor("#FF0000FF"), .5f, "", false);
					Viewer.DrawLine(px+x+cx		, py+y		, px+x+cx		, py+y+cy	, StringToColor("#FF0000FF"), .5f, "", false);
					Viewer.DrawLine(px+x+cx		, py+y+cy	, px+x			, py+y+cy	, StringToColor("#FF0000FF"), .5f, "", false);
					break;
			}
			
			foreach(Node n1 in n.SelectNodes("*"))
				if (n1.NodeType != XmlNodeType.Comment)
					HighlightBlock(Viewer, n1, px + x, py + y);
		}
		
		// px = offset x
		// py = offset y
		private void DrawNode(IReportView Viewer, Node n, float px, float py, int currentLayer)
		{
			float x = Conversions.StringToFloat(n.GetText("@x"));
			float y = Conversions.StringToFloat(n.GetText("@y"));
			// Only the node's own drawing depends on the layer; its children are always visited,
			// so they are drawn in their own layer's pass.
			if (n.GetAttributeInt("layer", true) == currentLayer)
			{
				float cx = Conversions.StringToFloat(n.GetText("@cx"));
				float cy = Conversions.StringToFloat(n.GetText("@cy"));
				// A missing background is fully transparent, and alpha 0 skips the fill.
				Color backgroundColor = StringToColor(n.GetText("@backgroundcolor", false, "#00000000"));
				if ( backgroundColor.A > 0  )
					Viewer.FillRectangle(px + x, py + y, cx, cy, backgroundColor, n.GetText("@medium", true, ""));

				// draw lines
				if (n.GetText("@bsl") == "solid")
					Viewer.DrawLine(	px+x	, py+y+cy	, px+x	, py+y		, 
										StringToColor(n.GetText("@bcl", true, "#000000FF")), 
										Conversions.StringToFloat(n.GetText("@bwl", true, "0")), 
										n.GetText("@medium", true, ""),
										false);
				else if (n.GetText("@bsl") == "dashed")
					Viewer.DrawLine(	px+x	, py+y+cy	, px+x	, py+y		, 
										StringToColor(n.GetText("@bcl", true, "#000000FF")), 
										Conversions.StringToFloat(n.GetText("@bwl", true, "0")), 
										n.GetText("@medium", true, ""),
										true);

				if (n.GetText("@bst") == "solid")
					Viewer.DrawLine(	px+x	, py+y	, px+x+cx	, py+y	, 
										StringToColor(n.GetText("@bct", true, "#000000FF")), 
										Conversions.StringToFloat(n.GetText("@bwt", true, "0")), 
										n.GetText("@medium", true, ""),
										false);
				else if (n.GetText("@bst") == "dashed")
					Viewer.DrawLine(	px+x	, py+y	, px+x+cx	, py+y	, 
										StringToColor(n.GetText("@bct", true, "#000000FF")), 
										Conversions.StringToFloat(n.GetText("@bwt", true, "0")), 
										n.GetText("@medium", true, ""),
										true);

				if (n.GetText("@bsr") == "solid")
					Viewer.DrawLine(	px+x+cx	, py+y	, px+x+cx	, py+y+cy	, 
										StringToColor(n.GetText("@bcr", true, "#000000FF")), 
										Conversions.StringToFloat(n.GetText("@bwr", true, "0")), 
										n.GetText("@medium", true, ""),
										false);
				else if (n.GetText("@bsr") == "dashed")
					Viewer.DrawLine(	px+x+cx	, py+y	, px+x+cx	, py+y+cy	, 
										StringToColor(n.GetText("@bcr", true, "#000000FF")), 
										Conversions.StringToFloat(n.GetText("@bwr", true, "0")), 
										n.GetText("@medium", true, ""),
										true);

				if (n.GetText("@bsb") == "solid")
					Viewer.DrawLine(	px+x+cx	, py+y+cy	, px+x	, py+y+cy	, 
										StringToColor(n.GetText("@bcb", true, "#000000FF")), 
										Conversions.StringToFloat(n.GetText("@bwb", true, "0")), 
										n.GetText("@medium", true, ""),
										false);
				else if (n.GetText("@bsb") == "dashed")
					Viewer.DrawLine(	px+x+cx	, py+y+cy	, px+x	, py+y+cy	, 
										StringToColor(n.GetText("@bcb", true, "#000000FF")), 
										Conversions.StringToFloat(n.GetText("@bwb", true, "0")), 
										n.GetText("@medium", true, ""),
										true);

				switch(n.Name)
				{
					case "text" :
						int font = n.GetInt("@font", true, 0);
						// Text is shifted down by a baseline of 3.5, or 0 for xls and raw targets,
						// unless @baseline overrides it.
						float baseline = 3.5f;
						string target = xmlTemplate.GetText("template/@target", "all");
						if (target == "xls" || target == "raw")
							baseline = 0;
						else
							baseline = 3.5f;
						
						baseline = n.GetFloat("@baseline", true, baseline);
						TextFormatFlags tff = 0;
						if (n.GetBool("@wrap", true, false))
							tff |= TextFormatFlags.Wrap;
						
						Viewer.SetFont(font, n.GetText("@medium", true, ""));
						Viewer.TextOut(px+x	, py+baseline+y	, cx, cy, 
										n.GetText("@align", true, "left"), 
										StringToColor(n.GetText("@color", true, "#000000FF")), 
										n.InnerText, 
										tff, 
										n.GetText("@type", "text"), 
										StringToColor(n.GetText("@backgroundcolor", true, "#FFFFFF00")), 
										n.GetInt("@columnwidth", true, 0),
										n.GetText("@medium", true, ""),
										n.GetFloat("@rotate", true, 0)
									 );
						break;
					
					case "barcode" :
						Viewer.DrawBarcode( px+x, py+y, cx, cy, 
											n.InnerText, 
											n.GetFloat("@sx", 0),
											n.GetFloat("@sy", 0),
											n.GetFloat("@scx", 0),
											n.GetFloat("@scy", 0),
											n.GetText("@encoding", true, ""),
											n.GetText("@medium", true, "")
										  );
						break;
					
					case "image" :
						string filename = Administratie.GetImageFileName(n.GetText("@filename"), Template);
						Viewer.DrawImage(	px+x, py+y, cx, cy, 
											filename,
											n.GetFloat("@sx", 0),
											n.GetFloat("@sy", 0),
											n.GetFloat("@scx", 0),
											n.GetFloat("@scy", 0),
											n.GetText("@medium", true, ""),
											n.GetText("@align", true, "center"),
											n.GetBool("@keepaspectratio", true, true)
										);
						break;
					
					case "line" :
						Viewer.DrawLine(	px+x		, py+y			, px+x+cx	, py+y+cy	, 
											StringToColor(n.GetText("@linecolor", true, "#000000FF")), 
											Conversions.StringToFloat(n.GetText("@linewidth", true, "0")), 
											n.GetText("@medium", true, ""),
											n.GetBool("@dashed", true, false)
										);
						break;
					
					case "circle" :
						Viewer.DrawCircle(	px+x, py+y, cx, cy, 
											StringToColor(n.GetText("@color", true, "#000000FF")), 
											n.GetText("@medium", true, ""),
											Conversions.StringToFloat(n.GetText("@linewidth", true, "0")), 
											Conversions.StringToBool(n.GetText("@fill", "false")) 
										);
						break;
				}
			}
			
			foreach(Node n1 in n.SelectNodes("*"))
				if (n1.NodeType != XmlNodeType.Comment)
					DrawNode(Viewer, n1, px+x, py+y, currentLayer);
		}
		
		/// <summary>
		/// Only 9-character #RRGGBBAA text is parsed; anything else is opaque black. For example,
		/// "#A00000FF" gives alpha 255, red 160, green 0 and blue 0. ExplodeColor produces this
		/// form for template colours.
		/// </summary>
		protected Color StringToColor(string text)
		{
			if (text.Length == 9)
				return Color.FromArgb(	Conversions.StringToInt(text.Substring(7,2), 16), // alpha
										Conversions.StringToInt(text.Substring(1,2), 16), // red
										Conversions.StringToInt(text.Substring(3,2), 16), // green
										Conversions.StringToInt(text.Substring(5,2), 16)  // blue
									  );
			return Color.FromArgb(255, 0, 0, 0);
		}
		#endregion
		
        #region IDisposable
        /// <summary>
        /// Releases the measuring bitmap, graphics and fonts, then stops the finalizer from
        /// running.
        /// </summary>
        public void Dispose()
		{
		     this.Dispose(true);
		     GC.SuppressFinalize(this);
		}
 		
        protected virtual void Dispose(bool disposing)
        {
            // Only an explicit Dispose touches the GDI+ objects; the finalizer path releases
            // nothing.
            if (disposing)
            {
                if (FontCalcGraphics != null)
                    FontCalcGraphics.Dispose();
                
                if (FontCalcBitmap != null)
                    FontCalcBitmap.Dispose();
                
                if (Fonts != null)
                    foreach(KeyValuePair<int, Font> kvp in Fonts)
                        kvp.Value.Dispose();
            }
        }
        #endregion

        #region Variables
        /// <summary>
        /// Raw text of the last template that parsed.
        /// </summary>
        protected String xmldoc;
        /// <summary>
        /// Format passed to every modifier evaluation; set by Draw before any code is parsed.
        /// </summary>
        protected DataFormat df;
        /// <summary>
        /// Evaluates condition attributes and var formulas, fetching each code's value through
        /// GetConditionValue.
        /// </summary>
        private ConditionParser2 ConditionParser = new ConditionParser2();
        #endregion
	}
		
}
