using System;
using System.Collections.Generic;
using LanraVia.Db;
using LanraVia.Files;
using LanraVia.Geo;

namespace LanraVia
{
    /// <summary>
    /// Extension-call forms of static helpers (Units, HelperX, DbHelper, Filetypes, RouteEx), as
    /// the library's callers use them; each hands on to the static method.
    /// </summary>
    public static class ExtensionForwarders
    {
        /// <summary>
        /// Two overloads: a bare double is read as seconds, a TimeSpan is passed on as it is.
        /// </summary>
        public static string ToStringDuration(this double seconds) => Units.ToStringDuration(seconds);
        public static string ToStringDuration(this TimeSpan t) => Units.ToStringDuration(t);
        public static string FormatDouble5US(this double d) => Units.FormatDouble5US(d);
        /// <summary>
        /// All four options are bools handed on by position. If the order in Units changes, this
        /// still compiles, so the order here must be kept in step with it.
        /// </summary>
        public static string ToStringDist(this double s_meter, bool no_unit = false, bool meter_below_1km = false, bool empty_if_0 = false, bool dont_round_meter = false) => Units.ToStringDist(s_meter, no_unit, meter_below_1km, empty_if_0, dont_round_meter);
        public static string ToStringAlt(this double s_meter, bool no_unit = false) => Units.ToStringAlt(s_meter, no_unit);
        public static string ToStringArea(this double s_squarekilometer, bool no_unit = false) => Units.ToStringArea(s_squarekilometer, no_unit);
        public static string ToStringSpeed(this double s_kmh, bool no_unit = false, bool speed_is_metersecond = false) => Units.ToStringSpeed(s_kmh, no_unit, speed_is_metersecond);
        public static int StringToInt(this string val) => Units.StringToInt(val);
        public static double StringToDouble(this string val) => Units.StringToDouble(val);

        public static bool IsFlagSet(this int v, int flag) => HelperX.IsFlagSet(v, flag);
        public static bool IsFlagNotSet(this int v, int flag) => HelperX.IsFlagNotSet(v, flag);
        /// <summary>
        /// The exception out parameter is whatever HelperX sets. This wrapper adds no handling of
        /// its own.
        /// </summary>
        public static T DeserialiseXmlString<T>(this string xml, out Exception exception) => HelperX.DeserialiseXmlString<T>(xml, out exception);
        public static string SerialiseXmlString<T>(this T data, out Exception exception) => HelperX.SerialiseXmlString<T>(data, out exception);
        public static bool IsSvg(this byte[] bytes) => HelperX.IsSvg(bytes);
        public static bool IsImage(this byte[] bytes) => HelperX.IsImage(bytes);
        public static string ReadStringStream(this System.IO.Stream stream) => HelperX.ReadStringStream(stream);
        public static string CreateExeptionMessage(this Exception ex, bool incl_stacktrace = true, string title = null) => HelperX.CreateExeptionMessage(ex, incl_stacktrace, title);

        public static bool MatchContent(this string file, Subtype subtype) => Filetypes.MatchContent(file, subtype);

        public static bool IsDbFile(this string file) => DbHelper.IsDbFile(file);
        public static bool IsNewMark(this IMark mark) => DbHelper.IsNewMark(mark);
        public static EnumsConsts.eDatatypes Datatype(this IMark mark) => DbHelper.Datatype(mark);
        public static bool IsInternalLayer(this IMark mark) => DbHelper.IsInternalLayer(mark);
        public static string DatatypesToString(this EnumsConsts.eDatatypes datatype) => DbHelper.DatatypesToString(datatype);
        public static List<RouteWaypoint> JustStations(this List<RouteWaypoint> rwps) => RouteEx.JustStations(rwps);
        /// <summary>
        /// Calls the static method on the Links type itself, so the call does not resolve back to
        /// this extension.
        /// </summary>
        public static bool HasJpg(this Links links) => Links.HasJpg(links);
    }
}
