/*
 * Defines the accepted shape of an application startup URI and checks a given URI string against
 * it. ValidateStartupUri first checks absolute syntax, then parses the query into a dictionary
 * with lower-cased keys. It then runs a chain of rule methods that each yield (valid, message)
 * pairs: page known, page licensed for the product, parameter names known, host allowed, values
 * non-empty, country a positive integer, and page-specific parameters present. The URI passes only
 * when every pair is valid; otherwise the message of the first failing pair in that order is
 * returned. GetAllowedPages and GetRequiredParameters supply the per-product and per-page tables
 * these rules consult.
 */
using com.fennozo.CRSGlobals.Constants.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace com.fennozo.CRSGlobals.Constants
{
    /*
     * All static constants related to CRS.Core.StartupUri
     */
    public static class StartupUri
    {
        public const string URI_CRS_APP = "fennozo.crs";
        public const string URI_ABS_PATH_STARTVIEW = "startview";
        public const string URI_ABS_PATH_SUBSCRIPTION = "subscription";

        #region URI Parameters
        public const string URI_PARAM_PAGE = "page";
        public const string URI_PARAM_CLEAR_STACK = "clear";
        public const string URI_PARAM_REGNR = "regnr";
        public const string URI_PARAM_VIN = "vin";
        public const string URI_PARAM_COUNTRY = "country";
        public const string URI_PARAM_STATE = "state";
        public const string URI_PARAM_CHE_COLOR = "color";
        public const string URI_PARAM_VEHICLE_TYPE = "vehicle_type";

        // Default Subscription License Code params
        public const string URI_PARAM_SUBSCR_ACTION = "action";
        public const string URI_PARAM_SUBSCR_LICENSE_CODE = "license_code";
        public const string URI_PARAM_SUBSCR_ORG_NAME = "organisation";
        public const string URI_PARAM_SUBSCR_FORCE_LICENSE = "force";
        public const string URI_PARAM_VALUE_SUBSCR_ACTIVATE = "activate";
        public const string URI_PARAM_VALUE_SUBSCR_RENEW = "renew";
        public const string URI_PARAM_VALUE_SUBSCR_RESET = "reset";
        #endregion URI Parameters

        /// <summary>
        /// Hosts, pages and parameter names are compared after invariant lower-casing, so matches
        /// ignore case and do not depend on the current culture; a null argument throws here.
        /// </summary>
        private static string ToLowerCase(string text) => text.ToLowerInvariant();

        /// <summary>
        /// Accepts exactly startview or subscription ignoring case, so StartView passes and home
        /// fails.
        /// </summary>
        public static bool IsValidHost(string host) => new string[] { URI_ABS_PATH_STARTVIEW, URI_ABS_PATH_SUBSCRIPTION }
                                                        .Select(ToLowerCase)
                                                        .Contains(ToLowerCase(host));

        /// <summary>
        /// Both sides are lower-cased, so a page value of DCResults matches dcresults in the
        /// allowed list.
        /// </summary>
        public static bool IsValidPage(string page, IEnumerable<string> pages) => pages.Select(ToLowerCase).Contains(ToLowerCase(page));

        /// <summary>
        /// Lazy iterator that rebuilds its list on every enumeration. The default RDW+ product gets
        /// all four pages, so the overload of ValidatePageConfiguration without a product, which
        /// relies on this default, accepts every page listed here. Traces: RDW gives numberplate,
        /// dcresults, updatemgmt; VIN or the unknown product gives dcresults, updatemgmt, vincode.
        /// </summary>
        public static IEnumerable<string> GetAllowedPages(CRSProduct product = CRSProduct.CRS_PRODUCTID_RDW_PLUS)
        {
            CRSProduct[] vinAllowedProducts = new CRSProduct[]
            {
                CRSProduct.CRS_PRODUCTID_RDW_PLUS, // RDW+
                CRSProduct.CRS_PRODUCTID_RDW_PLUS_LITE, // RDW+ LITE
                CRSProduct.CRS_PRODUCTID_VIN,
                CRSProduct.CRS_PRODUCTID_UKNOWN // For subscription transfer import (translation towards all)
            };

            // Only the RDW family of products reaches numberplate; VIN and the unknown product
            // skip it.
            if (new CRSProduct[] { CRSProduct.CRS_PRODUCTID_RDW        ,
                                        CRSProduct.CRS_PRODUCTID_RDW_LITE   ,
                                        CRSProduct.CRS_PRODUCTID_RDW_PLUS   ,
                                        CRSProduct.CRS_PRODUCTID_RDW_PLUS_LITE,
                                        CRSProduct.CRS_PRODUCTID_RDW_RSA    }.Contains(product))
            {
                yield return "numberplate";
            }
            // dcresults and updatemgmt are yielded for every product.
            yield return "dcresults";
            yield return "updatemgmt";

            if (vinAllowedProducts.Contains(product))
            {
                yield return "vincode";
            }
        }

        /// <summary>
        /// A name passes if it matches any of these fifteen constants ignoring case; the list
        /// includes the action values activate, renew and reset, so those are accepted as parameter
        /// names too.
        /// </summary>
        public static bool IsAllowedParam(string param) => new string[] { URI_PARAM_PAGE               ,
                                                                          URI_PARAM_CLEAR_STACK        ,
                                                                          URI_PARAM_REGNR              ,
                                                                          URI_PARAM_VIN                ,
                                                                          URI_PARAM_COUNTRY            ,
                                                                          URI_PARAM_STATE              ,
                                                                          URI_PARAM_CHE_COLOR          ,
                                                                          URI_PARAM_VEHICLE_TYPE       ,
                                                                          URI_PARAM_SUBSCR_ACTION      ,
                                                                          URI_PARAM_SUBSCR_LICENSE_CODE,
                                                                          URI_PARAM_SUBSCR_ORG_NAME    ,
                                                                          URI_PARAM_SUBSCR_FORCE_LICENSE,
                                                                          URI_PARAM_VALUE_SUBSCR_ACTIVATE,
                                                                          URI_PARAM_VALUE_SUBSCR_RENEW,
                                                                          URI_PARAM_VALUE_SUBSCR_RESET}.Select(ToLowerCase).Contains(ToLowerCase(param));

        /// <summary>
        /// Maps a page to the keys ValidateParameterMandatoryConfiguration demands, using an exact
        /// case-sensitive Equals; any other page, dcresults and updatemgmt included, needs no extra
        /// keys.
        /// </summary>
        public static IEnumerable<string> GetRequiredParameters(string navPage)
        {
            if (navPage.Equals("numberplate")) return new string[] { URI_PARAM_REGNR, URI_PARAM_COUNTRY, URI_PARAM_PAGE };
            if (navPage.Equals("vincode")) return new string[] { URI_PARAM_VIN, URI_PARAM_COUNTRY, URI_PARAM_PAGE };
            return Array.Empty<string>();
        }

        /// <summary>
        /// For scheme format and all required parameters of a startup uri
        /// - Validates Parameter Requirements
        /// - Valiates Host, Page and any Other Specific Conditional Configuration
        /// - Parses out error messages on uri format or content
        /// </summary>
        public static bool ValidateStartupUri(string uriString, out string errorMessage, CRSProduct crsProduct)
        {
            var (isValidUriSyntax, syntaxErrorMsg) = ValidateUriSyntax(uriString);
            if (isValidUriSyntax && Uri.TryCreate(uriString, UriKind.Absolute, out Uri? uriToValidate))
            {
                if (TryParseQueryString(uriToValidate, out Dictionary<string, string> queryParamsDictionary))
                {
                    // The chain is lazy: All stops at the first failure and First enumerates the
                    // same sequence again to fetch that failure's message, so the reported error
                    // is the earliest failing rule in this order. Country is left out of the
                    // non-empty rule because ValidateRequiredIntegerConfiguration checks it both
                    // for emptiness and for a positive integer.
                    IEnumerable<(bool IsValidConfig, string Message)> configurationRuleResults = ValidateParameterConfiguration(queryParamsDictionary)
                                    .Concat(ValidateParameterConfiguration(queryParamsDictionary, crsProduct))
                                    .Concat(ValidateParameterConfiguration(queryParamsDictionary.Keys))
                                    .Concat(new[] { ValidateHostConfiguration(uriToValidate) })
                                    .Concat(ValidateParameterCombinationConfiguration(queryParamsDictionary.Where(parameter => parameter.Key != URI_PARAM_COUNTRY).ToDictionary(x => x.Key, x => x.Value)))
                                    .Concat(ValidateRequiredIntegerConfiguration(queryParamsDictionary))
                                    .Concat(ValidateParameterMandatoryConfiguration(queryParamsDictionary));

                    if (configurationRuleResults.All(validation => validation.IsValidConfig))
                    {
                        errorMessage = "";
                        return true;
                    }
                    else
                    {
                        errorMessage = configurationRuleResults
                            .First(validation => !validation.IsValidConfig).Message + Environment.NewLine;
                        return false;
                    }
                }
                else
                {
                    // Reached when query parsing throws, for instance on keys that differ only in
                    // case such as page and Page, which collide once lower-cased.
                    errorMessage = $"The syntax of uri '{uriString}' is invalid.{Environment.NewLine}";
                    return false;
                }
            }
            else
            {
                // A string that is not a well-formed absolute URI skips every later rule and
                // returns false with the syntax message, which carries no trailing newline.
                errorMessage = syntaxErrorMsg;
                return isValidUriSyntax;
            }
        }

        /// <summary>
        /// Keys are lower-cased but values keep their case. A key repeated with the same spelling
        /// is not an error: NameValueCollection.Get joins its values with commas, so
        /// page=a&amp;page=b gives the value a,b, which then fails page validation.
        /// </summary>
        private static bool TryParseQueryString(Uri uri, out Dictionary<string, string> queryParamsDictionary)
        {
            try
            {
                var queryParams = HttpUtility.ParseQueryString(uri.Query);
                queryParamsDictionary = queryParams.AllKeys
                    .Select(key => new KeyValuePair<string, string>(ToLowerCase(key), queryParams.Get(key)))
                    .ToDictionary(x => x.Key, x => x.Value);

                return true;
            }
            catch
            {
                // An empty dictionary is still assigned because an out parameter must be set on
                // every path.
                queryParamsDictionary = new Dictionary<string, string>();
                return false;
            }
        }

        internal static (bool IsValidSyntax, string ErrorMessage) ValidateUriSyntax(string inputUri)
        {
            // Relative strings, and strings with characters that need escaping such as an
            // unencoded space, fail here.
            if (!Uri.IsWellFormedUriString(inputUri, UriKind.Absolute))
            {
                return (IsValidSyntax: false, ErrorMessage: $"The syntax of uri '{inputUri}' is invalid");
            }
            return (IsValidSyntax: true, ErrorMessage: string.Empty);
        }

        /// <summary>
        /// Yields one result per query key, so a URI with three keys contributes three pairs.
        /// </summary>
        internal static IEnumerable<(bool IsValidParameterName, string ErrorMessage)> ValidateParameterConfiguration(IEnumerable<string> queryKeys)
        {
            return queryKeys.Select(key =>
            {
                return IsAllowedParam(key)
                ? (IsValidParameterName: true, ErrorMessage: "")
                : (IsValidParameterName: false, ErrorMessage: $"Uri parameter '{key}' is not supported");
            });
        }

        internal static (bool IsValidHostname, string ErrorMessage) ValidateHostConfiguration(Uri uriToValidate)
        {
            if (!IsValidHost(uriToValidate.Host))
            {
                return (IsValidHostname: false, ErrorMessage: $"Uri host {uriToValidate.Host} is not permitted");
            }
            return (IsValidHostname: true, ErrorMessage: string.Empty);
        }
        /// <summary>
        /// Checks against every known page, so an unrecognised page such as home fails here with
        /// the not-recognized message before the license rule can report it.
        /// </summary>
        internal static (bool IsValidPageDestination, string ErrorMessage) ValidatePageConfiguration(string page)
        {
            if (!IsValidPage(page, GetAllowedPages()))
            {
                return (IsValidPageDestination: false, ErrorMessage: $"Uri destination page '{page}' not recognized");
            }
            return (IsValidPageDestination: true, ErrorMessage: string.Empty);
        }

        /// <summary>
        /// A page that exists but is absent from the product's list, such as numberplate under the
        /// VIN product, fails here with the license message.
        /// </summary>
        internal static (bool IsValidPageDestination, string ErrorMessage) ValidatePageConfiguration(string page, CRSProduct product)
        {
            if (!IsValidPage(page, GetAllowedPages(product)))
            {
                return (IsValidPageDestination: false, ErrorMessage: $"Uri destination page '{page}' not allowed with your current license");
            }
            return (IsValidPageDestination: true, ErrorMessage: string.Empty);
        }

        /// <summary>
        /// Yields at most one result, since dictionary keys are unique; with no page key nothing is
        /// yielded and the missing page is reported by ValidateParameterMandatoryConfiguration
        /// instead.
        /// </summary>
        internal static IEnumerable<(bool IsValidPage, string ErrorMessage)> ValidateParameterConfiguration(IDictionary<string, string> parameters)
        {
            return parameters.Where(param => param.Key == URI_PARAM_PAGE)
                             .Select(param => param.Value)
                             .Select(page => ValidatePageConfiguration(page));
        }

        internal static IEnumerable<(bool IsValidPage, string ErrorMessage)> ValidateParameterConfiguration(IDictionary<string, string> parameters, CRSProduct product)
        {
            return parameters.Where(param => param.Key == URI_PARAM_PAGE)
                             .Select(param => param.Value)
                             .Select(page => ValidatePageConfiguration(page, product));
        }

        internal static IEnumerable<(bool IsValidParameter, string ErrorMessage)> ValidateParameterCombinationConfiguration(IDictionary<string, string> parameters)
        {
            // Uses IsNullOrWhiteSpace on the decoded value, so clear= and clear=%20 both fail;
            // this applies to every parameter passed in.
            return parameters.Select(paramater => !string.IsNullOrWhiteSpace(paramater.Value)
                    ? (IsValidParameter: true, ErrorMessage: string.Empty)
                    : (IsValidParameter: false, ErrorMessage: $"Uri parameter '{paramater.Key}' should not be empty"));
        }

        internal static IEnumerable<(bool IsValidConfig, string ErrorMessage)> ValidateParameterMandatoryConfiguration(IDictionary<string, string> parameters)
        {
            // The lookup runs on lower-cased keys, so Page=dcresults also counts as a provided
            // page.
            if (parameters.TryGetValue(URI_PARAM_PAGE, out string? page))
            {
                // Only key presence is checked here; regnr= counts as provided and is rejected by
                // the non-empty rule instead.
                IEnumerable<string> requiredParams = GetRequiredParameters(page).Select(ToLowerCase);
                return requiredParams.Select<string, (bool IsValidParameter, string ErrorMessage)>(requiredParam =>
                {
                    return parameters.ContainsKey(requiredParam)
                    ? (IsValidParameter: true, ErrorMessage: string.Empty)
                    : (IsValidParameter: false, ErrorMessage: $"Uri parameter '{requiredParam}' is required and not provided");
                });
            }
            else
            {
                // Without a page the URI always fails, whichever host it names.
                return new (bool IsValidParameter, string ErrorMessage)[] { (IsValidParameter: false, ErrorMessage: $"Uri parameter 'page' is required and not provided") };
            }
        }

        /// <summary>
        /// Yields nothing when country is absent, leaving a missing country to the mandatory rule.
        /// Otherwise it yields exactly one result: empty or whitespace fails, a value parsing to a
        /// positive int such as 31 passes, and 0, -5, NL or a number beyond int range fails with
        /// the unsupported-value message.
        /// </summary>
        internal static IEnumerable<(bool IsValidParameter, string ErrorMessage)> ValidateRequiredIntegerConfiguration(IDictionary<string, string> parameters)
        {
            if (parameters.TryGetValue(URI_PARAM_COUNTRY, out string? country))
            {
                if (string.IsNullOrWhiteSpace(country))
                {
                    yield return (IsValidParameter: false, ErrorMessage: $"Uri parameter '{URI_PARAM_COUNTRY}' should not be empty");
                    // Stopping here keeps an empty value from also being reported as unsupported.
                    yield break;
                }

                if (int.TryParse(country, out int countryInt) && countryInt > 0)
                {
                    yield return (IsValidParameter: true, ErrorMessage: string.Empty);
                    yield break;
                }
                yield return (IsValidParameter: false, ErrorMessage: $"Uri parameter {URI_PARAM_COUNTRY} does not support value '{country}'");
            }
        }
    }
}
