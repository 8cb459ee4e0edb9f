/*
 * Hashes a string's UTF-8 bytes with SHA-256 and returns the digest as lowercase hexadecimal text.
 */
using System.Text;
using System.Linq;
using System.Security.Cryptography;
using UnityEngine;

namespace RaltaVex
{
    public static class CryptoUtils
    {
        public static string SHA256(string randomString)
        {
            var crypt = new SHA256Managed();
            var hash = new StringBuilder();
            
            byte[] hashed = crypt.ComputeHash(Encoding.UTF8.GetBytes(randomString));
            foreach (byte theByte in hashed)
            {
                // Each byte becomes two lowercase hex digits, so the 32-byte digest yields 64
                // characters.
                hash.Append(theByte.ToString("x2"));
            }
            
            return hash.ToString();
        }
    }
}
