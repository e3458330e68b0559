/*
 * Builds a VrsFuelType from result rows by taking the letters that
 * VRSFunctions.GetVrsFuelTypeLetters derives from them. ToArray copies those letters, so the new
 * object holds a fixed array rather than a lazily evaluated sequence.
 */
using com.fennozo.CRS.Windows.Models.VRS;
using com.fennozo.CRSGlobals.Models;
using com.fennozo.BriviDex.Models.VRSReply;
using System.Collections.Generic;
using System.Linq;

namespace com.fennozo.CRS.Windows.Models
{
    public static class VrsFuelTypeExtension
    {
        public static VrsFuelType FromResultInfo(IEnumerable<ResultInfo> resultInfoTable)
        {
            return new VrsFuelType
            {
                VrsFuelTypeLetters = VRSFunctions.GetVrsFuelTypeLetters(resultInfoTable).ToArray()
            };
        }
    }
}
