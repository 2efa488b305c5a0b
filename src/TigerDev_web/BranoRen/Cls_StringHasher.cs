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
			byte[] hashBase = ASCIIEncoding.ASCII.GetBytes(psStringBeforeHash);
			byte[] hashResult = hasher.ComputeHash(hashBase);
			return Convert.ToBase64String(hashResult,0,hashResult.Length);
		}
    }
}
