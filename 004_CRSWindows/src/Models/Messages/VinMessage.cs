using com.fennozo.CRSGlobals;
using GalaSoft.MvvmLight.Messaging;

namespace com.fennozo.CRS.Windows.Models.Messages
{
    /// <summary>
    /// Hands the VIN read by the VIN OCR back to the page that opened the scanner.
    /// </summary>
    public class VinMessage : GenericMessage<VinOcrResult>
    {
        public VinMessage(object sender, VinOcrResult vin) : base(sender, vin)
        {
        }
    }
}
