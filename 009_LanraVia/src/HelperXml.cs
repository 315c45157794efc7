/*
 * Reads attributes of LINQ to XML elements as string, double or int. Missing input becomes an
 * empty string or zero, and exceptions are swallowed. Numbers are parsed with a fixed en-US
 * culture, so the result does not depend on the device's culture.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

using LanraVia.Localization;
using LanraVia.Db;
using LanraVia.Geo;


namespace LanraVia
{
    public class HelperXml
    {

        static CultureInfo ci= new CultureInfo("en-US");
 
        internal static string XeAttribute(XElement xe, string attribute_name)
        {
            string result = "";
            try
            {
                if (xe != null && !string.IsNullOrEmpty(attribute_name))
                {
                    XAttribute at = xe.Attribute(attribute_name);
                    if (at != null)
                    {
                        result = at.Value;
                    }
                }
            }
            catch (Exception)
            {

            }
            return result;
        }
        internal static double XeAttributeDouble(XElement xe, string attribute_name)
        {
            double result = 0;
            try
            {
                // NumberStyles.Any with en-US accepts thousands separators and a '.' decimal
                // point, so "1,234.5" gives 1234.5. A failed parse leaves result at 0, so 0 also
                // stands for missing or unreadable.
                double.TryParse(XeAttribute(xe, attribute_name), System.Globalization.NumberStyles.Any, ci, out result);
            }
            catch (Exception)
            {

            }
            return result;
        }
        internal static int XeAttributeInt(XElement xe, string attribute_name)
        {
            int result = 0;
            try
            {
                // With NumberStyles.Any the integer parse allows a decimal point only when the
                // fraction is zero: "12.0" gives 12, while "12.5" fails and gives 0.
                Int32.TryParse(XeAttribute(xe, attribute_name), System.Globalization.NumberStyles.Any, ci, out result);
            }
            catch (Exception)
            {

            }
            return result;
        }

        public HelperXml()
        {

        }


    }
}
