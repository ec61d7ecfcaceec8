using System.Collections;
using System.Collections.Generic;
using System.Xml;

namespace MelriNor.Xml
{
	/// <summary>
	/// Wraps an XmlNodeList so that indexing and foreach return Node wrappers that carry the
	/// namespace manager of the node that selected them.
	/// </summary>
	public class NodeList : IEnumerable
	{
		private XmlNodeList _nodelist;

		internal XmlNamespaceManager NsMgr;

		public NodeList(XmlNodeList nodelist)
		{
			_nodelist = nodelist;
		}

		public int Count
		{
			get { return _nodelist.Count; }
		}

		public Node this[int index]
		{
			get
			{
				Node node = new Node(_nodelist[index]);
				node.NsMgr = this.NsMgr;
				return node;
			}
		}

		public IEnumerator GetEnumerator()
		{
			for (int i = 0; i < _nodelist.Count; i++)
			{
				yield return this[i];
			}
		}

		/// <summary>
		/// Removes every node in the list from its parent.
		/// </summary>
		public void RemoveAll()
		{
			// The nodes are copied first: a ChildNodes list is live and shrinks while removing.
			List<XmlNode> nodes = new List<XmlNode>();
			foreach (XmlNode xnode in _nodelist)
			{
				nodes.Add(xnode);
			}
			foreach (XmlNode xnode in nodes)
			{
				if (xnode.ParentNode != null)
				{
					xnode.ParentNode.RemoveChild(xnode);
				}
			}
		}
	}
}
