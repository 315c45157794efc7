/*
 * Range exception thrown for a functional class outside 1 to 6; its public constructor takes no
 * arguments and always passes the same fixed range text to the base.
 */
using System;
using System.Runtime.Serialization;

namespace Zennetia.SyraLor.Exceptions
{
	/// <summary>
	/// Summary description for InvalidFunctionalClassException.
	/// </summary>
	[Serializable]
	public class InvalidFunctionalClassException : ArgumentOutOfRangeException
	{
		public InvalidFunctionalClassException():base("Valid values for functional class are 1 to 6")
		{}


		
		protected InvalidFunctionalClassException( 
			SerializationInfo info, 
			StreamingContext context) : 
			base(info,context) 
		{} 
	}
}
