using System;

namespace LanraVia.Dems.Gmg
{
    public class MapsInfo {
        /// <summary>
        /// GetInfo sets only [0,0] and [0,1] (top-left X and Y); the other entries stay 0.
        /// </summary>
        public double[,] afCoeff= new double[10,4];         // Coeffs linear transform from corner indexes to projected, e.g. UTM
        /// <summary>
        /// GetInfo fills these from the bounding rect, in the header's coordinate units.
        /// </summary>
        public double north, south, west, east;				// Top left and bottom right as decimal degrees (WGS84 Lat/Lon)
        public Int32 iWidthPixels, iHeightPixels;			// Dimensions of the grid
        public Int32 iTileWidthPixels, iTileHeightPixels;	// Tile dimensions
        public Int32 iWidthInTiles, iHeightInTiles;			// Dimensions of the grid in tiles
        public string szProjection;							// MapProjection
        /// <summary>
        /// Values other than 1 or 2 are returned unscaled by GetElevationMeter.
        /// </summary>
        public Int32 iElevationUnits;						// 0 = m, 1 = 0.1m, 2 = 0.01m
        public float mMaxSampleValue;                       // Maximum sample value
        public float mMinSampleValue;                       // Minimum sample value

        public Double fTmScaleX, fTmScaleY;                 // UTM scale in X and in Y

    } // MapsInfo
}
