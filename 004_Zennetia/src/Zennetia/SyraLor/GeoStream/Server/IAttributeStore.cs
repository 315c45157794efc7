using System.Collections.Generic;

namespace Zennetia.SyraLor.GeoStream.Server
{
    /// <summary>
    /// Represents a store of attributes of items.
    /// </summary>
    public interface IAttributeStore
    {
        /// <summary>
        /// Atomically alters an attribute that contains an integer value.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="attributeName">The attribute name.</param>
        /// <param name="delta">The value to increase.</param>
        void IncreaseAttributeValue(string item, string attributeName, int delta);

        /// <summary>
        /// Set the value of an attribute.
        /// <para>We do allow multiple values for the same attribute.</para>
        /// </summary>
        /// <param name="item">The item the attribute is assigned to.</param>
        /// <param name="attribute">The attribute to assign.</param>
        /// <param name="value">The value of the attribute.</param>
        /// <returns>True if the set succeeded. False otherwise.</returns>
        bool SetAttribute(string item, string attribute, string value);

        /// <summary>
        /// Add a new attribute value to the item.
        /// </summary>
        /// <remarks>If the item already has the specified attribute with the specified value then the 
        /// method will only return true and no operation will be actually performed.
        /// </remarks>
        /// <param name="item">The item to append the attribute to.</param>
        /// <param name="attribute">The attribure to add.</param>
        /// <param name="additionalValue">The value of the attribute.</param>
        bool AddAttributeValue(string item, string attribute, string additionalValue);

        /// <summary>
        /// Get the value of an attribute of type string.
        /// </summary>
        /// <param name="item">The item to get the attribute from.</param>
        /// <param name="attribute">The attribute.</param>
        /// <param name="consistentRead">Use consistent read, slower but accurate update information.</param>
        string GetAttributeValue(string item, string attribute, bool consistentRead);


        /// <summary>
        /// Set the values of an item.
        /// </summary>
        /// <param name="item">The item the attributes will be assigned to.</param>
        /// <param name="attributes">Attributes name/value collection.</param>
        /// <returns>True on success. False otherwise.</returns>
        bool SetAttributes(string item, System.Collections.Generic.Dictionary<string, string> attributes);

        /// <summary>
        /// Get the values of an item.
        /// </summary>
        /// <param name="attributeName">Attribute name supports alpha and incremental getting.</param>
        /// <param name="searchOperator">An operator used to match a search string.  Supported Operators: '=','&lt;', '&gt;' and 'contains'.</param>
        /// <param name="searchValue">A string that contains the word that we are comparing.</param>
        /// <param name="consistentRead">Use consistent read, slower but accurate update information.</param>
        IEnumerable<Dictionary<string, string>> FindItems(string attributeName, string searchOperator, string searchValue, bool consistentRead);

        /// <summary>
        /// Deletes a collection of items. 
        /// </summary>
        /// <param name="attributeName">Attribute name supports alpha and incremental getting.</param>
        /// <param name="searchOperator">An operator used to match a search string.  Supported Operators: '=','&lt;', '&gt;' and 'contains'.</param>
        /// <param name="searchValue">A string that contains the word that we are comparing.</param>
        /// <param name="consistentRead">Use consistent read, slower but accurate update information.</param>
        /// <returns>True if the operation has completed successfully without problems. False otherwise.</returns>
        bool DeleteItems(string attributeName, string searchOperator, string searchValue, bool consistentRead);
    }
}
