/*
 * Maps each culture name to a single name. SetName and the indexer setter add an entry or
 * overwrite it, and GetName and the indexer getter read it back, so callers check ContainsCulture
 * first, as AddressFormatter does.
 */
namespace Support
{
    using System.Collections.Generic;
    
    
    /// <summary>
    /// Stores localized names by culture name.
    /// </summary>
    internal class LocalizedNames
    {
        
        private System.Collections.Generic.Dictionary<string, string> names;
        
        public LocalizedNames()
        {
            this.names = new System.Collections.Generic.Dictionary<string, string>();
        }
        
        public void SetName(string cultureName, string name)
        {
            // Setting a culture again replaces its earlier name instead of adding a second one.
            this.names[cultureName] = name;
        }
        
        public bool ContainsCulture(string cultureName)
        {
            return this.names.ContainsKey(cultureName);
        }
        
        public string GetName(string cultureName)
        {
            // A culture that was never set throws KeyNotFoundException, and a null cultureName
            // throws ArgumentNullException from the dictionary.
            return this.names[cultureName];
        }
        
        
        public string this[string cultureName]
        {
            get
            {
                return this.names[cultureName];
            }
            set
            {
                this.names[cultureName] = value;
            }
        }
    }
}
