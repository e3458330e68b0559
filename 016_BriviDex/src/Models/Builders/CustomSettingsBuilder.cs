/*
 * Base for builders of custom settings objects, generic over the built type and the concrete
 * builder itself; subclasses supply Build.
 */
namespace com.fennozo.BriviDex.Models.Builders
{
    public abstract class CustomSettingsBuilder<TCustomSettings, TCustomSettingsBuilder>
        where TCustomSettings : CustomSettings
        where TCustomSettingsBuilder : CustomSettingsBuilder<TCustomSettings, TCustomSettingsBuilder>
    {
        private readonly TCustomSettingsBuilder _builderInstance;
        public CustomSettingsBuilder()
        {
            // This cast fails at construction unless the second type argument is the subclass
            // itself.
            this._builderInstance = (TCustomSettingsBuilder)this;
        }
        public abstract TCustomSettings Build();
    }
}
