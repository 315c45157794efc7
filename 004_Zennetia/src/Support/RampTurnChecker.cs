namespace Support
{
    /// <summary>
    /// Decides whether a gentle three-way junction still needs a turn classification: it does
    /// when a ramp takes part in it, since joining or leaving a ramp is announced even when the
    /// angles are small.
    /// </summary>
    internal static class RampTurnChecker
    {
        internal static bool Check(Zennetia.SyraLor.Routing.IntersectionDescription description)
        {
            if (IsRamp(description.inbound) || IsRamp(description.outbound))
            {
                return true;
            }
            foreach (Zennetia.SyraLor.StreetLink other in description.OtherLinks)
            {
                if (other.Flags != null && other.Flags.RAMP)
                {
                    return true;
                }
            }
            return false;
        }

        private static bool IsRamp(Zennetia.SyraLor.Routing.DirectionLink link)
        {
            return link != null && link.Flags != null && link.Flags.RAMP;
        }
    }
}
