/*
 * Hashes strings with PBKDF2. CreateSalt fills a buffer from the one RandomNumberGenerator this
 * instance creates. GetHash derives a key of the requested size from the UTF-8 bytes of the text,
 * and Valid recomputes that key and compares it with a stored one. The string overloads only
 * convert salt and hash to and from Base64 around the byte[] versions.
 */
namespace com.fennozo.CRSSubscription;
using System;
using System.Security.Cryptography;
using System.Text;

public class HashLibrary : IHashLibrary
{
    private RandomNumberGenerator _saltRandom;

    public HashLibrary()
    {
        _saltRandom = RandomNumberGenerator.Create();
    }

    public byte[] CreateSalt(int saltSize)
    {
        byte[] buffer = new byte[saltSize];
        _saltRandom.GetBytes(buffer);

        return buffer;
    }

    public byte[] GetHash(string contentToHash, byte[] salt, int iterations, int hashByteSize)
    {
        var bytes = Encoding.UTF8.GetBytes(contentToHash);

        // This Rfc2898DeriveBytes constructor uses HMAC-SHA1 and throws ArgumentException for a
        // salt under 8 bytes. The same text, salt, iterations and size always give the same bytes.
        var pbkdf2 = new Rfc2898DeriveBytes(bytes, salt, iterations);

        return pbkdf2.GetBytes(hashByteSize);
    }

    public string GetHash(string contentToHash, string base64Salt, int iterations, int hashByteSize)
    {
        // Convert.FromBase64String throws FormatException on malformed input. A 32-byte salt is 44
        // Base64 characters.
        byte[] saltBytes = Convert.FromBase64String(base64Salt);
        byte[] hashBytes = GetHash(contentToHash, saltBytes, iterations, hashByteSize);

        return Convert.ToBase64String(hashBytes);
    }

    public bool Valid(string contentToCompare, byte[] salt, int iterations, int hashByteSize, byte[] actualBytes)
    {
        byte[] hashContentBytes = GetHash(contentToCompare, salt, iterations, hashByteSize);

        return compareBytes(actualBytes, hashContentBytes);
    }

    public bool Valid(string contentToCompare, string base64Salt, int iterations, int hashByteSize, string base64HashContent)
    {
        byte[] saltBytes = Convert.FromBase64String(base64Salt);
        byte[] hashBytesActual = Convert.FromBase64String(base64HashContent);
        return Valid(contentToCompare, saltBytes, iterations, hashByteSize, hashBytesActual);
    }

    private bool compareBytes(byte[] a, byte[] b)
    {
        // A length mismatch sets diff before the loop, and the loop visits every shared index
        // without stopping early. So 63 matching bytes against a 64-byte hash still return false.
        var diff = (uint)a.Length ^ (uint)b.Length;
        for (int i = 0; i < a.Length && i < b.Length; i++)
            diff |= (uint)a[i] ^ (uint)b[i];
        return diff == 0;
    }
}
