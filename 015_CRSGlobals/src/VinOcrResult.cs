/*
 * Holds a VIN string read by OCR together with a confidence score.
 */
namespace com.fennozo.CRSGlobals;

public class VinOcrResult
{
    public double Confidence { get; set; }

    public string Vin { get; set; }

    public VinOcrResult(string vin, double confidence)
    {
        // A null vin throws; the parameterless constructor leaves Vin null and Confidence 0.
        Vin = vin ?? throw new ArgumentNullException(nameof(vin));
        Confidence = confidence;
    }

    public VinOcrResult()
    {
    }
}
