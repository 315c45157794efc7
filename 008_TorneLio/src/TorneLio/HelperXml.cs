/*
 * Reads a numeric XML attribute as a double using fixed en-US number formatting, returning 0 when
 * the attribute is missing or does not parse.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace TorneLio
{
    public class HelperXml
    {
        static CultureInfo ci = new CultureInfo("en-US");
        internal static double XeAttributeDouble(XElement xe, string attribute_name)
        {
            double value = 0;
            try
            {
                string s = xe.Attribute(attribute_name).Value;
                // A missing attribute throws here and is swallowed; unparseable text makes
                // TryParse set value to 0.
                double.TryParse(s, System.Globalization.NumberStyles.Any, ci, out value);
            }
            catch (Exception)
            {
            }

            return value;
        }
    }
}
