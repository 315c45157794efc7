using System;
using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor.Geocoding
{
	/// <summary>
	/// Describes a custom argument.
	/// </summary>
	[JSONSerializable]
	public class CustomArg
	{
		/// <summary>
		/// The name of the argument.
		/// </summary>
		[Serialize]
		public string Name { get; set; }

		/// <summary>
		/// A description of the argument.
		/// </summary>
		[Serialize]
		public string Description { get; set; }

		/// <summary>
		/// Whether the argument must be supplied.
		/// </summary>
		[Serialize]
		public bool IsRequired { get; set; }

		/// <summary>
		/// The type of the argument's value.
		/// </summary>
		[Serialize]
		public System.Type Type { get; set; }

		/// <summary>
		/// Shallow copy, so the clone shares the same Type object; only the name differs.
		/// </summary>
		internal CustomArg CloneArgWithName(string name)
		{
			CustomArg arg = (CustomArg)MemberwiseClone();
			arg.Name = name;
			return arg;
		}
	}
}
