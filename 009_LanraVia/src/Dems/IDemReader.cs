/*
 * Reads elevations from a grid described by MapInfo, with Columns by Rows cells sized ColumnWidth
 * by RowHeight; readers are IDisposable and must be disposed.
 */
using LanraVia.Db;
using System;

namespace LanraVia.Dems
{
    public interface IDemReader : IDisposable
    {
        float NO_ELEVATION_VALUE { get; }

        MapItem MapInfo { get;  }
        int Columns { get;  }
        int Rows { get;  }
        double ColumnWidth { get; }
        double RowHeight { get;  }

        /// <summary>
        /// Retrieves the elevation at the given position.
        /// </summary>
        float GetAlt(double lat, double lon);

        /// <summary>
        /// Batch form taking float arrays; alt is passed by ref, so the implementation may assign a
        /// new array to the caller's variable.
        /// </summary>
        void GetAlt(float[] lat, float[] lon, ref float[] alt);

        string LastError { get;  }
    }

}
