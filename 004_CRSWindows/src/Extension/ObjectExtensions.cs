using System.Globalization;

namespace com.fennozo.CRS.Windows.Extension {

    public static class ObjectExtensions {

        /// <summary>
        /// Converts the given value to <typeparamref name="T"/>: an enum from its number or its name, any other type as <see cref="Convert.ChangeType(object, Type, IFormatProvider)"/> does
        /// </summary>
        /// <typeparam name="T">The type to convert to</typeparam>
        /// <param name="value">The value to be converted</param>
        /// <returns>The converted value</returns>
        public static T As<T>( this object value ) {
            Type type = Nullable.GetUnderlyingType( typeof( T ) ) ?? typeof( T );

            if( type.IsEnum )
                return (T)( value is string name ? Enum.Parse( type, name, true ) : Enum.ToObject( type, value ) );

            return (T)Convert.ChangeType( value, type, CultureInfo.InvariantCulture );
        }
    }
}
