namespace Zennetia.SyraLor.GeoStream.Server
{
    #region Usings

    using System;
    using System.Globalization;
    using Zennetia.SyraLor;
    using Zennetia.SyraLor.Util;

    #endregion

    public class StatView
    {
        private static readonly string[] ByteStats = new[] { "B", "kB", "MB", "GB" };
        private static readonly string[] CountStats = new[] { String.Empty, "Thousands", "Millions", "Billions" };
        public enum Unit
        {
            Count,
            Byte
        }

        /// <summary>
        /// The unit of measurement for this stat
        /// </summary>
        public Unit Units;

        private readonly string statRecord;
        private readonly Function<double, StatBlock> statFunction;
        private string headerName;
        private string headerDescription;

        /// <summary>
        /// Hidden constructor
        /// </summary>
        private StatView(string headerName, string headerDescription)
        {
            HeaderName = headerName;
            HeaderDescription = headerDescription;
        }

        /// <summary>
        /// Constructs a stat view from a stat record
        /// Stats records are Strings of the form "ServerName.StatName:Workspace"
        /// Workspace is optional.
        /// </summary>
        public StatView(string headerName, string headerDescription, string statRecord) : this(headerName, headerDescription)
        {
            this.statRecord = statRecord;
        }

        /// <summary>
        /// Constructs a stat view using a lambda expression
        /// </summary>
        public StatView(string headerName, string headerDescription, Function<double, StatBlock> getStatFunc) : this(headerName, headerDescription)
        {
            statFunction = getStatFunc;
        }

        /// <summary>
        /// Gets the name of the header
        /// </summary>
        public string HeaderName
        {
            get { return headerName; }
            private set { headerName = value; }
        }

        /// <summary>
        /// Gets the description
        /// </summary>
        public string HeaderDescription
        {
            get { return headerDescription; }
            private set { headerDescription = value; }
        }

        /// <summary>
        /// Gets the value associated with this stat view from the statblock
        /// </summary>
        public double GetValue(StatBlock statBlock)
        {
            try
            {
                // A record string takes precedence over the function. If neither was supplied, the
                // call throws and the catch below turns it into 0.
                return string.IsNullOrEmpty(statRecord)
                    ? statFunction(statBlock)
                    : statBlock.GetStatValue(statRecord);
            }
            catch
            {
                // Any failure, including a missing stat, shows as 0 rather than breaking the view.
                return 0;
            }
        }

        /// <summary>
        /// Gets the value associated with this stat view from the statblock as a string
        /// </summary>
        public string GetFormattedValue(StatBlock statBlock)
        {
            return GetFormattingFunction(Units)(GetValue(statBlock));

        }

        private Function<string, double> GetFormattingFunction(Unit unit)
        {
            switch (unit)
            {
                // For example, 1500 bytes renders as "1.5 kB", and values above 1000^3 remain in
                // GB.
                case Unit.Byte: return valueInBytes =>
                 {
                     double divisor;
                     var index = GetIndexIntoStatArray(valueInBytes, ByteStats.Length, out divisor);
                     return String.Format("{0:0.##} {1}", valueInBytes / divisor, ByteStats[index]);
                 };
                // Unit.Count is the default value of Units, so views that never set it use this
                // grouped format.
                default: return unformattedValue => unformattedValue.ToString("N0", CultureInfo.CurrentCulture);  //makes a double into 1,000,000
            }
        }

        /// <summary>
        /// Scans from the largest unit down and returns the first whose power of 1000 the value
        /// strictly exceeds. For example, 1500 gives index 1 with divisor 1000, and 2,500,000 gives
        /// index 2 with divisor 1,000,000. A value of exactly 1000 stays at index 0.
        /// </summary>
        private static int GetIndexIntoStatArray(double value, int statArrayLength, out double divisor)
        {
            for (var i = statArrayLength - 1; i >= 0; i--)
            {
                divisor = Math.Pow(1000, i);
                if (value > divisor)
                {
                    return i;
                }
            }
            // Zero, negative and NaN values, and any value not above 1, land here with divisor 1,
            // so dividing by the divisor leaves them unchanged.
            divisor = 1;
            return 0;
        }

        public static string GetDataSuffix(double value, Unit unit, out double divisor)
        {
            // The count suffix for index 0 is empty, so small counts take no suffix.
            var whichSuffix = unit == Unit.Byte ? ByteStats : CountStats;
            int index = GetIndexIntoStatArray(value, whichSuffix.Length, out divisor);
            return whichSuffix[index];
        }
    }
}
