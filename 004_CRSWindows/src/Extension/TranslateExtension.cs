/*
 * XAML markup extension that translates Text through TranslationService, using the resource
 * culture captured at construction, and can uppercase the result. A missing key yields a readable
 * message instead of an empty string, and lookup failures are wrapped in a CRSException.
 */
using CRS.Fennozo.Resources.Windows;
using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.CRS.Windows.Services;
using System;
using System.Globalization;
using System.Windows.Markup;

namespace com.fennozo.CRS.Windows.Extension {
    [ContentProperty("Text")]
    public class TranslateExtension : MarkupExtension {

        private enum Errors {
            PROVIDEVALUE_RESOURCEKEY_NOT_FOUND = 45801,
            PROVIDEVALUE_GENERAL_EXCEPTION = 45802
        }

        private readonly CultureInfo? ci = null;
        /// <summary>
        /// Used only to name the resource class in the missing-key message.
        /// </summary>
        private string resourceID = typeof(Resource).FullName;

        #region ctor

        public TranslateExtension() {
            ci = Resource.Culture;
        }

        #endregion

        /// <summary>
        /// Text that should be translated using xaml string extension <see cref="Resource.ResourceManager"/>on the defined text (CurrentCulture declared in .App file).
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Set to true if text always should be translated to uppercase.
        /// </summary>
        public bool IsHeader { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider) {
            
            // Blank Text returns an empty string without calling the translation service.
            if ( String.IsNullOrWhiteSpace( Text ) ) {
                return string.Empty;
            }
            
            string text = null;

            try {
                text = TranslationService.GetInstance(ci).GetTranslation(Text);

                // For example, Text "ABC" with no translation gives "Key 'ABC' was not found in
                // resources" followed by the Resource class's full name.
                if (String.IsNullOrWhiteSpace(text)) {
                    text = "Key '" + Text + "' was not found in resources '" + resourceID + "'.";
                }
                if (IsHeader) {
                    // ToUpper uses the current culture, and the missing-key message is uppercased
                    // as well.
                    text = text.ToUpper();
                }
            }

            catch( Exception exc ) {
                throw CRSException.Create( (int)Errors.PROVIDEVALUE_GENERAL_EXCEPTION, exc );
            }

            return text;
        }

    }
}
