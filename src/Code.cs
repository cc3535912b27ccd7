/*
 * Encrypts and decrypts UTF-8 strings with DES, passing ciphertext around as Base64 text. Both
 * methods use the static IV field, and each returns its input unchanged when any step throws, so
 * callers cannot tell a failure from a pass-through.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

public class Code
{
    private static byte[] IV = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

    public static string DecryptDES(string decryptString, string decryptKey)
    {
        try
        {
            // Key bytes are the UTF-8 encoding of the whole decryptKey. A key that does not encode
            // to the 8 bytes DES needs, text that is not Base64, or a padding mismatch throws and
            // is caught below.
            byte[] bytes = Encoding.UTF8.GetBytes(decryptKey);
            byte[] inputBuffer = Convert.FromBase64String(decryptString);
            DESCryptoServiceProvider provider = new DESCryptoServiceProvider();
            MemoryStream stream = new MemoryStream();
            CryptoStream cryptoStream = new CryptoStream(stream, provider.CreateDecryptor(bytes, IV), CryptoStreamMode.Write);
            cryptoStream.Write(inputBuffer, 0, inputBuffer.Length);
            cryptoStream.FlushFinalBlock();
            return Encoding.UTF8.GetString(stream.ToArray());
        }
        catch
        {
            return decryptString;
        }
    }

    public static string EncryptDES(string encryptString, string encryptKey)
    {
        try
        {
            // Only the first 8 characters of encryptKey form the key. A shorter key makes
            // Substring throw, so the plain text comes back as the result.
            byte[] bytes = Encoding.UTF8.GetBytes(encryptKey.Substring(0, 8));
            byte[] buffer = Encoding.UTF8.GetBytes(encryptString);
            DESCryptoServiceProvider provider = new DESCryptoServiceProvider();
            MemoryStream stream = new MemoryStream();
            CryptoStream cryptoStream = new CryptoStream(stream, provider.CreateEncryptor(bytes, IV), CryptoStreamMode.Write);
            cryptoStream.Write(buffer, 0, buffer.Length);
            cryptoStream.FlushFinalBlock();
            return Convert.ToBase64String(stream.ToArray());
        }
        catch
        {
            return encryptString;
        }
    }
}
