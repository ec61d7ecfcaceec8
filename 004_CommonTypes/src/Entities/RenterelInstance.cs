/*
 * Concrete serializable instance entity; all fields, row mapping and XML handling come from
 * RenterelInstanceBase.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;

namespace CommonTypes.Entities {
    [Serializable]
    public class RenterelInstance : RenterelInstanceBase {
        #region Constructors
        public RenterelInstance() : base() { }
        public RenterelInstance(Int32 id) : base(id) { }
    	#endregion
    }
}
