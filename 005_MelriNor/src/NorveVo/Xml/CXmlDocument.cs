using System;
using System.Xml;
using System.IO;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Xml.XPath;
using System.Xml.Xsl;

namespace NorveVo.Xml
{
[ Serializable()]
public class CXmlDocument : XmlDocument, ISerializable
{
	public CXmlDocument() : base()
	{
	}

	/// <summary>
	/// Malformed xml throws XmlException. The two-argument overload falls back to a default
	/// document instead.
	/// </summary>
	public CXmlDocument( string xml ) : base()
	{
		this.LoadXml( xml );
	}

	public CXmlDocument( string xml, string defaultXml ) : base()
	{
		LoadXml( xml, defaultXml );
	}

	public CXmlDocument( XmlDocument doc ) : base()
	{
		// The document is copied by reparsing its InnerXml, so the copy shares no nodes with the
		// source.
		this.LoadXml( doc.InnerXml );
	}

	public string getText( string xPath )
	// Retourniert die Zeichenkette innerhalb der node, die im xPath ausgewiesen wird.
	{
		XmlNode node = this.SelectSingleNode( xPath );
		if( node != null )
		{
			return node.InnerText;
		}
		return "";
	}


	public string getText( string xPath, XmlNamespaceManager nsmgr )
		// Retourniert die Zeichenkette innerhalb der node, die im xPath ausgewiesen wird.
	{
		XmlNode node = this.SelectSingleNode( xPath, nsmgr );
		if( node != null )
		{
			return node.InnerText;
		}
		return "";
	}


	/// <summary>
	/// An empty string from a missing node and an empty node both give defValue.
	/// </summary>
	public string getText( string xPath, string defValue )
	// Retourniert die Zeichenkette innerhalb der node, die im xPath ausgewiesen wird.
	// wenn das Ergebnis ein 0 Terminated String ist, defValue wird zurückgegeben
	{
		string text = this.getText( xPath );
		if( text.Length == 0 )
			return defValue;
		else
			return text;
	}

	public void setText( string xPath, string value )
	{
		// bei "/" wird das Document selbst zurückgegeben
		CXmlNode node = this.selectSingleNode( "/" );
		node.setText( xPath, value );
		return;
	}

	public string getInnerXml( string xPath )
	// Retourniert das Xml innerhalb der node, die im xPath ausgewiesen wird.
	{
		XmlNode node = this.SelectSingleNode( xPath );
		if( node != null )
		{
			return node.InnerXml;
		}
		else
		{
			return "";
		}
	}

	public string OuterXml( string xPath )
	// Retourniert das Xml innerhalb der node, die im xPath ausgewiesen wird.
	{
		XmlNode node = this.SelectSingleNode( xPath );
		if( node != null )
		{
			return node.OuterXml;
		}
		else
		{
			return "";
		}
	}

	public void ImportDocument( string xml, string locationToInsert )
	{
		CXmlDocument doc = new CXmlDocument( xml );
		this.ImportDocument( doc, locationToInsert );
	}
	
	
	/// <summary>
	/// A document root is narrowed to its DocumentElement, because an XmlDocument node cannot be
	/// imported or appended as a child. If locationToInsert matches nothing, nothing is imported.
	/// </summary>
	public void ImportDocument( CXmlDocument doc, string locationToInsert )
	{
		CXmlNode source = doc.selectSingleNode( "/" );
		// ich will nur das document element rein importieren
		if( source.NodeType == XmlNodeType.Document )
		{
			CXmlDocument sourceDoc = (CXmlDocument)(XmlNode)source;
			source = new CXmlNode( sourceDoc.DocumentElement );
		}
		CXmlNode target = this.selectSingleNode( locationToInsert );
		if( target != null )
		{
			CXmlNode importedNode = this.importNode( source, true );
			if(importedNode!=null)
				target.AppendChild( importedNode );
		}
	}
	
	
	public string Html
		// fügt in ein Xml-Dokument die Flags <html> und </html> um den Inhalt--Xml-Elemente
		// werden in Großbuchstaben umgewandelt.
	{
		get
		{
			// bei "/" wird das Document selbst zurückgegeben
			CXmlNode node = this.selectSingleNode( "/" );
			if( node != null )
			{
				return node.Html;
			}
			return "null";
		}
	}

	public XmlNamespaceManager CreateNsMgr()
	{
		XmlNamespaceManager nsmgr = new XmlNamespaceManager( this.NameTable );
		// Namespaces are taken only from the root element's attributes. The default namespace is
		// registered under prefix "ns", since XPath cannot address unprefixed namespaced names.
		foreach( XmlAttribute att in this.SelectSingleNode( "/*" ).Attributes )
		{
			if( att.Prefix == "xmlns" )
			{
				nsmgr.AddNamespace( att.LocalName, att.Value );
			}
			else if( att.LocalName == "xmlns" )
			{
				nsmgr.AddNamespace( "ns", att.Value );
			}
		}
		return nsmgr;
	}

	public CXmlDocument Transform( string styleSheetUrl )
	{
		var transform = new XslCompiledTransform( );

		// Disables the XSLT document() function and enables embedded script in the stylesheet.
		var transformSettings = new XsltSettings( false, true );
		transform.Load( styleSheetUrl, transformSettings, null );		

	    var output = new CXmlDocument( );
	    XmlWriter writer = output.CreateNavigator().AppendChild();
	    transform.Transform( this, writer );
	    // The writer must be closed before output is used, or the result tree may be incomplete.
	    writer.Close();

		return output;
	}
	
	public string TransformToText( string styleSheetUrl, bool removeXmlHeader )
	{
		var transform = new XslCompiledTransform( );
		var transformSettings = new XsltSettings( false, true );
		transform.Load( styleSheetUrl, transformSettings, null );
		StringWriter sw = new StringWriter();
		transform.Transform( this, null, sw );
		string result = sw.ToString();
		if( removeXmlHeader )
		{
			System.Text.RegularExpressions.Regex rex =
				new System.Text.RegularExpressions.Regex( @"\<\?.*?\?\>" );
			result = rex.Replace( result, "" );
		}
		return result;
	}

	public void LoadXml( string xml, string defaultXml )
	{
		// An empty or malformed xml loads defaultXml instead; a malformed defaultXml still throws.
		if( xml.Length > 0 )
		{
			try
			{
				this.LoadXml( xml );
			}
			catch( XmlException )
			{
				this.LoadXml( defaultXml );
			}
		}
		else
		{
			this.LoadXml( defaultXml );
		}
	}

	/// <summary>
	/// The XmlNode-returning selectors are hidden as protected, so callers go through the lowercase
	/// wrappers that return CXmlNode types.
	/// </summary>
	protected new XmlNodeList SelectNodes( string xPath )
	{
		return base.SelectNodes( xPath );
	}
	
	protected new XmlNodeList SelectNodes( string xPath, XmlNamespaceManager nsmsgr )
	{
		return base.SelectNodes( xPath, nsmsgr );
	}

	protected new XmlNode SelectSingleNode( string xPath )
	{
		return base.SelectSingleNode( xPath );
	}

	protected new XmlNode SelectSingleNode( string xPath, XmlNamespaceManager nsmsgr )
	{
		return base.SelectSingleNode( xPath, nsmsgr );
	}

	// Methoden, die nur mit CXmlNodes arbeiten
	public CXmlNodeList selectNodes( string xPath ) // keine Überlagerung zulassen
		// selectNodes gibt eine Collection der gefundenen Knoten zurück
	{
		return new CXmlNodeList( base.SelectNodes( xPath ) );
	}

	public CXmlNodeList selectNodes( string xPath, XmlNamespaceManager namespaceMgr )
		// selectNodes gibt eine Collection der gefundenen Knoten zurück
	{
		return new CXmlNodeList( base.SelectNodes( xPath, namespaceMgr ) );
	}

	public CXmlNode selectSingleNode( string xPath ) // keine Überlagerung zulassen
	{
		XmlNode node = base.SelectSingleNode( xPath );
		if( node != null )
		{
			return new CXmlNode( node );
		}
		else
		{
			return null;
		}
	}

	public CXmlNode selectSingleNode( string xPath, XmlNamespaceManager namespaceMgr )
	{
		XmlNode node = base.SelectSingleNode( xPath, namespaceMgr );
		if( node != null )
		{
			return new CXmlNode( node );
		}
		else
		{
			return null;
		}
	}
	
	public CXmlNode createElement( string name )
	// erzeugt einen neuen Knoten vom Typ "Element"
	{
		return this.CreateElement( name, "" );
	}
	
	public CXmlNode CreateElement( string name, string text )
    // erzeugt einen neuen Knoten vom Typ "Element"
	{
		XmlNode node = base.CreateElement( name );
		if( node == null ) return null;
		node.InnerText = text;
		return new CXmlNode( node );
	}

	public CXmlNode importNode( CXmlNode node, bool deep )
	{
		XmlNode newNode = base.ImportNode( node.baseNode, deep );
		if( newNode == null ) return null;
		return new CXmlNode( newNode );
	}
	
	public static string DateTimeToXmlDate( DateTime dt )
		// Erzeugt aus einer .net DateTime Variable einen String für die Xml - Brokerage
		// Benutze die Funktion StringToDate, wenn Du einen String in DateTime haben willst
		// und StringToNullableDate, wenn's schnell dorthin geht
	{
		// Uses the current culture's digits, unlike Conversions.ToXmlDate, which uses invariant
		// formatting; no milliseconds and no zone are written.
		return dt.Year.ToString().PadLeft( 4, '0' ) + "-" +
			dt.Month.ToString().PadLeft( 2, '0' ) + "-" +
			dt.Day.ToString().PadLeft( 2, '0' ) + "T" +
			dt.Hour.ToString().PadLeft( 2, '0' ) + ":" +
			dt.Minute.ToString().PadLeft( 2, '0' ) + ":" +
			dt.Second.ToString().PadLeft( 2, '0' )
			;
	}



	public static DateTime XmlDateToDateTime( string xml )
	{
		// Fixed positions of "yyyy-MM-ddTHH:mm:ss". Missing parts default to 2000-01-01 00:00:00,
		// but a failed TryParse sets that field to 0, which makes the DateTime constructor throw.
		int y = 2000, m = 1, d = 1, h = 0, n = 0, s = 0;
	    if( xml.Length >= 10 )
	    {
			int.TryParse( xml.Substring( 0, 4 ), out y );
			int.TryParse( xml.Substring( 5, 2 ), out m );
			int.TryParse( xml.Substring( 8, 2 ), out d );
	    }
	    if( xml.Length >= 13 ) int.TryParse( xml.Substring( 11, 2 ), out h );
	    if( xml.Length >= 16 ) int.TryParse( xml.Substring( 14, 2 ), out n );
	    if( xml.Length >= 19 ) int.TryParse( xml.Substring( 17, 2 ), out s );
		return new DateTime( y, m, d, h, n, s );
	}



	public static string EncodeValue( string value )
		// converts reserved chars like <>& to escaped chars that can be used xml instead
		// attention: real escaped chars are not deescaped, so that you must
		// call this function exactly once with a value
    {
        // '&' is replaced first so the entities added afterwards are not escaped twice.
        value = value.Replace( "&", "&amp;" );
        value = value.Replace( "<", "&lt;" );
        value = value.Replace( ">", "&gt;" );
        value = value.Replace( "'", "&apos;" );
        value = value.Replace( "\"", "&quot;" );
		return value;
    }
    
    
    public static string TaggedXmlValue( string tag, string value )
    {
    	// Only the value is escaped. The tag is inserted verbatim and must be a valid element
    	// name.
    	return "<" + tag + ">" + EncodeValue( value ) + "</" + tag + ">";
    }
	
    
	[SecurityPermissionAttribute( SecurityAction.Demand, SerializationFormatter=true)]
	public virtual void GetObjectData( SerializationInfo info, StreamingContext context)
	{
		// Serialized state is the markup only, and the deserializing constructor restores it by
		// reparsing.
		info.AddValue( "CXmlDocument", this.InnerXml );
	}
	
	protected CXmlDocument( SerializationInfo info, StreamingContext context) : this()
	{
		LoadXml( info.GetString( "CXmlDocument" ) );
	}
	
	// SRQ-496 neue funktion NodeFromPath (xPath)
	public void NodeFromPath( string xPath )
	// erzeugt alle Knoten, die im angegebenen xPath fehlen
	{
		// erst prüfen, ob der Knoten existiert
		if( this.selectSingleNode( xPath ) == null )
		{
			// existiert "xPath" nicht, müssen nun die fehlenden Knoten erstellt werden
			// im 1. Schritt den xPath am "/" zerteilen
			string[] pathParts = xPath.Split( '/' );
			// CurNode wird mit einem leeren String instanziiert und später der jeweils aktuelle
			// xPath darin gespeichert.
			string curNode = "";
			foreach( string part in pathParts )
			{
				if( part.Length != 0 )
				{
					// im 1. Schritt muss das Element geprüft werden, bevor die Werte aktualisiert werden.
					string prevXPath = curNode;
					// Each step appends "//" + part, so a descendant anywhere with that name
					// counts as existing, not only a direct child.
					curNode += "//" + part;
					if( this.SelectSingleNode( curNode ) == null )
					{
						// Node existiert nicht, deswegen sollen Nodes erzeugt werden
						CXmlNodeList prevNodes = this.selectNodes( prevXPath );
						try
						{
							// im 1. Schritt Knoten erstellen (ungeachtet, ob Knoten mehrfach vorkommt.)
							CXmlNode newNode = new CXmlNode(
								this.CreateNode( XmlNodeType.Element, part, "" ) );
							// im 2. Schritt auch anfügen
							prevNodes[0].InsertAfter( newNode, prevNodes[0].ChildNodes[0] );
						}
						// bei "Ungültige Zeichen" soll nicht die Fehlermeldung ausgegeben werden,
						// sondern einfach weitergearbeitet werden
						catch( XmlException )
						{
						}
					}
				}
			}
		}
	}
}
}
