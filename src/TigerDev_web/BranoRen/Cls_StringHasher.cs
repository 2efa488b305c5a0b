/*
 * Hashes a string's UTF-8 bytes with SHA-1 and returns the 20-byte digest as 28 Base64 characters,
 * locking the one shared hasher that serves every caller.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace BranoRen
{
    public class StringHasher
    {
		private static SHA1Managed hasher = new SHA1Managed();
		public static string Hash(string psStringBeforeHash)
		{
			byte[] hashBase = Encoding.UTF8.GetBytes(psStringBeforeHash);
			byte[] hashResult;
			lock (hasher)
				hashResult = hasher.ComputeHash(hashBase);
			return Convert.ToBase64String(hashResult,0,hashResult.Length);
		}
    }
}
