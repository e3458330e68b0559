/*
 * Lets XAML set a font size that FontSizeConverter parses from the attribute text, and returns
 * that double unchanged.
 */
using com.fennozo.CRSGlobals.Constants.Enums;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Markup;

namespace com.fennozo.CRS.Windows.Extension
{
    public class FontSizeExtension : MarkupExtension {

        [TypeConverter( typeof( FontSizeConverter ) ) ]
        public double Size { get; set; }

        public override object ProvideValue( IServiceProvider serviceProvider ) {

            return Size;
        }

    }
}
