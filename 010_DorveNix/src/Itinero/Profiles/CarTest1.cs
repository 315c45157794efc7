/*
 * A DynamicVehicle built from a Lua script whose weighting is fixed in C#: FactorAndSpeed returns
 * NoFactor for every attribute set, whatever the highway tag is. The whitelist and parameter
 * members pass straight through to the base vehicle.
 */
using Itinero.Attributes;
using Itinero.LocalGeo;
using Itinero.Logging;
using System.Collections.Generic;

namespace Itinero.Profiles
{
    public class CarTest1 : DynamicVehicle
    {
        /// <summary>
        /// The Lua text goes to DynamicVehicle unchanged.
        /// </summary>
        public CarTest1(string lua) : base(lua)
        {
        }

        public override FactorAndSpeed FactorAndSpeed(IAttributeCollection attributes, Whitelist whitelist)
        {
            if (attributes.TryGetValue("highway", out string highway))
            {
                switch (highway)
                {
                    case "living_street":
                    case "residential":
                    case "unclassified":
                        break;
                    default:
                        break;
                }
            }
            return Itinero.Profiles.FactorAndSpeed.NoFactor;
        }

        /// <summary>
        /// Whitelisting still follows the Lua script, so which ways are kept depends on the script
        /// even though the factor does not.
        /// </summary>
        public override bool AddToWhiteList(IAttributeCollection attributes, Whitelist whitelist)
        {
            return base.AddToWhiteList(attributes, whitelist);
        }

        public override HashSet<string> MetaWhiteList
        {
            get
            {
                return base.MetaWhiteList;
            }
        }

        public override Attributes.IReadonlyAttributeCollection Parameters
        {
            get
            {
                return base.Parameters;
            }
        }

        public override HashSet<string> ProfileWhiteList
        {
            get
            {
                return base.ProfileWhiteList;
            }
        }

    }
}
