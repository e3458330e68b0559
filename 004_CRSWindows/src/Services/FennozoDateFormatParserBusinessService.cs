/*
 * Turns a hyphen-joined date string (two-digit day, three-letter month, four-digit year, two-digit
 * suffix) into a DateTime. It returns DateTime.MinValue when the text does not match that shape or
 * is not a real date. Execute only logs and calls parse. parse splits the text into a
 * FennozoDatabaseVersion and then converts it, but only if the pattern check passes. The
 * conversion maps the month letters to a number and parses day, month and year with the invariant
 * culture; the suffix is kept in Version but plays no part in the date.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Models.Exceptions;
using Microsoft.Extensions.Logging;

namespace com.fennozo.CRS.Windows.Services
{
    public class FennozoDateFormatParserBusinessService : BusinessService, IFennozoDateFormatParserBusinessService
    {
        public FennozoDateFormatParserBusinessService(ILogger<FennozoDateFormatParserBusinessService> logger) : base(logger)
        { }

        public DateTime Execute(string date)
        {
            ALogger.LogTrace("Execute FennozoDateFormatParserBusinessService::Execute");
            ALogger.LogInformation("Parse Fennozo date format to DateTime");
            return this.parse(date);
        }

        private DateTime parse(string date)
        {
            ALogger.LogTrace("Execute FennozoDateFormatParserBusinessService::parse");
            ALogger.LogInformation("Parse Fennozo date");
            // DateTime.MinValue is the "no date" result whenever the pattern check fails.
            DateTime parsedDatabaseDate = DateTime.MinValue;

            // The split runs before and regardless of the pattern check; a null date skips
            // splitting but then reaches Regex.IsMatch, which throws ArgumentNullException.
            FennozoDatabaseVersion fennozoDbVersion = this.createFennozoDbVersion(date);
            // Worked case: "05-Mar-2021-02" splits into day 5, month "Mar", year 2021, version
            // "02", matches the pattern, and comes back as 5 March 2021.
            if (this.isDateInFennozoFormat(date))
            {
                parsedDatabaseDate = this.parseFennozoDbVersion(fennozoDbVersion);
            }
            return parsedDatabaseDate;
        }

        private bool isDateInFennozoFormat(string date)
        {
            this.ALogger.LogTrace("Execute FennozoDateFormatParserBusinessService::isDateInFennozoFormat");
            this.ALogger.LogInformation("Check if it is a Fennozo date format");

            this.ALogger.LogInformation("Date to check: " + date);
            // The pattern has no anchors, so it succeeds if the shape appears anywhere inside the
            // string, not only when it is the whole string.
            bool result = Regex.IsMatch(date, @"[0-9]{2}[-]{1}[a-zA-Z]{3}[-]{1}[0-9]{4}[-]{1}[0-9]{2}");
            this.ALogger.LogInformation($"Date is in Fennozo date format: {result}");
            return result;
        }

        private FennozoDatabaseVersion createFennozoDbVersion(string date)
        {
            this.ALogger.LogTrace("Execute FennozoDateFormatParserBusinessService::createFennozoDbVersion");
            this.ALogger.LogInformation("Split Fennozo date");
            // These defaults survive for null or empty text and for text that does not split into
            // exactly four parts: day 1, "jan", year 9999, version "01".
            string[] dateParts = new string[] { };
            string mon = "jan";
            string ver = "01";
            int day = 1;
            int year = 9999;

            if (!string.IsNullOrEmpty(date))
            {
                try
                {
                    // Convert.ToInt32 throws on a non-numeric or out-of-range day or year, and the
                    // catch only logs, so fields set before the failure keep their new values,
                    // e.g. "05-Mar-x-02" keeps day 5 and "Mar" while year stays 9999.
                    dateParts = date.Split('-');
                    if (dateParts.Length == 4)
                    {
                        day = Convert.ToInt32(dateParts[0]);
                        mon = dateParts[1];
                        year = Convert.ToInt32(dateParts[2]);
                        ver = dateParts[3];
                    }
                }
                catch (Exception)
                {
                    this.ALogger.LogWarning("Unable to split " + date);
                }
            }

            return new FennozoDatabaseVersion { Day = day, Month = mon, Year = year, Version = ver };
        }

        private DateTime parseFennozoDbVersion(FennozoDatabaseVersion fennozoDatabaseVersion)
        {
            this.ALogger.LogTrace("Execute FennozoDateFormatParserBusinessService::parseFennozoDbVersion");
            this.ALogger.LogInformation("Split Fennozo date");
            // A null record throws a CRSException with code 49502 together with an
            // ArgumentNullException.
            if (fennozoDatabaseVersion == null) { throw CRSException.Create((int)Errors.PARSEFENNOZODBVERSION_FENNOZODATABASEVERSION_NULL_ARG, new ArgumentNullException(nameof(fennozoDatabaseVersion))); }
            DateTime parsedDatabaseDate = DateTime.MinValue;

            if (fennozoDatabaseVersion != null)
            {
                // An unknown month abbreviation throws a CRSException here rather than yielding
                // MinValue, e.g. "05-Abc-2021-02" passes the pattern but fails on "abc".
                int fennozoMonth = this.fennozoMonthToRealMonth(fennozoDatabaseVersion.Month);
                // The year is padded to four digits to fit "yyyy" (21 becomes "0021"); an
                // impossible date such as 31-2-2021 fails TryParseExact and falls back to
                // MinValue.
                if (!DateTime.TryParseExact($"{fennozoDatabaseVersion.Day}-{fennozoMonth}-{fennozoDatabaseVersion.Year:D4}", "d-M-yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out parsedDatabaseDate))
                {
                    parsedDatabaseDate = DateTime.MinValue;
                }
            }
            this.ALogger.LogInformation($"Parsed date result: {parsedDatabaseDate:dd-MM-yyyy}");
            return parsedDatabaseDate;
        }

        private int fennozoMonthToRealMonth(string month)
        {
            this.ALogger.LogTrace("Execute FennozoDateFormatParserBusinessService::fennozoMonthToRealMonth");
            this.ALogger.LogInformation("Convert Fennozo month to real month");
            this.ALogger.LogInformation("Fennozo month: " + month);
            int realMonth;
            // Trimming and lower-casing let " MAR", "Mar" and "mar" all map to 3; anything else
            // reaches the default branch.
            switch (month.Trim().ToLower())
            {
                case "jan":
                    realMonth = 1;
                    break;

                case "feb":
                    realMonth = 2;
                    break;

                case "mar":
                    realMonth = 3;
                    break;

                case "apr":
                    realMonth = 4;
                    break;

                case "may":
                    realMonth = 5;
                    break;

                case "jun":
                    realMonth = 6;
                    break;

                case "jul":
                    realMonth = 7;
                    break;

                case "aug":
                    realMonth = 8;
                    break;

                case "sep":
                    realMonth = 9;
                    break;

                case "oct":
                    realMonth = 10;
                    break;

                case "nov":
                    realMonth = 11;
                    break;

                case "dec":
                    realMonth = 12;
                    break;

                default:
                    throw CRSException.Create((int)Errors.FENNOZOMONTHTOREALMONTH_INVALID_MONTH);
            }
            this.ALogger.LogInformation($"Real month: {realMonth}");
            return realMonth;
        }

        /// <summary>
        /// Codes are numbered from 49501; the second member takes 49502.
        /// </summary>
        private enum Errors
        {
            FENNOZOMONTHTOREALMONTH_INVALID_MONTH = 49501,
            PARSEFENNOZODBVERSION_FENNOZODATABASEVERSION_NULL_ARG
        }
    }
}
