namespace Zennetia.SyraLor.GeoStream.Server
{
	/// <summary>
	/// Comparison operators used in attribute expressions.
	/// </summary>
	public static class AttributeOperator
	{
		/// <summary>
		/// These are public static fields, not constants, so they can be reassigned at run time.
		/// </summary>
		public static string EqualTo = "=";
		public static string LessThan = "<";
		public static string GreaterThan = ">";
	}
}
