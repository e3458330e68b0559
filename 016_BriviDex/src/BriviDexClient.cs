using System;
using System.Net.Http;
using com.fennozo.BriviDex;
using com.fennozo.BriviDex.Api;
using com.fennozo.BriviDex.Http;

namespace com.fennozo.BriviDex
{
    /// <summary>
    /// Encapsulation client for calling the Fennozo's VRS endpoints.
    /// Contains methods for calling VIN, LicensePlate, VRS Data and VRD Data Request and returning respective responses.
    /// 
    /// The available APIs are exposed via public properties.
    /// </summary>
    public class BriviDexClient : IDisposable
    {
        private bool disposedValue;
   
        /// <summary>
        /// All five API properties return this one instance, so they share one HTTP client and are
        /// released by the same Dispose call.
        /// </summary>
        VehicleRegistrationApi _api;
        public ILicensePlateApi LicensePlate 
        {   
            get {return _api;}            
        }
        public IVisSupportedCountriesApi VisSupportedCountries
        {
            get { return _api; }
        }
        public IVINApi VIN
        {
            get { return _api; }
        }
        public IDispatchCentreApi DispatchCentre
        {
            get { return _api; }
        }
        public IRegistrationDataApi RegistrationData
        {
            get { return _api; }
        }
        /// <summary>
        /// Internal, so code outside this assembly obtains a client through BriviDexClientBuilder.
        /// </summary>
        internal BriviDexClient(IHttpClient httpClient)
        {
            _api = new VehicleRegistrationApi(httpClient);
        }
  
        #region IDisposable functions

        protected virtual void Dispose(bool disposing)
        {
            // The flag makes any Dispose call after the first do nothing.
            if (!disposedValue)
            {
                // Managed objects are released only when disposing is true.
                if (disposing)
                {
                    // dispose managed state (managed objects)
                    _api?.Dispose();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);          
        }

        #endregion
    }
}
