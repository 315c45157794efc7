/*
 * Holds a route's distance, time and abstract cost, read from a binary stream that contains only
 * the selected cost types, in the order they are given. Fields of unselected types stay zero, and
 * the distance and time getters report them as infinite.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Zennetia.SyraLor.Geometry;
using Zennetia.SyraLor.InternalAPI.Routing;

namespace Support
{
    using Zennetia.SyraLor;
    using System.Linq;

    internal class CostProfile
    {
        internal ulong DistanceMeters;
        internal ulong TimeSeconds;
        internal ulong AbstractValue;

        private List<CostType> types;
        public CostProfile(params CostType[] types)
        {
            // No types means all three, in Distance, Time, Abstract order; duplicates are kept as
            // passed.
            if (types.Length == 0) types = new CostType[]{ CostType.Distance, CostType.Time, CostType.Abstract};
            this.types = new List<CostType>(types);
        }

        public double GetDistance(DistanceUnit dunit)
        {
            // If distance was not selected, the result is positive infinity, so it compares larger
            // than any real distance.
            if (types.Contains(CostType.Distance)) return MathUtil.ConvertUnits(DistanceMeters, DistanceUnit.METERS, dunit);
            else return double.PositiveInfinity;
        }

        public TimeSpan TravelTime
        {
            get
            {
                if (types.Contains(CostType.Time)) return TimeSpan.FromSeconds(TimeSeconds);
                else return TimeSpan.MaxValue;
            }
        }

        public ulong AbstractCost { get { return AbstractValue; } }

        internal static int TotalBinarySize { get { return CostType.Distance.BinarySize + CostType.Time.BinarySize + CostType.Abstract.BinarySize; } }
        internal int BinarySize
        {
            get{
                int size = 0;
                foreach (var t in types) {
                    size += t.BinarySize;
                }
                return size;
            }
        }
        
        /// <summary>
        /// Each type fills its own field from the stream in turn, so types must be passed in the
        /// writer's order; BinarySize then gives the bytes consumed.
        /// </summary>
        internal static CostProfile ReadCostProfile(BinaryReader b, params CostType[] types)
        {
            var ret = new CostProfile(types);
            foreach (var t in ret.types) {
                t.ReadFromStream(b, ref ret);
            }
            return ret;
        }

    }
}
