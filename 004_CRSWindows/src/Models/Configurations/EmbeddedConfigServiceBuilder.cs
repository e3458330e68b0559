/*
 * Picks the configuration source an EmbeddedConfigService should copy from by comparing the config
 * versions of a local file, the embedded resource and, when a filter was given, a remote service.
 * The setters only store values and all reading happens in Build, which needs the local path set
 * first because the local reader builder throws without it. A source is left out when it has no
 * version, or when its licence code does not match; the highest remaining version wins. The
 * returned service reads the installed file with the local reader and writes through a writer fed
 * by the winning reader.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using com.fennozo.ConfigBusinessEntities;
using com.fennozo.CallaLin.Http;

namespace com.fennozo.CRS.Windows.Models.Configurations
{
    public class EmbeddedConfigServiceBuilder
    {
        private string _localConfigFilePath;
        private CRSConfigFilter _remoteConfigFilter;
        private string _baseAddress;
        private string _apiVersion;
        private IUserAuthentication _userAuthentication;
        private IHttpClientFactory _httpClientFactory;

        public EmbeddedConfigServiceBuilder SetLocalConfigFilePath(string localConfigFilePath)
        {
            _localConfigFilePath = localConfigFilePath;
            return this;
        }

        public EmbeddedConfigServiceBuilder SetRemoteConfigFilter(CRSConfigFilter remoteConfigFilter)
        {
            _remoteConfigFilter = remoteConfigFilter;
            return this;
        }

        /// <summary>
        /// Only the factory is checked for null; the other values are passed on to the remote
        /// reader builder as given.
        /// </summary>
        public EmbeddedConfigServiceBuilder SetRemoteConnection(string baseAddress, string apiVersion, IUserAuthentication userAuthentication, IHttpClientFactory httpClientFactory)
        {
            _baseAddress = baseAddress;
            _apiVersion = apiVersion;
            _userAuthentication = userAuthentication;
            _httpClientFactory = httpClientFactory ?? throw new ArgumentNullException(nameof(httpClientFactory));
            return this;
        }

        public EmbeddedConfigService Build()
        {
            LocalConfigReader localConfigReader = null;
            ConfigReader defaultConfigReader = null;
            ConfigReader resourceConfigReader = null;
            ConfigReader remoteConfigReader = null;
            ConfigWriter localConfigWriter = null;
            
            Version configVersionLocal = null;
            Version configVersionResource = null;
            Version configVersionRemote = null;
            
            // Maps each source still in the running to its version; each source is added at most
            // once, so Add never meets a duplicate key.
            Dictionary<ConfigReaderType, Version> configReaderTypeVersions = new Dictionary<ConfigReaderType, Version>();

            //Local config file validation
            localConfigReader = new LocalConfigReaderBuilder().SetLocalConfigPath(this._localConfigFilePath).Build();
            configVersionLocal = localConfigReader.GetConfigFileVersion();
            if (configVersionLocal != null)
            {
                configReaderTypeVersions.Add(ConfigReaderType.LOCAL, configVersionLocal);
            }
            //Local config file validation done

            //Resource config file validation
            resourceConfigReader = new ResourceConfigReaderBuilder().Build();
            configVersionResource = resourceConfigReader.GetConfigFileVersion();
            if (configVersionResource != null)
            {
                configReaderTypeVersions.Add(ConfigReaderType.RESOURCE, configVersionResource);
            }

            //Local version gets discarded when the licence codes of the local and resource config files are not the same
            if (configVersionLocal != null && configVersionResource != null && !localConfigReader.GetConfigLicenceCode().Equals(resourceConfigReader.GetConfigLicenceCode()))
            {
                // Dropping the local version here also makes the remote step below treat the local
                // file as absent.
                configVersionLocal = null;
                configReaderTypeVersions.Remove(ConfigReaderType.LOCAL);
            }
            //Resource config file validation done

            //Remote config file validation
            if (_remoteConfigFilter != null)
            {
                // The filter's licence code is compared with the resource's 8-character code by
                // exact string equality.
                string remoteLicenceCode = _remoteConfigFilter.LicenceCode;
                if (configVersionResource != null)
                {
                    //Resource version is left in or discarded depending on current version of local version and licence code of resource config
                    if (remoteLicenceCode == resourceConfigReader.GetConfigLicenceCode())
                    {
                        // && binds tighter than ||, so this means the resource is newer than the
                        // local file or there is no local version: local 1.4 and resource 1.5 set
                        // CurrentVersion to "1.5", while local 1.6 leaves the filter unchanged.
                        if (configVersionLocal != null && configVersionResource > configVersionLocal || configVersionLocal ==null)
                        {
                            _remoteConfigFilter.CurrentVersion = configVersionResource.ToString();
                        }
                    }
                    else
                    {
                        // A resource for a different licence is removed, which leaves only local
                        // and remote as candidates.
                        configVersionResource = null;
                        configReaderTypeVersions.Remove(ConfigReaderType.RESOURCE);
                    }
                }
                remoteConfigReader = new RemoteConfigReaderBuilder().SetRemoteConfig(_remoteConfigFilter, _httpClientFactory).SetRemoteConnection(_baseAddress, _apiVersion, _userAuthentication, _httpClientFactory).Build();
                // A failed or empty remote request yields a null version, so the remote source
                // simply drops out.
                configVersionRemote = remoteConfigReader.GetConfigFileVersion();
                if (configVersionRemote != null)
                {
                    configReaderTypeVersions.Add(ConfigReaderType.REMOTE, configVersionRemote);
                }
            }
            //Remote config file validation done

            //No versions left means no config file is OK
            if (configReaderTypeVersions == null || configReaderTypeVersions.Count == 0)
            {
                // Callers receive null instead of a service when no source had a usable version.
                return null;
            }

            //determine the configreader to use
            var aggregate = configReaderTypeVersions.Aggregate((x, y) => x.Value > y.Value ? x : y);
            // The Aggregate keeps the larger version at each step and takes the second entry on a
            // tie; for example, local 2.0, resource 2.1 and no remote picks RESOURCE.
            switch (aggregate.Key)
            {
                case ConfigReaderType.LOCAL:
                    defaultConfigReader = localConfigReader;
                    break;
                case ConfigReaderType.RESOURCE:
                    defaultConfigReader = resourceConfigReader;
                    break;
                case ConfigReaderType.REMOTE:
                    defaultConfigReader = remoteConfigReader;
                    break;
            }

            //Build configwriter for local file
            localConfigWriter = new LocalConfigWriterBuilder().SetConfigReader(defaultConfigReader).Build();

            //return EmbeddedConfigService 
            return new EmbeddedConfigService(localConfigReader, localConfigWriter);
        }
    }
}
