/*
 * Builds two hardware-bound codes from the device fingerprint that IDeviceInfo supplies.
 * CreateIdCode interleaves an 8-character licence code with 17 fingerprint characters into a
 * 29-character pattern of five dash-separated groups of five. It caches the result in
 * _identificationCode, so later calls with the same licence code return it without reading the
 * fingerprint again. CreateMachineCode returns only the 17 fingerprint characters and caches
 * nothing. When the raw fingerprint is not exactly 17 characters, both methods derive 17 digits
 * the same way, so for the same fingerprint the machine code equals the fingerprint slots of the
 * ID code read left to right.
 */
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Models.Exceptions;
using Microsoft.Extensions.Logging;
using System;
using System.Text;

namespace com.fennozo.CRS.Windows.Services
{
    public class CRSIdentificationCodeService : ICRSIdentificationCodeService
    {
        /// <summary>
        /// Codes passed to CRSException.Create; 35501 marks a licence code whose length is not 8.
        /// </summary>
        private enum Errors
        {
            CREATEIDCODE_LICENCECODE_INCORRECT_ERROR = 35501,
        }

        private readonly ILogger _logger;
        private readonly IDeviceInfo _deviceInfo;

        /// <summary>
        /// Placeholder in the template. StringBuilder.Replace with a start index and count of 1
        /// swaps a position only if it still holds this character, so every setter relies on the
        /// slots it writes still being zero.
        /// </summary>
        private const char _zeroChar = '0';

        /// <summary>
        /// Last ID code built. CreateIdCode reuses it while the licence code read back from it
        /// matches; it is empty when none was built or the fingerprint could not be read.
        /// </summary>
        private string _identificationCode = string.Empty;

        public CRSIdentificationCodeService(ILogger<CRSIdentificationCodeService> logger, IDeviceInfo deviceInfo)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _deviceInfo = deviceInfo ?? throw new ArgumentNullException(nameof(deviceInfo));
        }

        /// <summary>
        /// identification number consists of licence code + hardware fingerprint
        /// </summary>
        /// <param name="licenseCode">8 character code</param>
        public string CreateIdCode(string licenseCode, FPType hardwareFingerPrintType = FPType.UNKNOWN)
        {
            Fingerprint fingerprint = null;
            // The digit slots are indices 0-4, 6-10, 12-16, 18-22 and 24-28, with dashes at 5, 11,
            // 17 and 23; the licence code takes 8 slots and the fingerprint the other 17.
            StringBuilder identificationNumber = new StringBuilder("00000-00000-00000-00000-00000");

            // A null or blank licence code skips all work and returns whatever is cached, which
            // may be empty.
            if (!string.IsNullOrWhiteSpace(licenseCode))
            {
                // reset the identification code if it was created for another license code
                if (!licenseCode.Equals(ExtractLicenseCodeFromID()))
                {
                    // Any mismatch forces a rebuild, including an empty cache, for which
                    // ExtractLicenseCodeFromID returns an empty string.
                    _identificationCode = string.Empty;
                }

                if (string.IsNullOrWhiteSpace(_identificationCode))
                {
                    // A licence code that matched the cache already has 8 characters, because
                    // ExtractLicenseCodeFromID returns 8 or none, so this check covers every code
                    // that reaches a rebuild.
                    if (licenseCode.Length != 8)
                    {
                        throw CRSException.Create((int)Errors.CREATEIDCODE_LICENCECODE_INCORRECT_ERROR, new InvalidOperationException("licencecode:" + licenseCode));
                    }

                    // set the license code to identification code
                    SetLincenceCodeInIDCode(identificationNumber, licenseCode);

                    // get the hardware fingerprint
                    fingerprint = _deviceInfo.GetFingerPrint(hardwareFingerPrintType);

                    // add the hardware fingerprint string directly into the identification code, else hash it and double hash it.
                    if (fingerprint != null && fingerprint.Error == 0 && !string.IsNullOrWhiteSpace(fingerprint.FingerPrintString) && fingerprint.FingerPrintType > FPType.UNKNOWN)
                    {
                        // validate the fingerprint sting is correct length
                        if (fingerprint.FingerPrintString.Length == 17)
                        {
                            // A 17-character fingerprint exactly fills the 17 slots the licence
                            // leaves free, so it is copied in unchanged.
                            _logger.LogInformation($"{nameof(CreateIdCode)}:: Using hardware fingerprint directly");

                            SetIDCodeFromFingerPrint(identificationNumber, fingerprint.FingerPrintString);
                        }
                        else
                        {
                            _logger.LogInformation($"{nameof(CreateIdCode)}:: Using hashed and double hashed hardware fingerprint, current {nameof(fingerprint.FingerPrintString)} length ({fingerprint.FingerPrintString.Length}) unusable");
                            // Any other length, shorter or longer, is reduced to 17 digits through
                            // two rounds of ComputeHash.
                            SetIDCodeWithHashedAndDoubleHashedFingerPrint(identificationNumber, fingerprint);
                        }

                        // Cached only on success, so the next call with the same licence code
                        // returns at once.
                        _identificationCode = identificationNumber.ToString();
                    }
                    else
                    {
                        _logger.LogWarning($"{nameof(CreateIdCode)}:: Unable to create hardware fingerprint");
                        // Clearing the cache makes this call return empty and the next call retry
                        // the fingerprint.
                        _identificationCode = string.Empty;
                    }
                }
            }

            return _identificationCode;
        }

        /// <summary>
        /// Returns an empty string when the fingerprint is null, reports an error, is blank or has
        /// a type not above UNKNOWN. Otherwise it returns 17 characters. IDeviceInfo is queried on
        /// every call.
        /// </summary>
        public string CreateMachineCode(FPType hardwareFingerPrintType = FPType.UNKNOWN)
        {
            string hardwarFingerPrintMachineCodeWithFormat = string.Empty;

            // Get the hardware fingerprint
            var fingerprint = _deviceInfo.GetFingerPrint(hardwareFingerPrintType);

            if (fingerprint != null && fingerprint.Error == 0 && !string.IsNullOrWhiteSpace(fingerprint.FingerPrintString) && fingerprint.FingerPrintType > FPType.UNKNOWN)
            {
                // validate the fingerprint sting is correct length
                if (fingerprint.FingerPrintString.Length == 17)
                {
                    hardwarFingerPrintMachineCodeWithFormat = fingerprint.FingerPrintString;
                }
                else
                {
                    hardwarFingerPrintMachineCodeWithFormat = SetMachineCode(fingerprint);
                }
            }

            return hardwarFingerPrintMachineCodeWithFormat;
        }

        /// <summary>
        /// Reads the licence characters back from indices 1, 3, 6, 10, 14, 20, 24 and 28, the same
        /// slots SetLincenceCodeInIDCode writes. Unless the cache holds exactly 29 characters it
        /// returns an empty string, which CreateIdCode treats as no match.
        /// </summary>
        private string ExtractLicenseCodeFromID()
        {
            StringBuilder licenseCode = new StringBuilder();
            int identificationCodeLength = 29;

            if (!string.IsNullOrWhiteSpace(_identificationCode) && _identificationCode.Length == identificationCodeLength)
            {
                licenseCode.Append(_identificationCode.Substring(1, 1));
                licenseCode.Append(_identificationCode.Substring(3, 1));
                licenseCode.Append(_identificationCode.Substring(6, 1));
                licenseCode.Append(_identificationCode.Substring(10, 1));
                licenseCode.Append(_identificationCode.Substring(14, 1));
                licenseCode.Append(_identificationCode.Substring(20, 1));
                licenseCode.Append(_identificationCode.Substring(24, 1));
                licenseCode.Append(_identificationCode.Substring(28, 1));
            }

            return licenseCode.ToString();
        }

        /// <summary>
        /// Turns the input's UTF-16 code units into an 8-character decimal string. Each character
        /// is added to a running uint and mixed by a shift-add and a shift-xor, then three final
        /// mixes run; uint overflow wraps in the default unchecked context. The result is taken
        /// modulo 100000000 to keep at most 8 digits, and shorter results are padded with zeros on
        /// the right, not the left, so 12345 becomes "12345000". A null or empty input returns an
        /// empty string.
        /// </summary>
        private string ComputeHash(string stringToHash)
        {
            int module = 100000000;
            uint hashValue = 0;
            uint sum = 0;
            StringBuilder sbHashResult = new StringBuilder();

            const int hashResultLength = 8;

            if (!string.IsNullOrEmpty(stringToHash))
            {
                for (int index = 0; index < stringToHash.Length; index++)
                {
                    uint ch = stringToHash[index];

                    sum += ch;
                    sum += (sum << 10);
                    sum ^= (sum >> 6);
                }

                sum += (sum << 3);
                sum ^= (sum >> 11);
                sum += (sum << 15);

                hashValue = (uint)(sum % module);

                sbHashResult.Append(hashValue);

                while (sbHashResult.Length < hashResultLength)
                {
                    sbHashResult.Append("0");
                }
            }

            return sbHashResult.ToString();
        }

        /// <summary>
        /// Writes licence characters 0-7 into slots 1, 3, 6, 10, 14, 20, 24 and 28, and
        /// ExtractLicenseCodeFromID must read the same indices. Any other length leaves the
        /// template unchanged.
        /// </summary>
        private void SetLincenceCodeInIDCode(StringBuilder identificationNumber, string licenceCode)
        {
            if (licenceCode.Length == 8)
            {
                identificationNumber.Replace(_zeroChar, licenceCode[0], 1, 1);
                identificationNumber.Replace(_zeroChar, licenceCode[1], 3, 1);
                identificationNumber.Replace(_zeroChar, licenceCode[2], 6, 1);
                identificationNumber.Replace(_zeroChar, licenceCode[3], 10, 1);
                identificationNumber.Replace(_zeroChar, licenceCode[4], 14, 1);
                identificationNumber.Replace(_zeroChar, licenceCode[5], 20, 1);
                identificationNumber.Replace(_zeroChar, licenceCode[6], 24, 1);
                identificationNumber.Replace(_zeroChar, licenceCode[7], 28, 1);
            }
        }

        /// <summary>
        /// Fills the free slots in ascending order. With the licence slots still zero,
        /// "ABCDEFGHIJKLMNOPQ" gives "A0B0C-0DEF0-GH0IJ-KL0MN-0OPQ0"; any other length writes
        /// nothing.
        /// </summary>
        private void SetIDCodeFromFingerPrint(StringBuilder identificationNumber, string fingerPrintString)
        {
            if (fingerPrintString.Length == 17)
            {
                identificationNumber.Replace(_zeroChar, fingerPrintString[0], 0, 1);
                identificationNumber.Replace(_zeroChar, fingerPrintString[1], 2, 1);
                identificationNumber.Replace(_zeroChar, fingerPrintString[2], 4, 1);
                identificationNumber.Replace(_zeroChar, fingerPrintString[3], 7, 1);
                identificationNumber.Replace(_zeroChar, fingerPrintString[4], 8, 1);
                identificationNumber.Replace(_zeroChar, fingerPrintString[5], 9, 1);
                identificationNumber.Replace(_zeroChar, fingerPrintString[6], 12, 1);
                identificationNumber.Replace(_zeroChar, fingerPrintString[7], 13, 1);
                identificationNumber.Replace(_zeroChar, fingerPrintString[8], 15, 1);
                identificationNumber.Replace(_zeroChar, fingerPrintString[9], 16, 1);
                identificationNumber.Replace(_zeroChar, fingerPrintString[10], 18, 1);
                identificationNumber.Replace(_zeroChar, fingerPrintString[11], 19, 1);
                identificationNumber.Replace(_zeroChar, fingerPrintString[12], 21, 1);
                identificationNumber.Replace(_zeroChar, fingerPrintString[13], 22, 1);
                identificationNumber.Replace(_zeroChar, fingerPrintString[14], 25, 1);
                identificationNumber.Replace(_zeroChar, fingerPrintString[15], 26, 1);
                identificationNumber.Replace(_zeroChar, fingerPrintString[16], 27, 1);
            }
        }

        /// <summary>
        /// Fills the same 17 slots in order: eight hash digits, then four digits of the hash of
        /// that hash, one type digit at slot 21, and the last four digits of the second hash. The
        /// type digit is the first character of the fingerprint type's integer value, so a value of
        /// 12 would give '1'.
        /// </summary>
        private void SetIDCodeWithHashedAndDoubleHashedFingerPrint(StringBuilder identificationNumber, Fingerprint fingerPrint)
        {
            string hardwareFingerPrintHashed = string.Empty;
            string hardwarFingerPrintDoubleHashed = string.Empty;
            string hardwareFingerPrintType = $"{(int)fingerPrint.FingerPrintType}";

            hardwareFingerPrintHashed = ComputeHash(fingerPrint.FingerPrintString);

            identificationNumber.Replace(_zeroChar, hardwareFingerPrintHashed[0], 0, 1);
            identificationNumber.Replace(_zeroChar, hardwareFingerPrintHashed[1], 2, 1);
            identificationNumber.Replace(_zeroChar, hardwareFingerPrintHashed[2], 4, 1);
            identificationNumber.Replace(_zeroChar, hardwareFingerPrintHashed[3], 7, 1);
            identificationNumber.Replace(_zeroChar, hardwareFingerPrintHashed[4], 8, 1);
            identificationNumber.Replace(_zeroChar, hardwareFingerPrintHashed[5], 9, 1);
            identificationNumber.Replace(_zeroChar, hardwareFingerPrintHashed[6], 12, 1);
            identificationNumber.Replace(_zeroChar, hardwareFingerPrintHashed[7], 13, 1);

            // Both hash inputs are non-blank on the path from CreateIdCode, so each hash has 8
            // characters and indices 0-7 are in range.
            hardwarFingerPrintDoubleHashed = ComputeHash(hardwareFingerPrintHashed);

            identificationNumber.Replace(_zeroChar, hardwarFingerPrintDoubleHashed[0], 15, 1);
            identificationNumber.Replace(_zeroChar, hardwarFingerPrintDoubleHashed[1], 16, 1);
            identificationNumber.Replace(_zeroChar, hardwarFingerPrintDoubleHashed[2], 18, 1);
            identificationNumber.Replace(_zeroChar, hardwarFingerPrintDoubleHashed[3], 19, 1);
            identificationNumber.Replace(_zeroChar, hardwareFingerPrintType[0], 21, 1);
            identificationNumber.Replace(_zeroChar, hardwarFingerPrintDoubleHashed[4], 22, 1);
            identificationNumber.Replace(_zeroChar, hardwarFingerPrintDoubleHashed[5], 25, 1);
            identificationNumber.Replace(_zeroChar, hardwarFingerPrintDoubleHashed[6], 26, 1);
            identificationNumber.Replace(_zeroChar, hardwarFingerPrintDoubleHashed[7], 27, 1);
        }

        /// <summary>
        /// Joins the same pieces in the same order as the hashed ID code slots, giving 17
        /// characters.
        /// </summary>
        private string SetMachineCode(Fingerprint fingerPrint)
        {
            string machineCode = string.Empty;
            string hardwareFingerPrintType = $"{(int)fingerPrint.FingerPrintType}";
            string hardwareFingerPrintHashed = ComputeHash(fingerPrint.FingerPrintString);
            string hardwarFingerPrintDoubleHashed = string.Empty;

            hardwarFingerPrintDoubleHashed = ComputeHash(hardwareFingerPrintHashed);

            // For example, hash "12345678", double hash "87654321" and type 2 give "12345678" +
            // "8765" + "2" + "4321" = "12345678876524321".
            machineCode = hardwareFingerPrintHashed + hardwarFingerPrintDoubleHashed.Substring(0, 4) + hardwareFingerPrintType[0] + hardwarFingerPrintDoubleHashed.Substring(4, 4);

            return machineCode;
        }
    }
}
