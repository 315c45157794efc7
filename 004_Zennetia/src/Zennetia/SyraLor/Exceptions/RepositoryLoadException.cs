/*
 * IO exception reporting that a repository failed to load; only this assembly creates it, and the
 * protected constructor restores it during deserialization.
 */
using System;
using System.Runtime.Serialization;

namespace Zennetia.SyraLor.Exceptions
{
	/// <summary>
	/// Summary description for RepositoryLoadException.
	/// </summary>
	[Serializable]
	public class RepositoryLoadException : System.IO.IOException
	{
		internal RepositoryLoadException(string text)
			: base(text)
		{}

		protected RepositoryLoadException( 
			SerializationInfo info, 
			StreamingContext context) : 
			base(info,context) 
		{} 
	}
}
