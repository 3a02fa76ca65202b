/*
 * Encrypts and decrypts short strings with AES under a fixed key hashed from a constant. Each
 * encryption draws a fresh IV and writes it as the first 16 bytes before the ciphertext, all
 * Base64-encoded; DecryptString splits that layout back apart.
 */
using System;
using System.Security.Cryptography;
using System.Text;

// Encrypts the activation values kept in hd_valid.
public static class Encrypt
{
    private static readonly byte[] key = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes("mohaseb.hd_valid"));

    public static string EncryptString(string text)
    {
        using (Aes aes = Aes.Create())
        {
            aes.Key = key;
            // A new IV each call means the same text encrypts differently every time, so stored
            // values cannot be matched by their ciphertext.
            aes.GenerateIV();
            byte[] plain = Encoding.UTF8.GetBytes(text);
            byte[] cipher = aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length);
            byte[] all = new byte[aes.IV.Length + cipher.Length];
            aes.IV.CopyTo(all, 0);
            cipher.CopyTo(all, aes.IV.Length);
            return Convert.ToBase64String(all);
        }
    }

    // null when the text was not written by EncryptString.
    public static string DecryptString(string text)
    {
        // Bad Base64, input shorter than 16 bytes or wrong padding all land in the catch and give
        // null.
        try
        {
            byte[] all = Convert.FromBase64String(text);
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                byte[] iv = new byte[16];
                Array.Copy(all, iv, 16);
                aes.IV = iv;
                return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(all, 16, all.Length - 16));
            }
        }
        catch (Exception)
        {
            return null;
        }
    }
}
