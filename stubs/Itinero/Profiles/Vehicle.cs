// Stand-in for Itinero's vehicle profiles (Itinero is not served): a vehicle says which ways it
// may use, in which direction and at what speed; its profiles weigh the edges by time or distance.
using Itinero.Attributes;
using System.Collections.Generic;

namespace Itinero.Profiles
{
    /// <summary>
    /// Result of judging one way: the inverse speed in s/m (0 = not usable), the weight factor of
    /// the asked metric and the allowed direction (0 both, 1 forward, 2 backward).
    /// </summary>
    public struct FactorAndSpeed
    {
        public float SpeedFactor { get; set; }
        public float Value { get; set; }
        public short Direction { get; set; }

        public static FactorAndSpeed NoFactor => new FactorAndSpeed { SpeedFactor = 0, Value = 0, Direction = 0 };
    }

    /// <summary>
    /// The tag keys a profile looked at; they are kept on the edges of the graph.
    /// </summary>
    public class Whitelist : HashSet<string>
    {
    }

    public enum ProfileMetric
    {
        TimeInSeconds,
        DistanceInMeters,
        /// <summary>
        /// the profile's own weight function
        /// </summary>
        Custom
    }

    public abstract class Vehicle
    {
        public abstract string Name { get; }

        /// <summary>
        /// Judges a way by its tags; keys read are added to the whitelist.
        /// </summary>
        public abstract FactorAndSpeed FactorAndSpeed(IAttributeCollection attributes, Whitelist whitelist);

        /// <summary>
        /// True when the vehicle can use the way; its profile keys are then in the whitelist.
        /// </summary>
        public virtual bool AddToWhiteList(IAttributeCollection attributes, Whitelist whitelist)
        {
            return FactorAndSpeed(attributes, whitelist).SpeedFactor > 0;
        }

        /// <summary>
        /// Keys kept on the edges for descriptions (street names), not for routing.
        /// </summary>
        public virtual HashSet<string> MetaWhiteList => new HashSet<string>() { "name" };

        /// <summary>
        /// Keys every profile of this vehicle may read.
        /// </summary>
        public virtual HashSet<string> ProfileWhiteList => new HashSet<string>() { "highway", "oneway", "junction", "access" };

        public virtual IReadonlyAttributeCollection Parameters => new AttributeCollection();

        public virtual Profile Fastest() => new Profile(this, Name, ProfileMetric.TimeInSeconds);

        public virtual Profile Shortest() => new Profile(this, Name + ".shortest", ProfileMetric.DistanceInMeters);

        public virtual Profile[] GetProfiles() => new Profile[] { Fastest(), Shortest() };

        public override string ToString() => Name;
    }

    public class Profile
    {
        private readonly System.Func<IAttributeCollection, FactorAndSpeed, float> _custom;

        public Profile(Vehicle vehicle, string name, ProfileMetric metric)
        {
            Parent = vehicle;
            FullName = name;
            Metric = metric;
        }

        /// <param name="custom">weight factor per meter from the tags and the vehicle's judgement</param>
        public Profile(Vehicle vehicle, string name, ProfileMetric metric, System.Func<IAttributeCollection, FactorAndSpeed, float> custom) : this(vehicle, name, metric)
        {
            _custom = custom;
        }

        public Vehicle Parent { get; }
        public string FullName { get; }
        public string Name => FullName;
        public ProfileMetric Metric { get; }

        /// <summary>
        /// Weight factor per meter for this profile's metric; Value 0 means the way is not usable.
        /// </summary>
        public FactorAndSpeed FactorAndSpeed(IAttributeCollection attributes)
        {
            var fs = Parent.FactorAndSpeed(attributes, new Whitelist());
            if (fs.SpeedFactor <= 0)
                return Itinero.Profiles.FactorAndSpeed.NoFactor;
            fs.Value = Metric == ProfileMetric.DistanceInMeters ? 1f : Metric == ProfileMetric.Custom ? _custom(attributes, fs) : fs.SpeedFactor;
            return fs;
        }

        public override string ToString() => FullName;
    }
}
