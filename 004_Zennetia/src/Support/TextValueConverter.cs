/*
 * Lets TypeConverter-based code turn strings into JsonDocument values and back. Only string is
 * accepted as source or destination: a JsonDocument is built from the string on the way in, and
 * its ToString is used on the way out.
 */
namespace Support {
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using Zennetia.SyraLor;
    internal class TextValueConverter : TypeConverter {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) {
            return (sourceType == typeof (string));
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) {
            return (destinationType == typeof (string));
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) {
            return new JsonDocument((string) value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) {
            // The cast throws InvalidCastException for anything that isn't a JsonDocument.
            return ((JsonDocument) value).ToString();
        }
    }
}
