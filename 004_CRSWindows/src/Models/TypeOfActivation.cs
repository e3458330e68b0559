/*
 * Distinguishes a first activation, the zero default, from a renewal.
 */
namespace com.fennozo.CRS.Windows.Models
{
    public enum TypeOfActivation
    {
        ACTIVATION = 0,
        RENEWAL = 1
    }
}
