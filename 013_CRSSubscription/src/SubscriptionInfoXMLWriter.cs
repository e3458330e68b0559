/*
 * Saves subscription details to an XML file signed with a salted hash so that
 * SubscriptionInfoXMLReader can detect later edits. WriteSubscriptionInfo steps through four
 * states: check the input, validate the settings, build and hash the XML element, then write it to
 * the configured path. The hash covers the element's serialized text plus a shared constant and is
 * stored, with its base64 salt, as the H and S attributes added after hashing. Any failure ends
 * the sequence with a numeric error code, and 0 means success.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Xml.Linq;
using com.fennozo.CRSSubscription.HelperFunctions;
using System.Text;
using System.Linq;

namespace com.fennozo.CRSSubscription
{
    public class SubscriptionInfoXMLWriter : ISubscriptionInfoWriter
    {                
        private ISubscriptionInfoSettings _settings;
        private IHashLibrary _hashLib;

        public SubscriptionInfoXMLWriter(ISubscriptionInfoSettings settings, IHashLibrary hashLib)
        {         
            _settings = settings;
            _hashLib = hashLib;
        }

        /// <summary>
        /// Returns 0 or the first error code; unlike the reader's validation, the target file need
        /// not exist yet, only a named directory.
        /// </summary>
        public async Task<int> WriteSubscriptionInfo(SubscriptionInfo info)
        {            
            XElement subscriptionInfoElement = null;
            var settings = _settings as SubscriptionInfoXMLSettings;
            var contentToHash = new StringBuilder();
            var fullSubscriptionInfoPath = string.Empty;
            var salt = string.Empty;
            var hashedContent = string.Empty;
            var retryCount = 0;
            var state = 1;
            var error = 0;
            const int numStates = 4;

            while(state <= numStates && error == 0)
            {
                switch (state)
                {
                    case 1:
                        if (info == null)
                        {
                            error = 20001;
                        }
                        break;

                    case 2:
                        // validSettings returns its own code (20005, 20007 or 20008), which ends
                        // the loop directly.
                        error = await validSettings();                            
                        break;

                    case 3:
                        try
                        {
                            // Element names must stay in line with the names the reader looks up;
                            // enums are written by member name, EndDate in XML date-time format,
                            // ActivationDate as yyyy-MM-dd, and a null string gives an empty
                            // element. DaysLeft is written but the reader never reads it.
                            subscriptionInfoElement = new XElement("SubscriptionInfo",
                                    new XElement("AppMode", info.AppMode),
                                    new XElement("LicenseType", info.LicenseType),
                                    new XElement("LicenseValidity", info.LicenseValidity),
                                    new XElement("BuildType", info.BuildType),
                                    new XElement("Product", info.Product),
                                    new XElement("LicenseCode", info.LicenseCode),
                                    new XElement("ActivationCode", info.ActivationCode),
                                    new XElement("EndDate", info.EndDate),
                                    new XElement("DaysLeft", info.DaysLeft),
                                    new XElement("ActivationDate", info.ActivationDate.ToString("yyyy-MM-dd")),
                                    new XElement("RenewalCount", info.RenewalCount),
                                    new XElement("DeviceID", info.DeviceID),
                                    new XElement("HasPreConfig", info.HasPreConfig)
                                );

                            //COMPANY NAME
                            if (!string.IsNullOrWhiteSpace(info.CompanyName))
                            {
                                // Omitted when blank, so the reader then leaves CompanyName
                                // unchanged.
                                subscriptionInfoElement.Add(
                                    new XElement("CompanyName", info.CompanyName));
                            }

                            // PARENT LICENSE INFO
                            if (info.Product == CRSGlobals.Constants.Enums.CRSProduct.CRSLimsReportAnalyzer)
                            {
                                // Parent details are written only for this product; for any other
                                // product they are left out, and the reader keeps whatever values
                                // info already had.
                                if (!string.IsNullOrWhiteSpace(info.ParentLicenseCode))
                                {
                                    subscriptionInfoElement.Add(
                                        new XElement("ParentLicenseCode", info.ParentLicenseCode));
                                }

                                if (info.ParentEndDate != null)
                                {
                                    subscriptionInfoElement.Add(
                                        new XElement("ParentEndDate", info.ParentEndDate));
                                }

                                // A renewal count of 0 or less is not written.
                                if (info.ParentRenewalCount > 0)
                                {
                                    subscriptionInfoElement.Add(
                                        new XElement("ParentRenewalCount", info.ParentRenewalCount));
                                }

                                // The unknown product value counts as no parent product and is
                                // omitted.
                                if (info.ParentProduct != CRSGlobals.Constants.Enums.CRSProduct.CRS_PRODUCTID_UKNOWN)
                                {
                                    subscriptionInfoElement.Add(
                                        new XElement("ParentProduct", info.ParentProduct));
                                }
                                if (info.InternalLicenseType != null)
                                {
                                    subscriptionInfoElement.Add(
                                        new XElement("InternalLicenseType", info.InternalLicenseType));
                                }
                            }

                            // The element is hashed before the S and H attributes exist; the
                            // reader removes both before rehashing so it sees the same text.
                            contentToHash.Append(subscriptionInfoElement.ToString());
                            contentToHash.Append(new CRSSubscriptionConstants().SHARED);

                            // A new salt is requested on each call and stored base64-encoded in S,
                            // which the reader passes back to the hash check unchanged.
                            salt = Convert.ToBase64String(_hashLib.CreateSalt(32));
                            // 7500 and 64 are the same values the reader passes to Valid.
                            hashedContent = _hashLib.GetHash(contentToHash.ToString(), salt, 7500, 64);

                            subscriptionInfoElement.Add(new XAttribute("S", salt));
                            subscriptionInfoElement.Add(new XAttribute("H", hashedContent));

                        }
                        catch
                        {
                            // Any exception while building or hashing, such as one from the hash
                            // library, ends the write with 20002.
                            error = 20002;
                        }
                        break;

                    case 4:
                        fullSubscriptionInfoPath = getSubscriptionFilePath();
                        if(!string.IsNullOrWhiteSpace(fullSubscriptionInfoPath))
                        {
                            // Catches run from derived to base type: ArgumentNullException before
                            // ArgumentException, and PathTooLongException and
                            // DirectoryNotFoundException before IOException; C# rejects a catch
                            // placed after one for its base type.
                            try
                            {
                                // File.Create overwrites an existing file, so the previous signed
                                // content is replaced in full.
                                using (FileStream fs = File.Create(fullSubscriptionInfoPath))
                                {
                                    subscriptionInfoElement.Save(fs, SaveOptions.OmitDuplicateNamespaces);
                                }
                            }
                            catch (UnauthorizedAccessException)
                            {
                                error = 20052;
                            }
                            catch (ArgumentNullException)
                            {
                                error = 20053;
                            }
                            catch (ArgumentException)
                            {
                                error = 20054;
                            }
                            catch (PathTooLongException)
                            {
                                error = 20055;
                            }
                            catch (DirectoryNotFoundException)
                            {
                                error = 20056;
                            }
                            catch (IOException)
                            {
                                error = 20057;
                            }
                            catch (NotSupportedException)
                            {
                                error = 20058;
                            }
                            catch (Exception)
                            {
                                error = 20004;                                    
                            }
                            finally
                            {
                                // On the first failure the error is cleared and state set to 3;
                                // the increment below makes it 4, so only the save is repeated,
                                // with the same element and hash. A second failure keeps its code,
                                // e.g. two IOExceptions return 20057.
                                if(error != 0)
                                {
                                    //Retry if an error occurred. Maybe corrupted file
                                    if (retryCount == 0)
                                    {
                                        error = 0;
                                        retryCount++;
                                        state = 3;
                                    }
                                }
                            }
                            // Leaves the switch, so the 20003 below is set only when the path is
                            // blank.
                            break;
                        }
                        error = 20003;                            
                        break;
                }
                state++;
            }
            return error;
        }        

        /// <summary>
        /// Returns the first failing code: 20005 for no settings, 20007 for no file name, 20008
        /// when a named directory is missing or can't be checked; a blank directory passes.
        /// </summary>
        private async Task<int> validSettings()
        {
            var infoSettings = _settings as SubscriptionInfoXMLSettings;
            var state = 1;
            var error = 0;
            const int numStates = 3;

            while(state <= numStates && error == 0)
            {
                switch (state)
                {
                    case 1:
                        if (_settings == null)
                        {
                            error = 20005;
                        }
                        break;

                    case 2:
                        if (string.IsNullOrWhiteSpace(infoSettings.File))
                        {
                            error = 20007;
                        }
                        break;

                    case 3:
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

                                    return 20008;
                                }
                                catch (Exception)
                                {
                                    return 20008;
                                }
                            });
                        }
                        break;
                }
                state++;
            }
            return error;
        }

        /// <summary>
        /// Uses the same path rule as the reader's getSubscriptionFilePath; if the two differed,
        /// the reader would look for a file the writer never wrote.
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
