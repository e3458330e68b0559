namespace com.fennozo.CRS.Windows.Services.StringService
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;

    using com.fennozo.CRS.Windows.Models.Exceptions;

    /// <summary>
    /// The string service.
    /// </summary>
    public class StringService : IStringService
    {
        /// <summary>
        /// The matches regex.
        /// </summary>
        /// <param name="text">
        /// The text.
        /// </param>
        /// <param name="pattern">
        /// The pattern.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        /// <exception cref="CRSException">
        /// </exception>
        public bool MatchesRegex(string text, string pattern)
        {
            try
            {
                // With a null text or pattern, IsMatch throws ArgumentNullException. An invalid
                // pattern throws ArgumentException.
                return
                    Regex.IsMatch(text, pattern);
            }
            catch (ArgumentNullException)
            {
                // The null case drops the original exception, while the other two wrap it as the
                // inner exception.
                throw CRSException.Create((int)Errors.MATCHESREGEX_ISMATCH_ARGUMENT_NULL_ERROR);
            }
            catch (ArgumentException error)
            {
                throw CRSException.Create((int)Errors.MATCHESREGEX_ISMATCH_ARGUMENT_ERROR, error);
            }
            catch (RegexMatchTimeoutException error)
            {
                throw CRSException.Create((int)Errors.MATCHESREGEX_ISMATCH_REGEX_MATCH_TIMEOUT_ERROR, error);
            }
        }

        /// <summary>
        /// Check if the text if numeric
        /// </summary>
        /// <param name="text">
        /// The text.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        /// <exception cref="CRSException">
        ///  (Error 46604) - IsTextNumeric(): text is Null.
        /// </exception>
        public bool IsTextNumeric(string text)
        {
            try
            {
                // Enumerable.All throws ArgumentNullException for a null string, which is what the
                // catch below relies on. An empty string returns true. char.IsDigit also accepts
                // non-ASCII Unicode decimal digits.
                return text.All(char.IsDigit);

            }
            catch (ArgumentNullException errorNull)
            {
                throw CRSException.Create((int)Errors.ISTEXTNUMERIC_ARGUMENT_NULL_EXCEPTION, errorNull);
            }
        }

        /// <summary>
        /// Check if the text if numeric without typical CRSException
        /// </summary>
        /// <param name="text">
        /// The text.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public bool IsTextNumericNoError(string text)
        {
            try
            {
                // Every exception becomes false, so null gives false while an empty string still
                // gives true.
                return this.IsTextNumeric(text);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Check if the text if alphanumeric
        /// </summary>
        /// <param name="text">
        /// The text.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        /// <exception cref="CRSException">
        /// (Error 46605) - IsTextAlphaNumeric(): text is Null.
        /// </exception>
        public bool IsTextAlphaNumeric(string text)
        {
            try
            {
                // An empty string returns true. Letters and digits from any script count, not just
                // ASCII.
                return text.All(char.IsLetterOrDigit);

            }
            catch (ArgumentNullException errorNull)
            {
                throw CRSException.Create((int)Errors.ISTEXTALPHANUMERIC_ARGUMENT_NULL_EXCEPTION, errorNull);
            }
        }

        /// <summary>
        /// Check if the text if alphanumeric without typical CRSException
        /// </summary>
        /// <param name="text">
        /// The text.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public bool IsTextAlphaNumericNoError(string text)
        {
            try
            {
                return this.IsTextAlphaNumeric(text);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The split.
        /// </summary>
        /// <param name="intput">
        /// The intput.
        /// </param>
        /// <param name="chunkSize">
        /// The chunk size.
        /// </param>
        /// <returns>
        /// The <see cref="IEnumerable"/>.
        /// </returns>
        public IEnumerable<string> Split(string intput, int chunkSize)
        {
            // The chunk count is Length / chunkSize rounded down, so a trailing partial chunk is
            // dropped. For example, "abcdefg" with size 3 gives "abc" and "def". A chunkSize of 0
            // throws DivideByZeroException, and a null input throws NullReferenceException.
            return Enumerable.Range(0, intput.Length / chunkSize).Select(i => intput.Substring(i * chunkSize, chunkSize));
        }

        /// <summary>
        /// Defines the <see cref="Errors" />
        /// </summary>
        enum Errors
        {
            /// <summary>
            /// Defines the MATCHESREGEX_ISMATCH_ARGUMENT_NULL_ERROR
            /// </summary>
            MATCHESREGEX_ISMATCH_ARGUMENT_NULL_ERROR = 46601,

            /// <summary>
            /// Defines the MATCHESREGEX_ISMATCH_ARGUMENT_ERROR
            /// </summary>
            MATCHESREGEX_ISMATCH_ARGUMENT_ERROR,

            /// <summary>
            /// Defines the MATCHESREGEX_ISMATCH_REGEX_MATCH_TIMEOUT_ERROR
            /// </summary>
            MATCHESREGEX_ISMATCH_REGEX_MATCH_TIMEOUT_ERROR,

            /// <summary>
            /// Defines the ISTEXTNUMERIC_ARGUMENT_NULL_EXCEPTION
            /// </summary>
            ISTEXTNUMERIC_ARGUMENT_NULL_EXCEPTION,

            /// <summary>
            /// Defines the ISTEXTALPHANUMERIC_ARGUMENT_NULL_EXCEPTION
            /// </summary>
            ISTEXTALPHANUMERIC_ARGUMENT_NULL_EXCEPTION,
        }
    }
}
