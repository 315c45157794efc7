/*
 * Describes a routing profile as a set of engine and vehicle bit flags, extra options and an
 * optional router database file name. Every flag assignment passes through the Flags setter, which
 * strips unlisted bits. The flag-taking constructors then run CheckValid, so a profile whose
 * engine part is EngineNone falls back to offroad shortest. The boolean properties, ToString, Hint
 * and EngineWiki all read Flags to pick labels, help text or a wiki anchor, while IsOk checks that
 * engines needing a database have one named.
 */
using LanraVia.Localization;
using System;
using System.Xml.Serialization;

namespace LanraVia.Navi.Profiles
{
    public class Profile
    {
        /// <summary>
        /// Each access builds a new instance, so callers may change the result without affecting
        /// later reads.
        /// </summary>
        public static Profile CreateOffroadProfile { get { return new Profile(OptionFlags.EngineOffroad | OptionFlags.VehicleShortest); } }
        /// <summary>
        /// Also a new instance per access, and its flags pass through CheckValid like those of any
        /// flag-taking constructor.
        /// </summary>
        public static Profile NoProfile { get { return new Profile(OptionFlags.EngineNone); } }
         private OptionFlags _flags;
        /// <summary>
        /// Skips CheckValid and leaves Flags at the enum's default; XmlSerializer needs a public
        /// parameterless constructor to create instances.
        /// </summary>
        public Profile()
        {
        }
        public Profile(OptionFlags flags)
        {
            Flags = flags;
            CheckValid();
        }
        /// <summary>
        /// The int overload casts without range checking; bits outside the listed engine and
        /// vehicle flags are then dropped by the Flags setter.
        /// </summary>
        public Profile(int flags)
        {
            Flags = (OptionFlags)flags;
            CheckValid();
        }
        public Profile(OptionFlags flags, string qmrfile)
        {
            Flags = flags;
            RouterDb = qmrfile;
            CheckValid();
        }
        public Profile(int flags, string qmrfile)
        {
            Flags = (OptionFlags)flags;
            RouterDb = qmrfile;
            CheckValid();
        }
        /// <summary>
        /// When the engine part equals EngineNone, the whole flag set, including any vehicle bits
        /// given, is replaced by offroad plus shortest; RouterDb is left as it was.
        /// </summary>
        private void CheckValid()
        {
            if (Engine == OptionFlags.EngineNone)
            {
                Flags = OptionFlags.EngineOffroad | OptionFlags.VehicleShortest;
            }
        }
        public OptionFlags Flags
        {
            get { return _flags; }
            set
            {
                // Masks the value down to the listed engine and vehicle bits, so any other bit
                // passed in, also through SetFlag, is cleared.
                _flags = value & (OptionFlags.EngineNone | OptionFlags.EngineGraphhopper | OptionFlags.EngineOnroadZennetia |
                OptionFlags.EngineOffroad | OptionFlags.EngineOnroadGoogle | OptionFlags.EngineRoadbook | OptionFlags.EngineOnroadQMR |
                OptionFlags.EngineOnroadBing | OptionFlags.EngineOnroadMicrosoft | OptionFlags.EngineOSRM | OptionFlags.VehicleWalking |
                 OptionFlags.VehicleCar | OptionFlags.VehicleFastest | OptionFlags.VehicleShortest | OptionFlags.VehicleBicycle | OptionFlags.Vehicle4x4 |
                 OptionFlags.VehicleCarTomTom | OptionFlags.VehicleScooter | OptionFlags.VehicleHiking | 
                 OptionFlags.VehicleMotorcycleCurvy | OptionFlags.VehicleSmallTruck | OptionFlags.VehicleTruck | 
                 OptionFlags.VehicleMoutainbike | OptionFlags.VehicleRacebike);
            }
        }
        public string RouterDb { get; set; }
        /// <summary>
        /// A combination of engine bits matches no case in EngineWiki's switch and falls to its
        /// default branch.
        /// </summary>
        public OptionFlags Engine { get { return Flags & OptionFlags.EngineMask; } }
        public MoreOptionFlags MoreOptions { get; set; }
        public OptionFlags Vehicle { get { return Flags & OptionFlags.VehicleMask; } }
        public bool HasFlag(OptionFlags flag)
        {
            return HelperX.IsFlagSet((int)Flags, (int)flag);
        }
        public bool HasOption(MoreOptionFlags flag)
        {
            // Enum.HasFlag is true only when every bit of flag is set in MoreOptions; a
            // zero-valued flag therefore always returns true.
            return MoreOptions.HasFlag(flag);
        }
        public void SetFlag(OptionFlags flag)
        {
            // The result goes back through the setter, so the mask still applies, but CheckValid
            // is not rerun.
            Flags |= flag;
        }
        /// <summary>
        /// Static and mutable: switching it changes ToString output, and thus Hint, for every
        /// profile at once.
        /// </summary>
        public static bool IncludeEgineInToString = true;
        public bool IsRoadbook { get { return HasFlag(OptionFlags.EngineRoadbook); } }
        public bool IsOffroad { get { return HasFlag(OptionFlags.EngineOffroad); } }
        public bool IsQmr { get { return HasFlag(OptionFlags.EngineOnroadQMR); } }
        public bool IsZennetia { get { return HasFlag(OptionFlags.EngineOnroadZennetia); } }
        /// <summary>
        /// True only for the two engines whose IsOk check demands a RouterDb value.
        /// </summary>
        public bool HasRouterDb { get { return IsQmr || IsZennetia; } }
        /// <summary>
        /// Defined by exclusion, so every engine that is neither offroad nor roadbook counts as
        /// onroad.
        /// </summary>
        public bool IsOnroad { get { return !IsOffroad && !IsRoadbook; } }
        public bool IsWalking { get { return HasFlag(OptionFlags.VehicleWalking) || HasFlag(OptionFlags.VehicleHiking); } }
        public bool IsBicycle { get { return HasFlag(OptionFlags.VehicleBicycle) || HasFlag(OptionFlags.VehicleMoutainbike) || HasFlag(OptionFlags.VehicleRacebike); } }
        public bool IsNotMotorized { get { return IsWalking || IsBicycle; } }
        public bool NeedInternetForRecalc { get { 
                return HasFlag(OptionFlags.EngineOnroadGoogle) || HasFlag(OptionFlags.EngineGraphhopper) || HasFlag(OptionFlags.EngineOnroadBing) ; } }
        /// <summary>
        /// These three properties carry runtime state and are left out when the profile is
        /// XML-serialized.
        /// </summary>
        [XmlIgnore]
        public bool QmrContracted { get; set; }
        [XmlIgnore]
        public bool QuickCalc { get; set; }
        [XmlIgnore]
        public double CurrentCourse { get; set; }
        /// <summary>
        /// RouterDb uses ordinal string equality, so names differing only in case make the profiles
        /// unequal.
        /// </summary>
        public bool EqualsFull(Profile other)
        {
            if (other == null) return false;
            return Flags == other.Flags && MoreOptions == other.MoreOptions && RouterDb == other.RouterDb;
        }
        /// <summary>
        /// Looser than EqualsFull: only the engine and vehicle parts, ORed into one int, and
        /// RouterDb are compared, so two profiles differing just in MoreOptions are equal here.
        /// </summary>
        public override bool Equals(object obj)
        {
            Profile other = obj as Profile;
            if (other == null) return false;
            int me = (int)(Vehicle | Engine);
            int oth = (int)(other.Vehicle | other.Engine);
            return (me == oth && RouterDb == other.RouterDb);
        }
        /// <summary>
        /// Only QMR and Zennetia engines are checked, and only for a non-empty RouterDb; QMR is
        /// tested first when both bits are set. Every other engine passes, with reasonifnot set to
        /// an empty string.
        /// </summary>
        public static bool IsOk(Profile profile, out string reasonifnot)
        {
            if (profile == null) { reasonifnot = "profile is null"; return false; }
            if (profile.IsQmr)
            {
                if (string.IsNullOrEmpty(profile.RouterDb))
                {
                    reasonifnot = string.Format("Please install at least one *.qmr-file in LANRAVIA_Data\\Routing");
                    return false;
                }
                // ok, router-db given
            }
            else if (profile.IsZennetia)
            {
                if (string.IsNullOrEmpty(profile.RouterDb))
                {
                    reasonifnot = string.Format("Please install at least one *.qgbfs-file in LANRAVIA_Data\\Routing");
                    return false;
                }
                // ok, router-db given
            }
            reasonifnot = string.Empty;
            return true;
        }
        /// <summary>
        /// Takes the first matching engine and the first matching vehicle in the order below, then
        /// adds the fastest or shortest label to the vehicle part. If no vehicle text results, the
        /// engine alone is returned; otherwise IncludeEgineInToString chooses between vehicle only
        /// and engine plus vehicle. QmrContracted appends " (c)" in every case.
        /// </summary>
        public override string ToString()
        {
            string engine = "";
            string vehicle = "";
            if (IsOffroad)
            {
                engine = AppResources.NaviLineofsight;
            }
            else if (IsRoadbook)
            {
                engine = "Roadbook";
            }
            else if (HasFlag(OptionFlags.EngineOnroadGoogle))
            {
                engine = "Google (online)";
            }
            else if (HasFlag(OptionFlags.EngineOnroadBing))
            {
                engine = "Bing (online)";
            }
            else if (HasFlag(OptionFlags.EngineOnroadZennetia))
            {
                engine = "HERE (offline)";
            }
            else if (HasFlag(OptionFlags.EngineOnroadMicrosoft))
            {
                engine = "Microsoft Maps (on/offline)";
            }
            else if (HasFlag(OptionFlags.EngineOnroadQMR))
            {
                string enginename = "QMR (offline)";
                engine = enginename;
            }
            else if (HasFlag(OptionFlags.EngineGraphhopper))
            {
                engine = "Graphhopper (online)";
            }
            else if (HasFlag(OptionFlags.EngineOSRM))
            {
                engine = "OSRM (online, debug)";
            }
            else if (HasFlag(OptionFlags.EngineNone))
            {
                engine = "-";
            }

            // NaviOptions must split on '|' into at least five entries, because indices up to 4
            // may be read below and a shorter array throws IndexOutOfRangeException.
            string[] vehicles = AppResources.NaviOptions.Split(new char[] { '|' });
           // vehicles Array ( [0] => Shortest [1] => Fastest [2] => Car [3] => Walking [4] => Bicycle )
            if (HasFlag(OptionFlags.VehicleWalking))
            {
                vehicle = vehicles[3];
            }
            else if (HasFlag(OptionFlags.VehicleBicycle))
            {
                vehicle = vehicles[4];
            }
            else if (HasFlag(OptionFlags.Vehicle4x4))
            {
                vehicle = "4x4";
            }
            else if (HasFlag(OptionFlags.VehicleCar))
            {
                vehicle = vehicles[2];
            }
            else if (HasFlag(OptionFlags.VehicleMotorcycleCurvy))
            {
                vehicle = LocalizedStrings.LocalizeEnum(OptionFlags.VehicleMotorcycleCurvy);
            }
            else if (HasFlag(OptionFlags.VehicleSmallTruck))
            {
                vehicle = LocalizedStrings.LocalizeEnum(OptionFlags.VehicleSmallTruck);
            }
            else if (HasFlag(OptionFlags.VehicleTruck))
            {
                vehicle = LocalizedStrings.LocalizeEnum(OptionFlags.VehicleTruck);
            }
            else if (HasFlag(OptionFlags.VehicleMoutainbike))
            {
                vehicle = LocalizedStrings.LocalizeEnum(OptionFlags.VehicleMoutainbike);
            }
            else if (HasFlag(OptionFlags.VehicleRacebike))
            {
                vehicle = LocalizedStrings.LocalizeEnum(OptionFlags.VehicleRacebike);
            }
            else if (HasFlag(OptionFlags.VehicleScooter))
            {
                vehicle = LocalizedStrings.LocalizeEnum(OptionFlags.VehicleScooter);
            }
            else if (HasFlag(OptionFlags.VehicleCarTomTom))
            {
                vehicle = vehicles[2] + " (TomTom)";
            }
            else if (HasFlag(OptionFlags.VehicleHiking))
            {
                vehicle = LocalizedStrings.LocalizeEnum(OptionFlags.VehicleHiking);
            }

            // Checked before shortest, so a profile carrying both bits gets only the fastest
            // label.
            if (HasFlag(OptionFlags.VehicleFastest))
            {
                HelperX.AddToString(ref vehicle, " ", vehicles[1]);
            }
            else
            if (HasFlag(OptionFlags.VehicleShortest))
            {
                HelperX.AddToString(ref vehicle, " ", vehicles[0]);
            }

            string total;
            // Example: with IncludeEgineInToString false and a vehicle label present, the engine
            // name is dropped entirely; Trim on the last branch removes the space left when engine
            // is empty.
            if (vehicle == "")
            {
                total = engine;
            }
            else if (!IncludeEgineInToString)
            {
                total = vehicle;
            }
            else
            {
                total = (engine + " " + vehicle).Trim();
            }
            if (QmrContracted)
            {
                total += " (c)";
            }
            return total;
        }
        /// <summary>
        /// Appends a blank line and a vehicle-specific help text to ToString. Vehicles are tested
        /// in a different order from ToString, with the special motorized ones first and hiking
        /// before walking. Plain car, 4x4 and profiles with no matching vehicle return ToString
        /// unchanged.
        /// </summary>
        public string Hint
        {
            get
            {
                string basic = ToString();
                string detail;
                if (HasFlag(OptionFlags.VehicleMotorcycleCurvy))
                {
                    detail = AppResources.ProfileHintVehicleMotorcycleCurvy;
                }
                else if (HasFlag(OptionFlags.VehicleSmallTruck))
                {
                    detail = AppResources.ProfileHintVehicleSmallTruck;
                }
                else if (HasFlag(OptionFlags.VehicleTruck))
                {
                    detail = AppResources.ProfileHintVehicleTruck;
                }
                else if (HasFlag(OptionFlags.VehicleMoutainbike))
                {
                    detail = AppResources.ProfileHintVehicleMoutainbike;
                }
                else if (HasFlag(OptionFlags.VehicleRacebike))
                {
                    detail = AppResources.ProfileHintVehicleRacebike;
                }
                else if (HasFlag(OptionFlags.VehicleScooter))
                {
                    detail = AppResources.ProfileHintVehicleScooter;
                }
                else if (HasFlag(OptionFlags.VehicleHiking))
                {
                    detail = AppResources.ProfileHintVehicleHiking;
                }
                else if (HasFlag(OptionFlags.VehicleWalking))
                {
                    detail = AppResources.ProfileHintVehicleWalking;
                }
                else if (HasFlag(OptionFlags.VehicleBicycle))
                {
                    detail = AppResources.ProfileHintVehicleBicycle;
                }
                else if (HasFlag(OptionFlags.VehicleCarTomTom))
                {
                    detail = "Car, fastest, using TomTom data, no elevations, directions still 'work-in-progress'";
                }
                else
                {
                    return basic;
                }
                return basic + "\n\n" + detail;
            }
        }
        /// <summary>
        /// Switches on the exact engine value, so roadbook, OSRM, EngineNone or a mix of engine
        /// bits all get the bare anchor prefix from the default branch.
        /// </summary>
        public string EngineWiki
        {
            get
            {
                string start = "40_tourplanning:40_engines#";
                switch (Engine)
                {
                    case OptionFlags.EngineGraphhopper:
                        return start + "graphhopper"; 
                    case OptionFlags.EngineOffroad:
                        return start + "offroad";
                    case OptionFlags.EngineOnroadGoogle:
                        return start + "google";
                    case OptionFlags.EngineOnroadZennetia:
                        return start + "here";
                    case OptionFlags.EngineOnroadQMR:
                        return start + "qmr";
                    case OptionFlags.EngineOnroadBing:
                        return start + "bing";
                    case OptionFlags.EngineOnroadMicrosoft:
                        return start + "microsoft_maps";
                    default:
                        return start;
                }
            }
        }
    }
}
