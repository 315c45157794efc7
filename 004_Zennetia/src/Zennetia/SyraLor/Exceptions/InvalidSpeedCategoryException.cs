/*
 * Range exception for a speed category outside 1 to 8; the public parameterless constructor passes
 * one fixed range text to the base constructor.
 */
using System;
using System.Runtime.Serialization;

namespace Zennetia.SyraLor.Exceptions
{
	/// <summary>
	/// Summary description for InvalidSpeedCategoryException.
	/// </summary>
	[Serializable]
	public class InvalidSpeedCategoryException : ArgumentOutOfRangeException
	{
		public InvalidSpeedCategoryException():base("Valid values for speed category are 1 to 8")
		{}

		protected InvalidSpeedCategoryException( 
			SerializationInfo info, 
			StreamingContext context) : 
			base(info,context) 
		{} 
	}
}
