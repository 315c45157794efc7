/*
 * IO exception reporting a failed seek; only this assembly creates it, and the protected
 * constructor rebuilds it on deserialization.
 */
using System;
using System.Runtime.Serialization;

namespace Zennetia.SyraLor.Exceptions
{
	/// <summary>
	/// Summary description for SeekFailureException.
	/// </summary>
	[Serializable]
	public class SeekFailureException : System.IO.IOException
	{
		internal SeekFailureException (string log)
			: base (log)
		{}
		
		protected SeekFailureException( 
			SerializationInfo info, 
			StreamingContext context) : 
			base(info,context) 
		{} 
	}
}
