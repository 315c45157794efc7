/*
 * Reads a TMC traffic location from XML, taking its fields either from attributes on the current
 * element or from its child elements. It turns the location into two TmcCode values: one with the
 * read direction and one with that direction moved to the other side. Configuration switches can
 * flip or invert the direction first, through static flags set once per process.
 */
using System;
using System.Configuration;
using System.Xml;
using Zennetia.SyraLor;
namespace Support {
	class TrafficLocationParser {
		static readonly bool flipTraffic;
		static readonly bool invertTraffic;
		
		static TrafficLocationParser() {
			// Each flag is on when either of its two app-setting keys holds exactly "true"; a
			// missing key or any other text leaves it off.
			flipTraffic = ConfigurationManager.AppSettings["FlipNavteqTraffic"] == "true"
				|| ConfigurationManager.AppSettings["FlipHERETraffic"] == "true";
			invertTraffic = ConfigurationManager.AppSettings["InvertNavteqTraffic"] == "true"
				|| ConfigurationManager.AppSettings["InvertHERETraffic"] == "true";
		}
		public static TmcCode[] ReadLocations(XmlReader reader)
		{
			return ReadLocations(null, reader);
		}
		
		public static TmcCode[] ReadLocations(string code, XmlReader reader)
		{
			var countryCode = String.Empty;
			var tableId = String.Empty;
			var locationId = String.Empty;
			var direction = String.Empty;
			
			var elementName = reader.Name;
			if (reader.GetAttribute("EBU_COUNTRY_CODE") != null)
			{
				countryCode = reader.GetAttribute("EBU_COUNTRY_CODE");
				tableId = reader.GetAttribute("TABLE_ID");
				locationId = reader.GetAttribute("LOCATION_ID");
				direction = reader.GetAttribute("RDS_DIRECTION");
				reader.Skip();
			}
			else while (!(reader.NodeType == XmlNodeType.EndElement && reader.Name == elementName))
			{
				
				// Reads child elements until the end tag that matches the starting element's name.
				// ReadElementContentAsString reads a value and moves past it, while any other node
				// is stepped over with Read.
				if (reader.Name == "EBU_COUNTRY_CODE")
				{
					countryCode = reader.ReadElementContentAsString();
				}
				else if (reader.Name == "TABLE_ID")
				{
					tableId = reader.ReadElementContentAsString();
				}
				else if (reader.Name == "RDS_DIRECTION")
				{
					direction = reader.ReadElementContentAsString();
				}
				else if (reader.Name == "LOCATION_ID")
				{
					locationId = reader.ReadElementContentAsString();
				}
				else {
					reader.Read();
				}
			}
			// A location with no id or no direction yields no codes.
			if (locationId == String.Empty || String.IsNullOrEmpty(direction)) {
				return new TmcCode[0];
			}
			direction = ApplyDirectionFlags(code, direction);
			return new TmcCode[] {
				new TmcCode(String.Empty, countryCode, tableId, direction, locationId),
				new TmcCode(String.Empty, countryCode, tableId, SwapSide(direction), locationId),
			};
		}
			
		public static string FlipSign(string direction)
		{
			switch (direction[0])
			{
				case '+': return "-";
				case '-': return "+";
				case 'P': return "N";
				case 'N': return "P";
				default: return direction;
			}
		}
		
		public static string SwapSide(string direction)
		{
			switch (direction[0])
			{
				case '+': return "P";
				case '-': return "N";
				case 'P': return "+";
				case 'N': return "-";
				default: return direction;
			}
		}
		public static string ApplyDirectionFlags(string code, string direction) {
			if (flipTraffic || invertTraffic) {
				// The character at index 3 of code is the direction the adjusted value must match.
				// For example, with flipping on, "+" becomes "-" and is kept only if code has "-"
				// at that index; otherwise the read direction is returned unchanged.
				var expected = String.IsNullOrEmpty(code) ? null : code.Substring(3, 1);
				var adjusted = direction;
				if (flipTraffic) {
					adjusted = FlipSign(adjusted);
				}
				if (invertTraffic) {
					adjusted = SwapSide(adjusted);
				}
				if (expected == null || expected == adjusted) {
					direction = adjusted;
				}
			}
			return direction;
		}
	}
}
