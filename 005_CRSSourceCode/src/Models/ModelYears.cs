/*
 * Holds a production start month and year and an optional end month, and derives a UK/Gibraltar
 * identifier string from them. UkIdentifier passes the four values to AddUkLpCodesFromModelYears
 * and substitutes 12 when MonthEnd is null. That method validates the period, then works out codes
 * separately for the start and for the end. Months up to August 2001 take letters from
 * GetUkLpOldStyleCode; later months get two-digit codes computed from the year and month. It then
 * compares the two sides and returns the codes in parentheses, separated by commas, or joined with
 * " - " for a run. The property is recomputed on every read and checks against DateTime.Now, so
 * the same record can give an empty string in one year and a code list in the next.
 */
using System;
using System.Linq;

namespace com.fennozo.CRSData.Local.Models;

/// <summary>
/// A record holding the model years relevant for a Make/Model/BodyStyle combination.
/// </summary>
public sealed record ModelYears
{
    /// <summary>
    /// The month the vehicle returned for the first time after the model year change.
    /// </summary>
    public uint MonthStart { get; init; }

    /// <summary>
    /// The year the vehicle returned for the first time after the model year change.
    /// </summary>
    public uint YearStart { get; init; }

    /// <summary>
    /// The month the last vehicle was built. <c>null</c> if this is the current model.
    /// </summary>
    public uint? MonthEnd { get; init; }

    /// <summary>
    /// The year the last vehicle was built.
    /// </summary>
    public uint YearEnd { get; init; }

    /// <summary>
    /// Returns the manufacturer identifier for the UK/Gibraltar market that corresponds to these model years.
    /// </summary>
    /// <remarks>This calculation only accounts for vehicles sold in the UK/Gibraltar and the corresponding period.</remarks>
    /// <returns>The UK/Gibraltar identifier, or an empty <see cref="String"/>.</returns>
    public string UkIdentifier => AddUkLpCodesFromModelYears(MonthStart, YearStart, MonthEnd ?? 12, YearEnd);

    #region Not exposed

    /// <summary>
    /// Converts the provided years and months of production to the manufacturer identifiers for the UK/Gibraltar market.
    /// </summary>
    /// <remarks>This function is largely a conversion from a VBA script. It only accounts for vehicles sold in the UK/Gibraltar and the corresponding period.</remarks>
    /// <param name="startMonth">The month of the first production.</param>
    /// <param name="startYear">The year of the first production.</param>
    /// <param name="endMonth">The month of the last production.</param>
    /// <param name="endYear">The year of the last production.</param>
    /// <returns>The corresponding UK/Gibraltar identifier, or an empty <see cref="String"/>.</returns>
    private static string AddUkLpCodesFromModelYears(uint? startMonth, uint startYear, uint? endMonth, uint endYear)
    {
        // The start side fills lpFrom (the start code), lpToNextTo (the code after it) and
        // notDefinedAbove (the code after that). The end side fills lpTo (the end code) and
        // notDefinedBelow (the code before it). The comparisons at the end of the method only look
        // at these strings and the two flags.
        string lpFrom = string.Empty;
        string lpToNextTo = string.Empty;
        string lpTo = string.Empty;
        string notDefinedBelow = string.Empty;
        string notDefinedAbove = string.Empty;
        // Each flag is true when its side came from the old-style letter table. A start in the
        // last letter range sets its flag and then clears it again, because the code after that
        // letter is the two-digit "51".
        bool isOldStyleCodeBelow = false;
        bool isOldStyleCodeAbove = false;

        // Rejects months outside 1–12, years before 1980 or after next calendar year, and a start
        // year later than the end year, returning an empty string. A null month matches neither
        // relational pattern and passes, but through UkIdentifier neither month is ever null.
        if ((startMonth is < 1 or > 12) || (endMonth is < 1 or > 12) || startYear < 1980 || startYear > DateTime.Now.Year + 1 || endYear < 1980 || endYear > DateTime.Now.Year + 1 || startYear > endYear)
            return string.Empty;

        // Packs the year and month into one ordered number for the range tests, e.g. 2005 and 3
        // give 200503; the ?? 0 only applies to a null month.
        uint yearMonthStart = (100*startYear + startMonth) ?? 0;
        uint yearMonthEnd = (100*endYear + endMonth) ?? 0;

        // Old style LP code Below - defined by May 2001 in UK HTML
        if (yearMonthStart is >= 198001 and <= 200108)
        {
            // Old-style start: lpFrom is the letter for the start month and lpToNextTo the letter
            // after it, e.g. March 1985 gives "B" and "C".
            GetUkLpOldStyleCode(yearMonthStart, out var lpCode, out var prevLpCode, out var nextLpCode);

            if (lpCode is '\0' && prevLpCode is '\0' && nextLpCode is '\0')
                return string.Empty;

            isOldStyleCodeBelow = true;
            lpFrom = lpCode.ToString();
            // Only the March–August 2001 letter "Y" has no successor in the table. The two-digit
            // "51" and then "02" follow it instead, and the start is handled as new-style in the
            // later comparisons.
            if (nextLpCode == '\0')
            {
                isOldStyleCodeBelow = false;
                lpToNextTo = "51";
                notDefinedAbove = "02";
            }
            else
            {
                lpToNextTo = nextLpCode.ToString();
            }
        }
        else // New style Below
        {
            // New-style start codes come from the year's last two digits. March–August uses them
            // as they are, September–December adds 50, and January–February takes the previous
            // year plus 50. For example, March 2005 gives "05", "55", "06" and January 2002 gives
            // "51", "02", "52". This branch only sees dates after August 2001, so subtracting 2000
            // cannot underflow. The "00" format pads to two digits, and a null month leaves all
            // three strings empty.
            switch (startMonth)
            {
                case >= 3 and <= 8:
                    lpFrom = $"{startYear - 2000u:00}";
                    lpToNextTo = $"{startYear - 2000u + 50u:00}";
                    notDefinedAbove = $"{startYear + 1u - 2000u:00}";
                    break;
                case >= 9 and <= 12:
                    lpFrom = $"{startYear - 2000u + 50u:00}";
                    lpToNextTo = $"{startYear + 1u - 2000u:00}";
                    notDefinedAbove = $"{startYear + 1u - 2000u + 50u:00}";
                    break;
                case >= 1 and <= 2:
                    lpFrom = $"{startYear - 1u - 2000u + 50u:00}";
                    lpToNextTo = $"{startYear - 2000u:00}";
                    notDefinedAbove = $"{startYear - 2000u + 50u:00}";
                    break;
            }
        }

        // Old style LP code Above - defined by May 2001 in UK HTML
        if (yearMonthEnd is >= 198001 and <= 200108)
        {
            // Old-style end: lpTo is the end letter and notDefinedBelow the letter before it, e.g.
            // May 1990 lies in the G range and gives "G" and "F".
            GetUkLpOldStyleCode(yearMonthEnd, out var lpCode, out var prevLpCode, out var nextLpCode);

            if (lpCode is '\0' && prevLpCode is '\0' && nextLpCode is '\0')
                return string.Empty;

            lpTo = lpCode.ToString();
            notDefinedBelow = prevLpCode.ToString();
            isOldStyleCodeAbove = true;
        }
        else // New style Above
        {
            // New-style end codes follow the same month rules as the start. lpTo is the end code
            // and notDefinedBelow the code before it, e.g. October 2006 gives "56" and "06", and
            // May 2003 gives "03" and "52".
            switch (endMonth)
            {
                case >= 3 and <= 8:
                    lpTo = $"{endYear - 2000u:00}";
                    notDefinedBelow = $"{endYear - 1u - 2000u + 50u:00}";
                    break;
                case >= 9 and <= 12:
                    lpTo = $"{endYear - 2000u + 50u:00}";
                    // The code before "51" is the last table letter "Y", not "01", so an end
                    // between September 2001 and February 2002 links back to the old-style range.
                    if (endYear == 2001)
                        notDefinedBelow = "Y";
                    else
                        notDefinedBelow = $"{endYear - 2000u:00}";
                    break;
                case >= 1 and <= 2:
                    lpTo = $"{endYear - 1u - 2000u + 50u:00}";
                    // Same link to "Y" for a January or February 2002 end, whose code is also
                    // "51".
                    if (endYear == 2002)
                        notDefinedBelow = "Y";
                    else
                        notDefinedBelow = $"{endYear - 1u - 2000u:00}";
                    break;
            }
        }

        // Simple cases first
        if (lpFrom == lpTo)
            return "(" + lpFrom + ")";

        // Codes equal on both sides were already returned as a single code. Here the end is the
        // start's successor, or the start is the end's predecessor, so a two-code range is
        // written. For example, a start in May 2001 (Y) and an end in October 2001 ("51") give "(Y
        // - 51)".
        if (lpToNextTo == lpTo || notDefinedBelow == lpFrom)
            return $"({lpFrom} - {lpTo})";

        // Exactly one code lies between start and end, so all three are listed. Two old-style
        // letters are written as a range instead.
        if (lpToNextTo == notDefinedBelow)
        {
            if (isOldStyleCodeBelow && isOldStyleCodeAbove)
                return $"({lpFrom} - {lpTo})";

            return $"({lpFrom},{lpToNextTo},{lpTo})";
        }

        // Difficult cases, some combinations with Old style LP
        if (string.IsNullOrEmpty(notDefinedAbove))
        {
            // Through UkIdentifier, notDefinedAbove is empty only for an old-style start that has
            // a successor letter. Both ends old-style give a letter range, e.g. March 1985 (B) to
            // September 1987 (E) gives "(B - E)". With a new-style end, the range runs from the
            // start letter to the end's predecessor, followed by the end, e.g. May 1998 (R) to May
            // 2003 gives "(R - 52,03)".
            if (isOldStyleCodeBelow)
            {
                if (isOldStyleCodeAbove)
                    return $"({lpFrom} - {lpTo})";

                if (!isOldStyleCodeAbove)
                    return $"({lpFrom} - {notDefinedBelow},{lpTo})";
            }

            return $"({lpFrom},{lpToNextTo} - {notDefinedBelow},{lpTo})";
        }

        // Exactly two codes lie between start and end: the start's successor and the end's
        // predecessor. All four are listed, e.g. March 2005 to October 2006 gives "(05,55,06,56)".
        if (notDefinedAbove == notDefinedBelow)
        {
            if (!isOldStyleCodeBelow || isOldStyleCodeAbove)
                return $"({lpFrom},{lpToNextTo},{notDefinedBelow},{lpTo})";

            return $"({lpFrom} - {notDefinedBelow},{lpTo})";
        }

        // With a wider gap, the middle collapses into a run from the start's successor to the
        // end's predecessor. For example, May 2001 (Y) to May 2003 gives "(Y,51 - 52,03)".
        return isOldStyleCodeBelow && !isOldStyleCodeAbove ? $"({lpFrom} - {notDefinedBelow},{lpTo})" : $"({lpFrom},{lpToNextTo} - {notDefinedBelow},{lpTo})";
    }

    /// <summary>
    /// Converts a provided year and month to the corresponding manufacturer identifiers for the time period before and after the year/month.
    /// </summary>
    /// <param name="yearMonth">The 6-digit <see cref="UInt32"/> consisting of the 4-digit year, and the 2-digit month.</param>
    /// <param name="lpCode">The identifier pertaining to the <paramref name="yearMonth"/>.</param>
    /// <param name="prevLpCode">The identifier neighboring the <paramref name="lpCode"/>.</param>
    /// <param name="nextLpCode">The identifier neighboring the <paramref name="lpCode"/>.</param>
    private static void GetUkLpOldStyleCode(uint? yearMonth, out char lpCode, out char prevLpCode, out char nextLpCode)
    {
        // '\0' in every output tells the caller that no code was found. A null value, a value
        // before January 1980 or one after August 2001 leaves all three unset.
        lpCode = '\0';
        prevLpCode = '\0';
        nextLpCode = '\0';

        if (yearMonth is null)
            return;
        // Nested upper-bound tests act as a binary search, and each innermost branch covers the
        // months after the previous bound up to its own. For example, 198503 passes ≤198807, fails
        // ≤198407, then passes ≤198607 and ≤198507, giving prev A, code B, next C. V, W, X and Y
        // each appear twice: V covers both January–July 1980 and September 1999–February 2000.
        switch (yearMonth)
        {
            case <= 198807:
                switch (yearMonth)
                {
                    case <= 198407:
                        switch (yearMonth)
                        {
                            case <= 198207:
                                switch (yearMonth)
                                {
                                    case <= 198007:
                                        switch (yearMonth)
                                        {
                                            // Values before January 1980 leave every output at
                                            // '\0'.
                                            case < 198001:
                                                return;
                                            default:
                                                prevLpCode = 'T';
                                                lpCode = 'V';
                                                nextLpCode = 'W';
                                                break;
                                        }

                                        break;
                                    default:
                                    {
                                        if (yearMonth is <= 198107)
                                        {
                                            prevLpCode = 'V';
                                            lpCode = 'W';
                                            nextLpCode = 'X';
                                        }
                                        else
                                        {
                                            prevLpCode = 'W';
                                            lpCode = 'X';
                                            nextLpCode = 'Y';
                                        }

                                        break;
                                    }
                                }

                                break;
                            default:
                            {
                                if (yearMonth is <= 198307)
                                {
                                    prevLpCode = 'X';
                                    lpCode = 'Y';
                                    nextLpCode = 'A';
                                }
                                else
                                {
                                    prevLpCode = 'Y';
                                    lpCode = 'A';
                                    nextLpCode = 'B';
                                }

                                break;
                            }
                        }

                        break;
                    default:
                    {
                        if (yearMonth is <= 198607)
                        {
                            if (yearMonth is <= 198507)
                            {
                                prevLpCode = 'A';
                                lpCode = 'B';
                                nextLpCode = 'C';
                            }
                            else
                            {
                                prevLpCode = 'B';
                                lpCode = 'C';
                                nextLpCode = 'D';
                            }
                        }
                        else
                        {
                            if (yearMonth is <= 198707)
                            {
                                prevLpCode = 'C';
                                lpCode = 'D';
                                nextLpCode = 'E';
                            }
                            else
                            {
                                prevLpCode = 'D';
                                lpCode = 'E';
                                nextLpCode = 'F';
                            }
                        }

                        break;
                    }
                }

                break;
            default:
            {
                // From August 1988 to July 1998 each letter covers August of one year to July of
                // the next.
                if (yearMonth is <= 199607)
                {
                    if (yearMonth is <= 199207)
                    {
                        if (yearMonth is <= 199007)
                        {
                            if (yearMonth is <= 198907)
                            {
                                prevLpCode = 'E';
                                lpCode = 'F';
                                nextLpCode = 'G';
                            }
                            else
                            {
                                prevLpCode = 'F';
                                lpCode = 'G';
                                nextLpCode = 'H';
                            }
                        }
                        else
                        {
                            if (yearMonth is <= 199107)
                            {
                                prevLpCode = 'G';
                                lpCode = 'H';
                                nextLpCode = 'J';
                            }
                            else
                            {
                                prevLpCode = 'H';
                                lpCode = 'J';
                                nextLpCode = 'K';
                            }
                        }
                    }
                    else
                    {
                        if (yearMonth is <= 199407)
                        {
                            if (yearMonth is <= 199307)
                            {
                                prevLpCode = 'J';
                                lpCode = 'K';
                                nextLpCode = 'L';
                            }
                            else
                            {
                                prevLpCode = 'K';
                                lpCode = 'L';
                                nextLpCode = 'M';
                            }
                        }
                        else
                        {
                            if (yearMonth is <= 199507)
                            {
                                prevLpCode = 'L';
                                lpCode = 'M';
                                nextLpCode = 'N';
                            }
                            else
                            {
                                prevLpCode = 'M';
                                lpCode = 'N';
                                nextLpCode = 'P';
                            }
                        }
                    }
                }
                else
                {
                    if (yearMonth is <= 199908)
                    {
                        if (yearMonth is <= 199807)
                        {
                            if (yearMonth is <= 199707)
                            {
                                prevLpCode = 'N';
                                lpCode = 'P';
                                nextLpCode = 'R';
                            }
                            else
                            {
                                prevLpCode = 'P';
                                lpCode = 'R';
                                nextLpCode = 'S';
                            }
                        }
                        else
                        {
                            // After July 1998 the ranges end alternately in February and August: S
                            // covers August 1998–February 1999 and T covers March–August 1999.
                            if (yearMonth is <= 199902)
                            {
                                prevLpCode = 'R';
                                lpCode = 'S';
                                nextLpCode = 'T';
                            }
                            else
                            {
                                prevLpCode = 'S';
                                lpCode = 'T';
                                nextLpCode = 'V';
                            }
                        }
                    }
                    else
                    {
                        if (yearMonth is <= 200008)
                        {
                            if (yearMonth is <= 200002)
                            {
                                prevLpCode = 'T';
                                lpCode = 'V';
                                nextLpCode = 'W';
                            }
                            else
                            {
                                prevLpCode = 'V';
                                lpCode = 'W';
                                nextLpCode = 'X';
                            }
                        }
                        else
                        {
                            if (yearMonth is <= 200108)
                            {
                                if (yearMonth is <= 200102)
                                {
                                    prevLpCode = 'W';
                                    lpCode = 'X';
                                    nextLpCode = 'Y';
                                }
                                else
                                {
                                    // The last range has no following letter, so nextLpCode stays
                                    // '\0'. The caller then uses "51" as the successor.
                                    prevLpCode = 'X';
                                    lpCode = 'Y';
                                    nextLpCode = '\0';
                                }
                            }
                        }
                    }
                }

                break;
            }
        }
    }
    #endregion
}
