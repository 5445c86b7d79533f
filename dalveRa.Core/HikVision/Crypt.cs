using System;
using System.Security.Cryptography;
using System.Text;

namespace dalveRa.Core.HikVision
{
    // The crypto of a device activation. The client sends its RSA public key (Base64 of the
    // modulus, exponent 65537); the device answers with a random challenge, 32 hex characters
    // encrypted with that key (PKCS#1 v1.5, Base64). The hex challenge is the AES-128 key
    // (ECB, zero padded) that Security.fnCreatActiveRequest encrypts the new password with.
    public static class Crypt
    {
        // Hex characters ("0a1b...") to the bytes they spell.
        public static byte[] convertCharArrayToByteArray(byte[] byChars, int iLength)
        {
            var bytes = new byte[iLength / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = Convert.ToByte(Encoding.ASCII.GetString(byChars, i * 2, 2), 16);
            }
            return bytes;
        }

        // Bytes to lower-case hex characters.
        public static byte[] converByteArrayToCharArray(byte[] byBytes, int iLength)
        {
            var hex = new StringBuilder(iLength * 2);
            for (int i = 0; i < iLength; i++)
            {
                hex.Append(byBytes[i].ToString("x2"));
            }
            return Encoding.ASCII.GetBytes(hex.ToString());
        }

        public static byte[] fnAESEncrypt(byte[] byKey, byte[] byData)
        {
            using (var aes = Aes.Create())
            {
                aes.Mode = CipherMode.ECB;
                aes.Padding = PaddingMode.Zeros;
                aes.Key = byKey;
                using (var encryptor = aes.CreateEncryptor())
                {
                    return encryptor.TransformFinalBlock(byData, 0, byData.Length);
                }
            }
        }

        public static string fnMKRsaPublickey(IntPtr handle)
        {
            return Convert.ToBase64String(DllInterface.Key(handle).ExportParameters(false).Modulus);
        }

        public static byte[] fnDecryptChallenge(IntPtr handle, string strChallenge, ref int iOutLen)
        {
            byte[] byChallenge = DllInterface.Key(handle).Decrypt(Convert.FromBase64String(strChallenge), false);
            iOutLen = byChallenge.Length;
            return byChallenge;
        }
    }
}
