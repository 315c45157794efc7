/*
 * Merges the bounding boxes of several marks into one area and declares an enum of map command
 * codes.
 */
using LanraVia.Db;
using LanraVia.Geo;
using System.Collections.Generic;
using System.Linq;

namespace LanraVia.Maps
{
    public class MapHelpers
    {
        /// <summary>
        /// An empty list returns the fresh, never-joined LocationArea.
        /// </summary>
        public static LocationArea MarksBoundingbox(List<IMarkEx> markex)
        {
            LocationArea result = new LocationArea();
            foreach (IMarkEx mex in markex)
            {
                result.Join(mex.BoundingBox);
            }
            return result;
        }
        public enum Commands
        {
            None,
            Toggle2D3D,
            Is3D,
            GetIMapControlLanravia1,
            FindLayer,
        }
    }
}
