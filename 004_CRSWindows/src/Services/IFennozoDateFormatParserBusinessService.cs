using System;

namespace com.fennozo.CRS.Windows.Services
{
    public interface IFennozoDateFormatParserBusinessService : IBusinessService
    {
        /// <summary>
        /// Returns DateTime.MinValue when the string is not a valid Fennozo date.
        /// </summary>
        DateTime Execute(string date);
    }
}
