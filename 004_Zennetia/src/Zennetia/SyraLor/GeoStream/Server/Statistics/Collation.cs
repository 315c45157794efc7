namespace Zennetia.SyraLor.GeoStream.Server.Statistics
{
	/// <summary>
	/// Defines different levels of collation to use.
	/// </summary>
	public enum Collation
	{
		/// <summary>
		///Defines no collation. This will lead to the logfile per server per day.
		/// </summary>
		NoCollation,
		/// <summary>
		/// Defines two-hour collation. This will lead to the logfile per two hours per server per day.
		/// </summary>
		TwoHourCollation,
		/// <summary>
		/// Defines total collation. This will lead to the overall logfile used as default.
		/// </summary>
		Complete
	}

}
