/*
 * Holds a nullable country and a list of plate-group matches, and picks the group with the highest
 * confidence.
 */
namespace com.fennozo.CRSOCRSBusinessEntities
{
    using System.Collections.Generic;
    using System.Linq;

    public class NumberplateAustriaOCRResultViewModel
    {
        public int? Country { get; set; }

        /// <summary>
        /// Any() stops at the first element, so a lazy sequence is only partly enumerated.
        /// </summary>
        public bool HasMatches => Matches != null && Matches.Any();

        public IEnumerable<NumberplateAustriaOCRMatchViewModel> Matches { get; set; }

        public NumberplateAustriaOCRMatchViewModel TakeBestMatch()
        {
            // A descending sort puts null confidences last, and the stable sort keeps source order
            // on ties.
            return HasMatches
                ? Matches.OrderByDescending(r => r.Confidence).FirstOrDefault()
                : null;
        }
    }
}
