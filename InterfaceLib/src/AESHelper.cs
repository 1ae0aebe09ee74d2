/*
 * Encrypts and decrypts UTF-8 text with Rijndael/AES and carries the ciphertext as Base64. There
 * are two method pairs. One takes a key and a vector string and uses the cipher's default mode.
 * The other takes only a key and fixes ECB mode with PKCS7 padding. Both pairs build a 32-byte key
 * the same way, from the key string padded with spaces. Text encrypted by one overload can only be
 * decrypted by the matching overload, given the same key (and vector).
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace InterfaceLib
{
    public class AESHelper
    {
        //使用这两天方法虽然可以用，但是为了和其它语言兼容，应该用下面的ECB方式
        public static string AESEncrypt(string Data, string Key, string Vector)
        {
            Byte[] PlainText = System.Text.Encoding.UTF8.GetBytes(Data);
            Byte[] Salt = new Byte[32];
            // PadRight fills a short key with spaces up to 32 characters, and Array.Copy keeps
            // only the first 32 UTF-8 bytes, so anything past that is ignored. Example: key "abc"
            // becomes the bytes of a, b and c followed by 29 space bytes.
            Byte[] Password = System.Text.Encoding.UTF8.GetBytes(Key.PadRight(Salt.Length));
            System.Array.Copy(Password, Salt, Salt.Length);
            Byte[] InitialVector = new Byte[16];
            // The vector string is shaped the same way, but into exactly 16 bytes, which is the
            // AES block size.
            Byte[] pwdBytes = System.Text.Encoding.UTF8.GetBytes(Vector.PadRight(
            InitialVector.Length));
            System.Array.Copy(pwdBytes, InitialVector, InitialVector.Length);

            Byte[] CipherText = null;
            Rijndael RijndaelCipher = Rijndael.Create();
            try
            {
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    using (CryptoStream cryptoStream = new CryptoStream
                                (memoryStream, RijndaelCipher.CreateEncryptor(Salt, InitialVector),
                                CryptoStreamMode.Write))
                    {
                        cryptoStream.Write(PlainText, 0, PlainText.Length);
                        // FlushFinalBlock writes the padded last block. If memoryStream were read
                        // before this call, that block would be missing from the result.
                        cryptoStream.FlushFinalBlock();
                        CipherText = memoryStream.ToArray();
                    }
                }
            }
            catch
            {
                CipherText = null;
            }
            return Convert.ToBase64String(CipherText);
        }

        public static string AESDecrypt(string Data, string Key, string Vector)
        {
            // Data must be valid Base64, because FromBase64String runs before the try block and
            // throws on bad input.
            Byte[] isData = System.Convert.FromBase64String(Data);
            Byte[] Salt = new Byte[32];
            Byte[] Password = System.Text.Encoding.UTF8.GetBytes(Key.PadRight(
            Salt.Length));
            System.Array.Copy(Password, Salt, Salt.Length);
            Byte[] InitialVector = new Byte[16];
            Byte[] pwdBytes = System.Text.Encoding.UTF8.GetBytes(Vector.PadRight(
            InitialVector.Length));
            System.Array.Copy(pwdBytes, InitialVector, InitialVector.Length);

            Byte[] DecryptedData = null;
            Rijndael RijndaelCipher = Rijndael.Create();
            try
            {
                using (MemoryStream memoryStream = new MemoryStream(isData))
                {
                    using (CryptoStream cryptoStream = new CryptoStream
                                (memoryStream, RijndaelCipher.CreateDecryptor(Salt, InitialVector),
                                CryptoStreamMode.Read))
                    {
                        using (MemoryStream ss = new MemoryStream())
                        {
                            byte[] b = new byte[1024];
                            int temp = 0;
                            // Reads the plaintext in chunks of up to 1024 bytes until Read returns
                            // 0, so output of any length is gathered into ss.
                            while ((temp = cryptoStream.Read(b, 0, b.Length)) > 0)
                            {
                                ss.Write(b, 0, temp);
                            }
                            DecryptedData = ss.ToArray();
                        }
                    }
                }
            }
            catch
            {
                DecryptedData = null;
            }
            return Encoding.UTF8.GetString(DecryptedData);
        }


        public static string AESEncrypt(string Data, string Key)
        {
            MemoryStream mStream = new MemoryStream();
            RijndaelManaged aes = new RijndaelManaged();
            Byte[] plainBytes = Encoding.UTF8.GetBytes(Data);
            Byte[] Salt = new Byte[32];
            Byte[] Password = System.Text.Encoding.UTF8.GetBytes(Key.PadRight(
            Salt.Length));
            System.Array.Copy(Password, Salt, Salt.Length);
            // ECB uses no initialization vector, so equal 16-byte plaintext blocks give equal
            // ciphertext blocks, and decrypting needs only the key string.
            aes.Mode = CipherMode.ECB;
            aes.Padding = PaddingMode.PKCS7;
            aes.KeySize = 128;
            aes.Key = Salt;
            CryptoStream cryptoStream = new CryptoStream(mStream,
            aes.CreateEncryptor(), CryptoStreamMode.Write);
            // The finally block closes both streams and clears the cipher object, whether the
            // write succeeds or throws.
            try
            {
                cryptoStream.Write(plainBytes, 0, plainBytes.Length);
                cryptoStream.FlushFinalBlock();
                return Convert.ToBase64String(mStream.ToArray());
            }
            finally
            {
                cryptoStream.Close();
                mStream.Close();
                aes.Clear();
            }

        }


        public static string AESDecrypt(string Data, string Key)
        {
            Byte[] EncryptedBytes = Convert.FromBase64String(Data);          
            Byte[] Salt = new Byte[32];
            Byte[] Password = System.Text.Encoding.UTF8.GetBytes(Key.PadRight(
            Salt.Length));
            System.Array.Copy(Password, Salt, Salt.Length);
            MemoryStream mStream = new MemoryStream(EncryptedBytes);
            RijndaelManaged aes = new RijndaelManaged();
            aes.Mode = CipherMode.ECB;
            aes.Padding = PaddingMode.PKCS7;
            aes.KeySize = 128;
            aes.Key = Salt;
            CryptoStream cryptoStream = new CryptoStream(mStream,
            aes.CreateDecryptor(), CryptoStreamMode.Read);
            try
            {
                // PKCS7 decryption yields fewer bytes than the ciphertext it came from, so a
                // buffer of the ciphertext length plus 32 can hold the whole plaintext.
                byte[] tmp = new byte[EncryptedBytes.Length + 32];
                int len = 0;
                int n;
                // Each Read continues filling at offset len. The loop stops when Read returns 0,
                // and ret is then trimmed to exactly len bytes before UTF-8 decoding.
                while ((n = cryptoStream.Read(tmp, len, tmp.Length - len)) > 0)
                {
                    len += n;
                }
                byte[] ret = new byte[len];
                Array.Copy(tmp, 0, ret, 0, len);
                return Encoding.UTF8.GetString(ret);
            }
            finally
            {
                cryptoStream.Close();
                mStream.Close();
                aes.Clear();
            }
        }
    }
}
