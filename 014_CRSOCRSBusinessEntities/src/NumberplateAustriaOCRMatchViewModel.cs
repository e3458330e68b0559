/*
 * Groups several candidate Austrian plates with one shared nullable confidence, keeping the given
 * sequence reference without checking it for null.
 */
namespace com.fennozo.CRSOCRSBusinessEntities
{
    using System.Collections.Generic;

    public class NumberplateAustriaOCRMatchViewModel
    {
        public NumberplateAustriaOCRMatchViewModel(IEnumerable<NumberplateAustria> numberplates, float? confidence)
        {
            // A null sequence is accepted here, because the result model's HasMatches checks only
            // its own list.
            NumberplateMatches = numberplates;
            Confidence = confidence;
        }

        public IEnumerable<NumberplateAustria> NumberplateMatches { get; set; }

        public float? Confidence { get; set; }
    }
}
