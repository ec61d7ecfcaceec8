/*
 * A serializable exception type whose constructors pass the message, inner exception and
 * serialization data straight to System.Exception.
 */
using System;
using System.Runtime.Serialization;

namespace NorveVo.CXMLExceptions
{
	[Serializable()]
	public class PositionException : System.Exception
	{
		public PositionException(string exceptionText) : base(exceptionText)
		{
		}

		public PositionException(string exceptionText, System.Exception innerException) : base(exceptionText, innerException)
		{
		}

		public PositionException() : base() {}

		/// <summary>
		/// Serialization uses this constructor to rebuild the exception from SerializationInfo.
		/// </summary>
		protected PositionException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
