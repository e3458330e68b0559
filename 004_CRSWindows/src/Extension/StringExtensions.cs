using System.Globalization;
using System.Text;

namespace com.fennozo.CRS.Windows.Extension {

    public static class StringExtensions {

        /// <summary>
        /// Removing accents for the given string
        /// </summary>
        /// <param name="item"></param>
        /// <returns>New string without accents</returns>
        public static string RemoveAccents(this string item) {
            // FormD splits a letter like 'é' into 'e' plus a combining mark, so "Crème" becomes
            // "Creme". Letters with no decomposition, such as 'ø', are kept. A null item throws.
            string normalizedString = item.Normalize( NormalizationForm.FormD );

            StringBuilder stringBuilder = new( normalizedString.Length );

            return BuildNormalizedString( stringBuilder, normalizedString );
        }

        /// <summary>
        /// This method clean-up all the non space marks characters and normalize the string with FormC => ("Canonical decomposition, followed by the replacement of sequences with their primary composites, if possible.")
        /// </summary>
        /// <param name="builder"></param>
        /// <param name="normalizedString"></param>
        /// <returns>Normalized string</returns>
        private static string BuildNormalizedString( StringBuilder builder, string normalizedString ) {

            for( int index = 0; index < normalizedString.Length; ++index ) {
                char c = normalizedString[ index ];

                if( CharUnicodeInfo.GetUnicodeCategory( c ) != UnicodeCategory.NonSpacingMark )
                    builder.Append( c );
            }

            // Recompose the remaining characters so unaccented sequences return to their composed
            // form.
            return builder.ToString().Normalize( NormalizationForm.FormC );
        }
    }
}
