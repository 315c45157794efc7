/*
 * IO exception reporting a failed read; only this assembly can create it, and the protected
 * constructor restores it on deserialization.
 */
using System;
using System.Runtime.Serialization;

namespace Zennetia.SyraLor.Exceptions
{
	/// <summary>
	/// Summary description for ReadFailureException.
	/// </summary>
	[Serializable]
	public class ReadFailureException : System.IO.IOException
	{
		internal ReadFailureException (string log) : base (log) {}
		
		protected ReadFailureException( 
			SerializationInfo info, 
			StreamingContext context) : 
			base(info,context) 
		{} 
	}
}
