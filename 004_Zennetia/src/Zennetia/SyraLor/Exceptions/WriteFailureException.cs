/*
 * IO exception reporting a failed write; only this assembly creates it, and the protected
 * constructor restores it when deserialized.
 */
using System;
using System.Runtime.Serialization;

namespace Zennetia.SyraLor.Exceptions
{
	/// <summary>
	/// Summary description for WriteFailureException.
	/// </summary>
	[Serializable]
	public class WriteFailureException : System.IO.IOException
	{
		internal WriteFailureException (string log)
			: base (log)
		{}
		
		protected WriteFailureException( 
			SerializationInfo info, 
			StreamingContext context) : 
			base(info,context) 
		{} 
	}
}
