/*
 * Computes MD5 digests of bytes, UTF-8 strings or file contents, optionally hashing repeatedly. It
 * renders them either as lowercase hex or as Base64 with trailing characters cut off.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace BraroNia.Services.Core
{
    public static class MD5
    {
        public static string GetBase64HashFromBytes(byte[] bytes, int hashTime = 1, int padLeft = 2)
        {
            // hashTime counts rounds: 2 means the MD5 of the MD5 digest, and 0 or less encodes the
            // input bytes unhashed.
            while (hashTime > 0)
            {
                hashTime--;
                using HashAlgorithm md5Hash = new MD5CryptoServiceProvider();
                bytes = md5Hash.ComputeHash(bytes);
            }

            string str = Convert.ToBase64String(bytes);
            // Trims the last padLeft characters from the end: a 16-byte digest is 24 Base64
            // characters ending in "==", so the default of 2 leaves 22.
            return str.Substring(0, str.Length - padLeft);
        }

        public static string GetBase64HashFromString(string data, int hashTime = 1, int padLeft = 2)
        {
            return GetBase64HashFromBytes(Encoding.UTF8.GetBytes(data), hashTime, padLeft);
        }

        public static string GetHashFromBytes(byte[] originBytes, int hashTime = 1)
        {
            var bytes = originBytes;
            var sBuilder = new StringBuilder();
            while (hashTime > 0)
            {
                hashTime--;
                using HashAlgorithm md5Hash = new MD5CryptoServiceProvider();
                bytes = md5Hash.ComputeHash(bytes);
            }

            for (var i = 0; i < bytes.Length; i++)
            {
                // Each byte becomes two lowercase hex digits, so a digest yields 32 characters.
                // The final PadLeft only matters when hashTime is 0 and the input is shorter than
                // 16 bytes.
                sBuilder.Append(Convert.ToString(bytes[i], 16).PadLeft(2, '0'));
            }

            return sBuilder.ToString().PadLeft(32, '0');
        }

        public static string GetHashFromString(string data, int hashTime = 1)
        {
            return GetHashFromBytes(Encoding.UTF8.GetBytes(data), hashTime);
        }

        public static string GetHashFromFile(string filePath, int hashTime = 1)
        {
            // A missing file yields an empty string rather than an exception.
            if (!File.Exists(filePath))
                return "";

            return GetHashFromBytes(File.ReadAllBytes(filePath), hashTime);
        }
    }
}
