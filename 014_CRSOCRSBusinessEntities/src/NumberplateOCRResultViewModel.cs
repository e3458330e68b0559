/*
 * Carries registration candidates with a nullable country and a state string, and picks the
 * candidate with the highest confidence.
 */
namespace com.fennozo.CRSOCRSBusinessEntities
{
    using System.Collections.Generic;
    using System.Linq;

    public class NumberplateOCRResultViewModel
    {
        public IEnumerable<NumberplateOCRMatchViewModel> Matches { get; set; }

        public int? Country { get; set; }

        public string State { get; set; }

        public bool HasMatches
        {
            get { return Matches != null && Matches.Count() > 0; }
        }

        public NumberplateOCRMatchViewModel TakeBestMatch()
        {
            // Null confidences sort last; with confidences 0.4 and 0.9 the 0.9 match is returned,
            // and with no matches the result is null.
            return HasMatches ? Matches.OrderByDescending(r => r.Confidence).FirstOrDefault() : null;
        }
    }
}
