/*
 * Holds several unrelated transforms and one check: a reversible character shift, a digit-pattern
 * check of a serial against a key for a function number, DES with Base64 output, and RSA
 * decryption in blocks with a built-in private key. No state is shared, so each call stands alone.
 * Encrypt/Decrypt and DESEncrypt/DESDecrypt round-trip only with the same string length or key.
 * The DES and check methods turn failures into "" or false, while RSADecrypt and the shift methods
 * let exceptions escape.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace AlvaTo.Utils
{
#region 加密解密方法集
    public static class SIEncrypt
    {
        public static string Encrypt(string strSource)
        {
            if (strSource.Length == 0)
            {
                return "";
            }
            var x = strSource.ToCharArray();
            for (int i = 0; i < x.Length; i++)
            {
                // Swaps only the first half with the mirrored second half, so the array is
                // reversed and a middle character stays in place.
                if (i <= x.Length / 2 - 1)
                {
                    var temp = x[i];
                    x[i] = x[x.Length - 1 - i];
                    x[x.Length - 1 - i] = temp;
                }
            }

            StringBuilder p = new StringBuilder();
            for (int j = 0; j < x.Length; j++)
            {
                // Adds (len - j - 3) * 2 to the character at position j after reversal. For "abc",
                // reversed to "cba", the offsets are 0, -2 and -4, which gives "c`]". A negative
                // result makes Convert.ToChar throw OverflowException.
                char k = Convert.ToChar(Convert.ToInt16(x[j]) + (x.Length - (j + 1) - 2) * 2);
                p.Append(k);
            }
            return p.ToString();
        }

        public static string Decrypt(string strSource)
        {
            if (strSource.Length == 0)
            {
                return "";
            }
            var x = strSource.ToCharArray();
            int len = strSource.Length;

            StringBuilder y = new StringBuilder();
            for (int i = 0; i < len; i++)
            {
                // Subtracts the same offset at the same position before reversing, undoing
                // Encrypt's steps in the opposite order, which only works because the offsets
                // depend on length and position alone.
                char k = Convert.ToChar(Convert.ToInt16(x[i]) - (len - (i + 1) - 2) * 2);
                y.Append(k);
            }

            x = y.ToString().ToCharArray();
            for (int i = 0; i < x.Length; i++)
            {
                if (i <= x.Length / 2 - 1)
                {
                    var temp = x[i];
                    x[i] = x[x.Length - 1 - i];
                    x[x.Length - 1 - i] = temp;
                }
            }

            return new string(x);
        }

        public static bool CheckVaFunc(string sn, string key, int funcid)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(key))
                {
                    return false;
                }
                bool DecodeSuucessed = false;
                string x = "";
                string p = sn;
                int q = funcid + 2;
                string z = key;

                // With funcid 0, q is 2, c1 is "4" and c2 is "8". The key must then start with "8"
                // and end with "4".
                int l = ((4 + Convert.ToInt32(q / 10)) % 10);
                string c1 = l.ToString();
                string c2 = ((6 + q % 10) % 10).ToString();

                // The names cross over: c1i takes c2's value and c2i takes c1's.
                int c1i = Convert.ToInt32(c2);
                int c2i = Convert.ToInt32(c1);

                // The extra i++ below makes each pass handle two characters, so 1-based positions
                // 3 to 16 give 14 digits in 0–7. A serial shorter than 16 characters or a
                // non-digit there throws, which the catch turns into false.
                for (int i = 3; i <= 16; i++)
                {
                    string k = p.Substring(i - 1, 1);
                    // Multiplies first, then takes modulo 8. With c1i 8 at i = 3 the weight is 6,
                    // so a digit 1 gives 6.
                    int v = Convert.ToInt32(k) * (Math.Abs(c1i + i - 5)) % 8;
                    x += v.ToString();
                    i++;
                    k = p.Substring(i - 1, 1);
                    v = Convert.ToInt32(k) * (Math.Abs(c2i - i - 5)) % 8;
                    x += v.ToString();
                }
                // Wrapping the 14 digits in c2 and c1 gives a 16-character string that must equal
                // key exactly.
                x = c2 + x + c1;
                if (x == z)
                {
                    DecodeSuucessed = true;
                }
                return DecodeSuucessed;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static string DESEncrypt(string originalValue)
        {
            if (string.IsNullOrEmpty(originalValue))
            {
                return "";
            }
            return DESEncrypt(originalValue, "DES_KEY_PLACEHOLDER");
        }

        public static string DESEncrypt(string originalValue, string key)
        {//-----------DES加密-------------
            try
            {
                // Padding means any key, even null, reaches eight characters. iv gets the same
                // prefix, so after the cut the IV always equals the key.
                key = key + "12345678";
                string iv = key + "12345678";
                key = key.Substring(0, 8);
                iv = iv.Substring(0, 8);
                SymmetricAlgorithm sa = new DESCryptoServiceProvider();
                // Non-ASCII characters encode to more than eight UTF-8 bytes, so setting the Key
                // throws and the method returns "".
                sa.Key = Encoding.UTF8.GetBytes(key);
                sa.IV = Encoding.UTF8.GetBytes(iv);

                ICryptoTransform ict = sa.CreateEncryptor();
                var bytes = Encoding.UTF8.GetBytes(originalValue);
                var ms = new MemoryStream();
                var cs = new CryptoStream(ms, ict, CryptoStreamMode.Write);
                cs.Write(bytes, 0, bytes.Length);
                // Flushing writes the final padded block. The defaults are CBC mode with PKCS7
                // padding.
                cs.FlushFinalBlock();

                cs.Close();
                return Convert.ToBase64String(ms.ToArray());
            }
            catch
            {
            }
            return "";
        }

        public static string DESDecrypt(string encryptedValue)
        {
            if (string.IsNullOrEmpty(encryptedValue))
            {
                return "";
            }
            return DESDecrypt(encryptedValue, "DES_KEY_PLACEHOLDER");
        }

        public static string DESDecrypt(string encryptedValue, string key)
        {//-----------DES解密-------------
            try
            {
                key = key + "12345678";
                string iv = key + "12345678";
                key = key.Substring(0, 8);
                iv = iv.Substring(0, 8);
                SymmetricAlgorithm sa = new DESCryptoServiceProvider();
                sa.Key = Encoding.UTF8.GetBytes(key);
                sa.IV = Encoding.UTF8.GetBytes(iv);
                ICryptoTransform ict = sa.CreateDecryptor();
                // Bad Base64, a wrong key or bad padding all end in the catch and return "".
                var byt = Convert.FromBase64String(encryptedValue);
                var ms = new MemoryStream();
                var cs = new CryptoStream(ms, ict, CryptoStreamMode.Write);
                cs.Write(byt, 0, byt.Length);
                cs.FlushFinalBlock();
                cs.Close();
                return Encoding.UTF8.GetString(ms.ToArray());
            }
            catch
            {
            }
            return "";
        }

public static string RSADecrypt(string content)
        {
            string key = "RSA_PRIVATE_KEY_XML_PLACEHOLDER";
            var rsaProvider = new RSACryptoServiceProvider();
            rsaProvider.FromXmlString(key);
            byte[] encryptedBytes = Convert.FromBase64String(content);
            // Each 128-byte block is one ciphertext for a 1024-bit key, so any other length is
            // rejected.
            if (encryptedBytes.Length % 128 != 0)
            {
                throw new ApplicationException("#7789 数据错误!");
            }
            int block = encryptedBytes.Length / 128;
            // Each block is given 117 bytes, the largest PKCS#1 v1.5 plaintext for a 128-byte
            // modulus. Empty input gives zero blocks and returns "".
            byte[] alLData = new byte[block * 117];
            byte[] encryptedBlock = new byte[128];
            Array.Clear(alLData, 0, alLData.Length);
            byte[] decryptedBlock = null;
            for (int i = 0; i < block; i++)
            {
                Array.Clear(encryptedBlock, 0, encryptedBlock.Length);
                Array.Copy(encryptedBytes, i * 128, encryptedBlock, 0, 128);
                // Passing false selects PKCS#1 v1.5 padding rather than OAEP. A failed block
                // throws CryptographicException, which is not caught.
                decryptedBlock = rsaProvider.Decrypt(encryptedBlock, false);
                Array.Copy(decryptedBlock, 0, alLData, i * 117, decryptedBlock.Length);
            }
            string s = Encoding.UTF8.GetString(alLData);
            // The one element is '\0', so only the trailing zero bytes left in short blocks are
            // trimmed. Zeros after a short middle block remain.
            char[] trims = new char[1];
            return s.TrimEnd(trims);
        }
    }
#endregion
}
