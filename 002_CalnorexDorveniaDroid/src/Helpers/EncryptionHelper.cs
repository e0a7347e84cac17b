/*
 * Encrypts and decrypts strings with Rijndael, using a key and IV derived from a random
 * 128-character alphanumeric secret stored under "oauth_key" in SecureStorage, or in Preferences
 * when SecureStorage throws. Encrypt calls SetKey first so the secret exists, then builds the
 * algorithm in GetAlgorithm, runs the bytes through InMemoryCrypt and returns Base64. Every public
 * method catches all exceptions and returns an empty string, so an empty result can mean empty
 * input, a missing secret or a failure.
 */
using Calnorex.Dorvenia.Services.Interfaces;

using Xamarin.Essentials;
using Xamarin.Forms;

using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Security.Cryptography;

namespace Calnorex.Dorvenia.Droid.Helpers
{
    public class EncryptionHelper : IEncryptionHelper
    {
        public async Task<string> Encrypt(string stringToEncrypt)
        {
            try
            {
                if (string.IsNullOrEmpty(stringToEncrypt))
                {
                    return string.Empty;
                }

                await SetKey();

                string encryptionKey = await GetKey();

                if (string.IsNullOrEmpty(encryptionKey))
                {
                    return string.Empty;
                }

                // The same stored secret always yields the same key and IV, which is what lets
                // Decrypt reverse this output.
                RijndaelManaged rijndael = GetAlgorithm(encryptionKey);

                byte[] encryptedBytes;
                using (var encryptTransform = rijndael.CreateEncryptor(rijndael.Key, rijndael.IV))
                {
                    byte[] plainBytes = Encoding.UTF8.GetBytes(stringToEncrypt);
                    encryptedBytes = InMemoryCrypt(plainBytes, encryptTransform);
                }
                return Convert.ToBase64String(encryptedBytes);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        public async Task<string> Decrypt(string stringToDecrypt)
        {
            try
            {
                if (string.IsNullOrEmpty(stringToDecrypt))
                {
                    return string.Empty;
                }

                // Decrypt does not call SetKey, so until an Encrypt has stored a secret, this
                // returns an empty string.
                string encryptionKey = await GetKey();

                if (string.IsNullOrEmpty(encryptionKey))
                {
                    return string.Empty;
                }

                RijndaelManaged rijndael = GetAlgorithm(encryptionKey);

                byte[] plainBytes;
                using (var decryptTransform = rijndael.CreateDecryptor(rijndael.Key, rijndael.IV))
                {
                    // Input that is not valid Base64, or ciphertext made under a different secret,
                    // throws here or in the transform and ends as an empty string.
                    byte[] encryptedBytes = Convert.FromBase64String(stringToDecrypt);
                    plainBytes = InMemoryCrypt(encryptedBytes, decryptTransform);
                }
                return Encoding.UTF8.GetString(plainBytes);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        private byte[] InMemoryCrypt(byte[] data, ICryptoTransform transform)
        {
            MemoryStream memory = new MemoryStream();
            // Disposing the CryptoStream flushes the final padded block into the MemoryStream.
            // ToArray still works after that disposal closes the MemoryStream.
            using (Stream stream = new CryptoStream(memory, transform, CryptoStreamMode.Write))
            {
                stream.Write(data, 0, data.Length);
            }
            return memory.ToArray();
        }

        private RijndaelManaged GetAlgorithm(string encryptionPassword)
        {
            // The ASCII bytes of the secret also serve as the salt. Rfc2898DeriveBytes needs at
            // least 8 salt bytes, which the 128-character generated secret meets.
            byte[] keyBytes = Encoding.ASCII.GetBytes(encryptionPassword);

            Rfc2898DeriveBytes rfc2898DeriveBytes = new Rfc2898DeriveBytes(encryptionPassword, keyBytes);

            RijndaelManaged rijndael = new RijndaelManaged();

            // RijndaelManaged defaults to a 256-bit key and a 128-bit block, giving 32 key bytes
            // and 16 IV bytes.
            int key = rijndael.KeySize / 8;

            int iv = rijndael.BlockSize / 8;

            rijndael.Mode = CipherMode.ECB;

            // Successive GetBytes calls continue the same derived stream, so the key takes its
            // first 32 bytes and the IV the next 16.
            rijndael.Key = rfc2898DeriveBytes.GetBytes(key);

            rijndael.IV = rfc2898DeriveBytes.GetBytes(iv);

            return rijndael;
        }

        public async Task SetKey()
        {
            try
            {
                var existingKey = await this.GetKey();

                if (string.IsNullOrEmpty(existingKey))
                {
                    const string Chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

                    byte[] randomBytes = new byte[128];
                    using (var rng = RandomNumberGenerator.Create())
                    {
                        rng.GetBytes(randomBytes);
                    }

                    // Each random byte is reduced modulo 62 into the character table; for example,
                    // byte 200 gives 200 % 62 = 14, which is the letter O.
                    string key = new string(randomBytes.Select(b => Chars[b % Chars.Length]).ToArray());

                    try
                    {
                        // When SecureStorage fails, the secret goes to Preferences instead; GetKey
                        // reads it from there when its own SecureStorage call throws.
                        await SecureStorage.SetAsync("oauth_key", key);
                    }
                    catch (Exception)
                    {
                        Preferences.Set("oauth_key", key);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        public async Task<string> GetKey()
        {
            try
            {
                return await SecureStorage.GetAsync("oauth_key");
            }
            catch (Exception)
            {
                return Preferences.Get("oauth_key", string.Empty);
            }
        }

        public async Task<string> GetEncryptPassword(string password)
        {
            try
            {
                await GetKey();

                return await Encrypt(password);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        public async Task<string> GetDecryptPassword(string encryptedPassword)
        {
            try
            {
                if (!string.IsNullOrEmpty(encryptedPassword))
                {
                    return await Decrypt(encryptedPassword);
                }

                return string.Empty;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}
