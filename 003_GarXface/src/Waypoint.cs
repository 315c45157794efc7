/*
 * Wraps a native 120-byte waypoint record, together with named numeric codes for its symbol,
 * class, display option and colour fields. A waypoint either allocates and constructs its own
 * record or wraps a pointer supplied internally; m_bCreatedInternal records which, and Dispose
 * destroys and frees the record only in the first case. Numeric fields pass straight through to
 * the Wpt4, Loc4 and Coord4 accessors. String fields are copied into a temporary ANSI buffer on
 * write and rebuilt as managed strings on read. CopyTo and Clone duplicate records through
 * Wpt4.copy, and Clone always yields a waypoint that owns fresh storage.
 */
using System ;
using System.Runtime.InteropServices ;

using GarXface4 ;
using Waypoint4 = GarXface4.Waypoint ;


namespace GarXface
{	
	public class Waypoint : ICloneable, IDisposable
	{
		
		/// <summary>
		/// Named codes for waypoint symbols; the Symbol property itself takes a raw short. Values
		/// run contiguously inside blocks that start at explicit assignments: 0 to 37, 150 to 193,
		/// 8192 upward with gaps at 8224-8225, 8277-8281, 8283, 8297-8298, 8306-8307 and 8354-8358,
		/// and 16384 to 16402. Each trailing comment gives the decimal and hex value, and inserting
		/// a member inside a block shifts every later implicit value.
		/// </summary>
		public enum Symbols
		{
			Anchor, //	0	0
			Bell, //	1	1
			Diamond_Green, //	2	2
			Diamond_Red, //	3	3
			Dive1, //	4	4
			Dive2, //	5	5
			Dollar, //	6	6
			Fish, //	7	7
			Fuel, //	8	8
			/// <summary>
			/// Horn = 9 and House = 10 match what implicit numbering would already give, so they
			/// only pin those two values.
			/// </summary>
			Horn = 9, //	9	9
			House = 10, //	10	A
			Knife, //	11	B
			Light, //	12	C
			Mug, //	13	D
			Skull, //	14	E
			Square_Green, // 	15	F
			Square_Red, // 	16	10
			White_Buoy, // 	17	11
			Waypoint_Dot, //	18	12
			Wreck, //	19	13
			Null, //	20	14
			Mob, //	21	15
			Buoy_Amber, //	22	16
			Buoy_Black, //	23	17
			Buoy_Blue, //	24	18
			Buoy_Green, //	25	19
			Buoy_Green_Red, //	26	1A
			Buoy_Green_White, //	27	1B
			Buoy_Orange, //	28	1C
			Buoy_Red, //	29	1D
			Buoy_Red_Green, //	30	1E
			Buoy_Red_White, //	31	1F
			Buoy_Violet, //	32	20
			Buoy_White, //	33	21
			Buoy_White_Green, //	34	22
			Buoy_White_Red, //	35	23
			Dot,// or STA39	36	24
			Radio_Beacon, //	37	25
			/// <summary>
			/// Jumps from Radio_Beacon at 37 to 150; values 38 to 149 have no name here.
			/// </summary>
			Boat_Ramp = 150, //	150	96
			Camp, //	151	97
			Restrooms, //	152	98
			Showers, //	153	99
			Drinking_Water, //	154	9A
			Phone, //	155	9B
			First_Aid, //	156	9C
			Information, //	157	9D
			Parking, //	158	9E
			Park, //	159	9F
			Picnic, //	160	A0
			Scenic, //	161	A1
			Skiing, //	162	A2
			Swimming, //	163	A3
			Dam, //	164	A4
			Controlled, //	165	A5
			Danger, //	166	A6
			Restricted, //	167	A7
			Null2, //	168	A8
			Ball, //	169	A9
			Car, //	170	AA
			Deer, //	171	AB
			Shopping_Cart, //	172	AC
			Lodging, //	173	AD
			Mine, //	174	AE
			Trail_Head, //	175	AF
			Truck_Stop, //	176	B0
			User_Exit, //	177	B1
			Flag, //	178	B2
			Circle_X, //	179	B3
			Open_24_Hours, //	180	B4
			Fishing_Hotspot_Facility, //	181	B5
			Bottom_Conditions, //	182	B6
			Tide_Prediction_Station, //	183	B7
			Anchor_Prohibited, //	184	B8
			Beacon, //	185	B9
			Coast_Guard, //	186	BA
			Reef, //	187	BB
			Weedbed, //	188	BC
			Dropoff, //	189	BD
			Dock, //	190	BE
			Marina, //	191	BF
			Bait_Tackle, //	192	C0
			Stump, //	193	C1
			
			/// <summary>
			/// New block at 8192 (hex 2000); each following member counts up by one until the next
			/// explicit value.
			/// </summary>
			Interstate_Highway=8192,//	8192	2000
			US_Highway,//	8193	2001
			State_Highway,//	8194	2002
			Mile_Marker,//	8195	2003
			Track_Back,//	8196	2004
			Golf,//	8197	2005
			Small_City,//	8198	2006
			Medium_City,//	8199	2007
			Large_City,//	8200	2008
			Freeway,//	8201	2009
			National_Highway,//	8202	200A
			Capital_City,//	8203	200B
			Amusement_Park,//	8204	200C
			Bowling,//	8205	200D
			Car_Rental,//	8206	200E
			Car_Repair,//	8207	200F
			Fastfood,//	8208	2010
			Fitness,//	8209	2011
			Movie,//	8210	2012
			Museum,//	8211	2013
			Pharmacy,//	8212	2014
			Pizza,//	8213	2015
			Post_Office,//	8214	2016
			RV_Park,//	8215	2017
			School,//	8216	2018
			Stadium,//	8217	2019
			Store,//	8218	201A
			Zoo,//	8219	201B
			Gas_Plus,//	8220	201C
			Faces,//	8221	201D
			Ramp_Intersection,//	8222	201E
			Street_Intersection,//	8223	201F
			Weigh_Station=8226,//	8226	2022
			Toll_Booth,//	8227	2023
			Elevation_Point,//	8228	2024
			Exit_No_Service,//	8229	2025
			Geo_Place_Man_Made,//	8230	2026
			Geo_Place_Water,//	8231	2027
			Geo_Place_Land,//	8232	2028
			Bridge,//	8233	2029
			Building,//	8234	202A
			Cemetery,//	8235	202B
			Church,//	8236	202C
			Civil,//	8237	202D
			Crossing,//	8238	202E
			Historic_Town,//	8239	202F
			Levee,//	8240	2030
			Military,//	8241	2031
			Oil_Field,//	8242	2032
			Tunnel,//	8243	2033
			Beach,//	8244	2034
			Forest,//	8245	2035
			Summit,//	8246	2036
			Large_Ramp_Intersection,//	8247	2037
			Large_Exit_No_Service,//	8248	2038
			Badge,//	8249	2039
			Cards,//	8250	203A
			Snowski,//	8251	203B
			Iceskate,//	8252	203C
			Wrecker,//	8253	203D
			Border,//	8254	203E
			Geocache,//	8255	203F
			Geocache_Found,//	8256	2040
			Contact_Smiley,//	8257	2041
			Contact_Ball_Cap,//	8258	2042
			Contact_Big_Ears,//	8259	2043
			Contact_Spike,//	8260	2044
			Contact_Goatee,//	8261	2045
			Contact_Afro,//	8262	2046
			Contact_Dreads,//	8263	2047
			Contact_Female1,//	8264	2048
			Contact_Female2,//	8265	2049
			Contact_Female3,//	8266	204A
			Contact_Ranger,//	8267	204B
			Contact_Kung_Fu,//	8268	204C
			Contact_Sumo,//	8269	204D
			Contact_Pirate,//	8270	204E
			Contact_Biker,//	8271	204F
			Contact_Alien,//	8272	2050
			Contact_Bug,//	8273	2051
			Contact_Cat,//	8274	2052
			Contact_Dog,//	8275	2053
			Contact_Pig,//	8276	2054
			Hydrant=8282,//	8282	205A
			Flag_Blue=8284,//	8284	205C
			Flag_Green,//	8285	205D
			Flag_Red,//	8286	205E
			Pin_Blue,//	8287	205F
			Pin_Green,//	8288	2060
			Pin_Red,//	8289	2061
			Block_Blue,//	8290	2062
			Block_Green,//	8291	2063
			Block_Red,//	8292	2064
			Bike_Trail,//	8293	2065
			Circle_Red,//	8294	2066
			Circle_Green,//	8295	2067
			Circle_Blue,//	8296	2068
			Diamond_Blue=8299,//	8299	206B
			Oval_Red,//	8300	206C
			Oval_Green,//	8301	206D
			Oval_Blue,//	8302	206E
			Rectangle_Red,//	8303	206F
			Rectangle_Green,//	8304	2070
			Rectangle_Blue,//	8305	2071
			Square_Blue=8308,//	8308	2074
			Letter_A_Red,//	8309	2075
			Letter_B_Red,//	8310	2076
			Letter_C_Red,//	8311	2077
			Letter_D_Red,//	8312	2078
			Letter_A_Green,//	8313	2079
			Letter_C_Green,//	8314	207A
			Letter_B_Green,//	8315	207B
			Letter_D_Green,//	8316	207C
			Letter_A_Blue,//	8317	207D
			Letter_B_Blue,//	8318	207E
			Letter_C_Blue,//	8319	207F
			Letter_D_Blue,//	8320	2080
			Number_0_Red,//	8321	2081
			Number_1_Red,//	8322	2082
			Number_2_Red,//	8323	2083
			Number_3_Red,//	8324	2084
			Number_4_Red,//	8325	2085
			Number_5_Red,//	8326	2086
			Number_6_Red,//	8327	2087
			Number_7_Red,//	8328	2088
			Number_8_Red,//	8329	2089
			Number_9_Red,//	8330	208A
			Number_0_Green,//	8331	208B
			Number_1_Green,//	8332	208C
			Number_2_Green,//	8333	208D
			Number_3_Green,//	8334	208E
			Number_4_Green,//	8335	208F
			Number_5_Green,//	8336	2090
			Number_6_Green,//	8337	2091
			Number_7_Green,//	8338	2092
			Number_8_Green,//	8339	2093
			Number_9_Green,//	8340	2094
			Number_0_Blue,//	8341	2095
			Number_1_Blue,//	8342	2096
			Number_2_Blue,//	8343	2097
			Number_3_Blue,//	8344	2098
			Number_4_Blue,//	8345	2099
			Number_5_Blue,//	8346	209A
			Number_6_Blue,//	8347	209B
			Number_7_Blue,//	8348	209C
			Number_8_Blue,//	8349	209D
			Number_9_Blue,//	8350	209E
			Triangle_Blue,//	8351	209F
			Triangle_Green,//	8352	20A0
			Triangle_Red,//	8353	20A1
			Food_Asian=8359,//	8359	20A7
			Food_Deli,//	8360	20A8
			Food_Italian,//	8361	20A9
			Food_Seafood,//	8362	20AA
			Food_Steak,//	8363	20AB

			/// <summary>
			/// Last block starts at 16384 (hex 4000) and runs to Seaplane at 16402.
			/// </summary>
			Airport=16384,//	16384	4000
			Intersection,//	16385	4001
			Non_directional_Beacon,//	16386	4002
			VOR,//	16387	4003
			Heliport,//	16388	4004
			Private,//	16389	4005
			Soft_Field,//	16390	4006
			Tall_Tower,//	16391	4007
			Short_Tower,//	16392	4008
			Glider,//	16393	4009
			Ultralight,//	16394	400A
			Parachute,//	16395	400B
			VOR_TAC,//	16396	400C
			VOR_DME,//	16397	400D
			FAF,//	16398	400E
			LOM,//	16399	400F
			MAP,//	16400	4010
			Tacan,//	16401	4011
			Seaplane//	16402	4012
		}

		/// <summary>
		/// A separate code set numbered 0 to 15 that gives shared names other values, e.g. House is
		/// 1 here but 10 in Symbols, so values from the two enums are not interchangeable.
		/// </summary>
		public enum Symbols_103_107
		{
			Dot,//	0	0
			House,//	1	1
			Gas,//	2	2
			Car,//	3	3
			Fish,//	4	4
			Boat,//	5	5
			Anchor,//	6	6
			Wreck,//	7	7
			Exit,//	8	8
			Skull,//	9	9
			Flag,//	10	A
			Camp,//	11	B
			Circle_X,//	12	C
			Deer, //	13	D
			First_Aide, // 	14	E
			Back_Track // 	15	F
		}

		/// <summary>
		/// Members are listed in descending order with explicit hex values, which fixes their
		/// numbers regardless of order; User is 0.
		/// </summary>
		public enum Waypoint_Class_108_109_110
		{
			Map_Line = 0x84,// = 132
			Map_Address = 0x83,// = 131
			Map_Intersection = 0x82,// = 130
			Map_Area = 0x81,// = 129
			Map_Point = 0x80,// = 128
			Aviation_Airport_NDB = 0x46,// = 70
			Aviation_Airport_Intersection = 0x45,// = 69
			Aviation_Runway = 0x44,// = 68
			Aviation_VOR_wpt = 0x43,// = 67
			Aviation_NDB = 0x42,// = 66
			Aviation_Intersection = 0x41,// = 65
			Aviation_Airport = 0x40,// = 64
			User = 0
		}

		/// <summary>
		/// Airport is 0 and Intersection 1 although Intersection is listed first. NDB is set to 2,
		/// so the implicit members continue from there: VOR 3, User 4, Runway 5,
		/// Airport_Intersection 6, Locked 7.
		/// </summary>
		public enum Waypoint_Class_150
		{
			Intersection = 1,
			Airport = 0,
			NDB = 2,
			VOR,
			User,
			Runway,
			Airport_Intersection,
			Locked
		}

		/// <summary>
		/// Implicit numbering gives Airport 0, VOR 1, User 2, Locked 3.
		/// </summary>
		public enum Waypoint_Class_151
		{
			Airport,
			VOR,
			User,
			Locked // = 3
		}

		public enum Display_Options_103_107_108_109_110
		{
			Display_Name = 0,
			Display_None = 1,
			Display_Comment = 2
		}

		/// <summary>
		/// Values are not contiguous: 2 and 4 have no name, so a raw display option may match no
		/// member.
		/// </summary>
		public enum Display_Options_104
		{
			Display_Symbol_None = 0,
			Display_Symbol_Only = 1,
			Display_Symbol_Name = 3,
			Display_Symbol_Comment = 5
		}

		/// <summary>
		/// Starts at 1 and skips 2, with Display_Symbol_Comment at 4 where Display_Options_104 uses
		/// 5, so the two sets cannot be mixed.
		/// </summary>
		public enum Display_Options_155
		{
			Display_Symbol_Only = 1,
			Display_Symbol_Name = 3,
			Display_Symbol_Comment = 4
		}

		/// <summary>
		/// Implicit values 0 to 3, with Default first.
		/// </summary>
		public enum Colors_107
		{
			Default,
			Red,
			Green,
			Blue
		}

		/// <summary>
		/// Sixteen colours from 0 to 15 plus Default at 255, outside that range; 255 still fits the
		/// short Color property.
		/// </summary>
		public enum Colors_108_109
		{
			Default = 255,
			White = 15,
			Cyan = 14,
			Magenta = 13,
			Blue = 12,
			Yellow = 11,
			Green = 10,
			Red = 9,
			Dark_Gray = 8,
			Light_Gray = 7,
			Dark_Cyan = 6,
			Dark_Magenta = 5,
			Dark_Blue = 4,
			Dark_Yellow = 3,
			Dark_Green = 2,
			Dark_Red = 1,
			Black = 0
		}

		/// <summary>
		/// Same 0 to 15 palette as Colors_108_109, but with Transparent at 16 and no Default.
		/// </summary>
		public enum Colors_110
		{
			Transparent = 16,
			White = 15,
			Cyan = 14,
			Magenta = 13,
			Blue = 12,
			Yellow = 11,
			Green = 10,
			Red = 9,
			Dark_Gray = 8,
			Light_Gray = 7,
			Dark_Cyan = 6,
			Dark_Magenta = 5,
			Dark_Blue = 4,
			Dark_Yellow = 3,
			Dark_Green = 2,
			Dark_Red = 1,
			Black = 0
		}

		#region Instance Variables

		/// <summary>
		/// Native record read by every property; it is null after Dispose frees owned storage, or
		/// when Memory.New returned null.
		/// </summary>
		unsafe private Waypoint4* m_pWpt = null;
		/// <summary>
		/// True for a pointer wrapped by the internal constructor; Dispose then leaves the record
		/// alone because this instance did not allocate it.
		/// </summary>
		private bool m_bCreatedInternal = false;

		#endregion Instance Variables

		#region Instance Methods

		unsafe public Waypoint(){	
			unsafe{
				Waypoint4* pWpt = (Waypoint4*)IntPtr.Zero;
				// save stays false only if Memory.New or construct throws, and the finally block
				// then deletes the allocation. A null allocation leaves m_pWpt null and deletes
				// nothing.
				bool save = false;
				try
				{
					// Allocate
					pWpt = (Waypoint4*)Memory.New(120u);
					if (pWpt != null)
					{
						// Initialize
						m_pWpt = Wpt4.construct(pWpt);
						save = true;
					}
					else{
						m_pWpt = null;
						save = true;
					}
				}
				finally
				{
					if (false == save)
						Memory.Delete(pWpt);
				}
			}
		}
		
		/// <summary>
		/// Wraps an existing record without allocating; the flag set here makes Dispose skip
		/// destruct and Delete.
		/// </summary>
		unsafe internal Waypoint(Waypoint4* pWpt) {
			m_pWpt = pWpt;
			m_bCreatedInternal = true;
		}
		
		unsafe internal Waypoint4* GetInternalPtr(){
			return m_pWpt;
		}
		
		#endregion Instance Methods

		#region Properties

	    /// <summary>
	    /// String properties share one pattern: the getter builds a managed string from the
	    /// null-terminated 8-bit text the native getter returns, and the setter copies value into a
	    /// temporary ANSI buffer. StringToHGlobalAnsi returns IntPtr.Zero for a null value, so
	    /// assigning null leaves the field unchanged.
	    /// </summary>
	    unsafe public String Address
	    {
           get
           {	    
              return new string(Wpt4.address_get4(m_pWpt));               
           }
           set
           {
	     		IntPtr pString = Marshal.StringToHGlobalAnsi(value);
				if(pString != IntPtr.Zero){ 
					// The buffer is freed as soon as this call returns, so only what the native
					// setter copied during the call remains.
					Wpt4.address_set4(m_pWpt, (sbyte*)pString.ToPointer());
					Marshal.FreeHGlobal(pString);
				}
           }
	    }
		
		/// <summary>
		/// Altitude, Depth, Time, Latitude and Longitude live in the location struct embedded in
		/// the record, addressed through &amp;m_pWpt-&gt;location rather than through Wpt4.
		/// </summary>
		unsafe public float Altitude
		{			
			get { return Loc4.altitude_get(&(this.m_pWpt->location)); }    
			set { Loc4.altitude_set(&(this.m_pWpt->location), value); }
		}
		
		unsafe public int Category
		{			
			get { return Wpt4.category_get(m_pWpt); }    
			set { Wpt4.category_set(m_pWpt, value); }
		}

 	    unsafe public String City
	    {
           get
           {	    
              return new string(Wpt4.city_get4(m_pWpt));               
           }
           set
           {
	     		IntPtr pString = Marshal.StringToHGlobalAnsi(value);
				if(pString != IntPtr.Zero){ 
					Wpt4.city_set4(m_pWpt, (sbyte*)pString.ToPointer());
					Marshal.FreeHGlobal(pString);
				}
           }
	    }
		
		/// <summary>
		/// Raw class code; this class does not decide which of the Waypoint_Class enums applies.
		/// </summary>
		unsafe public short WptClass
		{			
			get { return Wpt4.wptclass_get(m_pWpt); }    
			set { Wpt4.wptclass_set(m_pWpt, value); }
		}
		
		
		unsafe public short Color
		{			
			get { return Wpt4.color_get(m_pWpt); }    
			set { Wpt4.color_set(m_pWpt, value); }
		}

 	    unsafe public String Comment
	    {
           get
           {	    
              return new string(Wpt4.comment_get(m_pWpt));               
           }
           set
           {
	     		IntPtr pString = Marshal.StringToHGlobalAnsi(value);
				if(pString != IntPtr.Zero){ 
					Wpt4.comment_set(m_pWpt, (sbyte*)pString.ToPointer());
					Marshal.FreeHGlobal(pString);
				}
           }
	    }

 	    unsafe public String CountryCode
	    {
           get
           {	    
              return new string(Wpt4.country_code_get(m_pWpt));               
           }
           set
           {
	     		IntPtr pString = Marshal.StringToHGlobalAnsi(value);
				if(pString != IntPtr.Zero){ 
					Wpt4.country_code_set(m_pWpt, (sbyte*)pString.ToPointer());
					Marshal.FreeHGlobal(pString);
				}
           }
	    }
		
		unsafe public float Depth
		{			
			get { return Loc4.depth_get(&(this.m_pWpt->location)); }    
			set { Loc4.depth_set(&(this.m_pWpt->location), value); }
		}

		/// <summary>
		/// Raw display option, not checked against any Display_Options enum.
		/// </summary>
		unsafe public short DisplayOption
		{			
			get { return Wpt4.display_option_get(m_pWpt); }    
			set { Wpt4.display_option_set(m_pWpt, value); }
		}
 	    unsafe public String FacilityName
	    {
           get
           {	    
              return new string(Wpt4.facility_name_get4(m_pWpt));               
           }
           set
           {
	     		IntPtr pString = Marshal.StringToHGlobalAnsi(value);
				if(pString != IntPtr.Zero){ 
					Wpt4.facility_name_set4(m_pWpt, (sbyte*)pString.ToPointer());
					Marshal.FreeHGlobal(pString);
				}
           }
	    }

 	    unsafe public String Identifier
	    {
           get
           {	    
              return new string(Wpt4.identifier_get(m_pWpt));               
           }
           set
           {
	     		IntPtr pString = Marshal.StringToHGlobalAnsi(value);
				if(pString != IntPtr.Zero){ 
					Wpt4.identifier_set(m_pWpt, (sbyte*)pString.ToPointer());
					Marshal.FreeHGlobal(pString);
				}
           }
	    }
 	    unsafe public String LinkId
	    {
           get
           {	    
              return new string(Wpt4.link_id_get(m_pWpt));               
           }
           set
           {
	     		IntPtr pString = Marshal.StringToHGlobalAnsi(value);
				if(pString != IntPtr.Zero){ 
					Wpt4.link_id_set(m_pWpt, (sbyte*)pString.ToPointer());
					Marshal.FreeHGlobal(pString);
				}
           }
	    }

		
		unsafe public int Latitude
		{			
			get { return Coord4.latitude_get(Loc4.coord_get(&(this.m_pWpt->location))); }    
			set { Coord4.latitude_set(Loc4.coord_get(&(this.m_pWpt->location)), value); }
		}
		
		unsafe public int Longitude
		{			
			get { return Coord4.longitude_get(Loc4.coord_get(&(this.m_pWpt->location))); }    
			set { Coord4.longitude_set(Loc4.coord_get(&(this.m_pWpt->location)), value); }
		}
		
		unsafe public float ProxDistance
		{			
			get { return Wpt4.prox_distance_get(m_pWpt); }    
			set { Wpt4.prox_distance_set(m_pWpt, value); }
		}

 	    unsafe public String State
	    {
           get
           {	    
              return new string(Wpt4.state_get(m_pWpt));               
           }
           set
           {
	     		IntPtr pString = Marshal.StringToHGlobalAnsi(value);
				if(pString != IntPtr.Zero){ 
					Wpt4.state_set(m_pWpt, (sbyte*)pString.ToPointer());
					Marshal.FreeHGlobal(pString);
				}
           }
	    }
		
		/// <summary>
		/// Raw short symbol code; the largest Symbols value is 16402, so every member fits in a
		/// short.
		/// </summary>
		unsafe public short Symbol
		{			
			get { return Wpt4.symbol_get(m_pWpt); }    
			set { Wpt4.symbol_set(m_pWpt, value); }
		}
		
		
		unsafe public float Temperature
		{			
			get { return Wpt4.temperature_get(m_pWpt); }    
			set { Wpt4.temperature_set(m_pWpt, value); }
		}
		
		/// <summary>
		/// Unlike Trackpoint.DateTime, this exposes the native time as a signed int with no
		/// conversion.
		/// </summary>
		unsafe public int Time
		{			
			get { return Loc4.time_get(&(this.m_pWpt->location)); }    
			set { Loc4.time_set(&(this.m_pWpt->location), value); }
		}

		#endregion Properties

		#region Overridden Methods

		/// <summary>
		/// Returns the identifier text, the same result as reading Identifier.
		/// </summary>
		unsafe public override string ToString() {
			return new string(Wpt4.identifier_get(m_pWpt));			
		}
		
		#endregion Overridden Methods

		/// <summary>
		/// Copies this record into other; like Clone, it passes the target first and this record
		/// second. A null other throws NullReferenceException when other.m_pWpt is read.
		/// </summary>
		unsafe public void CopyTo(Waypoint other){	
			Wpt4.copy(other.m_pWpt, m_pWpt);			
		}
				
		/// <summary>
		/// The public constructor gives the clone its own freshly allocated record. The clone
		/// therefore owns that storage and frees it on its own Dispose, even when this waypoint
		/// only wraps a pointer.
		/// </summary>
		public virtual object Clone()
		{
			Waypoint newObj = new Waypoint();
			unsafe{				
				Wpt4.copy(newObj.m_pWpt, m_pWpt);			
			}
			return newObj;
		}		
		
		// Implement IDisposable
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// Dispose(false) does nothing; owned storage is released only on the explicit path.
			if (disposing)
			{
				if(!m_bCreatedInternal){			
					unsafe{
						// Destruct runs before Delete, and m_pWpt is set to null afterwards, so a
						// second Dispose finds null and skips both.
						Waypoint4* pWpt = m_pWpt;
						if(pWpt != null){
							Wpt4.destruct(pWpt);
							Memory.Delete(pWpt);
							m_pWpt = null;
						}
					}
				}
			}
		}

		public void Dispose(){
	      	Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
