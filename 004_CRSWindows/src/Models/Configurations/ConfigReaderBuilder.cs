using System;

namespace com.fennozo.CRS.Windows.Models.Configurations
{
    /// <summary>
    /// Abstract ConfigReader builder
    /// </summary>
    /// <typeparam name="TConfigReader">Type of ConfigReader</typeparam>
    /// <typeparam name="TConfigReaderBuilder">Type of ConfigReaderBuilder</typeparam>
    public abstract class ConfigReaderBuilder<TConfigReader, TConfigReaderBuilder>
        where TConfigReader : ConfigReader
        where TConfigReaderBuilder : ConfigReaderBuilder<TConfigReader, TConfigReaderBuilder>
    {
        /// <summary>
        /// Holds this object typed as the concrete builder, so fluent setters in subclasses can
        /// return the derived type.
        /// </summary>
        protected TConfigReaderBuilder BuilderInstance;

        public ConfigReaderBuilder()
        {
            // The cast only succeeds when a subclass passes itself as TConfigReaderBuilder.
            // Otherwise construction throws InvalidCastException.
            this.BuilderInstance = (TConfigReaderBuilder)this;
        }

        /// <summary>
        /// Build should return a well initialised and filled ConfigReader ready for reading a config file
        /// </summary>
        /// <returns></returns>
        public abstract TConfigReader Build();
    }
}
