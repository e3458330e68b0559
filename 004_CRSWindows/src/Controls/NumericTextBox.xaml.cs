/*
 * A text box control that accepts only the ASCII digits 0 to 9. Three event handlers filter input:
 * typed text is checked against a regex, pasted data is cancelled unless it is digit-only text,
 * and the space key is swallowed. Errors from the regex check are wrapped in CRSException with
 * codes from the private Errors enum.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using com.fennozo.CRS.Windows.Models.Exceptions;

namespace com.fennozo.CRS.Windows.Controls
{
    /// <summary>
    /// Interaction logic for NumericTextBox.xaml
    /// </summary>
    public partial class NumericTextBox : UserControl
    {
        /// <summary>
        /// These error codes are passed to CRSException.Create when the regex check fails.
        /// </summary>
        private enum Errors : int
        {
            ISTEXTALLOWED_ARGUMENTNULL_EXCEPTION = 46301,
            ISTEXTALLOWED_REGEX_MATCH_TIMEOUT_EXCEPTION = 46302,
        }

        public NumericTextBox()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty NumericTextProperty = DependencyProperty.Register("NumericText", typeof(string), typeof(NumericTextBox));
        public static readonly DependencyProperty NumericStyleProperty = DependencyProperty.Register("NumericStyle", typeof(Style), typeof(NumericTextBox));

        /// <summary>
        /// The pattern matches any run of non-digit characters, and text is allowed only when there
        /// is no match. For example, "123" gives no match and is allowed, "12a" matches "a" and is
        /// rejected, and "" gives no match and is allowed. Non-ASCII digits such as "٣" are
        /// rejected.
        /// </summary>
        private const string _regex_only_numbers = "[^0-9]+";
        /// <summary>
        /// A single static instance serves every control. It is built without a timeout, so
        /// RegexMatchTimeoutException only arises if a process-wide default match timeout is set.
        /// </summary>
        private static readonly Regex _regex = new Regex(_regex_only_numbers);

        public string NumericText
        {
            get
            {
                return (string)GetValue(NumericTextProperty);
            }
            set
            {
                SetValue(NumericTextProperty, value);
            }
        }

        public Style NumericStyle
        {
            get
            {
                return (Style)GetValue(NumericStyleProperty);
            }
            set
            {
                SetValue(NumericStyleProperty, value);
            }
        }

        private void textBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Setting Handled to true stops the typed text from reaching the inner text box.
            e.Handled = !isTextAllowed(e.Text);
        }

        private bool isTextAllowed(string text)
        {
            bool ret = false;

            try
            {
                // IsMatch throws ArgumentNullException for null text, and that exception is
                // rethrown wrapped below.
                ret = !_regex.IsMatch(text);
            }
            catch (ArgumentNullException ane)
            {
                throw CRSException.Create((int)Errors.ISTEXTALLOWED_ARGUMENTNULL_EXCEPTION, ane);
            }
            catch (RegexMatchTimeoutException rmte)
            {
                throw CRSException.Create((int)Errors.ISTEXTALLOWED_REGEX_MATCH_TIMEOUT_EXCEPTION, rmte);
            }

            return ret;
        }

        private void numeric_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            // Data with no string form, such as an image, is always cancelled. If the string data
            // comes back null, isTextAllowed raises the wrapped ArgumentNullException.
            if (e.DataObject.GetDataPresent(typeof(string)))
            {
                if (!isTextAllowed(e.DataObject.GetData(typeof(string)) as string))
                {
                    e.CancelCommand();
                }
            }
            else
            {
                e.CancelCommand();
            }
        }

        private void numeric_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Space is blocked here because a TextBox does not send a space through
            // PreviewTextInput, so the regex check would never see it.
            e.Handled = e.Key == Key.Space;
        }
    }
}
