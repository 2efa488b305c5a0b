/*
 * A single-byte modular-power cipher. Encode maps each ASCII byte through Crypt with PublicKey and
 * writes the result as four hex digits. Decode reads those four-digit blocks, applies Crypt with
 * PrivateKey and turns each result back into a character. All three public fields must be set
 * before either call.
 */
using System;
using System.Text;

namespace BranoRen
{
	public class NorroTro
	{
		public int PrivateKey; //私钥
		public int PublicKey; //公钥
		/// <summary>
		/// Every Crypt result is reduced modulo this value, so a byte survives a round trip only if
		/// it is below Modulus.
		/// </summary>
		public int Modulus; //模数 
 
		/// <summary>
		/// 将字符串加密
		/// </summary>
		/// <param name="message">所需加密的字符串</param>
		/// <returns>加密后的字符串</returns>
		public string Encode(string message)
		{
			int letter;
			int length = message.Length;
			//判断长度，为空便返回""
			if(length == 0)return "";
            // Characters outside ASCII become '?' here; each char maps to exactly one byte, so
            // length also counts the bytes.
            byte[] strbyte = System.Text.Encoding.ASCII.GetBytes(message);
			int lngCryptMessage; //加密后数字
			int loopIndex;
  
            string encoded="";    //定义一个返回加密后字符串
			//对字符串中每个字符分别加密，加密后相连
			for(loopIndex = 0; loopIndex < length; loopIndex++)
			{
                letter = strbyte[loopIndex];
                lngCryptMessage = Crypt(letter, this.PublicKey);
				// Each value is padded to four uppercase hex digits, e.g. 5 becomes "0005", which
				// gives Decode its fixed block width.
				encoded = encoded + this.NumberToHex(lngCryptMessage, 4);
			}
			return encoded;
		}

		/// <summary>
		/// 用公式mod(pLngMessage^ pLngKey,mLngModulus)计算
		/// </summary>
		/// <param name="pLngMessage">原信息</param>
		/// <param name="pLngKey">公钥或私钥</param>
		/// <returns>加密或解密后的数字</returns>
		public int Crypt(int pLngMessage, int pLngKey)
		{
			int lngEncrypt;
			int lngResult;
			int loopIndex;
			// Computes message^key mod Modulus by multiplying in message squared key/2 times,
			// starting from 1 for an even key or from message for an odd one: message 3, key 5,
			// Modulus 7 gives 3, then 2*3%7=6, then 2*6%7=5, matching 243 mod 7.
			if(pLngKey % 2 == 0)
			{
				lngResult = 1; //乘方的结果
				for(loopIndex = 1; loopIndex <= pLngKey / 2; loopIndex++)
				{
					lngEncrypt = pLngMessage * pLngMessage %Modulus;
                    lngResult = lngEncrypt * lngResult % Modulus;
				}
			}
			else
			{
                lngResult = pLngMessage;
                for (loopIndex = 1; loopIndex <= pLngKey / 2; loopIndex++)
                {
                    lngEncrypt = pLngMessage * pLngMessage % Modulus;
                    lngResult = lngEncrypt * lngResult % Modulus;
                }

			}
			return lngResult;
		}

		/// <summary>
		/// 将字符串解密
		/// </summary>
		/// <param name="message">所需解密的字符串</param>
		/// <returns>解密后的字符串</returns>
		public string Decode(string message)
		{
            byte letter;
			int loopIndex;//循环次数
			int lngDeCryptMessage;//解密后的数字
			string decoded="";//定义一个用于返回解密后字符串
			// Input is read in consecutive four-character blocks, and Substring throws
			// ArgumentOutOfRangeException if the final block is shorter than four.
			int length = message.Length;//求被解密字符串的长度
			//循环解密每四位所代表的数字
			for(loopIndex = 1; loopIndex <= length; loopIndex += 4)
			{
				//对每个四位原始信息序列解密
				lngDeCryptMessage = this.HexToNumber(message.Substring(loopIndex-1, 4));
				//将解密后的数字转换为对应的ASCII码
				letter = System.Convert.ToByte(this.Crypt(lngDeCryptMessage, this.PrivateKey));
                // Convert.ToByte on the previous line throws OverflowException for results above
                // 255; each byte becomes the char with that code.
                decoded += System.Convert.ToChar(letter).ToString();
			}
			return decoded;
		}

		/// <summary>
		/// 讲指定数字转换为十六进制
		/// </summary>
		/// <param name="pLngNumber">要转换的数字</param>
		/// <param name="pLngLength">转换过来数的长度</param>
		/// <returns></returns>
		public string NumberToHex(int pLngNumber, int pLngLength)
		{
			//使用C#自带的方法转换
			return pLngNumber.ToString("X").PadLeft(pLngLength, '0');
		}

		/// <summary>
		/// 将16进制数转换为10进制
		/// </summary>
		/// <param name="pStrHex">要转换的字符串</param>
		/// <returns></returns>
		private int HexToNumber(string pStrHex)
		{
			// Parses a block such as "00F3" as hexadecimal, giving 243.
			return int.Parse(pStrHex, System.Globalization.NumberStyles.HexNumber);
		}

	}
}
