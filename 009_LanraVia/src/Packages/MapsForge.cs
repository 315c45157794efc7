/*
 * Turns the XML map-download list from one server into the app's generic QuadeRel.FileList. The
 * static Server entry pairs the list's URL with OpenAndroMapsDeserialise as its DeserialiseFunc.
 * That method reads the XML into the nested FileList and download classes and converts each
 * download into a QuadeRel.File with categories. It then puts one fixed render-theme entry at the
 * front of the list and appends the localized donation note to the list info.
 */
using static LanraVia.Packages.QuadeRel;
using LanraVia.Files;
using LanraVia.Localization;
using System;
using System.Collections.Generic;

namespace LanraVia.Packages
{
    public class MapsForge
    {
     /// <summary>
     /// This is a computed property, so the language is chosen each time a list is deserialised
     /// rather than once at start-up.
     /// </summary>
     private static string DonateText => HelperX.IsGerman ?
     "Das OpenAndroMaps-Projekt ist nicht kommerziell und finanziert sich rein über Spenden. Alle Karten sind kostenlos und werden regelmäßig aktualisiert. Wir freuen uns sehr, Wenn Sie unsere Arbeit unterstüzen möchten. Besuchen Sie dazu bitte unsere Webseite und klicken Sie den DONATE-Button. Vielen Dank." : 
     "The OpenAndroMaps-project is non-commercial and is financed by donations only. All maps are for free and updated on a regulary basis. If you would like to support our work, please visit our website and click the DONATE-button. Thank you very much.";

        public static Server OpenAndroMapsServer = new Server() { Name = "OpenAndroMaps Map-Downloads", Type= Server.Types.Normal, Url = "https://www.openandromaps.org/wp-content/library/oam_maps_download_list.xml", DeserialiseFunc = OpenAndroMapsDeserialise };

        /// <summary>
        /// These classes give the shape the XML is read into, so property names such as the
        /// lowercase downloads and coverage are kept as they are.
        /// </summary>
        public class FileList
        {
            public string Name { get; set; }
            public string Info { get; set; }
            public List<download> downloads { get; set; }
        }

        public class download
        {
            public string MapName { get; set; }
            public string MapMainCat { get; set; }
            public string MapSubCat { get; set; }
            public DateTime MapDate { get; set; }
            public int SizeMB { get; set; }
            public string coverage { get; set; }
            public string MapLink { get; set; }
            public string NotesCoverage { get; set; }
            public string NotesMiscV4 { get; set; }
        }

        /// <summary>
        /// The exception comes from the XML deserialiser and is passed straight out; this method
        /// adds no handling of its own.
        /// </summary>
        static QuadeRel.FileList OpenAndroMapsDeserialise(string xml, out Exception ex)
        {
            var ll = HelperX.DeserialiseXmlString<FileList>(xml, out ex);
            // The list info and the donation note are joined by a newline, so the note always
            // follows the server's own text.
            var list = new QuadeRel.FileList()
            {
                Name = ll.Name,
                Info = ll.Info + "\n" + DonateText,
                Files = new List<QuadeRel.File>(),
                OriginalUrl = "https://www.OpenAndroMaps.org"
            };

            foreach (var d in ll.downloads)
            {
                // Info joins the two note fields with a space. Every map is tagged Map and OSM
                // first, then with its main and sub category after ToProperCase(true).
                var f = new QuadeRel.File()
                {
                    Name = d.MapName,
                    Info = d.NotesCoverage + " " + d.NotesMiscV4,
                    SizeMB = d.SizeMB,
                    Thumbnail = d.coverage,
                    Url = d.MapLink,
                    Date = d.MapDate,
                    Categories = new List<string>() { "Map", "OSM", d.MapMainCat.ToProperCase(true), d.MapSubCat.ToProperCase(true) }
                };
                list.Files.Add(f);
            }
            // The render theme is inserted after the loop, so it sits at index 0 ahead of every
            // map.
            list.Files.Insert(0, AndromapsRendertheme());
            return list;
        }


        /// <summary>
        /// This is a fixed entry that no server data changes. Its category is the localized
        /// render-theme text, so it groups apart from the maps.
        /// </summary>
        private static QuadeRel.File AndromapsRendertheme()
        {
            return new QuadeRel.File()
            {
                Name = "Rendertheme Elevate2",
                Info = "Rendertheme https://www.openandromaps.org/kartenlegende/elevation-hike-theme#toggle-id-1",
                Url = "https://www.openandromaps.org/wp-content/users/jdoe/legacy/Elevate2.zip",
                Categories = new List<string>() { AppResources.TextRendertheme },
                SizeMB = 0.5f,
                Date = new DateTime(2018, 10, 8)
            };
        }
    }
}
