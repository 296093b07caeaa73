using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace SerializeHelper
{
    /// <summary>
    /// Hash-Helper-Class
    /// </summary>
    /// <see cref="https://stackoverflow.com/questions/3625658/creating-hash-for-a-folder"/>
    public static class HashingHelper
    {
        public static string CalculateMD5(string filepath)
        {
            // A missing file returns null rather than throwing, so callers must check.
            if (!File.Exists(filepath)) return null;
            using (var md5 = MD5.Create())
            {
                using (var stream = File.OpenRead(filepath))
                {
                    var hash = md5.ComputeHash(stream);
                    // Gives lowercase hex without dashes: 16 hash bytes become 32 characters.
                    return BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
                }
            }
        }

        public static string CalculateMD5ForFolder(string path,
            string searchPattern = "*.*")
        {
            if (!Directory.Exists(path))
                return null;

            // Sorting makes the hash independent of the order in which the file system lists
            // files.
            var files = Directory.GetFiles(path,
                    searchPattern, SearchOption.AllDirectories)
                .OrderBy(p => p)
                .ToList();

            using (var md5 = MD5.Create())
            {
                for (var i = 0; i < files.Count; i++)
                {
                    var filePath = files[i];

                    // hash path
                    var relativePath = Path.GetRelativePath(path, filePath);
                    // Lowercasing means a rename that only changes case keeps the same hash.
                    var pathBytes = Encoding.UTF8.GetBytes(relativePath.ToLower());
                    // The path goes in before the content, so moving or renaming a file changes
                    // the hash even when the bytes are equal.
                    md5.TransformBlock(pathBytes, 0, pathBytes.Length, pathBytes, 0);

                    // hash contents
                    var contentBytes = File.ReadAllBytes(filePath);
                    // Only the last file finishes the hash; every earlier file goes through
                    // TransformBlock.
                    if (i == files.Count - 1)
                        md5.TransformFinalBlock(contentBytes, 0, contentBytes.Length);
                    else
                        md5.TransformBlock(contentBytes, 0, contentBytes.Length, contentBytes, 0);
                }

                // With no files nothing finishes the hash and Hash stays null, so the hash of
                // empty input is returned.
                return BitConverter.ToString(md5.Hash ?? md5.ComputeHash(Array.Empty<byte>())).Replace("-", "").ToLower();
            }
        }

  

  

        /// <summary>
        /// Calculates the MD5 of a specific string
        /// </summary>
        /// <param name="textToHash"></param>
        /// <returns></returns>
        public static string CalculateMD5FromString(this string textToHash)
        {
            // Null or empty text gives an empty string, not the hash of empty input.
            if (textToHash == null || textToHash.Length == 0)
            {
                return string.Empty;
            }
            using (MD5 md5 = new MD5CryptoServiceProvider())
            {
                // Encoding.Default depends on the platform, so the same text can hash differently;
                // unlike the other methods, the hex is uppercase.
                byte[] textToHashBytes = Encoding.Default.GetBytes(textToHash);
                byte[] result = md5.ComputeHash(textToHashBytes);
                return BitConverter.ToString(result).Replace("-", string.Empty).ToUpper();
            }

        }



    }
}
