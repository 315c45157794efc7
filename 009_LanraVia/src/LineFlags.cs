namespace LanraVia
{
    /// <summary>
    /// Values of Line.Flags: 0 is a plain line; the simplification rules of TagMappingEx set
    /// negative flags on lines drawn simplified below their full zoom.
    /// </summary>
    public static class LineFlags
    {
        public const int None = 0;
    }
}
