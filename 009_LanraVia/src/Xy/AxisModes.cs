namespace LanraVia.Xy
{
    /// <summary>
    /// Members are numbered by position, so inserting one shifts the values of all members after
    /// it.
    /// </summary>
    public enum XAxisMode { Time, Duratation, Point, Distance }
    public enum YAxisMode { Altitude, AltSumUp, AltSumDown, Speed, Heartrate, Cadence, Counts, CountsLog }
}
