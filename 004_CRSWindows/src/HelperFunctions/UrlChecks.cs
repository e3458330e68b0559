using System;

namespace com.fennozo.CRS.Windows.HelperFunctions
{
	public static class UrlChecks
	{
		/// <summary>
		/// Checks that the text is an absolute URL with a host, as the start-up links of CRS are (scheme://host/path?query).
		/// </summary>
		public static bool IsValidHttpUrl(string url)
		{
			// Any absolute scheme with a non-empty host passes, not only http or https.
			return Uri.TryCreate(url, UriKind.Absolute, out Uri uri) && !string.IsNullOrEmpty(uri.Host);
		}
	}
}
