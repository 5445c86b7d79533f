/*
 * Hands out RSA key pairs by handle. SSL_CreateSSLEncrypt makes a 1024-bit key and stores it under
 * a new handle. Key looks the key up for Crypt's modulus export and challenge decryption.
 * SSL_DestroySSLEncrypt removes the key and disposes it. All three lock the same table, so threads
 * can share it; a key stays in the table until its handle is destroyed.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace dalveRa.Core.HikVision
{
    // The key pair of a device activation (Security.fnActive): a handle names an RSA key pair kept
    // in a table until it is destroyed. IntPtr.Zero when no key could be made.
    public static class DllInterface
    {
        private const int KeySize = 1024;

        private static readonly Dictionary<IntPtr, RSACryptoServiceProvider> keys = new Dictionary<IntPtr, RSACryptoServiceProvider>();
        /// <summary>
        /// Handles start at 1 and only go up, so IntPtr.Zero never names a key and a destroyed
        /// handle is never handed out again.
        /// </summary>
        private static long nextHandle;

        public static IntPtr SSL_CreateSSLEncrypt()
        {
            try
            {
                var rsa = new RSACryptoServiceProvider(KeySize);
                lock (keys)
                {
                    var handle = new IntPtr(++nextHandle);
                    keys[handle] = rsa;
                    return handle;
                }
            }
            catch (CryptographicException)
            {
                return IntPtr.Zero;
            }
        }

        public static void SSL_DestroySSLEncrypt(IntPtr handle)
        {
            lock (keys)
            {
                RSACryptoServiceProvider rsa;
                // A handle that is unknown or already destroyed is ignored.
                if (keys.TryGetValue(handle, out rsa))
                {
                    keys.Remove(handle);
                    rsa.Dispose();
                }
            }
        }

        internal static RSACryptoServiceProvider Key(IntPtr handle)
        {
            lock (keys)
            {
                RSACryptoServiceProvider rsa;
                if (!keys.TryGetValue(handle, out rsa))
                {
                    // Throwing here instead of returning null makes Crypt's calls fail with
                    // ArgumentException once a handle has been destroyed.
                    throw new ArgumentException("Unknown key handle.", "handle");
                }
                return rsa;
            }
        }
    }
}
