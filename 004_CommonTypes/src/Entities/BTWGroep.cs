using System;
using MelriNor.Data;
using MelriNor.Xml;

namespace CommonTypes.Entities
{
	/// <summary>
	/// Summary description for BTWGroep
	/// </summary>
	[System.Serializable]
	public class BTWGroep : BTWGroepBase
	{
		#region Constructors

		/// <summary>
		/// Create a new instance of the <see cref="BTWGroep" /> class
		/// </summary>
		public BTWGroep(): base()
		{
		}

		public BTWGroep(int id) : base(id)
		{
		}
		

		#endregion Constructors
		#region Indexer

		public override object this[string entityName]
		{
			get
			{
				// A name like "field/sub" reads field as an XML Document and returns the text of
				// sub under its root. Only the first slash splits, so "a/b/c" asks document a for
				// "b/c". The result is null when the field holds no document.
				if (entityName.Contains("/"))
				{
					int indx = entityName.IndexOf("/", StringComparison.OrdinalIgnoreCase);
					string field = entityName.Substring(0, indx);
					string subField = entityName.Substring(indx + 1);
					Document d = (Document)this[field];
					if (d != null)
						return d.Root.GetText(subField);
					return null;
				}
				return base[entityName];
			}
		}

		#endregion
	}
}
