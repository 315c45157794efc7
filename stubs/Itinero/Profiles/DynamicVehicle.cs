// Stand-in for Itinero's scripted vehicle (Itinero is not served): a vehicle whose rules are a
// Lua script, run with MoonSharp. The script sets the global `name`, optionally the tables
// `profile_whitelist`, `meta_whitelist` and `parameters`, and defines
// `factor_and_speed(attributes, result)` that sets result.speed (km/h, 0 = not usable) and
// result.direction (0 both, 1 forward, 2 backward).
using Itinero.Attributes;
using MoonSharp.Interpreter;
using System;
using System.Collections.Generic;

namespace Itinero.Profiles
{
    public class DynamicVehicle : Vehicle
    {
        private readonly Script _script;
        private readonly DynValue _function;
        private readonly string _name;
        private readonly object _lock = new object();

        public DynamicVehicle(string lua)
        {
            Script = lua;
            _script = new Script(CoreModules.Preset_SoftSandbox);
            _script.DoString(lua);
            _name = _script.Globals.Get("name").CastToString();
            if (string.IsNullOrEmpty(_name))
                throw new ArgumentException("The vehicle script sets no name.");
            _function = _script.Globals.Get("factor_and_speed");
            if (_function.Type != DataType.Function)
                throw new ArgumentException("The vehicle script " + _name + " has no factor_and_speed function.");
        }

        /// <summary>
        /// The Lua text, kept with the routing file so a reader can rebuild the vehicle.
        /// </summary>
        public string Script { get; }

        public override string Name => _name;

        public override FactorAndSpeed FactorAndSpeed(IAttributeCollection attributes, Whitelist whitelist)
        {
            lock (_lock)
            {
                Table attr = new Table(_script);
                foreach (var kv in attributes)
                    attr[kv.Key] = kv.Value;
                Table result = new Table(_script);
                _script.Call(_function, attr, result);

                foreach (string key in ProfileWhiteList)
                {
                    if (attributes.TryGetValue(key, out string _))
                        whitelist.Add(key);
                }
                double speed = result.Get("speed").CastToNumber() ?? 0;
                if (speed <= 0)
                    return Itinero.Profiles.FactorAndSpeed.NoFactor;
                double direction = result.Get("direction").CastToNumber() ?? 0;
                float speedFactor = (float)(1.0 / (speed / 3.6));
                return new FactorAndSpeed { SpeedFactor = speedFactor, Value = speedFactor, Direction = (short)direction };
            }
        }

        public override bool AddToWhiteList(IAttributeCollection attributes, Whitelist whitelist)
        {
            return base.AddToWhiteList(attributes, whitelist);
        }

        public override HashSet<string> MetaWhiteList => ReadKeys("meta_whitelist") ?? base.MetaWhiteList;

        public override HashSet<string> ProfileWhiteList => ReadKeys("profile_whitelist") ?? base.ProfileWhiteList;

        public override IReadonlyAttributeCollection Parameters
        {
            get
            {
                var res = new AttributeCollection();
                Table t = _script.Globals.Get("parameters").Table;
                if (t != null)
                {
                    foreach (var pair in t.Pairs)
                        res.AddOrReplace(pair.Key.CastToString(), pair.Value.CastToString());
                }
                return res;
            }
        }

        private HashSet<string> ReadKeys(string global)
        {
            Table t = _script.Globals.Get(global).Table;
            if (t == null)
                return null;
            var res = new HashSet<string>();
            foreach (DynValue v in t.Values)
                res.Add(v.CastToString());
            return res;
        }
    }
}
