/*
 * Describes a file by directory, name, optional display name, timestamps and length, and builds a
 * display path from these.
 */
using System;

using MelriNor;
using MelriNor.Xml;
using MelriNor.Data;

namespace CommonTypes.Entities
{
  public class File : BaseEntity
  {
    #region public fields (or changed to public properties
    public string DispName;
    public string Directory;
    public string Name;
    public DateTime Created;
    public DateTime Modified;
    public int Length;
    #endregion

    #region public properties begin with a capital

    /// <summary>
    /// The File.FullName
    /// </summary>
    public string FullName
    {
      // A non-empty DispName replaces Name, and a non-empty Directory is joined with a backslash,
      // so docs with a.txt gives docs\a.txt. Without a directory, the name is returned alone.
      get
      {
        string name = "";
        if (DispName != null && DispName.Length > 0)
          name = DispName;
        else
          name = Name;
        if (Directory != null && Directory.Length > 0)
          return Directory + @"\" + name;
        return name;
      }
    }

    #endregion

    #region Constructors
  
    public File() : base() { }

    #endregion

  }
}
