using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace com.fennozo.StringCrypto
{
    public class StringCryptoFunctions : IStringCryptoFunctions
    {
        private static volatile StringCryptoFunctions _default;

        private StringCryptoFunctions()
        {
        }

        /// <summary>
        /// Created on first access; the private constructor makes this the only way to get an
        /// instance.
        /// </summary>
        public static StringCryptoFunctions Default
        {
            get
            {
                if (_default == null)
                {
                    _default = new StringCryptoFunctions();
                }

                return StringCryptoFunctions._default;
            }
        }

        public string EncryptString(string input)
        {
            ICryptoTransform cryptoTransform = null;
            string encryptedString = string.Empty;
            byte[] encryptedBytes = null;

            // Whitespace-only input is rejected too, with ArgumentNullException rather than
            // ArgumentException.
            if (string.IsNullOrWhiteSpace(input))
            {
                throw new ArgumentNullException("input");
            }

            try
            {
                using (Aes cryptoEngine = this.createAesCryptoEngine())
                {
                    cryptoTransform = cryptoEngine.CreateEncryptor(cryptoEngine.Key, cryptoEngine.IV);

                    using (MemoryStream memStream = new MemoryStream())
                    {
                        using (CryptoStream cryptoStream = new CryptoStream(memStream, cryptoTransform, CryptoStreamMode.Write))
                        {
                            using (StreamWriter streamWriter = new StreamWriter(cryptoStream))
                            {
                                streamWriter.Write(input);
                            }

                            // Read only after the writer is disposed, because that disposes the
                            // CryptoStream, which writes the final padded block.
                            encryptedBytes = memStream.ToArray();
                            // Fewer than two bytes yields an empty string instead of Base64 text.
                            if (encryptedBytes.Length > 1)
                            {
                                encryptedString = Convert.ToBase64String(encryptedBytes);
                            }
                        }
                    }
                }
            }
            catch
            {
                throw;
            }

            return encryptedString;
        }

        public string DecryptString(string input)
        {
            ICryptoTransform cryptoTransform = null;
            string encryptedString = string.Empty;
            byte[] encryptedBytes = null;

            if (string.IsNullOrWhiteSpace(input))
            {
                throw new ArgumentNullException("input");
            }

            // Invalid Base64 throws FormatException here, before any AES engine is built.
            encryptedBytes = Convert.FromBase64String(input);

            try
            {
                using (Aes cryptoEngine = this.createAesCryptoEngine())
                {
                    cryptoTransform = cryptoEngine.CreateDecryptor(cryptoEngine.Key, cryptoEngine.IV);

                    using (MemoryStream memStream = new MemoryStream(encryptedBytes))
                    {
                        using (CryptoStream cryptoStream = new CryptoStream(memStream, cryptoTransform, CryptoStreamMode.Read))
                        {
                            using (StreamReader streamReader = new StreamReader(cryptoStream))
                            {
                                // The reader's default UTF-8 matches the StreamWriter default used
                                // when encrypting.
                                encryptedString = streamReader.ReadToEnd();
                            }
                        }
                    }
                }
            }
            catch
            {
                throw;
            }

            return encryptedString;
        }

        /// <summary>
        /// Each call builds an engine from the same key and IV, which is what lets DecryptString
        /// invert EncryptString. Both arrays must suit AES: a 16-byte IV and a 16, 24 or 32-byte
        /// key.
        /// </summary>
        private Aes createAesCryptoEngine()
        {
            byte[] key = Encoding.UTF8.GetBytes("KEY_PLACEHOLDER_");
            byte[] iv = Encoding.UTF8.GetBytes("IV_PLACEHOLDER__");
            Aes cryptoEngine = Aes.Create();
            cryptoEngine.Key = key;
            cryptoEngine.IV = iv;
            return cryptoEngine;
        }
    }
}
