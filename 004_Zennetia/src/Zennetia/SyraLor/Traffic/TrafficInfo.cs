namespace Zennetia.SyraLor.Traffic  
{
	/// <summary>
	/// Traffic information for one road segment
	/// </summary>
	public class TrafficInfo
	{
    /// <summary>
    /// Stored in miles per hour and converted on request.
    /// </summary>
    private int speed;

    public TrafficInfo(int speed)
		{
			this.speed = speed;
		}

    public double GetSpeed(SpeedUnit units)
    {
      return MathUtil.ConvertUnits(speed, SpeedUnit.MilesPerHour, units);
    }
	}
}
