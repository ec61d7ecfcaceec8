using System;

namespace CommonTypes.Configuration
{
  /// <summary>
  /// Swaps the placeholders %RENTEREL%, %ADMINISTRATIE% and %DATA% with configured folders; a null
  /// folder leaves its placeholder in place.
  /// </summary>
  [Serializable]
  public class SpecialPath
  {
    public string RenterelDirectory;
    public string AdministratieDirectory;
    public string DataDirectory;

    public string Translate(string path)
    {
      string res = path;

      if (RenterelDirectory != null)
        res = res.Replace("%RENTEREL%", RenterelDirectory);
      if (AdministratieDirectory != null)
        res = res.Replace("%ADMINISTRATIE%", AdministratieDirectory);
      if (DataDirectory != null)
        res = res.Replace("%DATA%", DataDirectory);

      return res;
    }

    /// <summary>
    /// Stops after the first replacement, since any "%" in the result means a placeholder is
    /// already present; RENTEREL is tried first, then ADMINISTRATIE, then DATA. DATA is skipped
    /// while it is not set (null, or empty without a "datafolder" setting).
    /// </summary>
    public string UnTranslate(string path)
    {
      string res = path;

      if ((!res.Contains("%")) && (RenterelDirectory != null))
        res = res.Replace(RenterelDirectory, "%RENTEREL%");
      if ((!res.Contains("%")) && (AdministratieDirectory != null))
        res = res.Replace(AdministratieDirectory, "%ADMINISTRATIE%");
      if ((!res.Contains("%")) && !string.IsNullOrEmpty(DataDirectory))
        res = res.Replace(DataDirectory, "%DATA%");

      return res;
    }

    /// <summary>
    /// Copies the three folder strings into a new instance, so changing the clone does not change
    /// this one.
    /// </summary>
    public SpecialPath Clone()
    {
      return new SpecialPath
      {
        AdministratieDirectory = AdministratieDirectory,
        RenterelDirectory = RenterelDirectory,
        DataDirectory = DataDirectory
      };
    }
  }
}
