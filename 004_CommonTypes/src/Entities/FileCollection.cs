/*
 * A list of File entries; Names collects every file's Name into a new UniqueStringCollection on
 * each call.
 */
using MelriNor;
using MelriNor.Data;
using MelriNor.Xml;
using CommonTypes.Entities;

namespace CommonTypes.Entities
{
  public class FileCollection : BaseEntityCollection
  {
    public StringCollection Names
    {
      get
      {
        StringCollection names = new UniqueStringCollection();
        foreach (File file in g)
          names.Add(file.Name);
        return names;
      }
    }

    public FileCollection() : base() { }
  }
}
