/*
 * Concrete MutatieFile entity that can be instantiated; its fields, XML handling and lookups all
 * come from MutatieFileBase.
 */
namespace CommonTypes.Entities
{
	using System;
	
	/// <summary>
	/// Summary description for clsMutatieFile.
	/// </summary>
    [Serializable]
	public class MutatieFile : MutatieFileBase
	{
        #region constructors

        public MutatieFile()
            : base() { }

        public MutatieFile(int id)
            : base(id) { }
        
        #endregion
	}

}
