using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor
{
    /// <summary>
    /// A point of interest: where it is, what it is called, its type, and for restaurants the
    /// kind of food.
    /// </summary>
    [JSONSerializable]
    public class Poi
    {
        [Serialize]
        public LatLon Location;
        [Serialize]
        public string Name;
        [Serialize]
        public string Phone;
        [Serialize]
        public PoiType Type;
        [Serialize]
        public PoiRestaurantType FoodType;

        public override string ToString()
        {
            return string.Format("{0} ({1}) {2}", Name, Type, Location);
        }
    }
}
