/*
 * Defines an order status entity that adds one Description string to BaseEntity, plus its concrete
 * OrderStatus type. Data comes in through FromKeyValueCollection or FromXml and goes out through
 * ToXml, whose field part FieldsToXml either appends to a Node or builds a string. Each step calls
 * the base version first, so inherited fields come before Description. Clone depends on that
 * pairing: it writes the entity to XML and reads it back into a new OrderStatus.
 */
namespace CommonTypes.Entities
{
  [System.Serializable]
  public abstract class OrderStatusBase : BaseEntity
  {
    public string Description;
    
    protected OrderStatusBase()
    {}
    
    protected OrderStatusBase(int id) : base(id)
    {}
    
    public override void FromKeyValueCollection(MelriNor.Data.CaseInsensitiveDictionary<object> data)
    {
      base.FromKeyValueCollection(data);
      // Only a present key changes Description: an absent key leaves it untouched, and a present
      // null clears it. A value that is not a string makes the cast throw InvalidCastException.
      if (data.ContainsKey("description"))
      {
        object v_description = data["description"];
        if (v_description != null)
        {
          Description = (string) v_description;
        }
        else
        {
          Description = null;
        }
      }
    }
    
    public override string ToXml()
    {
      return ToXml("orderstatus");
    }
    
    protected override string FieldsToXml(MelriNor.Xml.Node root)
    {
      // With a root, the description element is appended to that node and the node's InnerXml is
      // returned. Without one, the same fields are built as a string. A null Description writes no
      // element in either branch.
      if (root != null)
      {
        base.FieldsToXml(root);
        if (Description != null)
        {
          root.AppendChild("description", Description);
        }
        return root.InnerXml;
      }
      else
      {
        System.Text.StringBuilder str = new System.Text.StringBuilder();
        str.Append(base.FieldsToXml(root));
        if (Description != null)
        {
          str.Append(MelriNor.Xml.Utils.TaggedXmlValue("description", Description));
        }
        return str.ToString();
      }
    }
        
    public override void FromXml(MelriNor.Xml.Node n)
    {
      if (n != null)
      {
        base.FromXml(n);
        Description = n.GetText("description", Description);
      }
    }
        
    public OrderStatus Clone()
    {
      MelriNor.Xml.Document doc = new MelriNor.Xml.Document(ToXml());
      OrderStatus clone = new OrderStatus();
      clone.FromXml(doc.Root);
      return clone;
    }

    public static new string TableDef
    {
      get
      {
        return @"<cte name=""orderstatus"" classname=""OrderStatus"" tablename=""templates"" systemstring=""source"" dlpointer=""Database"" nodl=""true"" nobl=""true"">
    <properties>
      <property name=""description"" classname=""Description"" type=""string"" intable=""false"" summary=""Omschrijving"" />
    </properties>
  </cte>
";
      }
    }
        
    public override object this[string entityName]
    {
      get
      {
        switch(entityName)
        {
          case "description": return Description;
          default:
            return base[entityName];
        }
      }
    }
    
    public virtual CommonTypes.Clauses.ClauseEntity GetClauseEntity(string tag)
    {
      return CommonTypes.Clauses.ClauseEntity.Always;
    }

    public override object this[CommonTypes.Clauses.ClauseEntity key]
    {
      get
      {
        return base[key];
      }
    }
  }
  [System.Serializable]
  public class OrderStatus : OrderStatusBase
  {
    public OrderStatus()
    {}
    
    public OrderStatus(int id) : base(id)
    {}
  }
}
