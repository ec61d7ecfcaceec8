/*
 * A serializable exception type that adds no state of its own: each constructor only forwards its
 * arguments to the matching Exception constructor.
 */
using System;
using System.Runtime.Serialization;

namespace CommonTypes.Exceptions
{
    /// <summary>
    /// Serialization reference : http://msdn.microsoft.com/en-us/library/system.exception.aspx
    /// http://stackoverflow.com/questions/94488/correct-way-to-write-an-xml-serializable-class 
    /// </summary>
    [Serializable]
    public class RenterelException : Exception
    {
        //
        // For guidelines regarding the creation of new exception types, see
        //    http://msdn.microsoft.com/library/default.asp?url=/library/en-us/cpgenref/html/cpconerrorraisinghandlingguidelines.asp
        // and
        //    http://msdn.microsoft.com/library/default.asp?url=/library/en-us/dncscol/html/csharp07192001.asp
        //

        public RenterelException()
        {

        }

        public RenterelException(string message) : base(message) { }
        public RenterelException(string message, Exception innerException) : base(message, innerException) { }
        /// <summary>
        /// Deserialization constructor: the base class restores message and inner exception from
        /// info, so any field added to this class would also need to be written and read back here.
        /// </summary>
        protected RenterelException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
