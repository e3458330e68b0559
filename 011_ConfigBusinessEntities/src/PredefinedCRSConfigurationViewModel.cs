/*
 * Carries whether a predefined configuration exists, plus its content, and ToString gives a short
 * summary for logging.
 */
using System;
using System.Linq;
using System.Text;

namespace com.fennozo.ConfigBusinessEntities
{
    public class PredefinedCRSConfigurationViewModel
    {
        public bool CRSConfigurationAvailable { get; set; }
        public string ConfigurationContent { get; set; }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Values of result:");
            sb.AppendLine($"{nameof(CRSConfigurationAvailable)}: {CRSConfigurationAvailable.ToString()}");
            // Only the first 100 characters are shown; for null content the null-conditional gives
            // null, so the line ends with just ": ...".
            sb.AppendLine($"{nameof(ConfigurationContent)}: {ConfigurationContent?.Substring(0, Math.Min(100, ConfigurationContent.Length))}...");
            return sb.ToString();
        }
    }
}
