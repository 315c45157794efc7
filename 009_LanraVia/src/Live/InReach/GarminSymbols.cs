namespace LanraVia.Live.InReach
{
	/// <summary>Symbol names of the Garmin symbol set (Db.Style.GarminSymbolSet) used for inReach positions.</summary>
	public enum GarminSymbols
	{
		g16a_arrow2,
	}
}
