/*
 * Loads subscription details from an XML file and refuses them if the file's hash no longer
 * matches its content. ReadSubscriptionInfo runs a small state loop: it checks the settings and
 * that the file exists, then calls IsCompromised, which strips the salt and hash attributes,
 * rehashes the rest plus a shared constant and deletes the file on mismatch, and only then parses
 * each element into the caller's SubscriptionInfo. Every method reaches the file through
 * getSubscriptionFilePath and the settings given to the constructor. Results are numeric error
 * codes, with 0 meaning success.
 */
using System;
using System.IO;
using System.Xml.Linq;
using com.fennozo.CRSGlobals.Constants.Enums;
using System.Threading.Tasks;
using com.fennozo.CRSSubscription.HelperFunctions;
using System.Text;
using System.Linq;

namespace com.fennozo.CRSSubscription
{
    /// <summary>
    /// The settings are cast to SubscriptionInfoXMLSettings for their File and Directory values,
    /// and the hash library is used with the same arguments that SubscriptionInfoXMLWriter passes
    /// to it.
    /// </summary>
    public class SubscriptionInfoXMLReader : ISubscriptionInfoReader
    {        
        private ISubscriptionInfoSettings _settings;
        private IHashLibrary _hashLib;


        public SubscriptionInfoXMLReader(ISubscriptionInfoSettings settings, IHashLibrary hashLib)
        {                     
            _settings = settings;
            _hashLib = hashLib;
        }

        /// <summary>
        /// Returns 0 or the first error code met; properties of info are only overwritten for
        /// elements that are present and parse, so the caller's existing values act as defaults.
        /// </summary>
        public async Task<int> ReadSubscriptionInfo(SubscriptionInfo info)
        {
            var infoSettings = _settings as SubscriptionInfoXMLSettings;
            var fullSubscriptionInfoPath = string.Empty;
            var state = 1;
            var error = 0;
            const int numStates = 3;

            // Each case runs once, in order, and the loop stops as soon as error is set.
            while(state <= numStates && error == 0)
            {
                switch(state)
                {
                    //Validate settings
                    case 1:
                        if(!await validSettings())
                        {
                            // Setting state to the last case lets the increment below push it past
                            // numStates, so the loop ends with error still 0 and info unread;
                            // invalid settings or a missing file therefore return 0 from this
                            // method.
                            state = numStates;                            
                        }
                        break;

                    case 2:
                        // IsCompromised validates the settings again and may delete the file; its
                        // own error code is passed through before its tamper result is looked at.
                        var compromisedResult = await IsCompromised();
                        if (compromisedResult != null)
                        {
                            error = compromisedResult.Error;

                            if(error == 0 && compromisedResult.Result)
                            {
                                // A hash mismatch with no other error means IsCompromised has
                                // already deleted the file, so the read is abandoned.
                                error = 20034;
                            }
                        }
                        break;

                    case 3:
                        fullSubscriptionInfoPath = getSubscriptionFilePath();
                        if (!string.IsNullOrWhiteSpace(fullSubscriptionInfoPath))
                        {
                            try
                            {
                                // ReadXMLFile runs on the thread pool and is tried up to 3 times,
                                // with 2 seconds between failed tries because RetryDelayed doubles
                                // the span; properties set during a failed try stay on info.
                                await RetryDelayed.DoActionWithRetryAsync(
                                    () => Task.Run(() => ReadXMLFile(info, fullSubscriptionInfoPath)), 
                                    TimeSpan.FromSeconds(1), 
                                    3);
                            }
                            catch
                            {
                                // Reached only after all three tries threw, for example when the
                                // file is locked or is not well-formed XML.
                                error = 20035;
                            }                           
                        }                        
                        break;
                }
                state++;
            }            
            return error;
        }

        /// <summary>
        /// Reads each known element by name; missing elements and values that fail to parse are
        /// skipped, leaving the property unchanged, and when a name repeats only the first element
        /// is used.
        /// </summary>
        private void ReadXMLFile(SubscriptionInfo info, string fullSubscriptionInfoPath)
        {
            XElement subscriptionInfoElement = null;
            using (FileStream fs = File.OpenRead(fullSubscriptionInfoPath))
            {

                // The S and H attributes on the root are not read here; they only matter to
                // IsCompromised.
                subscriptionInfoElement = XElement.Load(fs);
                //APPMODE
                if (subscriptionInfoElement.Elements("AppMode").Any())
                {
                    // Enum.TryParse accepts the member names the writer emits as well as numeric
                    // strings.
                    if (Enum.TryParse(subscriptionInfoElement.Element("AppMode").Value, out AppMode appMode))
                    {
                        info.AppMode = appMode;
                    }
                }
                //LICENSE TYPE
                if (subscriptionInfoElement.Elements("LicenseType").Any())
                {
                    if (Enum.TryParse(subscriptionInfoElement.Element("LicenseType").Value, out LicenseType licenseType))
                    {
                        info.LicenseType = licenseType;
                    }
                }
                //LICENSE VALIDITY
                if (subscriptionInfoElement.Elements("LicenseValidity").Any())
                {
                    if (Enum.TryParse(subscriptionInfoElement.Element("LicenseValidity").Value, out LicenseValidity licenseValidity))
                    {
                        info.LicenseValidity = licenseValidity;
                    }
                }
                //BUILD TYPE
                if (subscriptionInfoElement.Elements("BuildType").Any())
                {
                    if (Enum.TryParse(subscriptionInfoElement.Element("BuildType").Value, out CRSBuildType buildType))
                    {
                        info.BuildType = buildType;
                    }
                }
                //PRODUCT
                if (subscriptionInfoElement.Elements("Product").Any())
                {
                    if (Enum.TryParse(subscriptionInfoElement.Element("Product").Value, out CRSProduct product))
                    {
                        info.Product = product;
                    }
                }
                //LICENSE CODE
                if (subscriptionInfoElement.Elements("LicenseCode").Any())
                {
                    // Text values are copied as they stand, so an empty element gives an empty
                    // string.
                    info.LicenseCode = subscriptionInfoElement.Element("LicenseCode").Value;
                }
                //ACTIVATION CODE
                if (subscriptionInfoElement.Elements("ActivationCode").Any())
                {
                    info.ActivationCode = subscriptionInfoElement.Element("ActivationCode").Value;
                }
                //END DATE
                if (subscriptionInfoElement.Elements("EndDate").Any())
                {
                    // DateTime.TryParse uses the current culture; the writer stores EndDate in XML
                    // date-time format and ActivationDate as yyyy-MM-dd.
                    if (DateTime.TryParse(subscriptionInfoElement.Element("EndDate").Value, out DateTime endDate))
                    {
                        info.EndDate = endDate;
                    }
                }
                //ACTIVATION DATE
                if (subscriptionInfoElement.Elements("ActivationDate").Any())
                {
                    if (DateTime.TryParse(subscriptionInfoElement.Element("ActivationDate").Value, out DateTime activationDate))
                    {
                        info.ActivationDate = activationDate;
                    }
                }
                //RENEWAL COUNT
                if (subscriptionInfoElement.Elements("RenewalCount").Any())
                {
                    if (int.TryParse(subscriptionInfoElement.Element("RenewalCount").Value, out int renewalCount))
                    {
                        info.RenewalCount = renewalCount;
                    }
                }
                //DEVICE ID
                if (subscriptionInfoElement.Elements("DeviceID").Any())
                {
                    info.DeviceID = subscriptionInfoElement.Element("DeviceID").Value;
                }
                //COMPANY NAME
                if (subscriptionInfoElement.Elements("CompanyName").Any())
                {
                    info.CompanyName = subscriptionInfoElement.Element("CompanyName").Value;
                }
                //PARENT LICENSE CODE
                if (subscriptionInfoElement.Elements("ParentLicenseCode").Any())
                {
                    info.ParentLicenseCode = subscriptionInfoElement.Element("ParentLicenseCode").Value;
                }
                //PARENT END DATE
                if (subscriptionInfoElement.Elements("ParentEndDate").Any())
                {
                    if (DateTime.TryParse(subscriptionInfoElement.Element("ParentEndDate").Value, out DateTime parentEndDate))
                    {
                        info.ParentEndDate = parentEndDate;
                    }
                }
                //PARENT RENEWAL COUNT
                if (subscriptionInfoElement.Elements("ParentRenewalCount").Any())
                {
                    if (int.TryParse(subscriptionInfoElement.Element("ParentRenewalCount").Value, out int parentRenewalCount))
                    {
                        info.ParentRenewalCount = parentRenewalCount;
                    }
                }
                //PARENT PRODUCT
                if (subscriptionInfoElement.Elements("ParentProduct").Any())
                {
                    if (Enum.TryParse(subscriptionInfoElement.Element("ParentProduct").Value, out CRSProduct parentProduct))
                    {
                        info.ParentProduct = parentProduct;
                    }
                }
                //INTERALLICENSE TYPE
                if (subscriptionInfoElement.Elements("InternalLicenseType").Any())
                {
                    if (Enum.TryParse(subscriptionInfoElement.Element("InternalLicenseType").Value, out LicenseType internalLicenseType))
                    {
                        info.InternalLicenseType = internalLicenseType;
                    }
                }
                //HAS PREFONIG
                if (subscriptionInfoElement.Elements("HasPreConfig").Any())
                {
                    // Unlike the other fields, a HasPreConfig value that fails to parse resets the
                    // flag to false instead of leaving it unchanged.
                    if (bool.TryParse(subscriptionInfoElement.Element("HasPreConfig").Value, out bool value))
                    {
                        info.HasPreConfig = value;
                    }
                    else
                    {
                        info.HasPreConfig = false;
                    }
                }
            }
        }
        
        /// <summary>
        /// Reports whether the configured file exists and turns any exception into false; with null
        /// settings the path is empty, for which File.Exists returns false.
        /// </summary>
        public async Task<bool> SourceExist()
        {       
            return await Task.Run(() =>
            {
                try
                {
                    return File.Exists(getSubscriptionFilePath());
                }
                catch(Exception)
                {
                    return false;
                }
            });
        }       
        
        /// <summary>
        /// Result starts as true and becomes false only when the hash check passes, so it is also
        /// true when settings are invalid (error 20051) or the file can't be read or hashed
        /// (20036). On a mismatch the file is deleted and the error is 0, or 20050 if the delete
        /// fails.
        /// </summary>
        public async Task<BoolResult> IsCompromised()
        {
            XElement subscriptionInfoElement = null;            
            var fullSubscriptionInfoPath = string.Empty;
            var salt = string.Empty;
            var hashedContent = string.Empty;
            var isCompromised = true;           
            var result = new BoolResult();            
            var contentToCompare = new StringBuilder();
            var state = 1;
            var error = 0;
            const int numStates = 2;

            while (state <= numStates && error == 0)
            {
                switch (state)
                {
                    //Validate settings
                    case 1:
                        if (!await validSettings())
                        {
                            error = 20051;
                        }
                        break;

                    case 2:
                        fullSubscriptionInfoPath = getSubscriptionFilePath();
                        if (!string.IsNullOrWhiteSpace(fullSubscriptionInfoPath))
                        {
                            try
                            {
                                using (FileStream fs = File.OpenRead(fullSubscriptionInfoPath))
                                {
                                    subscriptionInfoElement = XElement.Load(fs);
                                    // Both attributes are removed before serializing because the
                                    // writer hashed the element before adding them; a missing
                                    // attribute leaves salt or hashedContent as an empty string.
                                    if (subscriptionInfoElement.Attributes("S").Any())
                                    {
                                        salt = subscriptionInfoElement.Attribute("S").Value;
                                        subscriptionInfoElement.Attribute("S").Remove();
                                    }
                                    if (subscriptionInfoElement.Attributes("H").Any())
                                    {
                                        hashedContent = subscriptionInfoElement.Attribute("H").Value;
                                        subscriptionInfoElement.Attribute("H").Remove();
                                    }
                                }
                                // Rebuilds the text the writer hashed: the element's serialized
                                // XML followed by the shared constant, so any change to element
                                // content or order changes this string.
                                contentToCompare.Append(subscriptionInfoElement.ToString());                                
                                contentToCompare.Append(new CRSSubscriptionConstants().SHARED); 

                                // Uses the salt read from S and the same 7500 and 64 that
                                // SubscriptionInfoXMLWriter passes to GetHash.
                                if (_hashLib.Valid(contentToCompare.ToString(), salt, 7500, 64, hashedContent))
                                {
                                    isCompromised = false;
                                    // This break leaves the switch, not the while loop; the loop
                                    // still ends because state 2 is the last one.
                                    break;
                                }

                                //Settings seems to be tampered, so restore to default value
                                error = await Task.Run(() =>{
                                    try
                                    {
                                        File.Delete(fullSubscriptionInfoPath);
                                        return 0;
                                    }
                                    catch (Exception)
                                    {
                                        return 20050;
                                    }
                                });
                            }
                            catch
                            {
                                //Cannot check for tampering, so something is wrong.
                                error = 20036;    
                            }
                        }                        
                        break;
                }
                state++;
            }

            result.Error = error;
            result.Result = isCompromised;
            return result;         
        }

        /// <summary>
        /// Deletes the configured file and returns 0 when the path is empty; File.Delete does not
        /// throw for a file that doesn't exist, so only failures such as denied access give 20042.
        /// </summary>
        public async Task<int> RemoveSubscriptionInfo()
        {
            var error = 0;
            var removeResult = new BoolResult();
            var fullSubscriptionInfoPath = getSubscriptionFilePath();

            if (!string.IsNullOrWhiteSpace(fullSubscriptionInfoPath))
            {
                error = await Task.Run(() =>
                {
                    try
                    {
                        File.Delete(fullSubscriptionInfoPath);
                        return 0;
                    }
                    catch (Exception)
                    {
                        return 20042;
                    }
                });                
            }                        
            return error;
        }

        /// <summary>
        /// Checks in order and stops at the first failure: settings present (20045), file name
        /// given (20046), directory exists if one is named (20047), and the combined file exists
        /// (20048); only pass or fail is returned, the codes are dropped.
        /// </summary>
        private async Task<bool> validSettings()
        {
            var infoSettings = _settings as SubscriptionInfoXMLSettings;
            var valid = false;
            var state = 1;
            var error = 0;
            const int numStates = 4;

            while(state <= numStates && error == 0)
            {
                switch(state)
                {
                    case 1:
                        if (_settings == null)
                        {
                            error = 20045;
                        }
                        break;

                    case 2:
                        if (string.IsNullOrWhiteSpace(infoSettings.File))
                        {
                            error = 20046;
                        }
                        break;

                    case 3:
                        // A blank directory skips this check, and the file name is then used as
                        // given, relative to the current directory when it isn't rooted.
                        if (!string.IsNullOrWhiteSpace(infoSettings.Directory))
                        {
                            error = await Task.Run(() =>
                            {
                                try
                                {
                                    if (Directory.Exists(infoSettings.Directory))
                                    {
                                        return 0;
                                    }

                                    return 20047;
                                }
                                catch (Exception)
                                {
                                    return 20047;
                                }
                            });                            
                        }
                        break;

                    case 4:
                        if(await SourceExist())
                        {
                            valid = true;
                        }
                        else
                        {
                            error = 20048;
                        }
                        break;
                }
                state++;
            }


            if(error == 0)
            {
                valid = true;
            }
            return valid;
        }        

        /// <summary>
        /// Combines directory and file name, e.g. directory C:\data and file sub.xml give
        /// C:\data\sub.xml; Path.Combine returns the file name alone if it is already rooted, and
        /// an empty string is returned when there are no settings.
        /// </summary>
        private string getSubscriptionFilePath()
        {
            var fullSubscriptionInfoPath = string.Empty;
            var infoSettings = _settings as SubscriptionInfoXMLSettings;

            if(_settings != null)
            {
                if(string.IsNullOrWhiteSpace(infoSettings.Directory))
                {
                    fullSubscriptionInfoPath = infoSettings.File;
                }
                else
                {
                    fullSubscriptionInfoPath = System.IO.Path.Combine(infoSettings.Directory, infoSettings.File);
                }
            }
            return fullSubscriptionInfoPath;
        }
    }
}
