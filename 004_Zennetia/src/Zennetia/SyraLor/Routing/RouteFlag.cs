using System;
using System.Globalization;
using Support;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Repositories;

namespace Zennetia.SyraLor.Routing
{
    /// <summary>
    /// Flags associated with a link that describe what types of vehicles may use it.
    /// </summary>
    [JSONSerializable]
    public class RouteFlag
    {
        #region Routeflag Fields

        [Serialize]
        private Country m_country;

        [Serialize]
        internal uint bflags { get; set; }

        [Serialize]
        internal char[] cflags { get; set; }

        [Serialize]
        internal ushort flag_num { get; set; }

        internal SpeedUnit mSpeedUnits;

        private int file_num = -1;
        [Serialize]
        internal int? speed_lim = null;

        // Used for stored routes with user defined flags.
        private int mImpliedLimit = -1;

        private int m_cachedImpliedSpeedLimit = -1;

        /// <summary>
        /// Takes the file number, the raw block pointer and the flag number; a file number of -1 is
        /// never set here, so the repository lookups below run only for flags read from a file.
        /// </summary>
        internal RouteFlag(int file_no, IntPtr p, ushort fnum)
        {
            file_num = file_no;
            // Count holds the 32 bit flags, one bit per LINK_BIT_FLAGS member; the first 12 bytes
            // of Data are the character flags indexed by FlagIndex.
            var flag = NativeHeaderBlock.FromPointer(p);
            bflags = flag.Count;
            // Exactly 12 bytes are decoded, one per FlagIndex member, so cflags always has length
            // 12 when built here.
            cflags = System.Text.Encoding.ASCII.GetChars(flag.Data, 0, 12);
            flag_num = fnum;
        }

        #endregion

        /// <summary>
        /// Used in unit tests
        /// </summary>
        internal RouteFlag(){}

        /// <summary>
        /// Builds the native block back from bflags and cflags; with ASCII, the characters map back
        /// to bytes one to one.
        /// </summary>
        internal NativeHeaderBlock ToInternal()
        {
            return new NativeHeaderBlock
            {
                Count = this.bflags,
                Data = System.Text.Encoding.ASCII.GetBytes(this.cflags),
            };
        }


        #region Route Flags

        #region Flag Numbers

        [Unobfuscated]
        internal ushort Number
        {
            get { return flag_num; }
        }

        #endregion

        #region Flag Enum

        #region LINK_BIT_FLAGS

        /// <summary>
        /// Member order is the bit position, from AR_AUTO at bit 0 to EXITNUMBER at bit 31;
        /// reordering or inserting members changes which bit each accessor reads.
        /// </summary>
        [MakeNativeEnum("linkflags_gen.h", "LINK_BIT_FLAGS", "")]
        internal enum LINK_BIT_FLAGS
        {
            AR_AUTO,
            AR_BUS,
            AR_TAXIS,
            AR_CARPOOL,
            AR_PEDEST,
            AR_TRUCK,
            AR_TRAFF,
            AR_DELIV,
            AR_EMERVEH,
            PAVED,
            PRIVATE,
            FRONTAGE,
            BRIDGE,
            TUNNEL,
            RAMP,
            TOLLWAY,
            POIACCESS,
            CONTRACC,
            ROUNDABOUT,
            INTERINTER,
            UNDEFTRAFF,
            MULTIDIGIT,
            MAXATTR,
            SPECTRFIG,
            INDESCRIB,
            MANEUVER,
            DIVIDERLEG,
            INPROCDATA,
            FULL_GEOM,
            URBAN,
            JUNCTIONNM,
            EXITNUMBER,
        }


        /// <summary>
        /// Tests one bit of bflags, so AR_BUS (value 1) checks mask 0x2.
        /// </summary>
        internal bool GetFlag(LINK_BIT_FLAGS flag)
        {
            return (bflags & (1 << (int)flag)) != 0;
        }

        /// <summary>
        /// Returns the raw character for a FlagIndex slot; cflags must hold at least 12 entries or
        /// this throws.
        /// </summary>
        internal char GetFlag(FlagIndex flag)
        {
            return cflags[(int)flag];
        }

        #endregion

        #endregion

        #region cflags Accessors

        /// <summary>
        /// Functional Classification is closely related to the <see cref="RoadClass"/>
        /// </summary>
        public uint FUNC_CLASS
        {
            // Subtracts 48, the code of '0', so the digit '3' gives 3; a non-digit character gives
            // a meaningless or very large unsigned value.
            get { return (uint)(cflags[(int)FlagIndex.FunctionalClass] - 48); }
        }

        /// <summary>
        /// Speed Category Indicates the general speed at which traffic may do on a road. 
        /// It is always very close to the Speed Limit.
        /// </summary>
        public char SPEED_CAT
        {
            get { return cflags[(int)FlagIndex.SpeedCat]; }
        }

        /// <summary>
        /// Whether or not this link has an actual posted speed limit or not.
        /// </summary>
        [Serialize]
        public SpeedLimitSource SpeedLimitSource
        {
            // The character itself is cast to the enum, so the SpeedLimitSource values are matched
            // against raw flag characters.
            get { return (SpeedLimitSource)GetFlag(FlagIndex.SpeedLimitSourceFlag); }
        }

        /// <summary>
        /// Two characters form one hexadecimal number, high digit first; "3C" gives 60 and "00"
        /// gives 0.
        /// </summary>
        public int SPEED_LIM
        {
            get
            {
                // The parsed value is kept in speed_lim, so the two characters are parsed only on
                // first use unless speed_lim was already set.
                if (speed_lim == null)
                {
                    // int.Parse throws if either character is not a hex digit.
                    speed_lim = int.Parse(string.Format("{0}{1}",
                                  cflags[(int)FlagIndex.SpeedLimitHigh],
                                  cflags[(int)FlagIndex.SpeedLimitLow]),
                                  NumberStyles.HexNumber
                      );
                }
                return speed_lim.Value;
            }
        }

        /// <summary>
        /// Reads the same slot as SpeedLimitSource, but only tests for 'Y'.
        /// </summary>
        [Obsolete]
        public bool POSTED_SPEED
        {
            get { return GetFlag(FlagIndex.SpeedLimitSourceFlag) == 'Y'; }
        }

        /// <summary>
        /// Indicates the speed unit of SPEED_LIM.
        /// </summary>
        [OptionalMember]
        [Serialize("mSpeedUnits")]
        public SpeedUnit SPEED_UNITS
        {
            get
            {
                // Flags built without a file have no repository, so the stored mSpeedUnits is
                // returned instead.
                if (file_num == -1) return mSpeedUnits; // For unit tests when Routeflag is defined manually;
                switch (GetFlag(FlagIndex.SpeedUnitFlag))
                {
                    // 'I' marks miles per hour and 'M' kilometers per hour; any other character
                    // falls back to the repository's unit system.
                    case 'I':
                        return SpeedUnit.MilesPerHour;
                    case 'M':
                        return SpeedUnit.KilometersPerHour;
                    default:
                        // An unknown unit system is treated like imperial, so speeds default to
                        // miles per hour.
                        switch (SimpleRepository.GetRepository((uint)file_num).GetUnitSystem(Country.Unknown))
                        {
                            case Navigation.UnitSystem.Unknown:
                            case Navigation.UnitSystem.ImperialFeet:
                            case Navigation.UnitSystem.ImperialYards:
                                return SpeedUnit.MilesPerHour;
                            case Navigation.UnitSystem.Metric:
                                return SpeedUnit.KilometersPerHour;
                            default:
                                return SpeedUnit.Unknown;
                        }
                }
            }
            private set { mSpeedUnits = value; }
        }

        /// <summary>
        /// Falls back to a speed taken from the speed category when no limit is stored.
        /// </summary>
        [OptionalMember]
        [Serialize("mImpliedLimit")]
        public int ImpliedSpeedLimit
        {
            get
            {
                // A nonzero stored limit always wins, including for flags built without a file.
                if (SPEED_LIM != 0)
                {
                    return SPEED_LIM;
                }
                // Without a file there is no speed table, so the value set when deserializing is
                // used.
                if (file_num == -1) return mImpliedLimit;
                // -1 marks the cache as empty; the lookup result is kept for later calls.
                if (m_cachedImpliedSpeedLimit == -1)
                {
                    var repository = SimpleRepository.GetRepository((uint)file_num);
                    // Adding 0.01 before truncating keeps values such as 49.999 from dropping to
                    // 49.
                    m_cachedImpliedSpeedLimit =
                        (int)(repository.GetSpeedLimitTable(Country).GetSpeedLimit(SPEED_CAT, SPEED_UNITS) + 0.01);
                }
                return m_cachedImpliedSpeedLimit;
            }
            private set { mImpliedLimit = value; }
        }

        /// <summary>
        /// Converts a speed to a category character in the same units as SPEED_UNITS.
        /// </summary>
        public char SpeedToSpeedCat(uint speed)
        {
            return SpeedLimitTable.GetSpeedCat(speed, SPEED_UNITS);
        }
        
        /// <summary>
        /// Provides (roughly) the number of lanes of traffic that this road has. 
        /// Usually translates to the number of lanes of traffic in both directions.
        /// </summary>
        public char LANE_CAT
        {
            get { return cflags[(int)FlagIndex.LaneCat]; }
        }

        /// <summary>
        /// Used to specify whether or not there is a divider between opposing lanes of traffic.
        /// </summary>
        public char DIVIDER
        {
            get { return cflags[(int)FlagIndex.Divider]; }
        }

        public char DIR_TRAVEL
        {
            get { return cflags[(int)FlagIndex.DirTravel]; }
        }

        public char FERRY_TYPE
        {
            get { return cflags[(int)FlagIndex.FerryType]; }
        }

        public char ROUTE_TYPE
        {
            get { return cflags[(int)FlagIndex.RouteType]; }
        }


        public char PARITY
        {
            // Keeps only the two low bits of the digit value, giving a character code from 0 to 3.
            get { return (char)((cflags[(int)FlagIndex.Parity] - 48) & 3); }
        }

        /// <summary>
        /// The country that this link belongs to.
        /// </summary>
        public Country Country
        {
            get
            {
                // The country is looked up once and stored; it is never looked up for flags built
                // without a file.
                if (m_country == default(Country) && file_num != -1)
                {
                    // The bits above the two low ones select the country index in the repository.
                    int countryIndex = GetFlag(FlagIndex.Parity) >> 2;
                    var rep = SimpleRepository.GetRepository((uint)file_num);
                    m_country = rep.GetCountryByIndex(countryIndex);
                }
                return m_country;
            }
        }

        #endregion

        #region cflags Derived Accessors

        /// <summary>
        /// (PARITY & 0x1) = 0x1
        /// True if there is a left side zone
        /// </summary>
        public bool LADDR_MIXED
        {
            // Bit 0 of the parity value marks a left side zone.
            get { return ((PARITY - 48) & 0x1) == 0x1; }
        }

        /// <summary>
        /// (PARITY & 0x2) = 0x2
        /// True if there is a right side zone
        /// </summary>
        public bool RADDR_MIXED
        {
            // Bit 1 of the parity value marks a right side zone.
            get { return ((PARITY - 48) & 0x2) == 0x2; }
        }

        #endregion

        #region bflags Accessors

        /// <summary>
        /// True if passenger cars may use this link.
        /// </summary>
        public bool AR_AUTO { get { return (bflags & (1 << (int)LINK_BIT_FLAGS.AR_AUTO)) != 0; } }

        /// <summary>
        /// True if buses may use this link.
        /// </summary>
        public bool AR_BUS { get { return GetFlag(LINK_BIT_FLAGS.AR_BUS); } }

        /// <summary>
        /// True if taxis may use this link.
        /// </summary>
        public bool AR_TAXIS { get { return GetFlag(LINK_BIT_FLAGS.AR_TAXIS); } }

        /// <summary>
        /// True if high occupancy vehicles may use this link.
        /// </summary>
        public bool AR_CARPOOL { get { return GetFlag(LINK_BIT_FLAGS.AR_CARPOOL); } }

        /// <summary>
        /// True if pedestrians may use this link.
        /// </summary>
        public bool AR_PEDEST { get { return GetFlag(LINK_BIT_FLAGS.AR_PEDEST); } }

        /// <summary>
        /// True if trucks may use this link.
        /// </summary>
        public bool AR_TRUCK { get { return (bflags & (1 << (int)LINK_BIT_FLAGS.AR_TRUCK)) != 0; } }

        /// <summary>
        /// True if this link connects onto a toll road.
        /// </summary>
        public bool AR_TRAFF { get { return (bflags & (1 << (int)LINK_BIT_FLAGS.AR_TRAFF)) != 0; } }

        /// <summary>
        /// True if delivery vehicles may use this link.
        /// </summary>
        public bool AR_DELIV { get { return GetFlag(LINK_BIT_FLAGS.AR_DELIV); } }

        /// <summary>
        /// True if emergency vehicles may use this link.
        /// </summary>
        public bool AR_EMERVEH { get { return (bflags & (1 << (int)LINK_BIT_FLAGS.AR_EMERVEH)) != 0; } }

        /// <summary>
        /// If true this link is paved.
        /// </summary>
        public bool PAVED { get { return GetFlag(LINK_BIT_FLAGS.PAVED); } }

        /// <summary>
        /// If true this link is private.
        /// </summary>
        public bool PRIVATE { get { return GetFlag(LINK_BIT_FLAGS.PRIVATE); } }

        /// <summary>
        /// If true this link leads to a frontage road
        /// </summary>
        public bool FRONTAGE { get { return GetFlag(LINK_BIT_FLAGS.FRONTAGE); } }

        /// <summary>
        /// If true then this link depicts a bridge.
        /// </summary>
        public bool BRIDGE { get { return GetFlag(LINK_BIT_FLAGS.BRIDGE); } }

        /// <summary>
        /// If true then this road depicts a tunnel.
        /// </summary>
        public bool TUNNEL { get { return GetFlag(LINK_BIT_FLAGS.TUNNEL); } }

        /// <summary>
        /// If true then this link is on a ramp
        /// </summary>
        public bool RAMP { get { return (bflags & (1 << (int)LINK_BIT_FLAGS.RAMP)) != 0; } }

        /// <summary>
        /// If true then this link is on a tollway.
        /// </summary>
        public bool TOLLWAY { get { return (bflags & (1 << (int)LINK_BIT_FLAGS.TOLLWAY)) != 0; } }

        /// <summary>
        /// If true then access is provided to a point of interest from this link. This is not a navigation access point.
        /// </summary>
        public bool POIACCESS { get { return GetFlag(LINK_BIT_FLAGS.POIACCESS); } }

        /// <summary>
        /// If true then the route details are restricted.
        /// </summary>
        public bool CONTRACC { get { return GetFlag(LINK_BIT_FLAGS.CONTRACC); } }

        /// <summary>
        /// If true then this is a roundabout.
        /// </summary>
        public bool ROUNDABOUT { get { return (bflags & (1 << (int)LINK_BIT_FLAGS.ROUNDABOUT)) != 0; } }

        /// <summary>
        /// If true then this is an interchanging juction.
        /// </summary>
        public bool INTERINTER { get { return (bflags & (1 << (int)LINK_BIT_FLAGS.INTERINTER)) != 0; } }

        /// <summary>
        /// True if the link has undefined traffic conditions.
        /// </summary>
        public bool UNDEFTRAFF { get { return GetFlag(LINK_BIT_FLAGS.UNDEFTRAFF); } }

        /// <summary>
        /// True if there more than four digits within a primary link of the network. Used by Routing Engines to calculate real number of link based instructions.
        /// </summary>
        public bool MULTIDIGIT { get { return GetFlag(LINK_BIT_FLAGS.MULTIDIGIT); } }

        /// <summary>
        /// True if the link has attributes that are greater than the maximum.
        /// </summary>
        public bool MAXATTR { get { return GetFlag(LINK_BIT_FLAGS.MAXATTR); } }

        /// <summary>
        /// True if special figures are to be drawn across from an interchanging junction.
        /// </summary>
        public bool SPECTRFIG { get { return GetFlag(LINK_BIT_FLAGS.SPECTRFIG); } }

        /// <summary>
        /// True for files with bounding polygon information. No outside purpose so far.
        /// </summary>
        public bool INDESCRIB { get { return GetFlag(LINK_BIT_FLAGS.INDESCRIB); } }


        /// <summary>
        /// Obsolete. Please Use <see cref="MANEUVER"/>
        /// </summary>
        [Obsolete("RouteFlag.MANOEUVRE is Obsolete. Please use RouteFlag.MANEUVER instead.")]
        public bool MANOEUVRE { get { return MANEUVER; } }

        /// <summary>
        /// True if the link is required as part of an unusual manoeuvre.
        /// </summary>
        public bool MANEUVER { get { return (bflags & (1 << (int)LINK_BIT_FLAGS.MANEUVER)) != 0; } }

        /// <summary>
        /// True if road split from the left or right of dual carriage way.
        /// </summary>
        public bool DIVIDERLEG { get { return (bflags & (1 << (int)LINK_BIT_FLAGS.DIVIDERLEG)) != 0; } }

        /// <summary>
        /// True if the link has inprocessed data.
        /// </summary>
        public bool INPROCDATA { get { return GetFlag(LINK_BIT_FLAGS.INPROCDATA); } }

        /// <summary>
        /// True if the link has an incomplete geometry.
        /// </summary>
        public bool FULL_GEOM { get { return GetFlag(LINK_BIT_FLAGS.FULL_GEOM); } }

        /// <summary>
        /// True if an urban road.
        /// </summary>
        public bool URBAN { get { return GetFlag(LINK_BIT_FLAGS.URBAN); } }

        /// <summary>
        /// True if the link has junction names.
        /// </summary>
        public bool JUNCTIONNM { get { return GetFlag(LINK_BIT_FLAGS.JUNCTIONNM); } }

        /// <summary>
        /// True if the link has exit (sign/control) numbers.
        /// </summary>
        public bool EXITNUMBER { get { return GetFlag(LINK_BIT_FLAGS.EXITNUMBER); } }

        #endregion

        /// <summary>
        /// Each member is the position of its character in cflags; the order must match the 12
        /// bytes read from the native block.
        /// </summary>
        internal enum FlagIndex
        {
            FunctionalClass,
            SpeedCat,
            LaneCat,
            Divider,
            DirTravel,
            FerryType,
            RouteType,
            Parity,
            /// <summary>
            /// The limit is stored as two hex digits, high first, read together by SPEED_LIM.
            /// </summary>
            SpeedLimitHigh,
            SpeedLimitLow,
            SpeedUnitFlag,
            SpeedLimitSourceFlag,
        }
        #endregion
    }
}
