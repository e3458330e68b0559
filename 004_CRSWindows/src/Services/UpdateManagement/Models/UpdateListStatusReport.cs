/*
 * Pairs a status text with optional error details and renders both as one string.
 */
using System;
using System.Text;
using com.fennozo.CRS.Windows.Models.Exceptions;

namespace com.fennozo.CRS.Windows.Services.UpdateManagement.Models
{
    public class UpdateListStatusReport
    {
        public string Report { get; set; }
        public ErrorInfoModel ErrorInfo { get; set; }
        public bool IsErrorInfoAvailable { get => ErrorInfo != null; }

        /// <summary>
        /// The report line is written only when Report is not blank, and it ends with a newline;
        /// the error text follows when there is one. For example, Report "done" with no error gives
        /// "Current status of report: done" and a newline, while neither part gives an empty
        /// string.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            if (!string.IsNullOrWhiteSpace(Report))
            {
                sb.Append($"Current status of report: {Report}");
                sb.Append(Environment.NewLine);
            }

            if (IsErrorInfoAvailable)
            {
                sb.Append(ErrorInfo.ToString());
            }

            return sb.ToString();
        }
    }
}
