/*
 * Reads configuration JSON embedded as a manifest resource in the assembly that defines
 * CRSFunctions and deserializes it with Json.NET. GetRawJson returns the resource text, or an
 * empty string when that resource is absent. ReadConfigFile returns null for empty text instead of
 * trying to deserialize it.
 */
using System;
using System.IO;
using System.Reflection;
using System.Linq;

using Newtonsoft.Json;

namespace com.fennozo.CRS.Windows.Models.Configurations
{
    public class ResourceConfigReader : ConfigReader
    {
        public string ResourceName { get; private set; }

        /// <summary>
        /// A null name throws immediately; empty or blank names are not rejected here.
        /// </summary>
        public ResourceConfigReader(string nameOfResource)
        {
            ResourceName = nameOfResource ?? throw new System.ArgumentNullException(nameof(nameOfResource));
        }

        public override EmbeddedConfigFile ReadConfigFile()
        {
            EmbeddedConfigFile config = null;

            string jsonText = GetRawJson();
            if (!string.IsNullOrEmpty(jsonText))
            {
                config = JsonConvert.DeserializeObject<EmbeddedConfigFile>(jsonText);
            }
            return config;
        }

        protected override string GetRawJson()
        {
            string jsonText = string.Empty;
            Assembly assembly = typeof(CRSFunctions).GetTypeInfo().Assembly;
            // Contains compares names with exact, case-sensitive matching, so ResourceName must be
            // the full namespace-qualified manifest resource name.
            if (assembly.GetManifestResourceNames().Count() >= 1 &&
                assembly.GetManifestResourceNames().Contains(ResourceName))
            {
                //Configuration files is stored within Assembly. In this case we'll extract and use it.
                using (var stream = assembly.GetManifestResourceStream(ResourceName))
                using (var reader = new StreamReader(stream))
                {
                    jsonText = reader.ReadToEnd();
                }
                return jsonText;
            }
            else
            {
                return string.Empty;
            }
        }
    }
}
