/*
 * Maps country codes to continent names and looks up country records by name or by a coordinate
 * inside their bounding box. GetContinent tests a code against comma-separated code lists and
 * returns a localized continent name. FindName and FindPoint search a list of Country records,
 * matching either the English or German name or a point that falls inside a record's bounding box.
 * Both lookup tables live in static fields that start as null, are filled on first use and are
 * then reused. The continent lists hold lowercase codes and the Country records hold uppercase ISO
 * codes, and nothing here links the two tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanraVia.Localization;

namespace LanraVia.Geo
{
    /// <summary>
    /// Container of static lookups; GetContinent, AllCountries, FindName and FindPoint are all
    /// static, and the nested Country type holds one row of the name-and-box table.
    /// </summary>
    public class Countries
    {
        /// <summary>
        /// Seven members with implicit underlying values 0 to 6 in declaration order; GetContinent
        /// returns display strings rather than these values.
        /// </summary>
        public enum Continents
        {
            eur,
            afr,
            nam,
            sam,
            asi,
            oci,
            ant
        }
        /// <summary>
        /// Lazily built cache of pairs: Item1 is a continent display name taken from AppResources,
        /// and Item2 is a comma-separated string of lowercase two-letter codes. It stays null until
        /// GetContinent first runs with a non-empty code.
        /// </summary>
        static List<Tuple<string, string>> _continents;

        /// <summary>
        /// Returns the display name of the first continent whose code list passes
        /// ContainsCaseInvariant for the given code. It returns an empty string when the input is
        /// null or empty or when no list matches. Because the search stops at the first hit, list
        /// order decides the answer for any code accepted by more than one list, and the first
        /// entry is always tested before the others.
        /// </summary>
        public static string GetContinent(string countrycode)
        {
            // Exits before the cache is touched, so null or empty input never triggers
            // construction of the continent list and always yields string.Empty.
            if (string.IsNullOrEmpty(countrycode)) return string.Empty;
            // Builds the list only once: later calls find the field non-null and reuse the same
            // list. The AppResources strings are therefore read only at this moment, and these
            // cached values are what every later call returns.
            if (_continents == null)
            {
                // Seven entries in a fixed order that the foreach below walks front to back; each
                // code string is stored whole and is not split into separate codes.
                _continents = new List<Tuple<string, string>>
                {
                    new Tuple<string, string>(AppResources.ContinentEurope, "al,ad,at,by,be,ba,bg,hr,cy,cz,dk,ee,fo,fi,fr,de,gi,gr,hu,is,ie,im,it,rs,lv,li,lt,lu,mk,mt,md,mc,me,nl,no,pl,pt,ro,ru,sm,rs,sk,si,es,se,ch,ua,gb,va,rs"),
                    new Tuple<string, string>(AppResources.ContinentAfrica, "dz,ao,sh,bj,bw,bf,bi,cm,cv,cf,td,km,cg,cd,dj,eg,gq,er,sz,et,ga,gm,gh,gn,gw,ci,ke,ls,lr,ly,mg,mw,ml,mr,mu,yt,ma,mz,na,ne,ng,st,re,rw,st,sn,sc,sl,so,za,ss,sh,sd,sz,tz,tg,tn,ug,cd,zm,tz,zw"),
                    new Tuple<string, string>(AppResources.ContinentNorthamerica, "ai,ag,aw,bs,bb,bz,bm,bq,vg,ca,ky,cr,cu,cw,dm,do,sv,gl,gd,gp,gt,ht,hn,jm,mq,mx,pm,ms,cw,kn,ni,pa,pr,bq,bq,sx,kn,lc,pm,vc,tt,tc,us,vi"),
                    new Tuple<string, string>(AppResources.ContinentSouthamerica, "ar,bo,br,cl,co,ec,fk,gf,gy,gy,py,pe,sr,uy,ve"),
                    new Tuple<string, string>(AppResources.ContinenAsia, "af,am,az,bh,bd,bt,bn,kh,cn,cx,cc,io,ge,hk,in,id,ir,iq,il,jp,jo,kz,kw,kg,la,lb,mo,my,mv,mn,mm,np,kp,om,pk,ps,ph,qa,sa,sg,kr,lk,sy,tw,tj,th,tr,tm,ae,uz,vn,ye"),
                    new Tuple<string, string>(AppResources.ContinentOceania, "as,au,nz,ck,tl,fm,fj,pf,gu,ki,mp,mh,um,nr,nc,nz,nu,nf,pw,pg,mp,ws,sb,tk,to,tv,vu,um,wf"),
                    new Tuple<string, string>(AppResources.ContinentAntarctica, "aq")
                };
            }
            // Linear scan over the seven pairs, so each call makes at most seven
            // ContainsCaseInvariant tests.
            foreach (var e in _continents)
            {
                // The test runs against the entire comma-joined string, so whatever
                // ContainsCaseInvariant accepts anywhere within that string counts as a match; the
                // individual comma-separated entries are never compared one by one here.
                if (e.Item2.ContainsCaseInvariant(countrycode))
                {
                    // First match wins; the remaining continents are not examined.
                    return e.Item1;
                }
            }
            // Reached when no list matched. The result is the same empty string as for null or
            // empty input, so callers cannot tell the two cases apart by the return value.
            return string.Empty;
        }

        /// <summary>
        /// Backing cache for AllCountries; null until the property is first read, after which it
        /// holds every Country record added below.
        /// </summary>
        static List<Country> allcbbs;
        /// <summary>
        /// Private, lazily built table of Country records. FindName and FindPoint read it, and both
        /// depend on its insertion order: Find returns the earliest match and Where keeps the table
        /// order.
        /// </summary>
        private static List<Country> AllCountries
        {

            get
            {
                // Guards the one-time fill; without this check, every read would build a fresh
                // table and discard the previous one.
                if (allcbbs == null)
                {
                    // Records are appended in the order written, mostly sorted by English name.
                    // This order is what List.Find in FindName and Where in FindPoint follow when
                    // several records match.
                    allcbbs = new List<Country>();
                    // Constructor arguments are the English name, German name and uppercase ISO
                    // code, then west longitude, south latitude, east longitude and north
                    // latitude. Antigua and Barbuda here spans -62.333333 to -61.666667 in
                    // longitude and 16.916667 to 17.733333 in latitude.
                    allcbbs.Add(new Country("Antigua and Barbuda", "Antigua und Barbuda", "AG", -62.333333, 16.916667, -61.666667, 17.733333));
                    allcbbs.Add(new Country("Afghanistan", "Afghanistan", "AF", 60.566667, 29.383333, 74.8868713067265, 38.483611));
                    allcbbs.Add(new Country("Albania", "Albanien", "AL", 19.266667, 39.650000, 21.05, 42.659167));
                    allcbbs.Add(new Country("Algeria", "Algerien", "DZ", -8.666667, 19, 13, 37.116667));
                    allcbbs.Add(new Country("Andorra", "Andorra", "AD", 1.416667, 42.433333, 1.783333, 42.65));
                    allcbbs.Add(new Country("Angola", "Angola", "AO", 10, -32, 23.983333, -4.4));
                    allcbbs.Add(new Country("Argentina", "Argentinien", "AR", -73.533333, -58.116667, -53.65, -21.783333));
                    allcbbs.Add(new Country("Armenia", "Armenien", "AM", 43.4425, 38.894167, 46.560556, 41.3));
                    allcbbs.Add(new Country("Australia", "Australien", "AU", 110, -55, 170, -9));
                    allcbbs.Add(new Country("Austria", "Österreich", "AT", 9, 46.377222, 19, 49.016667));
                    allcbbs.Add(new Country("Azerbaijan", "Aserbaidschan", "AZ", 44.876389, 38.416667, 50.858333, 41.910556));
                    allcbbs.Add(new Country("Bahamas", "Bahamas", "BS", -80.483333, 20, -70, 29.375));
                    allcbbs.Add(new Country("Bahrain", "Bahrain", "BH", 45, 25, 50.823333, 26.416667));
                    allcbbs.Add(new Country("Bangladesh", "Bangladesch", "BD", 84, 20.6, 92.683333, 26.5));
                    allcbbs.Add(new Country("Barbados", "Barbados", "BB", -59.65, 13.033333, -59.416667, 13.333333));
                    allcbbs.Add(new Country("Belarus", "Weißrussland", "BY", 22.55, 50.716667, 32.708056, 56.066667));
                    allcbbs.Add(new Country("Belgium", "Belgien", "BE", 2.566667, 49.516667, 6.4, 51.683333));
                    allcbbs.Add(new Country("Belize", "Belize", "BZ", -89.216944, 15.9, -87.483333, 18.483333));
                    allcbbs.Add(new Country("Benin", "Benin", "BJ", -4, 6.233333, 3.816667, 12.3614));
                    allcbbs.Add(new Country("Bermuda", "Bermuda", "BM", -64.882778, 32.246944, -64.633333, 32.390556));
                    allcbbs.Add(new Country("Bhutan", "Bhutan", "BT", 80, 26.716667, 92.033333, 30));
                    allcbbs.Add(new Country("Bolivia", "Bolivien", "BO", -69.6, -22.883333, -57.566667, -9.666667));
                    allcbbs.Add(new Country("Bosnia and Herzegovina", "Bosnien und Herzegowina", "BA", 15.747222, 42.558056, 19.618333, 45.268333));
                    allcbbs.Add(new Country("Botswana", "Botswana", "BW", 20, -26.833333, 29.016667, -17.833333));
                    allcbbs.Add(new Country("Brazil", "Brasilien", "BR", -73.75, -33.733333, -28.85, 5.266667));
                    allcbbs.Add(new Country("Brunei", "Brunei", "BN", 110, -2, 120, 5.05));
                    allcbbs.Add(new Country("Bulgaria", "Bulgarien", "BG", 22.371389, 41, 28.6, 44.193611));
                    allcbbs.Add(new Country("Burkina Faso", "Burkina Faso", "BF", -5.466667, 9.45, 2.2655, 14.983333));
                    allcbbs.Add(new Country("Burundi", "Burundi", "BI", 29.023889, -4.443333, 30.831389, -2.3425));
                    allcbbs.Add(new Country("Cambodia", "Kambodscha", "KH", 102.358333, 9.916667, 107.566667, 17.483333));
                    allcbbs.Add(new Country("Cameroon", "Kamerun", "CM", 8.483333, 2.016667, 16, 16));
                    allcbbs.Add(new Country("Canada", "Kanada", "CA", -141.666667, 40, -52.666667, 72));
                    allcbbs.Add(new Country("Cape Verde", "Kap Verde", "CV", -25.366667, 14.8, -22.666667, 17.2));
                    allcbbs.Add(new Country("Central African Republic", "Zentralafrikanische Republik", "CF", 14.533333, 2.433333, 27.216667, 10.7));
                    allcbbs.Add(new Country("Chad", "Tschad", "TD", 2, 7.5, 24, 26));
                    allcbbs.Add(new Country("Chile", "Chile", "CL", -109.466667, -56.533333, -66.433333, -17.53));
                    allcbbs.Add(new Country("China", "China", "CN", 74.166667, 18.163056, 134.672222, 53.5));
                    allcbbs.Add(new Country("Colombia", "Kolumbien", "CO", -81.85, -4.214722, -66.854722, 13.383333));
                    allcbbs.Add(new Country("Comoros", "Komoren", "KM", 43.226111, -13, 45.316667, -11.35));
                    allcbbs.Add(new Country("Congo", "Kongo", "CG", 11.166667, -4.995556, 20, 3.866667));
                    allcbbs.Add(new Country("Democratic Republic of the Congo", "Demokratische Republik Kongo", "CD", 12.266667, -13.466667, 31.233333, 5.133333));
                    allcbbs.Add(new Country("Costa Rica", "Costa Rica", "CR", -87.1, 5.5, -82.05, 11.216667));
                    allcbbs.Add(new Country("Croatia", "Kroatien", "HR", 13.493333, 42.380278, 19.383056, 46.526944));
                    allcbbs.Add(new Country("Cuba", "Kuba", "CU", -84.950833, 19.828056, -74.135, 23.265833));
                    allcbbs.Add(new Country("Cyprus", "Zypern", "CY", 32.270833, 34.566667, 34.6, 35.7));
                    allcbbs.Add(new Country("Czech Republic", "Tschechien", "CZ", 12.116667, 40.650000, 25.5, 59.65));
                    allcbbs.Add(new Country("Denmark", "Dänemark", "DK", 4.516667, 53.583333, 18, 64));
                    allcbbs.Add(new Country("Djibouti", "Dschibuti", "DJ", 41, 10.9825, 43.451944, 13));
                    allcbbs.Add(new Country("Dominica", "Dominica", "DM", -61.483333, 15.2, -61.25, 15.633333));
                    allcbbs.Add(new Country("Dominican Republic", "Dominikanische Republik", "DO", -71.966667, 17.473056, -68.316667, 19.933333));
                    allcbbs.Add(new Country("Ecuador", "Ecuador", "EC", -92, -4.95, -75.216667, 1.65));
                    allcbbs.Add(new Country("Egypt", "Ägypten", "EG", 24.7, 20.383333, 36.333333, 31.916667));
                    allcbbs.Add(new Country("El Salvador", "El Salvador", "SV", -90.116389, 13.158611, -87.657222, 14.433333));
                    allcbbs.Add(new Country("Equatorial Guinea", "Äquatorialguinea", "GQ", 5.05, -1.483333, 11.4, 3.783333));
                    allcbbs.Add(new Country("Eritrea", "Eritrea", "ER", 36.483333, 12.383333, 43.114722, 18.033333));
                    allcbbs.Add(new Country("Estonia", "Estland", "EE", 21.795833, 57.521389, 28.883333, 59.983333));
                    allcbbs.Add(new Country("Ethiopia", "Äthiopien", "ET", 33.033333, 3.433333, 47.45, 14.698889));
                    // Fiji's west value 180 is larger than its east value -179.983333, so its box
                    // is given across the 180° meridian rather than with west below east. Kiribati
                    // and New Zealand are given the same way, with west 179.716667 and 179.066667
                    // and east -174.533333 and -178.9.
                    allcbbs.Add(new Country("Fiji", "Fidschi", "FJ", 180, -21.016667, -179.983333, -12.466667));
                    allcbbs.Add(new Country("Finland", "Finnland", "FI", 18, 58.83, 32, 70.083333));
                    allcbbs.Add(new Country("France", "Frankreich", "FR", -5.133333, 41.333333, 9.533333, 51.083333));
                    allcbbs.Add(new Country("Gabon", "Gabun", "GA", 8.7, -3.9, 14.483333, 2.283333));
                    allcbbs.Add(new Country("Gambia", "Gambia", "GM", -16.816944, 7, -4, 13.816667));
                    allcbbs.Add(new Country("Georgia", "Georgia", "GE", 40.013056, 41.15, 46.635556, 43.570556));
                    allcbbs.Add(new Country("Germany", "Deutschland", "DE", 5.9, 47.266667, 15.033333, 55.05));
                    allcbbs.Add(new Country("Ghana", "Ghana", "GH", -4, 4.733333, 1.192778, 11.15));
                    allcbbs.Add(new Country("Gibraltar", "Gibraltar", "GI", -5.35, 36.1, -5.333333, 36.15));
                    allcbbs.Add(new Country("Greece", "Griechenland", "GR", 19.381667, 34.8, 29.648056, 44));
                    allcbbs.Add(new Country("Greenland", "Grönland", "GL", -73.05, 51.7, -12.133333, 83.666667));
                    allcbbs.Add(new Country("Grenada", "Grenada", "GD", -61.8, 11.983333, -61.25, 12.666667));
                    allcbbs.Add(new Country("Guadeloupe", "", "GP", -63.15, 15, -61, 18.116667));
                    allcbbs.Add(new Country("Guatemala", "Guatemala", "GT", -92.583333, 13.751111, -87.05, 17.816667));
                    allcbbs.Add(new Country("Guinea", "Guinea", "GN", -15.366667, 7, -4, 12.633333));
                    allcbbs.Add(new Country("Guinea-Bissau", "Guinea-Bissau", "GW", -16.651944, 5, -4, 12.683333));
                    allcbbs.Add(new Country("Guyana", "Guyana", "GY", -61.233333, 1.316667, -56, 8.433333));
                    allcbbs.Add(new Country("Haiti", "Haiti", "HT", -74.483333, 18.016667, -71.633333, 20.083333));
                    allcbbs.Add(new Country("Honduras", "Honduras", "HN", -89.333333, 13.016667, -82.5, 17.45));
                    allcbbs.Add(new Country("Hungary", "Ungarn", "HU", 16.183333, 45.75, 22.866667, 48.983333));
                    allcbbs.Add(new Country("Iceland", "Island", "IS", -24.533333, 63.3, -13.2, 66.566667));
                    allcbbs.Add(new Country("India", "Indien", "IN", 67.016667, 6.755556, 97.35, 35.9558333333333));
                    allcbbs.Add(new Country("Indonesia", "Indonesien", "ID", 94.970278, -11, 141.016667, 10.616667));
                    allcbbs.Add(new Country("Iran", "Iran", "IR", 27.4455, 25.05, 62, 39.7754));
                    allcbbs.Add(new Country("Iraq", "Irak", "IQ", 38.800871, 28.866667, 48.833333, 37.352778));
                    allcbbs.Add(new Country("Ireland", "Irland", "IE", -10.680833, 51.425556, -6.0025, 55.433333));
                    allcbbs.Add(new Country("Israel", "Israel", "IL", 34.283333, 29.516667, 35.666667, 33.286111));
                    allcbbs.Add(new Country("Italy", "Italien", "IT", 1.35, 35.483333, 20.433333, 48.533333));
                    allcbbs.Add(new Country("Ivory Coast", "Elfenbeinküste", "CI", -8.538889, 4.35, -2.566667, 10.652222));
                    allcbbs.Add(new Country("Jamaica", "Jamaika", "JM", -78.366667, 17, -70, 18.533333));
                    allcbbs.Add(new Country("Japan", "Japan", "JP", 122.933333, 20.416667, 154, 45.520833));
                    allcbbs.Add(new Country("Jordan", "Jordanien", "JO", 34.9875, 29, 38.883333, 33.002222));
                    allcbbs.Add(new Country("Kazakhstan", "Kasachstan", "KZ", 46.589722, 40.416667, 90, 55.330556));
                    allcbbs.Add(new Country("Kenya", "Kenia", "KE", 27.433333, -4.716667, 41.8583834826426, 4.883333));
                    allcbbs.Add(new Country("Kiribati", "Kiribati", "KI", 179.716667, -10.3, -174.533333, 4.716667));
                    allcbbs.Add(new Country("Kuwait", "Kuwait", "KW", 45, 25, 49.410556, 30.069444));
                    allcbbs.Add(new Country("Kyrgyzstan", "Kirgisistan", "KG", 69.333333, 39.25, 80.115833, 43.016667));
                    allcbbs.Add(new Country("Laos", "Laos", "LA", 100.095833, 13.933333, 107.633333, 22.5));
                    allcbbs.Add(new Country("Latvia", "Lettland", "LV", 20.966667, 55.7, 28.2, 58.066667));
                    allcbbs.Add(new Country("Lebanon", "Libanon", "LB", 35.103611, 33.078333, 36.592778, 34.69));
                    allcbbs.Add(new Country("Lesotho", "Lesotho", "LS", 24, -30.666667, 29.316667, -28.616667));
                    allcbbs.Add(new Country("Liberia", "Liberia", "LR", -11.472222, 4.328333, -4, 9.5));
                    allcbbs.Add(new Country("Libya", "Libyen", "LY", 5, 20.8, 25.5, 33.15));
                    allcbbs.Add(new Country("Liechtenstein", "Liechtenstein", "LI", 9.5, 47.05, 9.75, 47.233333));
                    allcbbs.Add(new Country("Lithuania", "Litauen", "LT", 21, 53, 27, 56.441667));
                    allcbbs.Add(new Country("Luxembourg", "Luxemburg", "LU", 5.742778, 49.460833, 6.505833, 50.181667));
                    allcbbs.Add(new Country("Macau", "Macau", "MO", 113.531389, 22.1125, 113.592222, 22.216389));
                    allcbbs.Add(new Country("Macedonia", "Mazedonien", "MK", 20.459167, 40.866667, 23.033333, 42.373056));
                    allcbbs.Add(new Country("Madagascar", "Madagaskar", "MG", 43.183333, -25.6, 50.483333, -11.95));
                    allcbbs.Add(new Country("Malawi", "Malawi", "MW", 32.716667, -17.15, 37, -5));
                    allcbbs.Add(new Country("Malaysia", "Malaysia", "MY", 99.641277, 0.85, 120, 7.383333));
                    allcbbs.Add(new Country("Maldives", "Malediven", "MV", 72.583333, -0.7, 73.7, 7.1));
                    allcbbs.Add(new Country("Mali", "Mali", "ML", -12.55, 10.15, 13, 26));
                    allcbbs.Add(new Country("Malta", "Malta", "MT", 14.185556, 35.783889, 14.575, 36.081944));
                    allcbbs.Add(new Country("Martinique", "Martinique", "MQ", -61.966667, 14.383333, -60.816667, 14.866667));
                    allcbbs.Add(new Country("Mauritania", "Mauretanien", "MR", -17.079444, 14.7382733887277, 13, 26.9));
                    allcbbs.Add(new Country("Mauritius", "Mauritius", "MU", 56.6, -20.516667, 72.466667, -5.25));
                    allcbbs.Add(new Country("Mexico", "Mexiko", "MX", -119.921667, 14.55, -86.716667, 32.983333));
                    allcbbs.Add(new Country("Micronesia", "Mikronesien", "FM", 137.425, 1.026389, 163.034444, 10.093611));
                    allcbbs.Add(new Country("Moldova", "Moldawien", "MD", 26.672222, 45.481667, 30.096111, 48.467222));
                    allcbbs.Add(new Country("Monaco", "Monaco", "MC", 7.4, 43.716667, 7.439444, 43.745833));
                    allcbbs.Add(new Country("Mongolia", "Mongolei", "MN", 87.783333, 41.55, 119.916667, 52.1));
                    allcbbs.Add(new Country("Montenegro", "Montenegro", "ME", 18.438056, 41.864167, 20.3425, 43.547778));
                    allcbbs.Add(new Country("Morocco", "Marokko", "MA", -13.1, 5.51, 2, 36.21));
                    allcbbs.Add(new Country("Mozambique", "Mosambik", "MZ", 30.231389, -26.857222, 40.845278, -10.033333));
                    allcbbs.Add(new Country("Myanmar", "Myanmar", "MM", 92.190833, 6, 102, 28.35));
                    allcbbs.Add(new Country("Namibia", "Namibia", "NA", 12.016667, -28.933333, 25.25, -16.983333));
                    allcbbs.Add(new Country("Nauru", "Nauru", "NR", 166.916667, -0.55, 166.95, -0.5));
                    allcbbs.Add(new Country("Nepal", "Nepal", "NP", 80, 26.45, 88.183333, 30.45));
                    allcbbs.Add(new Country("Netherlands", "Niederlande", "NL", 3.133333, 50.75, 7.2, 53.583333));
                    allcbbs.Add(new Country("New Caledonia", "Neu Kaledonien", "NC", 158.246667, -22.783333, 172.05, -18.016667));
                    allcbbs.Add(new Country("New Zealand", "Neuseeland", "NZ", 179.066667, -52.616667, -178.9, -29.216667));
                    allcbbs.Add(new Country("Nicaragua", "Nicaragua", "NI", -87.684167, 10.716667, -82.566667, 15));
                    allcbbs.Add(new Country("Niger", "Niger", "NE", 0.233333, 11.716667, 16, 26));
                    allcbbs.Add(new Country("Nigeria", "Nigeria", "NG", 2.716667, 4.266667, 14.65, 13.866667));
                    allcbbs.Add(new Country("North Korea", "Nordkorea", "KP", 124.1875, 37.6775, 130.672222, 43.003889));
                    allcbbs.Add(new Country("Norway", "Norwegen", "NO", 3.033333, 56.15, 31.166667, 71.181944));
                    allcbbs.Add(new Country("Oman", "Oman", "OM", 45, 16.633333, 59.838056, 26.505));
                    allcbbs.Add(new Country("Pakistan", "Pakistan", "PK", 60.866667, 23.966667, 77.800014, 37.0837107040298));
                    allcbbs.Add(new Country("Palau", "Palau", "PW", 131.175, 2.898333, 134.716389, 8.166667));
                    allcbbs.Add(new Country("Panama", "Panama", "PA", -82.95, 7.213333, -77.283333, 9.65));
                    allcbbs.Add(new Country("Papua New Guinea", "Papua-Neuguinea", "PG", 120, -11.65, 159.483333, -0.733333));
                    allcbbs.Add(new Country("Paraguay", "Paraguay", "PY", -62.633333, -27.533333, -54.35, -19.333333));
                    allcbbs.Add(new Country("Peru", "Peru", "PE", -81.358333, -18.333333, -68.833333, 4.626667));
                    allcbbs.Add(new Country("Philippines", "Philippinen", "PH", 116.65, 4.588889, 126.604444, 21.113056));
                    allcbbs.Add(new Country("Poland", "Polen", "PL", 14, 45.5, 26.5, 54.833333));
                    allcbbs.Add(new Country("Portugal", "Portugal", "PT", -31.266667, 30.033333, -5, 42.15));
                    allcbbs.Add(new Country("Qatar", "Katar", "QA", 50.680556, 24.284722, 52.75, 26.441111));
                    allcbbs.Add(new Country("Romania", "Rumänien", "RO", 19, 43.666667, 29.65, 48.25));
                    allcbbs.Add(new Country("Russia", "Russland", "RU", 19.655556, 38.7, 179, 80));
                    allcbbs.Add(new Country("Rwanda", "Ruanda", "RW", 28.866667, -2.8, 37, 5));
                    allcbbs.Add(new Country("Samoa", "Samoa", "WS", -172.816667, -14.05, -171, -13.433333));
                    allcbbs.Add(new Country("San Marino", "an Marino", "SM", 12.416667, 43.908333, 12.5, 43.966667));
                    allcbbs.Add(new Country("Sao Tome and Principe", "São Tomé und Príncipe", "ST", 6.466667, -0.016667, 7.483333, 1.733333));
                    allcbbs.Add(new Country("Saudi Arabia", "Saudi-Arabien", "SA", 34.566667, 13, 55.166667, 32.2));
                    allcbbs.Add(new Country("Senegal", "Senegal", "SN", -17.682778, 12.336667, -11.3780213873722, 16.666667));
                    // Two records share the English and German name Serbia, one coded CS and one
                    // RS, with different boxes. FindPoint can return both, and FindName returns
                    // the CS record for any text that matches either, because it comes first and
                    // the two names are identical.
                    allcbbs.Add(new Country("Serbia", "Serbien", "CS", 19.223056, 42.556111, 20.75, 43.75));
                    allcbbs.Add(new Country("Serbia", "Serbien", "RS", 18.928889, 41.866667, 22.966667, 46.155556));
                    allcbbs.Add(new Country("Seychelles", "Seychellen", "SC", 46.216667, -10.216667, 56.266667, -3.716667));
                    allcbbs.Add(new Country("Sierra Leone", "Sierra Leone", "SL", -13.316667, 5, -4, 10));
                    allcbbs.Add(new Country("Singapore", "Singapur", "SG", 102, 1.159444, 104.4075, 4));
                    allcbbs.Add(new Country("Slovakia", "Slowakei", "SK", 17, 45.5, 26.5, 49.6));
                    allcbbs.Add(new Country("Slovenia", "Slowenien", "SI", 13.426667, 45.083333, 17.466667, 46.866667));
                    allcbbs.Add(new Country("Solomon Islands", "Salomonen", "SB", 155.516667, -12.883333, 170.2, -5.166667));
                    allcbbs.Add(new Country("Somalia", "Somalia", "SO", 41, -1.65942969590957, 51.4, 11.983333));
                    allcbbs.Add(new Country("South Africa", "Südafrika", "ZA", 16.466667, -34.833333, 32.883333, -22.133333));
                    allcbbs.Add(new Country("South Korea", "Südkorea", "KR", 124.612222, 33.1175, 131.866667, 38.586667));
                    allcbbs.Add(new Country("Spain", "Spanien", "ES", -18.166667, 27.633333, 4.333333, 43.916667));
                    allcbbs.Add(new Country("Sri Lanka", "Sri Lanka", "LK", 79.516667, 5.916667, 81.866667, 9.833333));
                    allcbbs.Add(new Country("Sudan", "Sudan", "SD", 21.883333, 3.516667, 38.833333, 27.166667));
                    allcbbs.Add(new Country("Suriname", "Suriname", "SR", -60, 2.1, -53.983333, 6));
                    allcbbs.Add(new Country("Swaziland", "Swasiland", "SZ", 30.783333, -27.316667, 32.133333, -25.783333));
                    allcbbs.Add(new Country("Sweden", "Schweden", "SE", 10.958333, 46.758333, 25, 69.033333));
                    allcbbs.Add(new Country("Switzerland", "Schweiz", "CH", 6, 45.366667, 10.5, 49.866667));
                    allcbbs.Add(new Country("Syria", "Syrien", "SY", 35.6, 32, 42.337778, 37.280278));
                    allcbbs.Add(new Country("Taiwan", "Taiwan", "TW", 118.115255566105, 21.733333, 122.107778, 26.389444));
                    allcbbs.Add(new Country("Tajikistan", "Tadschikistan", "TJ", 67.416667, 36.716667, 75, 40.9));
                    allcbbs.Add(new Country("Tanzania", "Tansania", "TZ", 29.583333, -11.7, 40.433333, 0.833333));
                    allcbbs.Add(new Country("Thailand", "Thailand", "TH", 97.366667, 5.616667, 105.766667, 20.442778));
                    allcbbs.Add(new Country("Togo", "Togo", "TG", -4, 6.131944, 1.816667, 11.103889));
                    allcbbs.Add(new Country("Tonga", "Tonga", "TO", -176.2, -22.333333, -150, -15.566667));
                    allcbbs.Add(new Country("Trinid and Tobago", "Trinidad und Tobago", "TT", -74, 10.033333, -60.5, 20));
                    allcbbs.Add(new Country("Tunisia", "Tunesien", "TN", 7, 26, 13, 37.566667));
                    allcbbs.Add(new Country("Turkey", "Türkei", "TR", 25, 35.819444, 44.8, 42.1));
                    allcbbs.Add(new Country("Turkmenistan", "Turkmenistan", "TM", 52.5, 35.216667, 66.65, 42.566667));
                    allcbbs.Add(new Country("Tuvalu", "Tuvalu", "TV", 176.116667, -10.75, 179.883333, -5.65));
                    allcbbs.Add(new Country("UK", "Großbritannien", "GB", -13.65, 49.866667, 2.866667, 61.5));
                    allcbbs.Add(new Country("USA", "USA", "US", -179, 20, -40, 72));
                    allcbbs.Add(new Country("Uganda", "Uganda", "UG", 29.583333, -1.433333, 34.95, 4.166667));
                    allcbbs.Add(new Country("Ukraine", "Ukraine", "UA", 20.933333, 37.8, 68.85, 63.4));
                    allcbbs.Add(new Country("United Arab Emirates", "Vereinigte Arabische Emirate", "AE", 45, 22.166667, 58, 26.133333));
                    allcbbs.Add(new Country("Uruguay", "Uruguay", "UY", -58.5, -35.033333, -53.266667, -30.183333));
                    allcbbs.Add(new Country("Uzbekistan", "Usbekistan", "UZ", 56.083333, 35.266667, 80.383333, 48.583333));
                    allcbbs.Add(new Country("Vanuatu", "Vanuatu", "VU", 166.016667, -20.25, 170.216667, -13.066667));
                    allcbbs.Add(new Country("Venezuela", "Venezuela", "VE", -73.16, 0.766667, -59.966667, 15.7));
                    allcbbs.Add(new Country("Vietnam", "Vietnam", "VN", 102.216667, 8.383333, 109.466667, 23.666667));
                    allcbbs.Add(new Country("Western Sahara", "Western Sahara", "EH", -17.110556, 20.8, -8.666667, 27.666667));
                    allcbbs.Add(new Country("Yemen", "Jemen", "YE", 41.833333, 12.1, 54.533333, 27.695278));
                    allcbbs.Add(new Country("Zambia", "Sambia", "ZM", 22, -18.05, 39.283333, 5));
                    allcbbs.Add(new Country("Zimbabwe", "Simbabwe", "ZW", 25.333333, -22.316667, 33.05, -15.6));
                }

                // Returns the shared list instance itself, so every read sees the same table.
                return allcbbs;
            }
        }
        /// <summary>
        /// One row of the lookup table: names in two languages, an ISO code and a bounding box. The
        /// properties have only getters and are fixed at construction.
        /// </summary>
        public class Country
        {
            /// <summary>
            /// Stored as given. The table passes uppercase two-letter codes, unlike the lowercase
            /// codes in the continent lists, so any comparison between the two needs case handling.
            /// </summary>
            public string Iso { get; }
            /// <summary>
            /// Searched first by FindName for each record.
            /// </summary>
            public string EnglishName { get; }
            /// <summary>
            /// Searched after EnglishName by FindName for each record.
            /// </summary>
            public string GermanName { get; }
            /// <summary>
            /// Built once in the constructor from the four edge values passed in.
            /// </summary>
            public LocationArea BoundingBox { get; }

            /// <summary>
            /// Edges arrive as west, south, east, north, which is a different order from the one
            /// LocationArea receives them in below.
            /// </summary>
            public Country(string name_en, string name_de, string iso, double west, double south, double east, double north)
            {
                Iso = iso;
                EnglishName = name_en;
                GermanName = name_de;
                // Reorders the edges to north, west, south, east for LocationArea. For Germany
                // (5.9, 47.266667, 15.033333, 55.05) this becomes LocationArea(55.05, 5.9,
                // 47.266667, 15.033333). All four are doubles, so a wrong order would compile and
                // silently produce a different box.
                BoundingBox = new LocationArea(north, west, south, east);
            }
        }
        /// <summary>
        /// Returns the first Country whose English or German name passes ContainsCaseInvariant
        /// against the given text. It returns null when none does, since List.Find yields the
        /// type's default when nothing matches.
        /// </summary>
        public static Country FindName(string name)
        {
            // Within each record, English is tested before German, but records are walked in table
            // order. An earlier record that matches only in German therefore beats a later record
            // that matches in English.
            return AllCountries.Find(c => (c.EnglishName.ContainsCaseInvariant(name) || c.GermanName.ContainsCaseInvariant(name)));
        }
        /// <summary>
        /// Returns every Country whose bounding box reports the point as inside, using IsPointIn
        /// with a second argument of 0. The result is a new list that is empty when nothing matches
        /// and is in the same order as the table.
        /// </summary>
        public static List<Country> FindPoint(Coordinate point)
        {
            // Boxes overlap, so one point can yield several records. Germany spans 5.9 to
            // 15.033333 in longitude and 47.266667 to 55.05 in latitude, Austria spans 9 to 19 and
            // 46.377222 to 49.016667, and both boxes include longitude 12, latitude 48. ToList
            // runs the query once, so callers get a fixed list rather than a sequence that is
            // re-evaluated on each enumeration.
            return AllCountries.Where(c => (c.BoundingBox.IsPointIn(point, 0d))).ToList();
        }
    }
}
