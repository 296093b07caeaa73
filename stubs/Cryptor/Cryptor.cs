// Stand-in for the maker's Cryptor library, which no package registry serves: only the members Releaser calls.
using System;
using System.Security.Cryptography;
using System.Text;

namespace Cryptor
{
    /// <summary>
    /// Reversible string encryption for passwords kept in settings files: AES with key and IV
    /// derived from a pass phrase and salt (PBKDF2), the result as Base64. Null arguments take the
    /// built-in pass phrase, salt and IV.
    /// </summary>
    public static class Cryptor
    {
        private const string DefaultPassPhrase = "Releaser settings";
        private const string DefaultSalt = "Releaser salt";

        public static string Encrypt(string plainText, string passPhrase = null, string saltValue = null, string initVector = null)
        {
            if (plainText == null) return null;
            using var aes = CreateAes(passPhrase, saltValue, initVector);
            var plainBytes = Encoding.UTF8.GetBytes(plainText);
            return Convert.ToBase64String(aes.EncryptCbc(plainBytes, aes.IV));
        }

        /// <summary>
        /// Gives back the text Encrypt was given. Text that is not Base64 or was not encrypted with
        /// the same pass phrase, salt and IV (e.g. written by another tool) reads as null.
        /// </summary>
        public static string Decrypt(string cipherText, string passPhrase = null, string saltValue = null, string initVector = null)
        {
            if (cipherText == null) return null;
            try
            {
                using var aes = CreateAes(passPhrase, saltValue, initVector);
                return Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(cipherText), aes.IV));
            }
            catch (Exception e) when (e is FormatException || e is CryptographicException)
            {
                return null;
            }
        }

        private static Aes CreateAes(string passPhrase, string saltValue, string initVector)
        {
            var salt = Encoding.UTF8.GetBytes(saltValue ?? DefaultSalt);
            var derived = Rfc2898DeriveBytes.Pbkdf2(passPhrase ?? DefaultPassPhrase, salt, 10000, HashAlgorithmName.SHA256, 48);
            var aes = Aes.Create();
            aes.Key = derived[..32];
            aes.IV = initVector != null ? MD5.HashData(Encoding.UTF8.GetBytes(initVector)) : derived[32..];
            return aes;
        }
    }
}
