/*
 * Wraps one Record from a Table and exposes its "priority", "type", "selection" and "speed"
 * entries as typed properties, so every read and write goes straight to the record rather than to
 * cached state. The selection is stored as a full type name plus a string and is rebuilt by
 * reflection on each get. Speed is always stored in miles per hour, capped at 254, and converted
 * to and from the caller's unit.
 */
namespace Zennetia.SyraLor.Routing.LinkEdit
{
    using Zennetia.SyraLor.Transactional;
    using System;
    using System.Reflection;

    public class LinkEdit
    {
        const int MaxSpeed_mph = 254;
        Table _Table;

        internal LinkEdit(Table table, Record record)
        {
            Table = table;
            Record = record;
        }

        internal LinkEdit(Table table, Record record,
            int priority,
            ILinkEditSelection selection,
            int speed,
            SpeedUnit unit) : this(table, record)
        {
            Priority = priority;
            Selection = selection;
            SetSpeed(speed, unit);
        }

        Table Table
        {
            get { return _Table; }
            set { _Table = value; }
        }

        Record _Record;
        internal Record Record
        {
            get { return _Record; }
            set { _Record = value; }
        }

        public int Priority
        {
            // Unboxes the stored value as a long before narrowing it to int.
            get { return (int)(long)Record["priority"]; }
            set { Record["priority"] = value; }
        }

        public ILinkEditSelection Selection
        {
            get
            {
                // Resolves the stored full type name within the executing assembly and invokes a
                // public or non-public constructor taking one string, passing the stored selection
                // text, so a selection type must round-trip through ToString and that constructor.
                Type t = Assembly.GetExecutingAssembly().GetType((string)Record["type"]);
                BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public;
                ConstructorInfo constructor = t.GetConstructor(flags, null, new Type[] { typeof(string) }, null);
                return (ILinkEditSelection)constructor.Invoke(new object[] { (string)Record["selection"] });
            }
            set
            {
                Record["type"] = value.GetType().FullName;
                Record["selection"] = value.ToString();
            }
        }

        public void SetSpeed(int speed, SpeedUnit unit)
        {
            // Converts to miles per hour first, then caps the result: 300 mph stores 254, and any
            // negative input stores -1 whatever the unit.
            int ispeed = (int)MathUtil.ConvertUnits(speed, unit, SpeedUnit.MilesPerHour);
            if (ispeed > MaxSpeed_mph)
                ispeed = MaxSpeed_mph;
            if (speed < 0)
                ispeed = -1;
            Record["speed"] = ispeed;
        }

        public double GetSpeed(SpeedUnit unit)
        {
            // Reads the stored mph value as a long and converts it to the requested unit.
            return MathUtil.ConvertUnits((long)Record["speed"], SpeedUnit.MilesPerHour, unit);
        }
    }
}
