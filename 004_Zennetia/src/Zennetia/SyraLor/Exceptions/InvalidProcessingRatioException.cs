/*
 * Range exception for an ExtraProcessingRatio outside 1 to 100; its public parameterless
 * constructor always passes the same fixed range text to the base constructor.
 */
using System;
using System.Runtime.Serialization;

namespace Zennetia.SyraLor.Exceptions
{
	/// <summary>
	/// Summary description for InvalidProcessingRatioException.
	/// </summary>
	[Serializable]
	public class InvalidProcessingRatioException : ArgumentOutOfRangeException
	{
		public InvalidProcessingRatioException():base("Valid values for ExtraProcessingRatio are 1 to 100")
		{}

		protected InvalidProcessingRatioException( 
			SerializationInfo info, 
			StreamingContext context) : 
			base(info,context) 
		{} 
	}
}
