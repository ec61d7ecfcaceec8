using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Xml.Schema;

namespace MelriNor.Xml
{
	/// <summary>
	/// A wrapper around an XmlDocument that provides the rich Node interface.
	/// </summary>
	[Serializable]
	public class Document: Node, ISerializable
	{
		public Document() 
		{
			// Whitespace is preserved, so whitespace text nodes appear among children; this is why
			// the sibling navigation skips them.
			this.node = new XmlDocument();
			((XmlDocument)this.node).PreserveWhitespace = true;
		}


		/// <summary>
		/// Create a new instance of the Xml document and load from XML text.
		/// </summary>
		/// <param name="xml">An Xml String</param>
		public Document(string xml) : this()
		{
			((XmlDocument) this.node).LoadXml(xml);
		}

		
		/// <summary>
		/// Create a new instance of the Xml document and load from XML text.
		/// </summary>
		/// <param name="xml">An Xml String</param>
		/// <param name="defaultXml">Default XML to be loaded if Xml string is empty</param>
		public Document(string xml,string defaultXml) : this()
		{
			// A null, empty or whitespace-only string loads the default. Malformed non-empty XML
			// still throws.
			if (xml != null && xml.Trim().Length > 0)
				((XmlDocument) this.node).LoadXml(xml);
			else
				((XmlDocument) this.node).LoadXml(defaultXml);
		}


		/// <summary>
		/// Create a new instance of the Xml document and load from XML text.
		/// Note that a copy is made of the document so no reference to the
		/// original is kept around and all work is done on the copy.
		/// </summary>
		/// <param name="xml">An Xml String</param>
		/// <param name="defaultDocument">Default document to be loaded if Xml string is not valid</param>
		public Document(string xml, Document defaultDocument) : this()
		{
			// A null xml throws here, and not the default. Malformed XML falls back to the default
			// document's XML, but only for XmlException.
			if (xml.Length > 0) 
			{
				try { 
					((XmlDocument) this.node).LoadXml(xml);
				} 
				catch(XmlException)
				{
					((XmlDocument) this.node).LoadXml(defaultDocument.OuterXml);
				}
			}
			else
				((XmlDocument) this.node).LoadXml(defaultDocument.OuterXml);
		}



		/// <summary>
		/// Constructor used to create an Document
		/// instance that wraps an existing XmlDocument object.
		/// </summary>
		/// <param name="document"></param>
		public Document(XmlDocument document) : this()
		{
			// The chained constructor first creates an empty document, which is then replaced. The
			// passed document is wrapped by reference, not copied.
			this.node = document;
			
		}

		/// <summary>
		/// Creates a copy of the existing document - the original is
		/// not connected.
		/// </summary>
		/// <param name="document"></param>
		public Document(Document document) : this()
		{
			((XmlDocument) this.node).LoadXml(document.InnerXml);
		}



		protected Document (SerializationInfo info, StreamingContext context):this()
		{
			// This rebuilds from the string stored by GetObjectData. The wrapped node itself is
			// NonSerialized, so the XML text is the only state that survives.
			this.LoadXml( info.GetString("Document") );
		}


		/// <summary>
		/// Load and parse an XML document from a text buffer.
		/// </summary>
		/// <param name="xml"></param>
		public void LoadXml(string xml) 
		{
			((XmlDocument) this.node).LoadXml(xml);            
		}

		/// <summary>
		/// Saves the XmlDocument to disk.
		/// </summary>
		/// <param name="fileName"></param>
		public void Save(string fileName) 
		{
			((XmlDocument) this.node).Save(fileName);
		}


		/// <summary>
		/// Creates a new XmlText node instance
		/// </summary>
		/// <param name="text"></param>
		/// <returns></returns>
		public XmlText CreateTextNode(string text)
		{
			return ((XmlDocument) this.node).CreateTextNode(text);
		}

		/// <summary>
		/// Creates an XML declaration and puts it in front of everything else in the document.
		/// </summary>
		public void CreateXmlDeclaration(string version, string encoding, string standalone)
		{
			XmlDocument doc = (XmlDocument) this.node;
			doc.InsertBefore(doc.CreateXmlDeclaration(version, encoding, standalone), doc.FirstChild);
		}

		/// <summary>
		/// Creates a free element in the given namespace, written as prefix:localName. The
		/// element is not added to the document.
		/// </summary>
		public Node CreateElement(string prefix, string localName, string namespaceUri)
		{
			return new Node(((XmlDocument) this.node).CreateElement(prefix, localName, namespaceUri));
		}


		/// <summary>
		/// Imports the nodes of another Document feed into the current feed at the location
		/// specified by the locationToInsert parameter.
		/// </summary>
		/// <param name="xml"></param>
		/// <param name="locationToInsert"></param>
		public void ImportDocument(string xml, string locationToInsert)
		{
			Document doc = new Document(xml);
			this.ImportDocument(doc,locationToInsert);
		}


		/// <summary>
		/// Imports the nodes of another Document feed into the current feed at the location
		/// specified by the locationToInsert parameter.
		/// </summary>
		/// <param name="doc"></param>
		/// <param name="locationToInsert"></param>
		public void ImportDocument(Document doc, string locationToInsert)
		{
			// Load the source
			Node nRoot;

			Node docRoot = doc.SelectSingleNode("/");
			// Selecting "/" on a document gives the document itself, so its root element is taken
			// to avoid importing a whole document node, which is not allowed.
			if (docRoot.NodeType == XmlNodeType.Document)
			{
				// The cast goes through the implicit operator to the wrapped XmlDocument.
				XmlDocument xdoc = (XmlDocument) doc;
				nRoot = new Node(xdoc.DocumentElement);
			}
			else
				nRoot = docRoot;

			
			// *** Find the location to insert the new structure
			Node nInsert = this.SelectSingleNode(locationToInsert);

			Node nImport;
			// Only import if the insert location exists
			if (nInsert != null)
			{
				// Nothing is imported when the target path has no match, and the call returns
				// without a signal.
				nImport = (Node) this.ImportNode(nRoot, true);
				if (nImport != null)
					nInsert.AppendChild(nImport);
			}
		}


		/// <summary>
		/// Loads the Xml document from a Stream. Overloaded.
		/// </summary>
		/// <param name="inStream"></param>
		public void Load(Stream inStream)
		{
			((XmlDocument) this.node).Load(inStream);            
		}


		/// <summary>
		/// Loads Xml from a file name. Overloaded.
		/// </summary>
		/// <param name="fileName"></param>
		public void Load(string fileName)
		{
			((XmlDocument) this.node).Load(fileName);
		}


		/// <summary>
		/// Loads a document from a text reader passed. Overloaded
		/// </summary>
		/// <param name="txtReader"></param>
		public void Load(TextReader txtReader)
		{
			((XmlDocument) this.node).Load(txtReader);
		}


		/// <summary>
		/// Load the document from an XmlReader. Overloaded
		/// </summary>
		/// <param name="reader"></param>
		public void Load(XmlReader reader)
		{
			((XmlDocument) this.node).Load(reader);            
		}

		/// <summary>
		/// Returns the top element Node of the XmlDocument
		/// </summary>
		public Node Root
		{
			get 
			{ 
				// A document without a root element gives a wrapper around null and not null.
				return new Node(((XmlDocument) this.node).SelectSingleNode("/*")); 
			}
		}

		/// <summary>
		/// Imports a node into this document from to another instance.
		/// This method doesn't actually add the node just makes it usable
		/// with this document instance.
		/// </summary>
		/// <param name="node"></param>
		/// <param name="deep"></param>
		/// <returns></returns>
		public Node ImportNode(Node node, bool deep)
		{
			// The node passed in converts implicitly to its XmlNode. The result is owned by this
			// document but has no parent until it is appended.
			return new Node(((XmlDocument) this.node).ImportNode(node, deep));
		}
			


		#region ISerializable Members
		/// <summary>
		/// Serializes the the XmlNode data into a serialized string
		/// using the ISerializable interface.
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		[SecurityPermissionAttribute(SecurityAction.Demand,SerializationFormatter=true)]
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// Only the XML text is stored. The namespace manager and schemas are not kept.
			info.AddValue("Document",this.InnerXml);
		}

		#endregion ISerializable Members
	
		/// <summary>
		/// Returns the raw Xml of the document. Note that this is getting
		/// the OuterXml of the document not the Xml of the top element.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			StringWriter sw = new StringWriter();
			// XmlTextWriter uses its default formatting, so the output keeps the preserved
			// whitespace and is not reindented.
			XmlTextWriter xw = new XmlTextWriter(sw);

			string xml=null;
			((XmlDocument) this.node).WriteTo(xw);

			xml = sw.ToString();
			sw.Dispose();
			return xml;
		}


		
		/// <summary>
		/// Gets or sets the Schema property. 
		/// </summary>
		/// <example>doc.Schemas.XmlResolver = resolver;
		/// doc.Schemas.Add(null, "http://localhost/bookstore/schema1.xsd");</example>
		public System.Xml.Schema.XmlSchemaSet Schemas
		{
			get { return ((XmlDocument) this.node).Schemas; }
			set { ((XmlDocument) this.node).Schemas = value; }
		}

		/// <summary>
		/// Adds a prefix and namespace to this xml Document instance. Use this
		/// to add namespaces if you expect the document to be serialized with namespaces.
		/// </summary>
		/// <param name="prefix">Prefix of the namespace to be used.</param>
		/// <param name="uri">The actual URI of the namespace default text if you don't want a prefix.</param>
		public void AddNamespace(string prefix, string uri) 
		{
			// The manager is created lazily on this document's NameTable. Nodes selected from the
			// document afterwards inherit it, but nodes selected before this call do not.
			if(this.NsMgr == null)                
				this.NsMgr = new XmlNamespaceManager(((XmlDocument)this.node).NameTable);
                
			NsMgr.AddNamespace(prefix,uri);
		}


		/// <summary>
		/// Validates the XML contents against a schema
		/// </summary>
		/// <param name="validationEventHandler"></param>
		/// <example>            doc.Schemas.XmlResolver = resolver;
		/// doc.Schemas.Add(null, "http://localhost/bookstore/schema1.xsd");</example>
		public void Validate(ValidationEventHandler validationEventHandler) 
		{
			((XmlDocument) this.node).Validate(validationEventHandler);
		}


		/// <summary>
		/// Validates the XML content against a schema
		/// </summary>
		/// <param name="validationEventHandler"></param>
		/// <param name="nodeToValidate"></param>
		public void Validate(ValidationEventHandler validationEventHandler, XmlNode nodeToValidate) 
		{
			((XmlDocument) this.node).Validate(validationEventHandler, nodeToValidate);
		}

		/// <summary>
		/// Implicitly converts an MelriNor.Xml.Document to an XmlDocument
		/// instance. Used anywhere an XmlDocument is expected as a parameter
		/// and an MelriNor.Xml.Document is passed.
		/// </summary>
		/// <param name="doc"></param>
		/// <returns></returns>
		public static implicit operator XmlDocument(Document doc)
		{
			return (XmlDocument) doc.node;
		}

		/// <summary>
		/// Converts an XmlDocument instance on demand. Used when you pass
		/// an MelriNor.Xml.Document instance to a function expecting an
		/// XmlDocument instance.
		/// </summary>
		/// <param name="doc"></param>
		/// <returns></returns>
		public static XmlDocument ToXmlDocument(Document doc)
		{
			return (XmlDocument) doc;
		}
	}
}
