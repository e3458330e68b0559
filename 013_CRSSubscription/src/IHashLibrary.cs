/*
 * Contract for salted, iterated hashing: creating a salt of a given size, hashing content, and
 * checking content against an expected hash.
 */
using System.Security.Cryptography;

namespace com.fennozo.CRSSubscription
{
    public interface IHashLibrary { 

        byte[] CreateSalt(int saltSize);
        string GetHash(string contentToHash, string base64Salt, int iterations, int hashByteSize);
        byte[] GetHash(string contentToHash, byte[] salt, int iterations, int hashByteSize);
        /// <summary>
        /// String overloads carry the salt and hash as base64 text, and byte overloads take raw
        /// bytes.
        /// </summary>
        bool Valid(string contentToCompare, string base64Salt, int iterations, int hashByteSize, string base64HashContent);
        bool Valid(string contentToCompare, byte[] salt, int iterations, int hashByteSize, byte[] actualBytes); 

    }
}
