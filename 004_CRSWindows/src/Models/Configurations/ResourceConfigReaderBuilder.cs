/*
 * Builds a ResourceConfigReader for a chosen embedded resource. If no name was set, or the name is
 * blank, it falls back to a fixed default name.
 */
namespace com.fennozo.CRS.Windows.Models.Configurations
{
    public class ResourceConfigReaderBuilder : ConfigReaderBuilder<ResourceConfigReader, ResourceConfigReaderBuilder>
    {
        private string _nameOfResource;

        public ResourceConfigReaderBuilder SetResourceName(string resourceName)
        {
            _nameOfResource = resourceName;
            return this;
        }

        public override ResourceConfigReader Build()
        {
            if (string.IsNullOrWhiteSpace(_nameOfResource))
            {
                // The fallback is written back to the field, so later Build calls reuse it.
                _nameOfResource = "com.fennozo.CRS.Configurations.config.json";
            }
            return new ResourceConfigReader(_nameOfResource);
        }
    }
}
