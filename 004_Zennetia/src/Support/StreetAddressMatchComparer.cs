/*
 * Orders street address matches so that higher confidence scores come first. Ties are then broken
 * by ascending name, prefix, city, postcode and house number, and lastly by larger address
 * MinNumber first.
 */
namespace Support
{
    internal class StreetAddressMatchComparer : System.Collections.Generic.IComparer<Zennetia.SyraLor.Internal.StreetAddressMatch> {
        public StreetAddressMatchComparer() {
        }

        public int Compare(Zennetia.SyraLor.Internal.StreetAddressMatch x1, Zennetia.SyraLor.Internal.StreetAddressMatch y1) {
            if(y1.confidence != x1.confidence)
                return y1.confidence.TotalScore - x1.confidence.TotalScore;
            if(y1.name != x1.name)
                return x1.name.CompareTo(y1.name);
            if(y1.prefix != x1.prefix)
            {
                // A null prefix sorts before any non-null one, and postcode below follows the same
                // rule.
                if(x1.prefix == null)
                    return -1;
                if(y1.prefix == null)
                    return 1;
                return x1.prefix.CompareTo(y1.prefix);
            }
            if(y1.city != x1.city)
                return x1.city.CompareTo(y1.city);
            if(y1.postcode != x1.postcode)
            {
                if(x1.postcode == null)
                    return -1;
                if(y1.postcode == null)
                    return 1;
                return x1.postcode.CompareTo(y1.postcode);
            }
            if(y1.number != x1.number)
                return x1.number - y1.number;
            // The reversed operands make this descending, so MinNumber 20 sorts ahead of 10.
            return y1.addr.MinNumber - x1.addr.MinNumber;
        }
    }
}
