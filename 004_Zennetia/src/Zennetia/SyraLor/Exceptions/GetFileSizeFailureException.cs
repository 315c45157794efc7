/*
 * IO exception reporting a failed file-size lookup; it carries only a text message and can be
 * serialized.
 */
using System;
using System.Runtime.Serialization;

namespace Zennetia.SyraLor.Exceptions
{
	/// <summary>
	/// Summary description for GetFileSizeFailureException.
	/// </summary>
	[Serializable]
	public class GetFileSizeFailureException : System.IO.IOException
	{
		/// <summary>
		/// Internal, so only this assembly can raise it.
		/// </summary>
		internal GetFileSizeFailureException (string log)
			: base (log)
		{}
		
		protected GetFileSizeFailureException( 
			SerializationInfo info, 
			StreamingContext context) : 
			base(info,context) 
		{} 
	}
}
