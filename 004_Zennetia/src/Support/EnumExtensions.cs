/*
 * Reflection helpers for listing and parsing enum values. SystemEnumHelper fixes the constraint
 * type to Enum, so TEnum must be an enum type, and the base class exposes both methods statically.
 */
using System;

namespace Support
{
    internal abstract class EnumHelper<T> where T : class
    {
        protected EnumHelper()
        {
        }

        /// <summary>
        /// Returns the values of the enum in an enumerable form.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<TEnum> GetAllValues<TEnum>() where TEnum : T
        {
            System.Collections.Generic.List<TEnum> enumValues = new System.Collections.Generic.List<TEnum>();
            Type enumType = typeof(TEnum);
            // GetValue ignores this instance for static fields. Each public static field of an
            // enum is one of its names, so a value with aliases appears once per name.
            Object val = Activator.CreateInstance(typeof(TEnum));
            System.Reflection.FieldInfo[] fields =
                enumType.GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public);
            foreach(System.Reflection.FieldInfo field in fields)
            {
                enumValues.Add((TEnum)field.GetValue(val));
            }

            return enumValues;
        }

        /// <summary>
        /// Parses an enum.
        /// </summary>
        /// <typeparam name="TEnum">TEnum.</typeparam>
        /// <param name="value">string.</param>
        /// <param name="result">TEnum.</param>
        /// <returns>bool.</returns>
        public static bool TryParse<TEnum>(String value, out TEnum result) where TEnum : T
        {
            Boolean success = false;
            try
            {
                // Name matching ignores case. Any exception, such as from a null, empty or unknown
                // string, yields default and false.
                result = (TEnum)Enum.Parse(typeof(TEnum), value, true);
                success = true;
            }
            catch
            {
                result = default(TEnum);
            }

            return success;
        }
    }

    /// <summary>
    /// Enum Extensions for regular enums.
    /// </summary>
    internal class SystemEnumHelper : EnumHelper<Enum>
    {
        /// <summary>
        /// The private constructor keeps the helper from being instantiated.
        /// </summary>
        private SystemEnumHelper()
        {
        }
    }
}
