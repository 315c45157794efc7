/*
 * Caches reflection attribute lookups for types, properties and other members in three separate
 * tables, each built with the size given to the constructor. Each GetAttributes overload builds a
 * Pair of the member and the requested attribute type as its key. On the first miss it calls
 * GetCustomAttributes and stores the result, and on later calls it returns the stored entry. The
 * type and member overloads skip their table when inherit is false; the property overload always
 * goes through its table.
 */
namespace Support
{
    using System;
    using System.Reflection;
    using Zennetia.SyraLor;

    internal class AttributeCache
    {
        /// <summary>
        /// Stored size, handed unchanged to each of the three LookupTable constructors.
        /// </summary>
        private readonly int capacity;
        private readonly LookupTable<Pair<Type, Type>, object[]> typeAttributes;
        private readonly LookupTable<Pair<PropertyInfo, Type>, object[]> propertyAttributes;
        private readonly LookupTable<Pair<MemberInfo, Type>, object[]> memberAttributes;

        internal AttributeCache(int size)
        {
            capacity = size;
            typeAttributes = new LookupTable<Pair<Type, Type>, object[]>(capacity);
            propertyAttributes = new LookupTable<Pair<PropertyInfo, Type>, object[]>(capacity);
            memberAttributes = new LookupTable<Pair<MemberInfo, Type>, object[]>(capacity);
        }

        /// <summary>
        /// The inherit flag is not part of the key, so only lookups with inherit true are cached;
        /// lookups with inherit false are read directly each time.
        /// </summary>
        internal object[] GetAttributes(Type type, Type attributeType, bool inherit)
        {
            if (!inherit)
            {
                return type.GetCustomAttributes(attributeType, false);
            }
            // The key pairs the type with the attribute type, so asking one type for two attribute
            // types makes two separate entries.
            var key = new Pair<Type, Type>(type, attributeType);
            if (!typeAttributes.ContainsKey(key))
            {
                typeAttributes.Add(
                    key, type.GetCustomAttributes(attributeType,
                        inherit));
            }
            return typeAttributes[key];
        }

        /// <summary>
        /// Here inherit is neither checked nor part of the key, so the first call for a property
        /// and attribute type decides the result for all later calls: calling first with false and
        /// then with true returns the false result both times.
        /// </summary>
        internal object[] GetAttributes(PropertyInfo property, Type attributeType, bool inherit)
        {
            var key = new Pair<PropertyInfo, Type>(property, attributeType);
            if (!propertyAttributes.ContainsKey(key))
            {
                propertyAttributes.Add(
                    key, property.GetCustomAttributes(attributeType,
                        inherit));
            }
            return propertyAttributes[key];
        }

        /// <summary>
        /// A PropertyInfo whose static type is MemberInfo binds to this overload at compile time,
        /// so its result lands in memberAttributes, not propertyAttributes.
        /// </summary>
        internal object[] GetAttributes(MemberInfo member, Type attributeType, bool inherit)
        {
            if (!inherit)
            {
                return member.GetCustomAttributes(attributeType, false);
            }
            var key = new Pair<MemberInfo, Type>(member, attributeType);
            // Check, then add: GetCustomAttributes runs only when the key is missing, and the
            // indexer below reads what was stored.
            if (!memberAttributes.ContainsKey(key))
            {
                memberAttributes.Add(key, member.GetCustomAttributes(attributeType, inherit));
            }
            return memberAttributes[key];
        }
    }
}
