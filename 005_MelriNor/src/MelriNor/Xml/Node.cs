using System;
using System.Xml;
using System.IO;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Security.Permissions;
using System.Xml.Schema;
using System.Globalization;
using System.Text.RegularExpressions;

namespace MelriNor.Xml
{
	/// <summary>
	/// An XML Node wrapper class that allows you to easily create and parse XML
	/// through simple string parameters instead of cumbersome XmlDom methods and 
	/// properties.
	/// </summary>
	[Serializable()]
	public class Node
	{
		[NonSerialized()]
		private XmlNode _node;

		/// <summary>
		/// Returns the raw XmlNode instance
		/// </summary>
		protected XmlNode node
		{
			get { return _node; }
			set { _node = value; }
		}

		internal XmlNamespaceManager NsMgr;


		public Node() {}

		/// <summary>
		/// Constructor for internal use to assign an XmlNode to the
		/// XmlDataDocumentWrapper.
		/// </summary>
		/// <param name="xmlnode"></param>
		public Node(XmlNode xmlnode)
		{
			this.node = xmlnode;
		
		}

		/// <summary>
		/// Allows you to set and get the text inside the specific
		/// node.
		/// </summary>
		public string InnerText
		{
			get { return node.InnerText;}
			set {node.InnerText = value;}
		}

		/// <summary>
		/// Returns the Xml inside the specific node.
		/// </summary>
		public string InnerXml
		{
			get { return node.InnerXml; }
		}

		/// <summary>
		/// Returns the Xml of the specific node
		/// including the node itself.
		/// </summary>
		public string OuterXml
		{
			get { return node.OuterXml; }
		}

		/// <summary>
		/// Type of the Node... 
		/// 
		/// Generally you're interested in 
		/// - Element,
		/// - CData
		/// - Text
		/// - Attribute
		/// - EntityReference
		/// - Document
		/// </summary>
		public XmlNodeType NodeType
		{
			get { return node.NodeType; }
		}

		/// <summary>
		/// Returns the name of the node.
		/// </summary>
		public string Name
		{
			get { return node.Name; }
		}

		/// <summary>
		/// Returns an XmlNode instance that represents the parent of the current
		/// node object.
		/// 
		/// If no parent null is returned.
		/// </summary>
		public Node ParentNode
		{
			get 
			{ 
				if (node.ParentNode != null)
				{
					Node parent = new Node(node.ParentNode);
					parent.NsMgr = this.NsMgr;
					return parent; 
				}
				return null;
			}
		}

		/// <summary>
		/// Returns a list of all childNodes under a given 
		/// node including TextNode nodes.
		/// </summary>
		public NodeList ChildNodes
		{
			get { 
				if (node.ChildNodes != null)
				{
					return new NodeList(node.ChildNodes); 
				}
				return null;
			}
		}

		/// <summary>
		/// Determines whether or not the current node has any child nodes.
		/// </summary>
		public bool HasChildNodes
		{
			get { return node.HasChildNodes; }
		}

		/// <summary>
		/// Returns the first child node for this node instance.
		/// </summary>
		public Node FirstChild
		{
			get {
				if (node.FirstChild != null) 
				{
					return new Node(node.FirstChild); 
				}

				return null;
			}
		}

		/// <summary>
		/// Returns the last child node for this node instance.
		/// </summary>
		public Node LastChild
		{
			get {
				if (node.LastChild != null) 
				{
					return new Node(node.LastChild); 
				}

				return null;
			}
		}

		/// <summary>
		/// Returns a child element by name. If the node doesn't exist
		/// null is returned.
		/// </summary>
		public Node this[string name]
		{
			get {
				XmlNode xnode = node[name];
				if (xnode != null )
					return new Node(xnode);

				return null;
			}
		}

		/// <summary>
		/// Next XmlNode in the XmlDocument.
		/// 
		/// This property will skip over Whitespace nodes returning
		/// the next actual node.
		/// </summary>
		public Node NextSibling
		{
			get 
			{ 
				XmlNode xnode = node.NextSibling;
				while( xnode != null )
				{
					switch(xnode.NodeType) 
					{
						// skip over whitespace nodes
						case XmlNodeType.None:
							xnode = xnode.NextSibling;
							continue;
						case XmlNodeType.Whitespace:
							xnode = xnode.NextSibling;
							continue;
					}

					return new Node(xnode);				
				}

				return null; 
			}
		}

		/// <summary>
		/// Returns the XmlDocument instance associated with this node.
		/// </summary>
		public Document OwnerDocument
		{
			get 
			{ 
				// *** if we are the document then return ourselves
				if (  this is Document )
					return this as Document;

				if (node.OwnerDocument != null)
					return new Document(node.OwnerDocument); 
				else
					return null;
			}
		}

		/// <summary>
		/// The prefix used on this node
		/// </summary>
		public string Prefix
		{
			get { return node.Prefix; }
			set { node.Prefix =  value; }
		}

		/// <summary>
		/// Previous XmlNode in the XmlDocument.
		/// 
		/// This property will skip over any Whitespace nodes and 
		/// return the first previous node.
		/// </summary>
		public Node PreviousSibling
		{
			get 
			{ 
				XmlNode xnode = node.PreviousSibling;
				while( xnode != null )
				{
					switch(xnode.NodeType) 
					{
						// skip over whitespace nodes
						case XmlNodeType.None:
							xnode = xnode.PreviousSibling;
							continue;
						case XmlNodeType.Whitespace:
							xnode = xnode.PreviousSibling;
							continue;
					}

					return new Node(xnode);				
				}

				return null; 
			}
		}

		/// <summary>
		/// Allows you to get or set the value of the current node.
		/// 
		/// Note that this method does not work with Element nodes.
		/// For element nodes use InnerText or InnerXml or the Text
		/// property.
		/// </summary>
		public string Value
		{
			get 
			{ 
				return node.Value; 
			}
			set 
			{
					node.Value = value;
			}
		}

		/// <summary>
		/// Gets or sets the text of this element. Only works for element
		/// nodes. For text nodes works as an alias to Node.Value.
		/// </summary>
		public string Text
		{
			get 
			{
				switch(node.NodeType)
				{
					case XmlNodeType.Attribute:
					case XmlNodeType.Text:
					case XmlNodeType.CDATA:
					case XmlNodeType.ProcessingInstruction:
					case XmlNodeType.Comment:
					case XmlNodeType.Whitespace:
					case XmlNodeType.SignificantWhitespace:
					case XmlNodeType.XmlDeclaration:
						return node.Value;
					case XmlNodeType.Element:
						return node.InnerText;

					default:
						return null;
				}
			}
			set 
			{
				switch(node.NodeType)
				{
					case XmlNodeType.Attribute:
					case XmlNodeType.Text:
					case XmlNodeType.CDATA:
					case XmlNodeType.ProcessingInstruction:
					case XmlNodeType.Comment:
					case XmlNodeType.Whitespace:
					case XmlNodeType.SignificantWhitespace:
					case XmlNodeType.XmlDeclaration:
						node.Value = value;
						return;
					case XmlNodeType.Element:
						node.InnerText = value;
						return;
				}
			}
		}

		/// <summary>
		/// Creates a new element node underneath the current node. 
		/// The element is not added as this only creates the element.
		/// </summary>
		/// <param name="name">Name of the new element</param>
		/// <returns></returns>
		public Node CreateElement(string name)
		{
			XmlDocument doc;
			if (node.NodeType == XmlNodeType.Document)
				doc = node as XmlDocument;
			else
				doc = node.OwnerDocument;

			if (doc == null)
				return null;

			return new Node(doc.CreateElement(name));		
		}

		/// <summary>
		/// Creates a new element node with supplied value. The
		/// element is not added to the document only created as
		/// a free node.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="text"></param>
		/// <returns></returns>
		public Node CreateElement(string name, string text)
		{
			Node Element = CreateElement(name);
			if (Element != null)
				Element.Text = text;

			return Element;
		}

		/// <summary>
		/// Creates a subnode path - each element is delimited
		/// by a / (forward slash) just like in file path statements.
		///
		/// Example:
		/// node.CreatePath("Customer/Addresses/Address");
		/// </summary>
		/// <param name="path"></param>
		/// <returns></returns>
		public Node CreatePath(string path)
		{                        
			string[] args = path.Split(("/").ToCharArray() );

			Node CurrNode = this;
			// A leading slash makes Split yield an empty first entry; it is skipped by the length
			// check, and the slash is put back on the first real segment so that segment is
			// selected from the document root. For example "/A/B" splits to "", "A", "B" and the
			// loop then walks "/A" and "B". An empty path throws here because Substring(0,1) needs
			// at least one character.
			if (path.Substring(0,1) == "/") 
				args[1] = "/" +  args[1];

			foreach(string subNode in args)
			{
				if (subNode.Length > 0) 
				{
					// ** Not the most efficient way to do this,
					// ** but it works.
					Node TNode = CurrNode.SelectSingleNode(subNode);

					if (TNode == null)
					{
						// CreateElement returns null when no owning document can be found;
						// AppendChild would then throw on the null child.
						TNode = CurrNode.CreateElement(subNode);
						CurrNode.AppendChild(TNode);
					}
					CurrNode = TNode;
				}
			}

			return CurrNode;
		}

		/// <summary>
		/// Create a subnode path - each element is delimited
		/// by a / (forward slash) just like in file path statements.
		///
		/// 
		/// Example:
		/// node.CreatePath("Customer/Addresses/Address");
		/// 
		/// </summary>
		/// <param name="path"></param>
		/// <param name="value"></param>
		/// <returns>Returns the last Node</returns>
		public Node CreatePath(string path, string value)
		{
			// CreatePath never returns null because it starts from this node and only moves to
			// found or created nodes, so setting Text needs no null check.
			Node Node = CreatePath(path);
			Node.Text = value;
			return Node;
		}

		/// <summary>
		/// Returns an XmlNode object from an XPath expression.
		/// </summary>
		/// <param name="xpath">XPath expression to retrieve nodes with</param>
		/// <returns>XmlNode. If no node is found null is returned.</returns>
		public Node SelectSingleNode(string xpath)
		{
			XmlNode xnode;
			// An invalid XPath expression is treated the same as no match, so callers get null
			// instead of an XPathException. Namespace errors raised outside XPathException are not
			// caught here.
			try
			{
				// When a namespace manager is set, prefixed XPath expressions are resolved through
				// it, and it is copied to the returned node so that further selects from that node
				// keep the same prefixes.
				if (this.NsMgr != null)
					xnode = node.SelectSingleNode(xpath, NsMgr);
				else
					xnode = node.SelectSingleNode(xpath);
			}
			catch(XPathException)
			{
				xnode = null;
			}

			if (xnode == null)
				return null;

			Node Node = new Node(xnode);
			Node.NsMgr = this.NsMgr;
			return Node;
		}

		/// <summary>
		/// Uses an XPath expression to return a list of nodes.
		/// </summary>
		/// <param name="xpath"></param>
		/// <returns></returns>
		public NodeList SelectNodes(string xpath)
		{
			XmlNodeList nlist;
			// Unlike SelectSingleNode, an invalid XPath expression here is not caught and throws
			// to the caller.
			if (this.NsMgr != null)
				nlist = node.SelectNodes(xpath, NsMgr);
			else
				nlist = node.SelectNodes(xpath);        

			if (nlist == null)
				return null;

			NodeList list = new NodeList(nlist);
			list.NsMgr = this.NsMgr;
			return list;
		}

		/// <summary>
		/// Retrieves an element by XPath and returns its
		/// text or returns the empty string.
		/// </summary>
		/// <param name="xpath">XPath to the element to retrieve</param>
		/// <returns>value of the node or "" if not found</returns>
		public string GetText(string xpath) { return GetText(xpath,""); }


		/// <summary>
		/// Retrieves an element by XPath and returns its
		/// text or returns the passed default value.
		/// </summary>
		/// <param name="xpath">XPath to the element to retrieve</param>
		/// <param name="defaultText">Default text to return if not found</param>
		/// <returns>string</returns>
		public string GetText(string xpath, string defaultText)
		{
			Node Node  = SelectSingleNode(xpath);
			if (Node == null)
				return defaultText;
			else
				return Node.Text;
		}

		/// <summary>
		/// Retrieves a string from an XPath. If search parent is true
		/// the node heirarchy is recursed upwards until a node is found
		/// matching the XPath.
		/// </summary>
		/// <param name="xpath"></param>
		/// <param name="searchParent"></param>
		/// <param name="defaultText"></param>
		/// <returns></returns>
		public string GetText(string xpath, bool searchParent, string defaultText)
		{
			Node Node  = SelectSingleNode(xpath);
			if (Node == null)
			{
				// The recursion climbs one parent at a time and stops at the first ancestor where
				// the XPath matches, or at the top where ParentNode is null, which returns the
				// default.
				if (searchParent && ParentNode != null)
					return ParentNode.GetText(xpath,true,defaultText);
				else
					return defaultText;
			}

			return Node.Text;
		}

		/// <summary>
		/// Retrieves an int value from an XPath. Returns 0 on error.
		/// </summary>
		/// <param name="xpath"></param>
		/// <returns></returns>
		public int GetInt(string xpath){ return GetInt(xpath, 0); }


		/// <summary>
		/// Retrieves an int value from an XPath.
		/// </summary>
		/// <param name="xpath"></param>
		/// <param name="defaultValue"></param>
		/// <returns></returns>
		public int GetInt(string xpath, int defaultValue)
		{
			Node Node  = SelectSingleNode(xpath);
			if (Node == null)
				return defaultValue;
			
			int Result;
			if (int.TryParse(Node.Text, out Result))
				return Result;

			return defaultValue;
		}

		/// <summary>
		/// Retrieves an int value from an XPath. If search parent is true
		/// the node heirarchy is recursed upwards until a node is found
		/// matching the XPath.
		/// </summary>
		/// <param name="xpath"></param>
		/// <param name="SearchParent"></param>
		/// <param name="defaultValue"></param>
		/// <returns></returns>
		public int GetInt(string xpath, bool SearchParent, int defaultValue)
		{
			// The default is formatted to text and parsed back, so a missing node returns the
			// default unchanged. A node with text that fails to parse also yields the default.
			string Num = GetText(xpath,SearchParent,defaultValue.ToString() );

			int Result;
			if (int.TryParse(Num, out Result))
				return Result;

			return defaultValue;
		}

		/// <summary>
		/// Retrieves a long value from an XPath. Returns 0 on error.
		/// </summary>
		/// <param name="xpath"></param>
		/// <returns></returns>
		public long GetLong(string xpath){ return GetLong(xpath, 0L); }


		/// <summary>
		/// Retrieves a long value from an XPath.
		/// </summary>
		/// <param name="xpath"></param>
		/// <param name="defaultValue"></param>
		/// <returns></returns>
		public long GetLong(string xpath, long defaultValue)
		{
			Node Node  = SelectSingleNode(xpath);
			if (Node == null)
				return defaultValue;
			
			long Result;
			if (long.TryParse(Node.Text, out Result))
				return Result;

			return defaultValue;
		}

		
		/// <summary>
		/// Retrieves a decimal value from an XPath.
		/// </summary>
		/// <param name="xpath"></param>
		/// <returns></returns>
		public decimal GetDecimal(string xpath)
		{ 
			return GetDecimal(xpath, 0); 
		}

		/// <summary>
		/// Retrieves a decimal value from an XPath.
		/// </summary>
		/// <param name="xpath"></param>
		/// <param name="defaultValue"></param>
		/// <returns></returns>
		public decimal GetDecimal(string xpath, decimal defaultValue)
		{
			return GetDecimal(xpath,false,defaultValue);
		}


		/// <summary>
		/// Retrieves a decimal value from an XPath.
		/// </summary>
		/// <param name="xpath"></param>
		/// <param name="searchParent"></param>
		/// <param name="defaultValue"></param>
		/// <returns></returns>
		public decimal GetDecimal(string xpath, bool searchParent, decimal defaultValue)
		{
			// Parsing uses the invariant culture, so the decimal point is always "." no matter the
			// thread culture. The default is turned into text with the invariant culture as well;
			// if that text fails to parse, the default is still returned, by the fallback below.
			string Num = GetText(xpath,searchParent,defaultValue.ToString(CultureInfo.InvariantCulture) );

			// An empty string would fail TryParse anyway; this only returns the default earlier.
			if (Num.Length == 0) 
				return defaultValue;

			decimal Result;
			if (decimal.TryParse(Num, NumberStyles.Any, CultureInfo.InvariantCulture, out Result))
				return Result;

			return defaultValue;
		}


		/// <summary>
		/// Retrieves a float value from an XPath.
		/// </summary>
		/// <param name="xpath"></param>
		/// <returns></returns>
		public float GetFloat(string xpath) { return GetFloat(xpath, 0F); }
		

		/// <summary>
		/// Retrieves a float value from an XPath.
		/// </summary>
		/// <param name="xpath"></param>
		/// <param name="defaultValue"></param>
		/// <returns></returns>
		public float GetFloat(string xpath, float defaultValue)
		{
			return GetFloat(xpath,false,defaultValue);                        
		}


		/// <summary>
		/// Retrieves a float value from an XPath. If search parent is true
		/// the node heirarchy is recursed upwards until a node is found
		/// matching the XPath.
		/// </summary>
		/// <param name="xpath"></param>
		/// <param name="SearchParent"></param>
		/// <param name="defaultValue"></param>
		/// <returns></returns>
		public float GetFloat(string xpath, bool SearchParent, float defaultValue)
		{
			// A double is narrowed to float, so values beyond float range become infinity and
			// precision beyond about 7 digits is lost, for example 1.23456789 becomes about
			// 1.234568.
			return (float) this.GetDouble(xpath,SearchParent,defaultValue);
		}


		/// <summary>
		/// Retrieves a double value from an XPath.
		/// </summary>
		/// <param name="xpath"></param>
		/// <returns></returns>
		public double GetDouble(string xpath) { return GetDouble(xpath, 0d); }
		

		/// <summary>
		/// Retrieves a double value from an XPath.
		/// </summary>
		/// <param name="xpath"></param>
		/// <param name="defaultValue"></param>
		/// <returns></returns>
		public double GetDouble(string xpath, double defaultValue)
		{
			return GetDouble(xpath,false,defaultValue);                        
		}


		/// <summary>
		/// Retrieves a double value from an XPath. If search parent is true
		/// the node heirarchy is recursed upwards until a node is found
		/// matching the XPath.
		/// </summary>
		/// <param name="xpath"></param>
		/// <param name="SearchParent"></param>
		/// <param name="defaultValue"></param>
		/// <returns></returns>
		public double GetDouble(string xpath, bool SearchParent, double defaultValue)
		{
			// An empty default is passed so that "not found" and "empty text" both lead to the
			// length check below and return the real default, with no need to format the double as
			// text.
			string Num = GetText(xpath,SearchParent,"");

			if (Num.Length == 0) 
				return defaultValue;

			double Result;
			// NumberStyles.Any accepts signs, thousands separators, exponents and currency
			// symbols, using the invariant culture's symbols.
			if (double.TryParse(Num, NumberStyles.Any, CultureInfo.InvariantCulture, out Result))
				return Result;

			return defaultValue;
		}


		/// <summary>
		/// Retrieves a boolean value from an XPath.
		/// </summary>
		/// <param name="xpath"></param>
		/// <returns></returns>
		public bool GetBool(string xpath){ return GetBool(xpath, false); }


		/// <summary>
		/// Retrieves a boolean value from an XPath.
		/// </summary>
		/// <param name="xpath"></param>
		/// <param name="defaultValue"></param>
		/// <returns></returns>
		public bool GetBool(string xpath, bool defaultValue)
		{
			Node Node  = SelectSingleNode(xpath);
			if (Node == null)
				return defaultValue;

			// This is a second XPath lookup for the same node. An existing node whose text is not
			// "true", ignoring case and surrounding spaces, gives false, not the default.
			string Res = this.GetText(xpath);
			if (Res.Length > 0 && Res.Trim().ToUpper()  == "TRUE") 
				return true;
			else
				return false;
		}


		/// <summary>
		/// Retrieves a boolean value from an XPath.
		/// </summary>
		/// <param name="xpath"></param>
		/// <param name="searchParent"></param>
		/// <param name="defaultValue"></param>
		/// <returns></returns>
		public bool GetBool(string xpath, bool searchParent, bool defaultValue)
		{
			// Unlike the two-argument overload, this compare is case-sensitive and does not trim:
			// "True" or " true" gives false.
			if (this.GetText(xpath,searchParent, defaultValue ? "true" : "false") == "true")
				return true;
			else
				return false;
		}

		/// <summary>
		/// Retrieves a node by XPath starting at the current node and
		/// walking up the ancestor chain until a match is found.
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public Node FindNode(string name)
		{
			// The search includes this node first, then each ancestor in turn, with the XPath
			// evaluated relative to each of them.
			Node Other = this;
			while(Other != null)
			{
				Node Ret = Other.SelectSingleNode(name);
				if (Ret != null)
					return Ret;

				Other = Other.ParentNode;
			}
			return null;
		}

		/// <summary>
		/// Finds a specific Ancestor node of a given name if it exists. For example
		/// find 'Customers' from a customer element.
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public Node FindAncestor(string name)
		{
			// The search starts at the parent, so a node never matches itself. The match is by
			// qualified Name, prefix included.
			Node Other = this.ParentNode;
			
			while (Other != null)
			{
				if (Other.Name == name)
					return Other;

				Other = Other.ParentNode;
			}

			return null;
		}


		/// <summary>
		/// Retrieves a boolean attribute by name.
		/// </summary>
		/// <param name="name">Name of the attribute to retrieve</param>
		/// <returns>true if the attribute is "true", otherwise false</returns>
		public bool GetAttributeBool( string name )
		{
			return GetAttributeBool(name,false);
		}

		/// <summary>
		/// Retrieves a boolean attribute and allows searching up the ancestor chain.
		/// For example fetch xml:lang or any other attribute set on an an ancestor
		/// node and retrieve its value.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="useParent"></param>
		/// <returns></returns>
		public bool GetAttributeBool( string name, bool useParent )
		{
			string Ret = GetAttribute( name, useParent );
		
			// A null result means this node is not an element and useParent was false.
			if (Ret == null)
				return false;

			if (Ret.Length == 0)
				return false;

			if (Ret.Trim().ToUpper()  == "TRUE") 
				return true;

			return false;
		}


		/// <summary>
		/// Retrieves an attribute of an element node by name.
		/// </summary>
		/// <param name="name">Name of the attribute to retrieve</param>
		/// <returns>attribute text or "", null if the node is not an element</returns>
		public string GetAttribute(string name)
		{
			if(node.NodeType == XmlNodeType.Element)
				return ((XmlElement) node).GetAttribute(name);

			return null;
		}

		/// <summary>
		/// Retrieves an attribute and allows searching up the ancestor chain.
		/// For example fetch xml:lang or any other attribute set on an an ancestor
		/// node and retrieve its value.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="useParent"></param>
		/// <returns></returns>
		public string GetAttribute(string name, bool useParent)
		{
			// With useParent the search goes through the "@name" XPath on this node and each
			// ancestor, so it works even when this node is not an element. A missing attribute
			// then gives "" instead of null.
			if( !useParent )
				return this.GetAttribute(name);
					
			
			Node Node = FindNode("@" + name);
			
			if (Node != null) 
				return Node.Value;
			else
				return "";
		
		}


		/// <summary>
		/// Sets an attribute on an element node.
		/// </summary>
		/// <param name="name">Name of the Xml attribute to set</param>
		/// <param name="value">Value of the Xml attribute to set</param>
		public void SetAttribute(string name, string value) 
		{
			if ( node.NodeType == XmlNodeType.Element )
				((XmlElement) node).SetAttribute(name,value);
		}

		
		/// <summary>
		/// Sets a given attribute on an Xpath selected node container.
		/// 
		/// Example: SetAttribute("Substitutions/Substitution","ID","1");
		/// </summary>
		/// <param name="xpath">XPath to the element to set the attribute on</param>
		/// <param name="name">Name of the attribute to set</param>
		/// <param name="value">Value of the Xml attribute to set</param>
		public void SetAttribute(string xpath, string name, string value)
		{
			Node Node = SelectSingleNode(xpath);
			if (Node != null)
				Node.SetAttribute(name,value);
		}

		/// <summary>
		/// Removes a specific attribute.
		/// </summary>
		/// <param name="name">Name of the attribute to remove</param>
		public void RemoveAttribute(string name)
		{
			if ( node.NodeType == XmlNodeType.Element )
				((XmlElement) node).RemoveAttribute(name);
		}

		
		/// <summary>
		/// Removes a list of attributes by name.
		/// </summary>
		/// <param name="names">List of attribute names</param>
		public void RemoveAttributes(params string[] names)
		{ 
			if ( node.NodeType == XmlNodeType.Element ) 
			{
				foreach(string attribute in names)
					((XmlElement) node).RemoveAttribute(attribute);
			}
		}
		
		
		/// <summary>
		/// Removes all attributes from the current element node.
		/// </summary>
		public void RemoveAllAttributes()
		{
			if (node.NodeType == XmlNodeType.Element)
				((XmlElement) node).RemoveAllAttributes();
		}
	
		/// <summary>
		/// Retrieves an Int value from an attribute.
		/// </summary>
		/// <param name="name">Name of the attribute to retrieve</param>
		/// <returns></returns>
		public int GetAttributeInt(string name) 
		{ 
			return this.GetAttributeInt(name,false,0); 
		}


		/// <summary>
		/// Retrieves an Int value from an attribute. Allows recursing up the ancestor chain
		/// to for example retrieve an attribtue set higher up in the document.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="useParent"></param>
		/// <returns></returns>
		public int GetAttributeInt(string name, bool useParent) 
		{
			return this.GetAttributeInt(name,useParent,0); 
		}

		/// <summary>
		/// Retrieves an Int value from an attribute.
		/// </summary>
		/// <param name="name">Name of the attribute to retrieve</param>
		/// <param name="defaultValue"></param>
		/// <returns></returns>
		public int GetAttributeInt(string name, int defaultValue) 
		{
			return GetAttributeInt(name, false, defaultValue);
		}

		/// <summary>
		/// Retrieves an Int value from an attribute. Allows recursing up the ancestor chain
		/// to for example retrieve an attribtue set higher up in the document.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="useParent"></param>
		/// <param name="defaultValue"></param>
		/// <returns></returns>
		public int GetAttributeInt(string name, bool useParent, int defaultValue) 
		{
            
			// A null result happens only for a non-element node when useParent is false.
			string num = this.GetAttribute(name, useParent);
			if (num == null) return defaultValue;
			
			if (num.Length == 0)
				return defaultValue;

			int Result;
			// Parsing uses the current culture and the default integer style, so thousands
			// separators and decimals fail and return the default.
			if (int.TryParse(num, out Result))
				return Result;

			return defaultValue;
		}


		/// <summary>
		/// Sets an integer value in an attribute.
		/// </summary>
		/// <param name="name">Name of the attribute to set</param>
		/// <param name="value">Value of the attribute to set</param>
		public void SetAttributeInt(string name, int value)
		{
			if(node.NodeType == XmlNodeType.Element)
				((XmlElement) node).SetAttribute(name,value.ToString());
		}

		/// <summary>
		/// Ddetermines if an attribute exists on an element node. If the attribute
		/// doesn't exist false is returned.
		/// </summary>
		/// <param name="name">Name of the attribute</param>
		/// <returns></returns>
		public bool AttributeExists(string name)
		{
			if (this.node.NodeType == XmlNodeType.Element)
				return ((XmlElement)this.node).HasAttribute(name);

			return false;            
		}
		
		/// <summary>
		/// Builds the string of attributes for the current node.
		/// 
		/// Useful if you are replicating a node and fully serializing it to text
		/// using the OuterXml on the replicated XmlDocument.
		/// 
		/// Note that you can also use the CopyAttributes() method
		/// </summary>
		public string Attributes
		{
			get 
			{
				string attributes = "";
				if (node.Attributes != null)
				{
					foreach( XmlAttribute attr in this.node.Attributes)
					{
						// Attribute values are passed through Utils.EncodeValue before they go
						// inside the double quotes. Names are written as they stand, including any
						// prefix.
						attributes += " " + attr.Name + "=\"" + Utils.EncodeValue(attr.Value) + "\"";
					}
				}
				return attributes;
			}   
		}


		/// <summary>
		/// Copies all attributes from another XmlNode instance.
		/// 
		/// Note that you can use the static FromXmlNode() method
		/// to convert an XmlNode object to a rich node for the second 
		/// parameter...
		/// 
		/// <code>
		/// xResult = xResult.ReplaceChild(Node.FromXmlNode(xResponse.DocumentElement),xResult.DocumentElement);
		/// xResult.CopyAttributes(xDoc.DocumentElement);
		/// </code>
		/// </summary>
		/// <param name="source"></param>
		public void CopyAttributes(Node source)
		{

			// Source attributes are read straight from the raw XmlNode. For a node with no
			// attribute collection, such as a text node, Attributes is null and this foreach
			// throws. On a non-element target, SetAttribute does nothing.
			foreach( XmlAttribute Attr in source._node.Attributes)
				this.SetAttribute(Attr.Name,Attr.Value);

		}


		/// <summary>
		/// Appends a child node to the node's child collection.
		/// </summary>
		/// <param name="newChild">New child to append</param>
		/// <returns>The chile passed int</returns>
		public Node AppendChild(Node newChild) 
		{
			// XmlNode.AppendChild throws when the child belongs to another document; such nodes
			// have to go through Document.ImportNode first. A node that is already in the tree is
			// moved, not copied.
			node.AppendChild(newChild.node);
			return newChild;
		}

		/// <summary>
		/// Appends a new child element to the node's child collection
		/// by name.
		/// </summary>
		/// <param name="name">Name of the new element to create and add</param>
		/// <returns>The element that was created and added</returns>
		public Node AppendChild(string name) 
		{
			Node Element = this.CreateElement(name);
			this.AppendChild(Element);
			return Element;
		}

		/// <summary>
		/// Appends a child node with the given name and a text value to the node's child collection. 
		/// </summary>
		/// <param name="name"></param>
		/// <param name="text"></param>
		/// <returns>The element that was created and added</returns>
		public Node AppendChild(string name, string text) 
		{
			Node Element = this.CreateElement(name,text);
			AppendChild(Element);
			return Element;
		}

		/// <summary>
		/// Appends a child node with the given name and a text value to the node's child collection. Also assigns any attributes.
		/// </summary>
		/// <param name="name">Name of the element to add</param>
		/// <param name="text">True text value of the element</param>
		/// <param name="attributes">List of attributes in the name,value format: Id,1,Class,header</param>
		/// <returns>The element that was created and added</returns>
		public Node AppendChild(string name, string text, params string[] attributes) 
		{
			Node element = this.AppendChild(name,text);

			if (attributes != null)
			{
				// Attributes come in name,value pairs. A trailing name with no value is ignored,
				// for example "Id","1","Class" sets only Id.
				for(int i=0; i < attributes.Length; i += 2)
				{
					if (attributes.Length > i+1)
						element.SetAttribute( attributes[i], attributes[i+1]);
				}
			}
			return element;
		}


		/// <summary>
		/// Inserts a new child node before a given child node
		/// </summary>
		/// <param name="newChild"></param>
		/// <param name="refChild"></param>
		/// <returns></returns>
		public Node InsertBefore(Node newChild, Node refChild) 
		{
		node.InsertBefore(newChild.node,refChild.node);
		return newChild;
		}


		/// <summary>
		/// Inserts a new child node after a given child node
		/// </summary>
		/// <param name="newChild"></param>
		/// <param name="refChild"></param>
		/// <returns></returns>
		public Node InsertAfter(Node newChild, Node refChild) 
		{
			node.InsertAfter(newChild.node,refChild.node);
			return newChild;
		}

		/// <summary>
		/// Recursively normalizes all child and sibling nodes
		/// </summary>
		public void Normalize() 
		{
			node.Normalize();
		}


		/// <summary>
		/// Removes the node from its container. The value of the removed
		/// node is returned unless the remove action fails in which case
		/// null is returned.
		/// </summary>
		/// <returns></returns>
		public Node Remove() 
		{
			XmlNode pNode = node.ParentNode;
			if (pNode != null) 
			{
				// The same wrapper is returned, and it now holds the detached node, which stays
				// usable and can be appended elsewhere in the same document.
				pNode.RemoveChild(node);
				return this;
			}

			return null;
		}


		/// <summary>
		/// Removes a given child node by referencing a Node object
		/// </summary>
		/// <param name="child"></param>
		/// <returns></returns>
		public Node RemoveChild(Node child) 
		{
			return new Node(this.node.RemoveChild(child.node));
		}

		/// <summary>
		/// Removes all child elements from the current element node.
		/// </summary>
		public void RemoveAll() 
		{
			node.RemoveAll();
		}


		/// <summary>
		/// Removes an XmlNode node from the current result node.
		/// </summary>
		/// <param name="xpath">xpath to the node to remove</param>
		public void RemoveNode(string xpath) 
		{
			Node Node = this.SelectSingleNode(xpath);
			if (Node != null)
				Node.Remove();
		}


		/// <summary>
		/// Replaces a child node in the current node's child collection.
		/// </summary>
		/// <param name="newChild">child node that will replace the old child node</param>
		/// <param name="oldChild">This is the node that will replaced</param>
		/// <returns>Node</returns>
		public Node ReplaceChild(Node newChild, Node oldChild) 
		{
			node.ReplaceChild(newChild.node,oldChild.node);
			// The replaced node is returned, now detached, matching XmlNode.ReplaceChild.
			return oldChild;
		}


		/// <summary>
		/// Moves a given node down one position in the Sibling list.
		/// </summary>
		/// <returns>true or false</returns>
		public bool MoveDown()
		{
			XmlNode parmNode = this.node.ParentNode;
			// NextSibling skips whitespace nodes, so the move steps over the next real node and
			// not over formatting whitespace.
			Node nxtNode = this.NextSibling;

			if (parmNode != null && nxtNode != null)
			{
				// The node is detached first so that InsertAfter can place it relative to a
				// sibling that stays in the tree.
				parmNode.RemoveChild(node);
				parmNode.InsertAfter(node,nxtNode.node);
				return true;
			}

			return false;
		}
		
		
		/// <summary>
		/// Moves a given node up one position in the Sibling list.
		/// </summary>
		/// <returns>true or false</returns>
		public bool MoveUp()
		{
			XmlNode parmNode = this.node.ParentNode;
			// PreviousSibling skips whitespace nodes, so the node moves above the previous real
			// node.
			Node prevNode = this.PreviousSibling;

			if (parmNode != null && prevNode != null)
			{
				parmNode.RemoveChild(node);
				parmNode.InsertBefore(node,prevNode.node);
				return true;
			}

			return false;
		}
		
		/// <summary>
		/// Implicit converter operator so the value returned can be
		/// passed implicitly to functions that expect an XmlNode
		/// </summary>
		/// <param name="node"></param>
		/// <returns></returns>
		public static implicit operator XmlNode(Node node)
		{
			// A null Node throws here because of the member access, so a null wrapper cannot be
			// converted to a null XmlNode.
			return node.node;
		}

		/// <summary>
		/// Converts an Node to a XmlNode. Rarely used explicitly
		/// but implicitly used when passing an Node to a function
		/// that expects or will accept an XmlNode object.
		/// </summary>
		/// <param name="node"></param>
		/// <returns>XmlNode instance</returns>
		public static XmlNode ToXmlNode(Node node) 
		{
			return (XmlNode) node;
		}


		/// <summary>
		/// Implicitly converts an XmlNode to an Node passed to a function
		/// that expects an Node type. Useful if you have an XmlNode
		/// that you pass around and you need to retrieve data using the
		/// rich node interface. Fun!
		/// </summary>
		/// <param name="node"></param>
		/// <returns></returns>
		public static implicit operator Node(XmlNode node)
		{
			// A null XmlNode gives a wrapper around null and not a null Node; most members of that
			// wrapper then throw.
			return new Node(node);
		}

		/// <summary>
		/// Converts an XmlNode instance to an Node instance. Rarely
		/// used explicitly since the assignment to an Node implicitly
		/// converts an XmlNode instance to an Node instance.
		/// </summary>
		/// <param name="node"></param>
		/// <returns></returns>
		public static Node FromXmlNode(XmlNode node) 
		{
			return (Node) node;
		}

		/// <summary>
		/// Selects a Node based on it's name. If the node doesn't exist it's auto-created.
		/// </summary>
		/// <param name="elementName">xpath to element</param>
		/// <returns>returns the node. Autocreates the node if missing</returns>
		public Node SelectOrCreateElement(string elementName)
		{
			Node node = this.SelectSingleNode(elementName);
			if (node != null)
				return node;

			// The name is used as-is as an element name; passing an XPath that has no match and is
			// not a valid name throws. The new element is always appended directly under this
			// node, not at the path.
			node = this.CreateElement(elementName);
			this.AppendChild(node);

			return node;
		}

		/// <summary>
		/// Sets the text of a node and creates it if it doesn't exist.
		/// Useful for quickly forcing a value into a node when you're not sure
		/// if the node actually exist.
		/// 
		/// Example:
		/// TempNode.SetText("/Customer/Company/Entered","01/01/2004");
		/// </summary>
		/// <param name="elementName">Path</param>
		/// <param name="value"></param>
		/// <returns></returns>
		public Node SetText(string elementName, string value)
		{
			Node node = this.CreatePath(elementName);
			if (node != null)
				node.InnerText = value;

			return node;
		}

		/// <summary>
		/// Creates an Element node with name and text and appends it to the
		/// current node. If no document is passed the document of the current
		/// node is used.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="text"></param>
		/// <param name="doc"></param>
		/// <returns></returns>
		public Node CreateElement(string name, string text, Document doc) 
		{
			if (doc == null)
				doc = ToDocument();

			if (doc != null)
			{
				Node Element = doc.CreateElement(name,text);
				if (Element != null)
					this.AppendChild(Element);

				return Element;
			}

			return null;
		}


		/// <summary>
		/// Returns an Document instance for the current XML in the node.
		/// </summary>
		/// <returns></returns>
		public Document ToDocument()
		{
			XmlNode xdoc = node;
			// The walk stops at the first Document node or when a node with no parent is reached.
			// Detached nodes and attribute nodes have no parent, so they give null here even when
			// they have an OwnerDocument.
			while (xdoc.NodeType != XmlNodeType.Document) 
			{
				xdoc = xdoc.ParentNode;
				if (xdoc == null) 
					break;

			}

			if (xdoc != null)
				return new Document((XmlDocument) xdoc);

			return null;
		}
		
		/// <summary>
		/// Creates a shell Xsl.Transformation that's preconfigured
		/// in .NET each time. Not real fast, but doable.
		/// </summary>
		/// <param name="styleSheetUrl"></param>
		/// <param name="removeXmlHeader"></param>
		/// <returns></returns>
		public string TransformToText(string styleSheetUrl, bool removeXmlHeader) 
		{
			XslCompiledTransform transform = new System.Xml.Xsl.XslCompiledTransform(false);
			// Both the document() function and embedded script are turned off for the stylesheet,
			// and no resolver is passed to Load for stylesheet includes.
			XsltSettings settings = new XsltSettings(false, false);
			transform.Load(styleSheetUrl, settings, null);
			
			StringWriter writer = new StringWriter();			
			transform.Transform(this.node,null,writer);
			string result = writer.ToString();

			// *** strip off the XML header
			if ( removeXmlHeader )
			{
				// The lazy pattern removes every processing instruction, not just the XML
				// declaration, because each <?...?> match is taken separately.
				Regex reg  = new Regex(@"\<\?.*?\?\>");
				result = reg.Replace(result,"");
			}
				
			writer.Flush();
			writer.Close();
			writer.Dispose();

			return result;

		}

	
		/// <summary>
		/// Creates a shell Xsl.Transformation that's preconfigured
		/// in .NET each time. Not real fast, but doable.
		/// </summary>
		/// <param name="styleSheetUrl"></param>
		/// <returns></returns>
		public Document Transform(string styleSheetUrl) 
		{
			string Xml = this.TransformToText(styleSheetUrl, false);
			Document doc = new Document(Xml);
			return doc;
		}



		/// <summary>
		/// Clones this Node to another instance. The resulting node
		/// is completely detached and is not associated
		/// with any document. The node is, itself, however a fully
		/// functional Node instance.
		/// </summary>
		/// <returns></returns>
		public Node Clone()
		{
			// XmlNode.Clone is a deep copy with no parent, but it keeps the same OwnerDocument, so
			// it can be appended back into that document without an import. The namespace manager
			// is not carried over.
			return (Node) _node.Clone();
		}

		/// <summary>
		/// Determines whether an attribute exists on the node.
		/// Can be used for Element nodes to check for attributes.
		/// </summary>
		/// <param name="attributeName">The name of the attribute to check for</param>
		/// <returns></returns>
		public bool HasAttribute(string attributeName)
		{
			if (_node.Attributes != null)
			{
				XmlNode xnode = _node.Attributes.GetNamedItem(attributeName);
				if (xnode == null)
					return false;
				else
					return true;
			}   
		
			return false;
		}

		/// <summary>
		/// Returns the Xml of the current node - same as OuterXml.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			if (_node != null) 
                return _node.OuterXml;

            return "null";
		}

	
		/// <summary>
		/// Copies the child elements of a source node into the current node.
		/// Existing child elements with the same name are removed first.
		/// 
		/// The source node used can belong to a different
		/// document; nodes are always imported into the current
		/// node's XmlDocument.
		/// </summary>
		/// <param name="source"></param>
		public void SyncNodes(Node source) 
		{
			NodeList list = source.SelectNodes("*");
			// Only element children of the source are copied; text, comments and attributes of the
			// source itself are left out.
			foreach(Node sourceNode in list) 
			{
				if (OwnerDocument != null)
				{
					// The source name is used as a relative XPath, so only the first existing
					// child with that name is removed before the import. Repeated source names
					// replace one another, and only the last one survives.
					Node targetNode = SelectSingleNode(sourceNode.Name);

					// *** If we have an existing node delete it first
					if (targetNode != null)
						targetNode.Remove();

					// Import is needed because the source may belong to another document, and
					// appending a foreign node throws.
					targetNode = OwnerDocument.ImportNode(sourceNode,true);
					this.AppendChild(targetNode);
				}
			}
		}

		/// <summary>
		/// Retrieves an attribute value.
		/// </summary>
		/// <param name="name">Name of the attribute to retrieve</param>
		/// <returns>attribute value or 0</returns>
		public float GetAttributeFloat( string name )
		{
			return GetAttributeFloat(name, false, 0F);            
		}

		/// <summary>
		/// Retrieves an attribute value.
		/// </summary>
		/// <param name="name">Name of the attribute to retrieve</param>
		/// <param name="useParent">If true uses parent attributes if the attribute is not set locally</param>
		/// <param name="defaultValue"></param>
		/// <returns>attribute value or the default value</returns>
		public float GetAttributeFloat( string name, bool useParent, float defaultValue )
		{
			// A non-element node with useParent false gives null here, and the length check then
			// throws.
			string Result  = this.GetAttribute(name,useParent);

			if (Result.Length == 0)
				return defaultValue;


			float Res;
			// The Float style accepts surrounding whitespace, a leading sign, a decimal point and
			// exponents, but not thousands separators.
			if (float.TryParse(Result, NumberStyles.Float, CultureInfo.InvariantCulture, out Res))
				return Res;

			return defaultValue;
		}
	
	}
		
}
