/*
 * Holds ADAS data for one link: its id, a sequence of points unpacked from packed coordinates, and
 * a slope array, all read-only from outside after construction.
 */
namespace Zennetia.SyraLor.Adas
{
    public class AdasInfo
    {
        private ulong _linkid;
        private float[] _slopes;
        private LatLon[] _points; 

        /// <summary>
        /// Each packed ulong becomes one LatLon, so Points has the same length as longlat; slopes
        /// is kept as the given array reference, so later changes to that array show through
        /// Slopes.
        /// </summary>
        internal AdasInfo(ulong linkid, ulong[] longlat, float[] slopes)
        {
            LinkID = linkid;
            Points = new LatLon[longlat.Length];
            for (int i = 0; i < longlat.Length; i++)
            {
                Points[i] = new LatLon(longlat[i]);
            }
            Slopes = slopes;
        }

        public ulong LinkID
        {
            get
            {
                return _linkid;
            }
            
            private set
            {
                _linkid = value;
            }
        }

        public float[] Slopes
        {
            get
            {
                return _slopes;
            }
            
            private set
            {
                _slopes = value;
            }
        }

        public LatLon[] Points
        {
            get
            {
                return _points;
            }
            
            private set
            {
                _points = value;
            }
        }
    }
}
