using System;

namespace com.fennozo.CRS.Windows.Models.Configurations
{
    /// <summary>
    /// Builder class for the ConfigWriter class
    /// Impossible to create a configwriter without a builder
    /// </summary>
    /// <typeparam name="TConfigWriter">Type of ConfigWriter</typeparam>
    /// <typeparam name="TConfigWriterBuilder">Type of ConfigWriterBuilder</typeparam>
    public abstract class ConfigWriterBuilder<TConfigWriter, TConfigWriterBuilder>
        where TConfigWriter : ConfigWriter
        where TConfigWriterBuilder : ConfigWriterBuilder<TConfigWriter, TConfigWriterBuilder>
    {
        protected TConfigWriterBuilder BuilderInstance;

        public ConfigWriterBuilder()
        {
            // The cast only succeeds when a subclass passes itself as TConfigWriterBuilder.
            // Otherwise construction throws InvalidCastException before Build can run.
            this.BuilderInstance = (TConfigWriterBuilder)this;
        }

        /// <summary>
        /// Builds a ConfigWriter object
        /// </summary>
        /// <returns>ConfigWriter</returns>
        public abstract TConfigWriter Build();
    }
}
