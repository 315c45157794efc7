/*
 * Assembly-internal exception whose message encodes a numeric error id, optionally preceded by
 * descriptive text.
 */
using System;
using System.Runtime.Serialization; 
using Unobfuscated = Zennetia.SyraLor.Internal.UnobfuscatedAttribute;

namespace Zennetia.SyraLor.Exceptions
{
	/// <summary>
	/// A SyraLorInternalException is thrown when the device code has an error.
	/// </summary>
	[Serializable]
	[Unobfuscated]
	class SyraLorInternalException : System.ApplicationException
	{ 
		internal SyraLorInternalException(InternalExceptions id): 
			base(((int)id).ToString()) 
		{} 

		/// <summary>
		/// Example: msg "Read" with an id whose value is 7 gives "Read ErrNo:7", while the id-only
		/// constructor gives just "7".
		/// </summary>
		internal SyraLorInternalException(string msg, InternalExceptions id) : 
			base(String.Format("{0} ErrNo:{1}", msg, ((int)id).ToString())) 
		{} 
		 
		protected SyraLorInternalException( 
			SerializationInfo info, 
			StreamingContext context) : 
			base(info,context) 
		{} 
	} 
}
