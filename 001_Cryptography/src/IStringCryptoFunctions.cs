namespace com.fennozo.StringCrypto
{
    /// <summary>
    /// Pairs a string encryptor with the decryptor that reverses its output.
    /// </summary>
    public interface IStringCryptoFunctions
    {
        string EncryptString(string input);

        string DecryptString(string input);
    }
}
