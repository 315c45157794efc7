using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor.Addresses
{
    /// <summary>
    /// Different ways how to format an address.
    /// </summary>
    [Unobfuscated]
    internal enum AddressFormatType
    {
        /// <summary>
        /// Only includes NameAndNumber, StreetName and StreetSuffix.
        /// This format can apply to some <code>LocationType</code>s that are neither space nor city related.
        /// example: 23 mcentry ln
        /// </summary>
        ShortLine = 0,
        /// <summary>
        /// Includes ShortLine components and also City.  
        /// This format doesn't apply to some <code>LocationType</code>s of <code>SpacialLocationType.LocationSpace</code> type,
        /// or used when it's certain that the returned address pertains to a certain city, rather than having the exclusive format.
        /// example: 23 mcentry ln, in shibuya
        /// </summary>
        ShortLineWithCity,
        /// <summary>
        /// Includes ShortLine as well City, State and PrePost.  
        /// example: 23 mcentry ln, in shibuya, Tokyo
        /// </summary>
        LongLine,
        /// <summary>
        /// Includes LongLine components and also Country.
        /// This is used when a caller needs to explicitly disambiguate between two cities from different countries
        /// example: 23 mcentry ln, in shibuya, Tokyo, Japan
        /// </summary>
        LongLineWithCountry,
        /// <summary>
        /// Includes ShortLine as well as City, State and PrePost.  
        /// items in the enumerable each correspond containes an address component or is a 
        /// combination of complimentary components e.g.
        /// City/State/PiceCode are comined into a single entity
        /// example: 
        /// mcentry ln
        /// in shibuya
        /// Tokyo
        /// </summary>
        Lines,
        /// <summary>
        /// Includes everything in Lines and also the name of the country where the address is located.
        /// items in the enumerable each correspond containes an address component or is a 
        /// combination of complimentary components e.g.
        /// City/State/PiceCode are comined into a single entity
        /// example: 
        /// mcentry ln
        /// in shibuya
        /// Tokyo
        /// Japan
        /// </summary>
        LinesWithCountry
    }
}
