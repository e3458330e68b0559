namespace com.fennozo.CRS.Windows.Models
{
    public enum FPType
    {
        /// <summary>
        /// Zero, and the default that CreateIdCode and CreateMachineCode use when no type is
        /// passed.
        /// </summary>
        UNKNOWN = 0,
        /// <summary>
        /// Using all hardware components.
        /// </summary>
        DEFAULT = 1,
        /// <summary>
        /// Using only the motherboard serial number.
        /// </summary>
        FALLBACK = 2
    }
}
