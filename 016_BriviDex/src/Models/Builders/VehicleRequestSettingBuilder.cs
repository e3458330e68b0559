/*
 * Fluent builders for vehicle request settings. The generic base stores country, CRS language,
 * identification code, database and software versions, device and OS version. Its setters return
 * the derived builder type, so chained calls keep access to subclass methods such as
 * SetCustomSettings. The default builder passes these values to VehicleRequestSettings, and the
 * custom builder also passes a CustomSettings object to VehicleRequestCustomSettings. Neither
 * builder checks any value, so unset numbers arrive as 0 and unset strings as null.
 */
namespace com.fennozo.BriviDex.Models.Builders
{
    public abstract class VehicleRequestSettingsBuilder<TVehicleRequestSettings, TVehicleRequestSettingsBuilder>
        where TVehicleRequestSettings : VehicleRequestSettings
        where TVehicleRequestSettingsBuilder : VehicleRequestSettingsBuilder<TVehicleRequestSettings, TVehicleRequestSettingsBuilder>
    {
        /// <summary>
        /// Holds this builder cast to its own derived type. The cast throws InvalidCastException if
        /// a subclass names another type as TVehicleRequestSettingsBuilder.
        /// </summary>
        private TVehicleRequestSettingsBuilder _builderInstance = null;

        /// <summary>
        /// These defaults of 0 and null are sent as they are if no setter is called.
        /// </summary>
        protected int _country = 0;
        protected int _crsLanguage = 0;
        protected string _idCode = null;
        protected string _databaseVersion = null;
        protected string _softwareVersion = null;
        protected string _device = null;
        protected string _osVersion = null;

        public VehicleRequestSettingsBuilder()
        {
            _builderInstance = (TVehicleRequestSettingsBuilder)this;
        }

        public abstract TVehicleRequestSettings Build();

        public virtual int GetCountry()
            => _country;

        public virtual TVehicleRequestSettingsBuilder SetCountry(int countryId)
        {
            _country = countryId;
            return _builderInstance;
        }

        public virtual int GetCRSLanguage()
            => _crsLanguage;

        public virtual TVehicleRequestSettingsBuilder SetCRSLanguage(int crsLanguage)
        {
            _crsLanguage = crsLanguage;
            return _builderInstance;
        }

        public virtual string GetIdentificationCode()
            => _idCode;

        public virtual TVehicleRequestSettingsBuilder SetIdentificationCode(string idCode)
        {
            _idCode = idCode;
            return _builderInstance;
        }

        public virtual string GetDatabaseVersion()
            => _databaseVersion;

        public virtual TVehicleRequestSettingsBuilder SetDatabaseVersion(string databaseVersion)
        {
            _databaseVersion = databaseVersion;
            return _builderInstance;
        }

        public virtual string GetSoftwareVersion()
            => _softwareVersion;

        public virtual TVehicleRequestSettingsBuilder SetSofwareVersion(string softwareVersion)
        {
            _softwareVersion = softwareVersion;
            return _builderInstance;
        }

        public virtual string GetDevice()
            => _device;

        public virtual TVehicleRequestSettingsBuilder SetDevice(string device)
        {
            _device = device;
            return _builderInstance;
        }

        public virtual string GetOSVersion()
            => _osVersion;

        public virtual TVehicleRequestSettingsBuilder SetOSVersion(string osVersion)
        {
            _osVersion = osVersion;
            return _builderInstance;
        }
    }

    public class VehicleRequestSettingsCustomBuilder : VehicleRequestSettingsBuilder<VehicleRequestCustomSettings, VehicleRequestSettingsCustomBuilder>
    {
        private CustomSettings _customSettings = null;

        /// <summary>
        /// Returns this rather than _builderInstance, but both are the same object here, so this
        /// call can come before or after the base setters in a chain.
        /// </summary>
        public virtual VehicleRequestSettingsCustomBuilder SetCustomSettings(CustomSettings customSettings)
        {
            _customSettings = customSettings;
            return this;
        }

        /// <summary>
        /// The constructor argument order differs from the field order: custom settings come first
        /// and country comes last.
        /// </summary>
        public override VehicleRequestCustomSettings Build()
            => new VehicleRequestCustomSettings(_customSettings, _crsLanguage, _idCode, _databaseVersion, _softwareVersion, _device, _osVersion, _country);
    }

    public class VehicleRequestSettingsDefaultBuilder : VehicleRequestSettingsBuilder<VehicleRequestSettings, VehicleRequestSettingsDefaultBuilder>
    {
        /// <summary>
        /// Same order without the custom settings: language, id code, versions, device, OS version,
        /// then country.
        /// </summary>
        public override VehicleRequestSettings Build()
            => new VehicleRequestSettings(_crsLanguage, _idCode, _databaseVersion, _softwareVersion, _device, _osVersion, _country);
    }
}
