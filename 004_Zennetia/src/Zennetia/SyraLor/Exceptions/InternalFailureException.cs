/*
 * Application exception for internal failures that holds only a message; the protected constructor
 * rebuilds it during deserialization.
 */
using System;
using System.Runtime.Serialization;

namespace Zennetia.SyraLor.Exceptions
{
	/// <summary>
	/// Summary description for InternalFailureException.
	/// </summary>
	[Serializable]
	public class InternalFailureException : System.ApplicationException
	{
		/// <summary>
		/// Internal, so only this assembly can create it.
		/// </summary>
		internal InternalFailureException (string log)
			: base (log)
		{}
		
		protected InternalFailureException( 
			SerializationInfo info, 
			StreamingContext context) : 
			base(info,context) 
		{} 
	}
}
