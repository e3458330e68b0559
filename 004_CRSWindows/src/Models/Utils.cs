/*
 * Collects stateless helpers: a byte-count formatter, a decoder that turns a Base64 string of gzip
 * data into UTF-8 text, and a comparer for fourteen-character date-stamped version strings. The
 * decoder catches its own failures and passes them to LogException. While the logger field is
 * null, the null-conditional calls skip logging without error.
 */
using com.fennozo.CRS.Windows.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO.Compression;

namespace com.fennozo.CRS.Windows.Models
{
	public static class Utils
	{
		/// <summary>
		/// May be null; LogException calls it through ?. so a null logger only means nothing is
		/// written.
		/// </summary>
		private static ICrsLogger _crsLogger;

		public static string ConvertSize(double size)
		{
			string[] unit = { "B", "KB", "MB", "GB", "TB", "PB" };

			double mod = 1024.0;
			int i = 0;
			// Divides by 1024 until the value drops below 1024, counting steps to pick the unit.
			// For example, 1500000 becomes 1464.84 and then 1.4305, giving index 2 and "1.43MB"; a
			// negative size skips the loop and keeps "B".
			while (size >= mod)
			{
				size /= mod;
				i++;
			}

			// Math.Round with two digits rounds midpoints to even, and the concatenation formats
			// the number with the current culture's decimal separator.
			string converted = Math.Round(size, 2) + unit[i];
			return converted;
		}

		public static string DecodeAndDeflate(string vrsResponse)
		{
			string vrsResult = string.Empty;
			try
			{
				// Base64 decoding comes first, then gzip decompression. Bad Base64 raises
				// FormatException and bad gzip data raises InvalidDataException; both land in the
				// catch below.
				using (var memStreamIn = new System.IO.MemoryStream(Convert.FromBase64String(vrsResponse)))
				using (var gStream = new GZipStream(memStreamIn, CompressionMode.Decompress))
				using (var memStreamOut = new System.IO.MemoryStream())
				{
					gStream.CopyTo(memStreamOut);
					var bytes = memStreamOut.ToArray();
					vrsResult = Encoding.UTF8.GetString(bytes);
				}
			}
			catch (Exception ex)
			{
				LogException(ex);
			}

			// Returns an empty string on failure, so callers cannot tell a failed decode from an
			// empty payload.
			return vrsResult;
		}

		public static int CompareCrsDatatbaseVersions(string new_version, string cur_version)
		{
			// Both strings must be exactly 14 characters long. Otherwise the result is -1, the
			// same as "older", so a malformed new version never counts as newer.
			if ((new_version.Length == 14) && (cur_version.Length == 14))
			{
				if(new_version.Equals(cur_version, StringComparison.InvariantCultureIgnoreCase))
				{
					return 0;
				}
				//example: new_version: dd MMM yyyy.ff
				StringBuilder sb = new StringBuilder();
				long new_version_value = 0;
				StringBuilder sb2 = new StringBuilder();
				long current_version_value = 0;
				string month_nr = string.Empty;

				//year
				sb.Append(new_version.Substring(7, 4));
				//month
				month_nr = monthToMonthNr(new_version.Substring(3, 3));
				if(!string.IsNullOrEmpty(month_nr))
				{
					sb.Append(month_nr);
				}
				else
				{
					// An unrecognised month makes the whole comparison -1, whatever the other
					// version holds.
					return -1;
				}
				//day
				sb.Append(new_version.Substring(0, 2));
				//version
				sb.Append(new_version.Substring(12, 2));

				// Packs the version into yyyyMMddff digits so that numeric order matches date
				// order. For example, "05 Mar 2024.02" gives year "2024", month "03", day "05" and
				// suffix "02", which makes 2024030502. Non-digit characters in those slices make
				// Convert.ToInt64 throw FormatException, which is not caught here.
				new_version_value = Convert.ToInt64(sb.ToString());
				//---------------------------
				//year
				sb2.Append(cur_version.Substring(7, 4));
				//month
				month_nr = monthToMonthNr(cur_version.Substring(3, 3));
				if (!string.IsNullOrEmpty(month_nr))
				{
					sb2.Append(month_nr);
				}
				else
				{
					return -1;
				}
				//day
				sb2.Append(cur_version.Substring(0, 2));
				//version
				sb2.Append(cur_version.Substring(12, 2));

				current_version_value = Convert.ToInt64(sb2.ToString());

				//compare
				if (new_version_value > current_version_value)
				{
					return 1;
				}
				else if (new_version_value == current_version_value)
				{
					return 0;
				}
				// Reached only when the new version is numerically lower than the current one.
				return -1;
			}
			return -1;
		}

		private static string monthToMonthNr(string month)
		{
			string returnValue = string.Empty;
            if (!string.IsNullOrEmpty(month) && (month.Length == 3))
            {
                // ToLower uses the current culture. "okt" is accepted as an alternative spelling
                // for October, and any other unrecognised text leaves the empty string, which
                // callers treat as failure.
                switch (month.ToLower())
                {
                    case "jan":
                        returnValue = "01";
                        break;

                    case "feb":
                        returnValue = "02";
                        break;

                    case "mar":
                        returnValue = "03";
                        break;

                    case "apr":
                        returnValue = "04";
                        break;

                    case "may":
                        returnValue = "05";
                        break;

                    case "jun":
                        returnValue = "06";
                        break;

                    case "jul":
                        returnValue = "07";
                        break;

                    case "aug":
                        returnValue = "08";
                        break;

                    case "sep":
                        returnValue = "09";
                        break;

                    case "oct":
                    case "okt":
                        returnValue = "10";
                        break;

                    case "nov":
                        returnValue = "11";
                        break;

                    case "dec":
                        returnValue = "12";
                        break;
                }
            }
            return returnValue;
		}

        private static void LogException(Exception ex)
        {
            if (ex != null)
            {
                // Logs the outer message and the first inner exception's message only; exceptions
                // nested deeper are not written.
                _crsLogger?.Error(ex.Message);
                if (ex.InnerException != null)
                {
                    _crsLogger?.Error(ex.InnerException.Message);
                }
			}
		}
    }
}
