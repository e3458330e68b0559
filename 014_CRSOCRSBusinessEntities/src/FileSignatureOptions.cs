/*
 * Holds a dictionary that maps each string key to a list of byte arrays.
 */
namespace com.fennozo.CRSOCRSBusinessEntities
{
    using System.Collections.Generic;

    public class FileSignatureOptions
    {
        public Dictionary<string, List<byte[]>> Files { get; set; }
    }
}
