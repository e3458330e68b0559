using GalaSoft.MvvmLight.Messaging;

namespace com.fennozo.CRS.Windows.Models.Messages
{
    /// <summary>
    /// Hands the VIN read from a barcode back to the page that opened the scanner.
    /// </summary>
    public class BarcodeMessage : GenericMessage<string>
    {
        public BarcodeMessage(object sender, string vin) : base(sender, vin)
        {
        }
    }
}
