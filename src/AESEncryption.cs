using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Decrypts the model bundles that the shop server sends. The bundle is AES in ECB mode with
/// PKCS7 padding; the key is the UTF-8 bytes of the key text, zero-padded to the next AES key size
/// (16, 24 or 32 bytes).
/// </summary>
public class AESEncryption
{
    public static byte[] AESDecrypt(byte[] data, string key)
    {
        using (Aes aes = Aes.Create())
        {
            aes.Mode = CipherMode.ECB;
            aes.Padding = PaddingMode.PKCS7;
            aes.Key = KeyBytes(key);
            using (ICryptoTransform decryptor = aes.CreateDecryptor())
            {
                return decryptor.TransformFinalBlock(data, 0, data.Length);
            }
        }
    }

    private static byte[] KeyBytes(string key)
    {
        byte[] raw = Encoding.UTF8.GetBytes(key ?? string.Empty);
        int size = raw.Length <= 16 ? 16 : raw.Length <= 24 ? 24 : 32;
        byte[] keyBytes = new byte[size];
        System.Array.Copy(raw, keyBytes, System.Math.Min(raw.Length, size));
        return keyBytes;
    }
}
