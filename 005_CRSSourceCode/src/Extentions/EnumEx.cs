namespace com.fennozo.CRSData.Local.Extentions
{
    public static class EnumEx
    {
        /// <summary>
        /// Returns wether the given int val is defines in the enum type or not
        /// </summary>
        public static bool IsDefined<TSource>(this TSource source) where TSource : struct, Enum
        {
            // Generic overload; true only for values equal to a named member, so unnamed values or
            // flag combinations give false.
            return Enum.IsDefined(source);
        }
    }
}
