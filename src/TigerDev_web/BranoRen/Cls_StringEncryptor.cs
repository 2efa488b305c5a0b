/*
 * Turns a string into Base64 text by DES-encrypting its UTF-8 bytes with a fixed key and IV, and
 * Decrypt reverses that only for text produced with the same key and IV. Any failure in either
 * direction, such as null input, malformed Base64 or a padding mismatch, surfaces as
 * StringEncryptorException with a generic message.
 */
using System;
using System.Data;
using System.Security.Cryptography;
using System.Text;
using System.IO;


namespace BranoRen
{
    public class StringEncryptor
    {
		public static string Encrypt(string psSourceData)
		{
			byte[] lau8DesIV = {0x12,0x34,0x56,0x78,0x9A,0xBC,0xDE,0xF0};
			byte[] lau8DesKey = {0x58,0x34,0xF3,0x82,0x53,0x1C,0xB0,0xE0};

			try
			{
				byte[] lauTemp = Encoding.UTF8.GetBytes(psSourceData);
				MemoryStream loMStream = new MemoryStream();
				DESCryptoServiceProvider aDC = new DESCryptoServiceProvider();

				CryptoStream loCStream = new CryptoStream(loMStream, 
					aDC.CreateEncryptor(lau8DesKey, lau8DesIV), CryptoStreamMode.Write);

				loCStream.Write(lauTemp, 0, lauTemp.Length);
				// Writes the final padded block, without which the output would be truncated; a
				// 5-byte input pads to 8 bytes, giving 12 Base64 characters.
				loCStream.FlushFinalBlock();
				// GetBuffer can return more capacity than was written, so only Length bytes are
				// encoded.
				byte[] bResultBuffer = loMStream.GetBuffer();
				return Convert.ToBase64String(bResultBuffer,0,(int)loMStream.Length);

			}
			catch 
			{
				throw new StringEncryptorException("Unable to encrypt data.");
			}
		}

		public static string Decrypt(string psEncryptedData)
		{
			byte[] lau8DesIV = {0x12,0x34,0x56,0x78,0x9A,0xBC,0xDE,0xF0};
			byte[] lau8DesKey = {0x58,0x34,0xF3,0x82,0x53,0x1C,0xB0,0xE0};

			try
			{
				byte[] lauBuffer =Convert.FromBase64String(psEncryptedData);
				MemoryStream loMStream = new MemoryStream(lauBuffer, 0, lauBuffer.Length);
				DESCryptoServiceProvider aDC = new DESCryptoServiceProvider();
				CryptoStream loCStream = new CryptoStream(loMStream, 
					aDC.CreateDecryptor(lau8DesKey, lau8DesIV), CryptoStreamMode.Read);
				StreamReader loSRead = new StreamReader(loCStream);	
				return loSRead.ReadToEnd();
			}
			catch 
			{
				throw new StringEncryptorException("Unable to decrypt data.");
			}
		}
}

public class StringEncryptorException:Exception
	{
		public StringEncryptorException(string psMessage):base(psMessage)
		{
		}
	}
}
