/*
 * Round-trips strings through the library's cipher helpers and checks its Base64 hash, with each
 * test building its own input so that none depends on another.
 */
using BranoRen;
using Xunit;

namespace BranoRen.Tests
{
    public class CryptTests
    {
        [Fact]
        public void SystemFunctionEncryptsAndDecryptsWithTheSmallRsaKey()
        {
            // The padding spaces are expected to be trimmed: each of the ten remaining characters
            // becomes four characters of output, which gives forty.
            string code = SystemFunction.EnCryptString("  Secret 42!  ");
            Assert.Equal(10 * 4, code.Length);
            Assert.NotEqual("Secret 42!", code);
            Assert.Equal("Secret 42!", SystemFunction.DeCryptString(code));
        }

        [Fact]
        public void NorroTroCryptsWithOddAndEvenKeys()
        {
            NorroTro rsa = new NorroTro();
            // With modulus 11413 = 101 × 113, phi is 100 × 112 = 11200, and 3533 × 6597 = 23307201
            // = 2081 × 11200 + 1, so the two keys undo each other and 65 comes back.
            rsa.Modulus = 11413;
            rsa.PublicKey = 3533;
            rsa.PrivateKey = 6597;
            Assert.Equal(65, rsa.Crypt(rsa.Crypt(65, 3533), 6597));
            // An even exponent is checked against plain squaring modulo the modulus: 100 × 100 =
            // 10000, which is below 11413.
            Assert.Equal(100 * 100 % 11413, rsa.Crypt(100, 2));
            // Hex output is padded on the left with zeros to the requested width.
            Assert.Equal("00FF", rsa.NumberToHex(255, 4));
            Assert.Equal("Hi", rsa.Decode(rsa.Encode("Hi")));
            Assert.Equal("", rsa.Encode(""));
        }

        [Fact]
        public void StringEncryptorRoundTripsAndRejectsBadInput()
        {
            string code = StringEncryptor.Encrypt("password");
            Assert.NotEqual("password", code);
            Assert.Equal("password", StringEncryptor.Decrypt(code));
            Assert.Equal("café", StringEncryptor.Decrypt(StringEncryptor.Encrypt("café")));
            // Input that is not Base64 and a null plaintext must both surface as the library's own
            // exception type.
            Assert.Throws<StringEncryptorException>(() => StringEncryptor.Decrypt("not base64!"));
            Assert.Throws<StringEncryptorException>(() => StringEncryptor.Encrypt(null));
        }

        [Fact]
        public void StringHasherGivesBase64Sha1()
        {
            Assert.Equal("qZk+NkcGgWq6PiVxeFDCbJzQ2J0=", StringHasher.Hash("abc"));
            Assert.NotEqual(StringHasher.Hash("é"), StringHasher.Hash("è"));
            string[] hashes = new string[4000];
            // Four thousand concurrent hashes must all equal the single-threaded result, so state
            // shared between calls must not mix inputs.
            System.Threading.Tasks.Parallel.For(0, hashes.Length, i => hashes[i] = StringHasher.Hash("abc"));
            Assert.All(hashes, h => Assert.Equal("qZk+NkcGgWq6PiVxeFDCbJzQ2J0=", h));
        }
    }
}
