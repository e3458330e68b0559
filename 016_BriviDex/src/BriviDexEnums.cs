namespace com.fennozo.BriviDex
{
    /// <summary>
    /// Possible values of the extended statusm which reside on the bottom part of the Dispatch Centre Registration Card.
    /// </summary>
	public enum ExtendedStatus
    {
		/// <summary>
		/// The is a valid crs result for the specified country.
		/// </summary>
		ValidResult = 0,

		/// <summary>
		/// The is an empty crs result for the specified country. This result can appear, in cases when crs does not have sufficient vehicle data.
		/// </summary>
		EmptyCrsResult = 1,

		/// <summary>
		/// The license is invalid for the specified crs.
		/// </summary>
		InvalidCrsLicense = 2,

		/// <summary>
		/// The registration format does not conform to the registration format specification of the identified country.
		/// </summary>
		InvalidRegistrationFormat = 3,

		/// <summary>
		/// Database version does not conform to the latest accepted version.
		/// </summary>
		InvalidDatabaseVersion = 4,

		/// <summary>
		/// Registration was empty.
		/// </summary>
		EmptyRequestMessage = 5,
		
		/// <summary>
		/// The result or state from the data provider is unknown.
		/// </summary>
		UnknownDataProviderResult = 6,
		
		/// <summary>
		/// A general VehicleRegistration server error has occured.
		/// </summary>
		VehicleRegistrationServiceError = 7,
		
		/// <summary>
		/// The data provider is unavailable e.g. a timeout has occurred.
		/// </summary>
		DataProviderUnavailable = 8,
		
		/// <summary>
		/// Data provider result is empty.
		/// </summary>
		EmptyDataProviderResult = 9,
		
		/// <summary>
		/// The crs result is unknown or can not be interpreted.
		/// </summary>
		UnknownCrsResult = 10,
		
		/// <summary>
		/// The crs result is too big to fit in the result box.
		/// </summary>
		CrsResultTooBig = 11,
		
		/// <summary>
		/// The vehicle is subject to multiple recalls and only the absolute worst case is prsented.
		/// </summary>
		CrsResultOnlyWorstCase = 12,
		
		/// <summary>
		/// The vehicle has no safety features.
		/// </summary>
		CrsResultNoSafetyFeatures = 13,
		
		/// <summary>
		/// The vehicle is to be fitted with a timing belt when it is manufacured.
		/// </summary>
		CrsResultVehiclePending = 14,
		
		/// <summary>
		/// The vehicles registration number indicates that there is an overlap between model years, therefore the car could either be this year or a different year.
		/// </summary>
		CrsResultModelYearOverlap = 15,

		/// <summary>
		/// Assurance from dispatch center, that vehicle is legit and is recommended to check it against the data provider
		/// </summary>
		CheckProvider = 16,

		/// <summary>
		/// Assurance from dispatch center, that vehicle is legit and the data provider check is not recommended
		/// </summary>
		DoNotCheckProvider = 17,

		/// <summary>
		/// The crs result is unknown to data provider credentials.
		/// </summary>
		CrsResultInvalidDataProviderCredentials = 18,
		
		/// <summary>
		/// CRS Result is invalid in this STATE
		/// </summary>
		InvalidRegistrationState = 19,

		/// <summary>
		/// CRS Result is invalid in this COUNTRY
		/// </summary>
		InvalidRegistrationCountry = 20,
		
		/// <summary>
		/// CRS Result is not released during (from-to) duration
		/// </summary>
		LicensePlateNotReleased = 21,
		
		/// <summary>
		/// Special standard driving mode for vehicles running on High ethanol/diesel fuel ratio blend stock
		/// </summary>
		CrsResultAlternativeFuel = 22,
		
		/// <summary>
		/// Regular standard driving mode for vehicles
		/// </summary>
		CrsResultStandardFuel = 23,
		
		/// <summary>
		/// The fuel requires that a conversion/modification was done using specialized equipment
		/// </summary>
		CrsResultAftermarketGasFuelType = 24,
		
		/// <summary>
		/// Vehicle Safety Record is not provided by dispatch center, for this license plate country.
		/// </summary>
		LpCountryNotAvailable = 30,
		
		/// <summary>
		/// No safety features recall campaign.
		/// </summary>
		NoSafetyFeatures = 32,
		
		/// <summary>
		/// Dispatch Centre Service Error - No response from data source
		/// </summary>
		MDCSServiceError = 40,

		/// <summary>
		/// Service is Unavailable
        /// </summary>
		FennozoServiceUnavailable = 41
    }
    /// <summary>
    /// Possible values of the basic status, which reside on the top part of the Dispatch Centre Registration Card.
    /// </summary>
    public enum BasicStatus
    {
		/// <summary>
		/// Matching registration(s) - no crs match
		/// </summary>
        RegistrationMatch = 8,

		/// <summary>
		/// No matching registration(s)
		/// </summary>
        NoRegistrationMatch = 9,
		
		/// <summary>
		/// No crs match for the provided registration(s)
		/// </summary>
        NoCrsMatch = 10,
    }
}
