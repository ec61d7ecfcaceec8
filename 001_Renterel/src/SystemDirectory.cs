namespace Renterel
{
	/// <summary>Folders Renterel4Application.GetSystemDirectory returns.</summary>
	public enum SystemDirectory
	{
		Renterel,
		Master
	}
}
