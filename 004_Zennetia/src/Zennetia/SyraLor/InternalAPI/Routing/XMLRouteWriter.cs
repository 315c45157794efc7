using System;
using System.IO;
using System.Text;
using System.Xml;
using Location = Zennetia.SyraLor.LatLon;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Navigation;
using Zennetia.SyraLor.Routing;
using Zennetia.SyraLor.Repositories;

namespace Zennetia.SyraLor.InternalAPI.Routing
{
	///<summary>
	/// Sets up and stores all the information returned from a route into the XmlDocument. 
	///</summary>
#pragma warning disable 1591
    [Unobfuscated]
    internal class XMLRouteWriter
    {
        ///<summary>
        /// Initialises a new instance of the XMLRouteWriter class.
        ///</summary>
        public XMLRouteWriter()
        {
        }
        ///<summary>
        /// Adds which other repositories were used to recalculate this route so GDev can switch to the correct repos.
        ///</summary>
        ///<param name="doc">The document.</param>
        ///<param name="dirs">The directions.</param>
        public static void AddDatasetsToXMLDoc(XmlDocument doc, Directions dirs)
        {
            AddDatasetsToXMLDoc(doc, GetUsedCountries(dirs));
        }
        
        
		///<summary>
		/// Adds which other repositories were used to recalculate this route so GDev can switch to the correct repos.
		///</summary>
		///<param name="doc">The document.</param>
		///<param name="route">The route.</param>
		public static void AddDatasetsToXMLDoc(XmlDocument doc, Route route)
        {
            AddDatasetsToXMLDoc(doc, GetUsedCountries(route));
        }
        
        
		private static void AddDatasetsToXMLDoc(XmlDocument doc, Set<Country> countries)
		{
            foreach (Country country in countries)
            {
                // Each country's name is written as one dataset element.
                AddDatasetsToXMLDoc(doc, country.ToString());
            }
		}
		
        ///<summary>
        /// Adds which other repositories and vendors were used to recalculate this route so GDev
        ///     can switch to the correct repos and vendors.
        ///</summary>
        ///<param name="doc">The document.</param>
        ///<param name="datasets">The country datasets.</param>
        public static void AddDatasetsToXMLDoc(XmlDocument doc, params string[] datasets)
        {
            AddStringsToXMLDoc(doc, "dataset", datasets);
        }
        
        ///<summary>
        /// Adds which other repositories and vendors were used to recalculate this route so GDev
        ///     can switch to the correct repos and vendors.
        ///</summary>
        ///<param name="doc">The document.</param>
        ///<param name="vendors">The vendors.</param>
        public static void AddVendorsToXMLDoc(XmlDocument doc, params string[] vendors)
        {
            AddStringsToXMLDoc(doc, "Vendor", vendors);
        }

        private static void AddStringsToXMLDoc(XmlDocument doc, string nodeName, string[] values)
        {
            foreach (string val in values)
            {
                AddStringToXMLDoc(doc, nodeName, val);
            }
        }
        
        private static void AddStringToXMLDoc(XmlDocument doc, string nodeName, string value)
        {
            XmlElement node = doc.CreateElement(nodeName);
            node.InnerText = value;
            // The document must already have a root element, otherwise DocumentElement is null and
            // this throws.
            doc.DocumentElement.AppendChild(node);
        }
        
        ///<summary>
        /// Gets the countries used to recalculate this route.
        ///</summary>
        ///<param name="route">The route.</param>
        ///<returns>The set of countries the route's stops lie in.</returns>
        public static Set<Country> GetUsedCountries(Route route)
        {
            // Set removes duplicates, so several stops in one country give a single entry.
            Set<Country> countriesUsed = new Set<Country>();
            
            for (int i = 0; i < route.StopCount; i++)
            {
                countriesUsed.Add(GeoCoder.ReverseGeoCodeFull(route.GetStop(i).Location).Address.Country);
            }

            // If thee user has specified both start & end overrides we still need to add them
            if (route.Start != null)
                countriesUsed.Add(GeoCoder.ReverseGeoCodeFull(route.Start.Location).Address.Country);
            if (route.End != null)
                countriesUsed.Add(GeoCoder.ReverseGeoCodeFull(route.End.Location).Address.Country);
            
            return countriesUsed;
        }
        
        ///<summary>
        /// Gets the countries used to recalculate these directions.
        ///</summary>
        ///<param name="dir">The direction.</param>
        ///<returns>The set of countries the directions' points lie in.</returns>
        public static Set<Country> GetUsedCountries(Directions dir)
        {
            Set<Country> countriesUsed = new Set<Country>();
            
            // Every path point is reverse geocoded, so the cost grows with the number of points.
            foreach (Location point in dir.Points)
            {
                countriesUsed.Add(GeoCoder.ReverseGeoCodeFull(point).Address.Country);
            }
            
            return countriesUsed;
        }

		///<summary>
        /// Generates the XmlNode for the directions in the specified <see cref="Zennetia.SyraLor.Routing.Directions" /> object.
        ///<para>Stores it into <paramref name="doc" />.</para>
		///</summary>
		///<param name="doc">The doc.</param>
		///<param name="dirs">The directions to store.</param>
		///<param name="unitSystem">Which unit system this information has been returned in.</param>
		///<param name="flags">Flags to indicate which fields to append</param>
		///<param name="optionalInfo">Information that is required but not found in the Directions object, eg  fail messages that were never stored. </param>
		///<returns>An element that contains the directions.</returns>
		[Unobfuscated]
		public static XmlElement AddDirectionsToXMLDoc(XmlDocument doc, Directions dirs, UnitSystem unitSystem, XMLRouteFlags flags, XMLRouteInfo optionalInfo)
		{
		    XmlElement directionsNode = doc.CreateElement("Directions");

            // Add the section we are outputting in
		    XmlElement version = doc.CreateElement("Version");
		    version.InnerText = "2";
		    directionsNode.AppendChild(version);

            // Add the movements, because its the most useful & common section, its first.
            // This improves time to parse a lot. (Otherwise the reader has to skip through all the 
            // redundant points & violation data first)
            if ((flags & XMLRouteFlags.Movements) != 0)
            {
                AddMovementsXML(directionsNode, dirs, unitSystem);
            }

            // Failure messages -- None of the storage methods chage the content of the
            // directions object in the tiniest - no harm to put them on wherever
		    if ((flags & XMLRouteFlags.DirectionsFailureMessage) != 0)
		    {
		        // optionalInfo is a struct, so when the caller did not set a reason the field is
		        // null.
		        AddFailureXML(directionsNode, XMLRouteFlags.DirectionsFailureMessage, optionalInfo.DirectionsFailureReason);
		    }
            
            // The Violations element is omitted entirely when there are none, rather than written
            // empty.
            if ((flags & XMLRouteFlags.Violations) != 0 && dirs.Violations.Length != 0)
            {
                AddViolationsXML(directionsNode, dirs);
            }

            if ((flags & XMLRouteFlags.Points) != 0)
            {
                AddPointsXML(directionsNode, dirs);
            }
		    if ((flags & XMLRouteFlags.PointsFailureMessage) != 0)
		    {
		        AddFailureXML(directionsNode, XMLRouteFlags.PointsFailureMessage, optionalInfo.PointsFailureReason);
		    }
		    
            if ((flags & XMLRouteFlags.Length) != 0)
            {
                AddTimeDistanceXML(directionsNode, dirs);
            }
            
            // The repository string is treated as a bracketed, comma-separated list; brackets are
            // trimmed and it is split on commas, so entries may keep surrounding spaces until
            // trimmed below.
            string[] repos = Repository.CurrentThreadRepository.ToString().Trim(new char[] { '[', ']' }).Split(new char[] { ',' });
            XmlElement repositories = doc.CreateElement("Repositories");
		    Set<Country> usedCountries = GetUsedCountries(dirs);
            foreach (Country country in usedCountries)
            {
                foreach (String repo in repos)
                {
                    // A repository is listed when its name contains the country name, compared
                    // case-insensitively as a substring. A repository matching several used
                    // countries is added once per matching country, so duplicates are possible.
                    if (repo.ToLower().IndexOf(country.ToString().ToLower()) != -1)
                    {
                        XmlElement repository = doc.CreateElement("Repository");
                        repository.InnerText = repo.Trim();
                        repositories.AppendChild(repository);
                    }
                }
            }
            directionsNode.AppendChild(repositories);

            // If the document has no root yet, the directions node becomes the root; otherwise it
            // is appended under the existing root (unless it already is the root), so a document
            // prepared by Route.ToXmlString keeps its own root.
            if (doc.DocumentElement == null)
                doc.AppendChild(directionsNode);
            else if (doc.DocumentElement != directionsNode)
                doc.DocumentElement.AppendChild(directionsNode);
            return directionsNode;
		}
		
		///<summary>
		/// Creates the node for an attribute error
        ///     and appends it to the directions node.
		///</summary>
		///<param name="directionsNode">The node for the directions to be appended to.</param>
		///<param name="nodeType">Type of the node to display.</param>
		///<param name="failMessage">The fail message.</param>
		public static void AddFailureXML(XmlElement directionsNode, XMLRouteFlags nodeType, string failMessage)
        {
            XmlDocument doc = directionsNode.OwnerDocument;
            
            // Any flag other than the two failure flags leaves the name null, and CreateElement
            // then throws.
            string flagName = null;
            if (nodeType == XMLRouteFlags.PointsFailureMessage)
                flagName = "PointsFailueReason";
            else if (nodeType == XMLRouteFlags.DirectionsFailureMessage)
                flagName = "DirectionsFailureReason";
            
            
            XmlElement failNode = doc.CreateElement(flagName);
			// A CDATA section keeps the message text unescaped; a null message yields an empty
			// section.
			XmlCDataSection cdata = doc.CreateCDataSection(failMessage);
			failNode.AppendChild(cdata);
			directionsNode.AppendChild(failNode);
            
            // The directions node is appended again here. Appending a node that already has a
            // parent moves it rather than copying it, so it ends up as the last child of the root
            // (unless it already is the root).
            if (doc.DocumentElement == null)
				doc.AppendChild(directionsNode);
			else if (doc.DocumentElement != directionsNode)
                doc.DocumentElement.AppendChild(directionsNode);
        }

        ///<summary>
        /// Adds the points to the xml.
        ///</summary>
        ///<param name="directionsNode">The directions node.</param>
        ///<param name="dirs">The dirs.</param>
        public static void AddPointsXML(XmlElement directionsNode, Directions dirs)
		{
            AddPointsXML(directionsNode, dirs.Points);
		}
		
		public static void AddPointsXML(XmlElement directionsNode, LatLon[] points)
		{
            XmlDocument doc = directionsNode.OwnerDocument;
            
            XmlElement pointsNode = doc.CreateElement("Points");
            
            foreach (LatLon point in points)
            {
                XmlElement pointElem = doc.CreateElement("Point");
                pointElem.SetAttribute("Location", point.ToStringWithZ());
                pointsNode.AppendChild(pointElem);
            }

            directionsNode.AppendChild(pointsNode);
		}
        
        ///<summary>
        /// Adds the violations to XML.
        ///</summary>
        ///<param name="directionsNode">The directions node.</param>
        ///<param name="dirs">The dirs.</param>
        private static void AddViolationsXML(XmlElement directionsNode, Directions dirs)
        {
            XmlDocument doc = directionsNode.OwnerDocument;
			
			XmlElement violationsNode = doc.CreateElement("Violations");
            
			foreach (ConstraintLinks violation in dirs.Violations)
			{
				XmlElement violationElem = doc.CreateElement("Violation");
				
				XmlElement startElem = doc.CreateElement("Start");
				startElem.InnerText = violation.startLocation.ToStringWithZ();
				violationElem.AppendChild(startElem);

				foreach (ConditionBlock condition in violation.conditions)
				{
                    XmlElement reasonElem = doc.CreateElement("Reason");
                    reasonElem.InnerText = condition.blockType.ToString();
					violationElem.AppendChild(reasonElem);
				}

				violationsNode.AppendChild(violationElem);
			}
            directionsNode.AppendChild(violationsNode);
        }

		///<summary>
		/// Adds the movents to XML.
		///</summary>
		///<param name="directionsNode">The directions node.</param>
		///<param name="dirs">The dirs.</param>
		private static void AddMovementsXML(XmlElement directionsNode, Directions dirs, UnitSystem unitSystem)
		{
            // The unit system attribute is set only once the first Movement is seen, so a
            // Movements element with no movements carries no UnitSystem attribute.
            bool firstMovement = true;
            XmlElement movementsNode = directionsNode.OwnerDocument.CreateElement("Movements");
            // Directions may hold entries other than Movement; only Movement entries are written.
            foreach (Direction item in dirs)
            {
                if (item is Movement)
                {
                    if (firstMovement)
                    {
                        firstMovement = false;
                        movementsNode.SetAttribute("UnitSystem", unitSystem.ToString());
                    }
                    XmlElement movementElem = directionsNode.OwnerDocument.CreateElement("Movement");								
                    LatLon middlePoint = item.Location;
                    LatLon[] points = item.Points;
                    LatLon beginPoint = middlePoint;
                    LatLon endPoint = middlePoint;
                    // With no points, start and end both fall back to the movement's own location,
                    // so all three attributes are equal.
                    if (points.Length > 0)
                    {
                        beginPoint = item.Points[0];
                        endPoint = item.Points[item.Points.Length - 1];
                    }
                    movementElem.SetAttribute("start", beginPoint.ToStringWithZ());									
                    movementElem.SetAttribute("location", middlePoint.ToStringWithZ());									
                    movementElem.SetAttribute("end", endPoint.ToStringWithZ());
                    movementElem.InnerText = item.Instructions;
                    movementsNode.AppendChild(movementElem);
                }
            }

            directionsNode.AppendChild(movementsNode);
		}

        /// <summary>
        /// Adds the time and length data to XML.
        /// </summary>
        /// <param name="directionsNode">The directions node.</param>
        /// <param name="dir">The dir.</param>
        private static void AddTimeDistanceXML(XmlNode directionsNode, Directions dir)
        {
            XmlElement minutesNode = directionsNode.OwnerDocument.CreateElement("Minutes");
            // TotalMinutes is a double and may be fractional, e.g. 90 seconds writes 1.5; the text
            // uses the current culture's number format.
            minutesNode.InnerText = dir.GetTotalTime().TotalMinutes.ToString();

            XmlElement metersNode = directionsNode.OwnerDocument.CreateElement("Meters");
            // Distance is always written in meters, whatever unit system the movements use.
            metersNode.InnerText = dir.GetTotalDistance(DistanceUnit.METERS).ToString();

            XmlElement lengthNode = directionsNode.OwnerDocument.CreateElement("Length");
            lengthNode.AppendChild(minutesNode);
            lengthNode.AppendChild(metersNode);
            directionsNode.AppendChild(lengthNode);
        }
        
        /// <summary>
        /// Dumps the announcements into a file - used for debugging the GDev RouteComparator project
        /// </summary>
        /// <param name="announcements">The announcements.</param>
        /// <param name="fileName">Name of the file.</param>
        [Unobfuscated]
        public static void DumpAnnouncementsToFile(string[] announcements, string fileName)
        {
            // The extension is added only when missing, e.g. "run1" becomes "run1.announcements".
            if (!fileName.EndsWith(".announcements"))
            {
                fileName = String.Format("{0}.announcements", fileName);
            }

            // The file is truncated first so each dump starts empty; later appends use the same
            // UTF-16 encoding.
            File.WriteAllText(fileName, String.Empty, Encoding.Unicode);
            foreach (string announcement in announcements)
            {
                // Each announcement is quoted CSV-style, with inner quotes doubled and a trailing
                // comma, e.g. say "hi" becomes "say ""hi""",.
                File.AppendAllText(fileName, "\"" + announcement.Replace("\"", "\"\"") + "\",\n", Encoding.Unicode);
            }
        }

        /// <summary>
        /// Dumps the route into a file - used for debugging the GDev RouteComparator project
        /// </summary>
        /// <param name="route">The route.</param>
        /// <param name="fileName">Name of the file.</param>
        [Unobfuscated]
        public static void DumpRouteToFile(Route route, string fileName)
        {
            XmlDocument xmlDoc = new XmlDocument(); 
            // The route's own XML goes in first, so the directions are appended under its root.
            route.ToXmlString(xmlDoc);
            Directions dirs = route.GetDirections();

            // Setup output instructions
            XMLRouteFlags routeFlags = XMLRouteFlags.Everything;
            // Empty reasons are supplied because Everything includes both failure flags, and those
            // elements are written even when empty.
            XMLRouteWriter.XMLRouteInfo routeInfo = new XMLRouteWriter.XMLRouteInfo()
            {
                DirectionsFailureReason = String.Empty,
                PointsFailureReason = String.Empty
            };
            

            XMLRouteWriter.AddDirectionsToXMLDoc(xmlDoc, dirs, dirs.UnitsEffectiveValue, routeFlags, routeInfo);


            // The extension is added only when missing, e.g. "run1" becomes "run1.rte".
            if (!fileName.EndsWith(".rte"))
            {
                fileName = String.Format("{0}.rte", fileName);
            }

            XmlTextWriter writer = new XmlTextWriter(fileName, Encoding.UTF8);
            writer.Formatting = Formatting.Indented;
            xmlDoc.Save(writer);
            // The writer is closed only on success; an exception from Save leaves the file handle
            // open until finalisation.
            writer.Close();
        }
        
        /// <summary>
        /// Holds failure texts that the Directions object does not carry, passed in alongside it.
        /// </summary>
        [Unobfuscated]
		public struct XMLRouteInfo
		{
            [Unobfuscated] public string PointsFailureReason;
            [Unobfuscated] public string DirectionsFailureReason;
		}
	}
#pragma warning restore 1591
}
