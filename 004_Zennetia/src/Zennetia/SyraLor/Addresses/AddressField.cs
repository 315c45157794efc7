using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor.Addresses
{
    /// <summary>
    /// Specifies a specific address field.
    /// </summary>
    [Unobfuscated]
    internal enum AddressField
    {
        /// <summary>
        /// The address features a country name.  If this field isn't specified, the address should be outside the United States
        /// </summary>
        Country = 0,
        /// <summary>
        /// The US zip code for the address
        /// </summary>
        PostCode,
        /// <summary>
        /// The encompassing region (province, page #, etc.) 
        /// This is a more general Granularity form then state.
        /// </summary>
        Region,
        /// <summary>
        /// State, only valid for the US
        /// </summary>
        State,
        /// <summary>
        /// County, typically only be valid for the US
        /// </summary>
        County,
        /// <summary>
        /// City/County, there can be only one city per address location
        /// </summary>
        City,
        /// <summary>
        /// Suburb name, a suburb is a defined part of a city
        /// </summary>
        Suburb,
        /// <summary>
        /// Building, Building contains a name or identifier, it is usually integral to a street name building/suite #
        /// </summary>
        Building,
        /// <summary>
        /// This property is used by a building or other street as a second name
        /// </summary>
        Name,
        /// <summary>
        /// i.e. 42 Albert Rd, Melbourne VIC 3000
        /// </summary>
        StreetAddress,
        /// <summary>
        /// The address in full unformatted form
        /// </summary>
        FullAddress,
        /// <summary>
        /// Number is a low and a high number, maybe it consists of odd/even; usually an address has a range of properties
        /// </summary>
        Number,
        /// <summary>
        /// Appartment/Flat or a building unit number
        /// </summary>
        Unit,
        /// <summary>
        /// The location of the address
        /// </summary>
        Location,
        /// <summary>
        /// The number of field types on the address.
        /// </summary>
        FieldCount,
        /// <summary>
        /// Denotes that the field has not been set.
        /// </summary>
        NotSet = 15
    }

}
