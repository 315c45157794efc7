/*
 * Builds a Mercator map view and the mapQuery passed to NativeBindings.RunMapQuery for lat/lon to
 * screen projection. The constructor normalizes rotation, derives radius from view width and
 * longitude span, and fills mapQuery. It then projects the center with rotation still zero to get
 * the easting/northing offsets, and only after that applies the real rotation. Next it
 * inverse-projects the four view corners through PixelToRadLatLon to find the lon/lat bounds
 * stored in mapQuery.query, and fills the meter scales and edge, corner and center cells.
 * allowRetries stays false while the constructor runs, and each LatLonToScreen call copies it into
 * mapQuery.retryNegatives.
 */
using Zennetia.SyraLor;

namespace Support {
	/// <summary>
	/// A map that uses the Mercator projection.
	/// </summary>
internal class MercatorMap : MapProjectionBase {
		/// <summary>The maximum latitude allowed.</summary>
		private const double MaxLatitude = 89.999999;
		/// <summary>
		/// Used in place of lonSpan when a span of 180 or more is asked for.
		/// </summary>
		private const double MaxLongitude = 179.999999;
		/// <summary>The number to truncate easting and northing to.</summary>
		private const int TruncationLimit = 0x989680;
		/// <summary>Zoom bits</summary>
		private const int ZoomBits = 536871880;
		/// <summary>Used for Knowing when easting truncation occurs.</summary>
		private const int EastingTruncationThreshold = 5965232;

		/// <summary>Milliseconds between map updates</summary>
		private const uint UpdateIntervalMs = 1000;

		/// <summary>max zoom level</summary>
		private const  double MaxRadius = 680000000;

		private LatLon	center;	//!< center of map
		private bool    allowRetries;         //Allow retries for negative coords
		/// <summary>
		/// Pixel scale: pixel offsets are divided by this in PixelToRadLatLon, and zero makes that
		/// give NaN.
		/// </summary>
		private double	radius;
		/// <summary>
		/// Pixel offsets of the view origin, set in the constructor so that the center pixel maps
		/// back to these values before division by radius.
		/// </summary>
		private int		easting;
		private int		northing;
		public		MercatorMap(LatLon mapCenter,
									double latSpan, double lonSpan,
									System.Drawing.Size size, double rotation,
									MapPerspective perspective) {

			center	= new LatLon(mapCenter);
			
			allowRetries = false;
			mapQuery.retryNegatives = 0;

			//Making sure rotation is withing range
			rotation %= 2 * System.Math.PI;
			if (rotation < 0)
				rotation += 2 * System.Math.PI;

			//picking max lon when edge of map is asked for
			if (lonSpan >= 180)
				lonSpan = MaxLongitude;
			
			viewSize = size;
			
			//picks zoom level(fails if map does not fit inside max zoom level)
			radius	= MathUtil.ToDegrees(viewSize.Width/(2 * lonSpan));
			// Example: width 800 and lonSpan 10 give 800/(2*10) = 40 before MathUtil.ToDegrees,
			// and the result must not exceed MaxRadius.
			if (radius > MaxRadius)
				throw new System.ArgumentOutOfRangeException("Cannot create map with this size and zoom. Try zooming out further or making a smaller map");
			
			easting = northing = 0;
			scaleFactor = rotation;
			mapQuery.projected		= 0;
			mapQuery.mapSize._x		= (uint)viewSize.Width;
			mapQuery.mapSize._y		= (uint)viewSize.Height;
			
			mapQuery.rel_proj_x		= LatLon.from_real(lonSpan);
			mapQuery.rel_proj_y		= LatLon.from_real(latSpan);
			
			mapQuery.radius			= radius;
			// Rotation is held at zero with cos 1 and sin 0 while the center is projected, so
			// easting and northing come out in unrotated pixel space; the real rotation is applied
			// after.
			mapQuery.rotation		= 0;
			mapQuery.CosRotation				= 1;
			mapQuery.SinRotation				= 0;
			mapQuery.easting			= easting;
			mapQuery.northing		= northing;
			// Integer truncation of 10000000/radius, guarded so a zero radius gives 0 instead of
			// dividing by zero.
			mapQuery.bigR			= (radius == 0) ? 0 :(int)(10000000 / mapQuery.radius);

			
			// Uses the clamping overload; retryNegatives is 0 here because allowRetries is still
			// false.
			LatLonToScreen(out easting, out northing, center);
			// Shifts the projected center by half the view, so pixel (Width/2, Height/2) lands on
			// the center.
			easting -= viewSize.Width / 2;
			northing = viewSize.Height / 2 - northing;
			
			mapQuery.easting			= easting;
			mapQuery.northing		= northing;
			
			mapQuery.rotation		= scaleFactor;
			mapQuery.CosRotation				= System.Math.Cos(scaleFactor);
			mapQuery.SinRotation				= System.Math.Sin(scaleFactor);

			mapQuery.perspective	= perspective;

			// Corners are sampled at the last pixel (Size-1) and returned in degrees.
			MercatorMap.CoordinatePair topleft		= PixelToLonLat(0, 0);
			MercatorMap.CoordinatePair bottomright	= PixelToLonLat(CellSize.Width-1, CellSize.Height-1);
			MercatorMap.CoordinatePair topright	= PixelToLonLat(CellSize.Width-1, 0);
			MercatorMap.CoordinatePair bottomleft	= PixelToLonLat(0, CellSize.Height-1);

			MercatorMap.CoordinatePair left, right, top, bottom;

			//we need the min/max lat/lon of the query
			//this is calculating min/max lat/lon.

			if (mapQuery.rotation < MathUtil.ToRadians(90))
			{
				left	= MinLon(bottomleft, topleft);
				top	= MaxLat(topleft, bottomleft);

				right	= MaxLon(topright, bottomright);
				bottom	= MinLat(bottomright, topright);
			}
			else if (mapQuery.rotation < MathUtil.ToRadians(180))
			{
				left	= MinLon(bottomright, topright);
				bottom= MinLat(bottomright, topright);

				right	= MaxLon(topleft, bottomleft);
				top	= MaxLat(topleft, bottomleft);
			}
			else if (mapQuery.rotation < MathUtil.ToRadians(270))
			{
				left	= MinLon(bottomright, topright);
				top = MaxLat(bottomright, topright);

				right	= MaxLon(bottomleft, topleft);
				bottom	= MinLat(bottomleft, topleft);

			}
			else
			{
				left	= MinLon(bottomleft, topleft);
				bottom = MinLat(bottomleft, topleft);

				right	= MaxLon(bottomright, topright);
				top	= MaxLat(bottomright, topright);
			}
			
			double leftInRadians = left.Lon;
			double rightInRadians = right.Lon;

			double resultDifference	= System.Math.Abs(leftInRadians - rightInRadians);

			// A spread of more than 360 degrees is replaced by the whole world, -180 to 180.
			if (resultDifference > 360)
			{
				leftInRadians = -180;
				rightInRadians = 180;
			}
			
			{
				// Bounds are in degrees: lon1 is left, lon2 right, lat1 bottom, lat2 top.
				mapQuery.query.lon1		= leftInRadians;
				mapQuery.query.lon2		= rightInRadians;
				mapQuery.query.lat1		= bottom.Lat;
				mapQuery.query.lat2		= top.Lat;
			}

			// do latitude clamping.
			ClampLatLon(ref bottom.Lat, ref leftInRadians );
			ClampLatLon(ref top.Lat, ref rightInRadians );

			ComputeMetersPerPixel();
			ComputeMetersPerProbe();

			// Copies metersPerPixel as left by ComputeMetersPerPixel, so it must follow that call.
			mapQuery.ScaleMultiplier			= metersPerPixel;
			mapQuery.context		= System.IntPtr.Zero;

			// From here on, LatLonToScreen calls let retryNegatives be 1 for their call.
			allowRetries = true;

			//Calculating query
			mapQuery.topleft		= GetCellCenter(0,0);
			// Corners and edge midpoints here use Width and Height themselves, not Size-1 as
			// above, and each is wrapped and clamped by GetCellCenter.
			mapQuery.topright	= GetCellCenter(viewSize.Width,0);
			mapQuery.bottomleft	= GetCellCenter(0, viewSize.Height);
			mapQuery.bottomright	= GetCellCenter(viewSize.Width,viewSize.Height);
			mapQuery.topcenter		= GetCellCenter(viewSize.Width / 2, 0);
			mapQuery.bottomcenter	= GetCellCenter(viewSize.Width / 2, viewSize.Height);
			mapQuery.leftcenter		= GetCellCenter(0, viewSize.Height / 2);
			mapQuery.rightcenter	= GetCellCenter(viewSize.Width, viewSize.Height / 2);
			mapQuery.center		= new LatLon(center);
		}

		private static
			int[]		deltaNorthings	= new int[]
			{
				-134350774,
				-47411811,
				-40480416,
				-36424775,
				-33546316,
				-31312678,
				-29486723,
				-27941951,
				-26602851,
				-25420717,
				-24362292,
				-23403854,
				-22527886,
				-21721088,
				-20973119,
				-20275781,
				-19622466,
				-19007767,
				-18427206,
				-17877030,
				-17354066,
				-16855603,
				-16379309,
				-15923162,
				-15485400,
				-15064473,
				-14659017,
				-14267818,
				-13889797,
				-13523988,
				-13169521,
				-12825612,
				-12491551,
				-12166695,
				-11850455,
				-11542295,
				-11241723,
				-10948286,
				-10661570,
				-10381188,
				-10106787,
				-9838034,
				-9574625,
				-9316273,
				-9062713,
				-8813695,
				-8568985,
				-8328367,
				-8091633,
				-7858591,
				-7629059,
				-7402863,
				-7179843,
				-6959844,
				-6742719,
				-6528330,
				-6316546,
				-6107241,
				-5900295,
				-5695593,
				-5493028,
				-5292493,
				-5093890,
				-4897121,
				-4702095,
				-4508721,
				-4316915,
				-4126595,
				-3937678,
				-3750090,
				-3563754,
				-3378598,
				-3194552,
				-3011547,
				-2829515,
				-2648392,
				-2468115,
				-2288620,
				-2109847,
				-1931736,
				-1754229,
				-1577267,
				-1400793,
				-1224752,
				-1049088,
				-873745,
				-698671,
				-523809,
				-349108,
				-174513,
				28
			};

		public override double MinLongitude {
			// Left bound found in the constructor, -180 when the spread exceeded 360 degrees.
			get { return mapQuery.query.lon1; }
		}

		public override double Resolution {
			get { return metersPerProbe; }
		}

		public override System.Drawing.Size CellSize {
			get { return viewSize; }
		}

		public static
			double		FromScaledDegrees(int value)
			{
				// Divides by 1.36e9 before the MathUtil.ToDegrees conversion.
				return MathUtil.ToDegrees(value/1.36e9);
			}

		public override
			MapQuery	CreateQuery()
			{
				return mapQuery;
			}

		private struct CoordinatePair {
			public double Lat;
			public double Lon;
		}

		/// <summary>
		/// On a tie MinLon, MaxLon, MinLat and MaxLat all return the second argument.
		/// </summary>
		private CoordinatePair MinLon(CoordinatePair first, CoordinatePair second) {
				if (first.Lon < second.Lon)
					return first;
				return second;
		}

		private CoordinatePair MaxLon(CoordinatePair first, CoordinatePair second) {
				if (first.Lon > second.Lon)
					return first;
				return second;
		}

		private CoordinatePair MinLat(CoordinatePair first, CoordinatePair second) {
				if (first.Lat < second.Lat)
					return first;
				return second;
		}

		private CoordinatePair MaxLat(CoordinatePair first, CoordinatePair second) {
				if (first.Lat > second.Lat)
					return first;
				return second;
		}

		//! @return lat and lon in degrees
		//! Converts pixel position on canvas to world position
		/**
		 * @param x 
		 * @param y 
		 */
		private CoordinatePair PixelToLonLat( int x, int y ) {
			double lat, lon;
			// PixelToRadLatLon gives radians, and both values are converted to degrees here.
			PixelToRadLatLon( x, y, out lat, out lon );
			return new CoordinatePair{	Lat = MathUtil.ConvertUnits(lat, DistanceUnit.RADIANS, DistanceUnit.DEGREES),
														Lon = MathUtil.ConvertUnits(lon, DistanceUnit.RADIANS, DistanceUnit.DEGREES)};
		}

		public LatLon ToLatLon(LatLon latlon)
		{
			return latlon;
		}

		/// <summary>
		/// Copies both fields into target, which is passed by ref.
		/// </summary>
		public void CopyTo(LatLon source, ref LatLon target)
		{
			target.Lat = source.Lat;
			target.Lon = source.Lon;
		}

		public LatLon PassThrough(LatLon latlon)
		{
			return latlon;
		}

		public override void LatLonToScreen(out int x, out int y, bool clampingAllowed, LatLon latlon) {
			// retryNegatives is set only for this native call and reset to 0 afterwards.
			mapQuery.retryNegatives = allowRetries ? 1 : 0;

			IntPoint point;

			// Passes latlon._y then latlon._x to the native query, which writes the pixel into
			// point.
			NativeBindings.RunMapQuery(out point, latlon._y, latlon._x, clampingAllowed, ref mapQuery);
			mapQuery.retryNegatives = 0;

			x = point.X;
			y = point.Y;
		}

		public override void LatLonToScreen(out int x, out int y, LatLon latlon) {
			// defaults to clamping latitude by default for backwards compatibility.
			LatLonToScreen(out x, out y, true, latlon);
		}

		public override LatLon GetCellCenter(int x, int y) {
			CoordinatePair coord = PixelToLonLat(x, y);
			var lat = coord.Lat;
			var lon = coord.Lon;
			
			//this is not strictly needed to permit dragging
			//but may work to reduce the number of map queries required.
			//a better method would be to allow updating only partial sections of the map
			ClampLatLon(ref lat, ref lon);
			
			return new LatLon(lat, lon );
		}
		
		/// <summary>
		/// clamps longitude to [-180,180]
		/// clamps latitude to [-89.9999.., 89.9999..]
		/// </summary>
		/// <param name="lat">Latitude (will be clamped)</param>
		/// <param name="lon">Longitude (will be clamped)</param>
		private static void ClampLatLon(ref double lat, ref double lon) {
			// Wraps by whole turns, e.g. 370 becomes 10 and -190 becomes 170; a NaN fails every
			// comparison and passes through unchanged.
			while (lon > 180)
				lon = lon -360;
			
			while (lon < -180 )
				lon = lon + 360;

			// Only ±90 and beyond are replaced; latitudes strictly inside are kept.
			if(lat <= -90 )
				lat = -MaxLatitude;
			if(lat >=  90 )
				lat = MaxLatitude;
		}

		private void PixelToRadLatLon(int x, int y, out double lat, out double lon) {

			double halfWide = viewSize.Width * 0.5;
			double halfHigh = viewSize.Height * 0.5;

			// Moves the origin to the view center with y pointing up, so rotation and perspective
			// act about the center.
			double px = x - halfWide;
			double py = halfHigh - y;

			if (mapQuery.perspective == MapPerspective.TwoPointFiveD)
				ApplyPerspective(ref px, ref py);

			//	rotating back				
			double cos	= System.Math.Cos(-scaleFactor);
			double sin	= System.Math.Sin(-scaleFactor);
			double rotx	= px * cos - py * sin;
			double roty	= px * sin + py * cos;

			// Returns to pixel space, truncating to int and overwriting the parameters.
			x			= (int)(rotx + halfWide);
			y			= (int)(halfHigh - roty);
						
			// At the center pixel this leaves lat = northing and lon = easting.
			lat = halfHigh - y + northing;
			lon = x - halfWide + easting;

			// normalize location (i.e. lon/radius, lat/radius)
			lon = (radius == 0 ? double.NaN : lon / radius);
			lat = (radius == 0 ? double.NaN : lat / radius);

			// atan(sinh(lat)), the inverse Mercator step that turns the scaled northing into a
			// latitude in radians; longitude stays linear.
			lat = System.Math.Atan( (System.Math.Exp(lat) - System.Math.Exp(-lat))/ 2.0 );
		}
	}
}//namespace
