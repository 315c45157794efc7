/*
 * Describes the built-in databases and their standard tables. For a database kind it gives the
 * display name, the datatypes it accepts, the tables it starts with, and its name in every
 * supported language. Tables are built as new Categorie objects on each call, so callers get
 * instances they can change freely. The name helpers read the shared resource strings in a fixed
 * culture, not the current UI culture.
 */
using LanraVia.Localization;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace LanraVia.Db
{
    public class DefaultDbs
    {
        /// <summary>
        /// The numeric values act as database identifiers, so existing entries must keep their
        /// numbers.
        /// </summary>
        public enum DbType : int
        {
            MyData = 1,
            GpsOnline = 2,
            SharedLocations = 3,
            OnlineMapsPois = 4,
            MyMaps = 5,
        }

        /// <summary>
        /// Tracklogs and SharedTracklogs map to the same table definition in GetTable.
        /// </summary>
        public enum TableType : int
        {
            Tracklogs = 1,
            Mobs = 2,
            ActiveRoute = 3,
            SharedLocations = 4,
            SharedTracklogs =5,
            Packages = 6
        }

        // it is used to translate imported names as bootstraptables into alternative languages as well
        static string AlternativeName(string dbname)
        {
            // The two cultures are fixed here. The resulting names are the same whatever the UI
            // language is.
            var defaultCultureInfo = new CultureInfo("de");
            var alternativeCultureInfo = new CultureInfo("en");
            var myDataDefaultCulture = AppResources.ResourceManager.GetString("DbMyData", defaultCultureInfo);
            var myDataAlternative = AppResources.ResourceManager.GetString("DbMyData", alternativeCultureInfo);
            var sharedLocationsDefaultCulture = AppResources.ResourceManager.GetString("DbSharedLocations", defaultCultureInfo);
            var sharedLocationsAlternative = AppResources.ResourceManager.GetString("DbSharedLocations", alternativeCultureInfo);
            var onlinemapspoisDefaultCulture = AppResources.ResourceManager.GetString("DbOnlineMapsPois", defaultCultureInfo);
            var onlinemapspoisAlternative = AppResources.ResourceManager.GetString("DbOnlineMapsPois", alternativeCultureInfo);
            var mymapsDefaultCulture = AppResources.ResourceManager.GetString("DbMyMaps", defaultCultureInfo);
            var mymapsAlternative = AppResources.ResourceManager.GetString("DbMyMaps", alternativeCultureInfo);

            // Checks run in pairs in both directions, so a German name gives the English one and
            // the reverse. If both cultures share the same text, the first check of that pair
            // matches and the name maps to itself.
            if (dbname == myDataDefaultCulture) return myDataAlternative;
            if (dbname == myDataAlternative) return myDataDefaultCulture;
            if (dbname == sharedLocationsDefaultCulture) return sharedLocationsAlternative;
            if (dbname == sharedLocationsAlternative) return sharedLocationsDefaultCulture;
            if (dbname == onlinemapspoisDefaultCulture) return onlinemapspoisAlternative;
            if (dbname == onlinemapspoisAlternative) return  onlinemapspoisDefaultCulture;
            if (dbname == mymapsDefaultCulture) return mymapsAlternative;
            if (dbname == mymapsAlternative) return mymapsDefaultCulture;
            // An empty string means the name is not one of the four database names.
            return "";
        }

        /// <summary>
        /// Returns one entry per culture in LocalizedStrings.AllSupportedCultures, in that order.
        /// Cultures with the same text add the same string more than once.
        /// </summary>
        private static List<string> AlternativeNames(string recoursename)
        {
            var alternativenames = new List<string>();
            foreach (var c in LocalizedStrings.AllSupportedCultures)
            {
                var culture=new CultureInfo(c);
                var alternativename = AppResources.ResourceManager.GetString(recoursename, culture);
                alternativenames.Add(alternativename);
            }
            return alternativenames;
        }




        /// <summary>
        /// The out values describe the database. flags lists the datatypes users may add, None
        /// meaning no free additions; tables lists the categories to create; alternativenames lists
        /// the name in each language so that a database named in another language can still be
        /// recognised.
        /// </summary>
        public static string GetDbNameAndProperties(DbType dbtype, out EnumsConsts.eDatatypes flags, out List<Categorie> tables, out List<string> alternativenames)
        {
            // Set first so that cases which never fill it, GpsOnline and unknown types, still hand
            // back an empty list.
            alternativenames=new List<string>();
            switch (dbtype)
            {
                // The GPS log database has a fixed, unlocalized name and no alternative names. It
                // starts with three tables: active route, MOB locations and tracklogs.
                case DbType.GpsOnline:
                    tables = new List<Categorie> { DefaultDbs.GetTable(TableType.ActiveRoute), DefaultDbs.GetTable(TableType.Mobs), DefaultDbs.GetTable(TableType.Tracklogs) };
                    flags = EnumsConsts.eDatatypes.None;
                    return "GpsOnlineLogs";
                case DbType.MyData:
                    tables = new List<Categorie>();
                    flags = EnumsConsts.eDatatypes.Waypoint | EnumsConsts.eDatatypes.Route | EnumsConsts.eDatatypes.Track | EnumsConsts.eDatatypes.Map | EnumsConsts.eDatatypes.Drawing | EnumsConsts.eDatatypes.Project;
                    alternativenames=AlternativeNames("DbMyData");
                    return AppResources.DbMyData;
                case DbType.SharedLocations:
                    tables = new List<Categorie> { DefaultDbs.GetTable(TableType.SharedTracklogs), DefaultDbs.GetTable(TableType.SharedLocations) };
                    flags = EnumsConsts.eDatatypes.None;
                    alternativenames = AlternativeNames("DbSharedLocations");
                    return AppResources.DbSharedLocations;
                case DbType.OnlineMapsPois:
                    tables = new List<Categorie> {  };
                    flags = EnumsConsts.eDatatypes.None;
                    alternativenames = AlternativeNames("DbOnlineMapsPois");
                    return AppResources.DbOnlineMapsPois;
                case DbType.MyMaps:
                    tables = new List<Categorie> { };
                    flags = EnumsConsts.eDatatypes.Map;
                    alternativenames = AlternativeNames("DbMyMaps");
                    return AppResources.DbMyMaps;
            }
            // An unknown type gives an empty name, no tables and no flags.
            tables = new List<Categorie>();
            flags = EnumsConsts.eDatatypes.None;
            return "";
        }



        /// <summary>
        /// Each call builds a new Categorie. The Tracklogs, Mob locations and Active route names
        /// are fixed English text, while Shared and Packages are localized.
        /// </summary>
        public static Categorie GetTable(TableType tabletype)
        {
            switch (tabletype)
            {
                case TableType.Tracklogs:
                // Both types produce an identical Track table named "Tracklogs".
                case TableType.SharedTracklogs:
                    return new Categorie {Datatype= EnumsConsts.eDatatypes.Track, Name="Tracklogs"  };
                case TableType.Mobs:
                    return new Categorie { Datatype = EnumsConsts.eDatatypes.Waypoint, Name = "Mob locations" };
                case TableType.ActiveRoute:
                    return new Categorie { Datatype = EnumsConsts.eDatatypes.Route, Name = "Active route" };
                case TableType.SharedLocations:
                    return new Categorie { Datatype = EnumsConsts.eDatatypes.Waypoint, Name = AppResources.TextShared};
                case TableType.Packages:
                    return new Categorie { Datatype = EnumsConsts.eDatatypes.Map, Name = AppResources.TextPackages };
            }
            // Any other value gives null, so callers must check for it.
            return null;
        }


    }
}
