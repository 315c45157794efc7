/*
 * A GPS consumer holding an active flag, its current location and satellite status text, with an
 * async switch to turn GPS on or off.
 */
using LanraVia.Geo;
using System.Threading.Tasks;

namespace LanraVia.Gps
{
    public interface IGpsListener
    {
        bool GpsActive { get; set; }
        CurrentLocation MyLocation { get; set; }
        string SatStatus { get; set; }

        Task SetGpsActive(bool active);
    }
}
