using System;
using System.IO;
using System.Security.Cryptography;

namespace NorvoBex
{
    /// <summary>
    /// Hash of the data a file signature is made over.
    /// </summary>
    public class Hash
    {
        /// <returns>the SHA-1 of the stream as upper-case hex</returns>
        public string ComputeHashString(Stream s)
        {
            using (SHA1 sha = SHA1.Create())
            {
                return BitConverter.ToString(sha.ComputeHash(s)).Replace("-", "");
            }
        }
    }

    internal static class ComFunction
    {
        /// <returns>the SHA-1 of the file as upper-case hex</returns>
        public static string GetSHA1Hash(string fileName)
        {
            using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                return new Hash().ComputeHashString(fs);
            }
        }
    }
}
