using System;
using System.Xml;
using System.Collections.Generic;
using System.IO;
using Zennetia.SyraLor.Exceptions;
using System.Resources;
using System.Globalization;

namespace Zennetia.SyraLor.Internationalization
{
    /// <summary>
    /// Used to store and retrieve localized text, using xml. Retrieved using a key.  This is the directory version (where are language files are stored in seperate directories)
    /// </summary>
    public class DirectoryMessagesBundle : MessagesBundle
    {        
        /// <summary>
        /// Path of the culture folder the bundle was loaded from, as chosen by GetMostValidCulture;
        /// never null once the constructor returns.
        /// </summary>
        private string _directory;

        /// <summary>
        /// Load an application message bundle.    
        /// </summary>
        /// <param name="rootPath">Start point to look for the bundle</param>
        /// <param name="bundleFilename">The file name of this bundle</param>
        /// <param name="culture">The culture that we are loading</param>
        public DirectoryMessagesBundle(string rootPath, string bundleFilename, CultureInfo culture, bool debugMode) : this (rootPath, bundleFilename, culture.Name, debugMode)
        {
        }

        /// <summary>
        /// Load an application message bundle.    
        /// </summary>
        /// <param name="rootPath">Start point to look for the bundle</param>
        /// <param name="bundleFilename">The file name of this bundle</param>
        /// <param name="cultureId">The culture that we are loading</param>
        public DirectoryMessagesBundle(string rootPath, string bundleFilename, string cultureId, bool debugMode)
        {
        	// Set before the folder search, because GetMostValidCulture reads throwOnError to
        	// decide whether an unreadable language file aborts or is skipped.
        	throwOnError = debugMode;
        	// Find the most valid culture...
            _directory = GetMostValidCulture(rootPath, bundleFilename, cultureId);
            // Null means no folder holds a culture that matches cultureId or any of its parents,
            // and no folder lists the empty culture.
            if (_directory == null)
            {
                throw new CultureNotAvailableException(string.Format("Culture '{0}' is not available", cultureId));
            }            
            
            // The bundle is read from the chosen folder itself, so the culture folder and the file
            // name together locate the text.
            string actualBundleName = _directory + Path.DirectorySeparatorChar + bundleFilename;
            // Kept so errors and lookups can report which file the text came from.
            this.sourceName = actualBundleName;

            //Read the XML in
            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, external entities and DTDs referenced by the language file are not
            // fetched.
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(actualBundleName);
            Load(xmlDoc);            
        }

        /// <summary>
        /// Get the available cultures from all of the language files.
        /// </summary>
        /// <param name="rootPath">path to search for the language files</param>
        /// <param name="bundleFilename">The name of the langauge files</param>
        /// <returns>Culture name mapped to the description</returns>
        public static Dictionary<string, string> GetAvailableCultures(string rootPath, string bundleFilename)
        {
            // Maps the first Culture entry of each folder's file to that file's Lang/Desc text;
            // empty if rootPath does not exist.
            Dictionary<string, string> availableCultures = new Dictionary<string, string>();

            DirectoryInfo dirInfo = new DirectoryInfo(rootPath);

            if (!dirInfo.Exists)
            {
                return availableCultures;
            }

            DirectoryInfo[] dirs = dirInfo.GetDirectories();

            // Go through the bundle files and find the path and add them to the dictionary
            foreach (DirectoryInfo dir in dirs)
            {
                // Folders without the bundle file are skipped rather than treated as errors.
                if (File.Exists(Path.Combine(dir.FullName, bundleFilename)))
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.XmlResolver = null;
                    xmlDoc.Load(Path.Combine(dir.FullName, bundleFilename));

                    XmlNodeList listOfCultures = xmlDoc.SelectNodes("Lang/Cultures/Culture");

                    // A file that lists no Culture is not offered as an available culture.
                    if (listOfCultures.Count < 1)
                    {
                        continue;
                    }
                    else
                    {
                        // Only the first Culture of a file is used as the key, so two folders
                        // sharing that first entry are a configuration error.
                        if (availableCultures.ContainsKey(listOfCultures[0].InnerText))
                        {
                            throw new MessagesBundleException(string.Format("Culture {0} is defined in more than one folder", listOfCultures[0].InnerText));
                        }
                        // Lang/Desc must exist in any file that lists a culture, or
                        // SelectSingleNode returns null and this throws.
                        availableCultures.Add(listOfCultures[0].InnerText, xmlDoc.SelectSingleNode("Lang/Desc").InnerText);
                    }
                }
            }
            return availableCultures;
        }

        /// <summary>
        /// Gets the default culture from the language files.
        /// </summary>
        /// <param name="rootPath">path to search for the language files</param>
        /// <param name="bundleFilename">The name of the langauge files</param>
        /// <returns>Returns the default culture if available. Returns null if no matching culture is found.</returns>
        public static string GetDefaultCulture(string rootPath, string bundleFilename)
        {
            // Number of trailing segments stripped to reach a match; smaller is closer.
            // int.MaxValue means nothing has matched yet.
            int diff = int.MaxValue;
            string ret = null;
            DirectoryInfo dirInfo = new DirectoryInfo(rootPath);

            if (!dirInfo.Exists)
            {
                return null;
            }

            DirectoryInfo[] dirs = dirInfo.GetDirectories();
            foreach (DirectoryInfo dir in dirs)
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                // As in GetAvailableCultures, folders without the bundle file are skipped.
                if (!File.Exists(dir.FullName + Path.DirectorySeparatorChar + bundleFilename))
                {
                    continue;
                }
                xmlDoc.Load(dir.FullName + Path.DirectorySeparatorChar + bundleFilename);

                XmlNodeList listOfCultures = xmlDoc.SelectNodes("Lang/Cultures/Culture");
                foreach (XmlNode node in listOfCultures)
                {
                    // Matches against the thread's current culture rather than a supplied one.
                    string currentCultureWork = CultureInfo.CurrentCulture.Name;
                    // Each pass drops the last "-" segment, then tries the empty name, then stops.
                    // For "fr-CA" the names tried are "fr-CA" (i = 0), "fr" (i = 1), "" (i = 2).
                    for (int i = 0; true; i++)
                    {
                        if (node.InnerText.Equals(currentCultureWork))
                        {
                            // Strict less-than, so on a tie the folder found first keeps the
                            // result.
                            if (i < diff)
                            {
                                diff = i;
                                // Returns the file's first listed Culture, not necessarily the
                                // entry that matched.
                                ret = listOfCultures[0].InnerText;
                            }
                            break;
                        }

                        if (currentCultureWork.LastIndexOf("-") != -1)
                        {
                            currentCultureWork = currentCultureWork.Substring(0, currentCultureWork.LastIndexOf("-"));
                        }
                        else if (currentCultureWork.Length > 0)
                        {
                            currentCultureWork = "";
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }
            return ret;
        }

        public string Directory
        {
            get { return _directory; }
        }

        /// <summary>
        ///  Get the most valid culture out of all the language files found at the specified points.
        /// </summary>
        /// <param name="directoryPath">root path to search for the language files</param>
        /// <param name="bundleFilename">filename of the language bundle.</param>
        /// <param name="cultureName">The required culture.</param>
        /// <returns>The path of the culture with the closest match</returns>
        private string GetMostValidCulture(string directoryPath, string bundleFilename, string cultureName)
        {
            // Same closeness rule as GetDefaultCulture: fewest segments removed from cultureName
            // wins, first folder wins a tie.
            int diff = int.MaxValue;
            string ret = null;
            DirectoryInfo dirInfo = new DirectoryInfo(directoryPath);

            if (!dirInfo.Exists)
            {
                // Unlike the static helpers, a missing root is an error here rather than an empty
                // result.
                throw new ArgumentException(string.Format("Path {0} does not exist", directoryPath));
            }

            string[] dirs = System.IO.Directory.GetDirectories(directoryPath);
            foreach (string dir in dirs)
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                string file = dir + Path.DirectorySeparatorChar + bundleFilename;
                try
                {
                    xmlDoc.Load(file);
                }
                catch (Exception e)
                {
                    // In debug mode a broken or missing language file stops loading with the file
                    // path in the message; otherwise that folder is ignored.
                    if (throwOnError)
                    {
                        string msg = string.Format ("While parsing \"{0}\": {1}", file, e.Message);
                        throw new XmlException (msg, e);
                    }
                    continue;
                }

                XmlNodeList listOfCultures = xmlDoc.SelectNodes("Lang/Cultures/Culture");
                foreach (XmlNode node in listOfCultures)
                {
                    string currentCultureWork = cultureName;
                    // For "pt-BR" this tries "pt-BR", then "pt", then "". A file listing an empty
                    // Culture therefore matches any request, at the largest distance.
                    for (int i = 0; true; i++)
                    {
                        if (node.InnerText.Equals(currentCultureWork))
                        {
                            if (i < diff)
                            {
                                diff = i;
                                // Returns the folder path, not the culture name, so the
                                // constructor can build the file path from it.
                                ret = dir;
                            }
                            break;
                        }

                        if (currentCultureWork.LastIndexOf("-") != -1)
                        {
                            currentCultureWork = currentCultureWork.Substring(0, currentCultureWork.LastIndexOf("-"));
                        }
                        else if (currentCultureWork.Length > 0)
                        {
                            currentCultureWork = "";
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }

            // Null when no folder's cultures match, which the constructor turns into
            // CultureNotAvailableException.
            return ret;
        }        
    }
}
