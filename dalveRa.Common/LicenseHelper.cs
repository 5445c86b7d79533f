using Newtonsoft.Json.Linq;
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace dalveRa.Common
{
    /// <summary>
    /// Reads the licence stored in the LICENSE setting. A licence is "payload.signature", both
    /// Base64: the payload is JSON (ActivationKey, ExpiryDate yyyy-MM-dd, AuthorizationKey,
    /// SalesUserID) and the signature is RSA SHA-256 over the payload bytes, made by the vendor's
    /// licence server. Only the public half of the vendor key is here, so only the vendor can
    /// issue a licence that passes.
    /// </summary>
    public static class LicenseHelper
    {
        private const string VendorPublicKey =
            "<RSAKeyValue><Modulus>oeojNkjKnbP9wGxZsrWnW1EGnsE5yu1dJdVWueYltZQ3pZoMC1a7DnTcgIpPwKuBa2Ig3W1EhwUJkCpgHOSrv8Pz7mZ8oljiVbgtq9pKCuVzdEfbgAVk4bpzrjlPwh/JN2bWXLHV/3pxxuR0XHOLRSep4nbNk3VDIVCgdIRl+8ExuEwAkZWLql5d+wkA5yM8e7MPqM7Jazln+r8JzaV5cvaaEGjrPx4St8i3Oersh+83oL5OJevNccFbH5FyGVLteUVxKcFDw8wT+Rfe89ZWFef1qXYuLw7nbsH+wsx8IAHop9IDCZuspf8xFYCnp9nWZZYF4xu7eoZJi5Q0rHmeYw==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

        /// <summary>
        /// Returns the licence's content when its signature is the vendor's and it was issued for
        /// this machine's thumbprint; otherwise null, with error holding the reason.
        /// </summary>
        public static ActivationResult TryParse(string thumb, string licenseKey, out string error)
        {
            error = string.Empty;
            if (string.IsNullOrWhiteSpace(licenseKey))
            {
                error = "License key is missing.";
                return null;
            }

            try
            {
                var parts = licenseKey.Trim().Split('.');
                if (parts.Length != 2)
                {
                    error = "License key is invalid.";
                    return null;
                }

                var payload = Convert.FromBase64String(parts[0]);
                var signature = Convert.FromBase64String(parts[1]);

                using (var rsa = new RSACryptoServiceProvider())
                {
                    rsa.PersistKeyInCsp = false;
                    rsa.FromXmlString(VendorPublicKey);
                    if (!rsa.VerifyData(payload, CryptoConfig.MapNameToOID("SHA256"), signature))
                    {
                        error = "License key is invalid.";
                        return null;
                    }
                }

                var content = JObject.Parse(Encoding.UTF8.GetString(payload));
                if ((string)content["ActivationKey"] != thumb)
                {
                    error = "License key does not belong to this machine.";
                    return null;
                }

                return new ActivationResult
                {
                    ExpiryDate = DateTime.ParseExact((string)content["ExpiryDate"], "yyyy-MM-dd", CultureInfo.InvariantCulture),
                    AuthorizationKey = (string)content["AuthorizationKey"],
                    SalesUserID = (int)content["SalesUserID"]
                };
            }
            catch (Exception)
            {
                error = "License key is invalid.";
                return null;
            }
        }
    }
}
