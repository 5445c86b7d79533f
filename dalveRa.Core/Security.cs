/*
 * Provides two services. Instances encrypt and decrypt the strings kept in the setup XML files
 * with Rijndael, using a key and IV both derived from a fixed password and salt, so the same text
 * always encrypts to the same Base64. The static methods talk to devices over ISAPI HTTP. Login
 * checks credentials against userCheck. fnActive publishes a key from Crypt, decrypts the device's
 * challenge, and sends an ActivateInfo request built from the challenge and the new password. Both
 * return a Response whose Status and Message describe the outcome.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.IO;
using dalveRa.Core.HikVision;
using System.Xml;

namespace dalveRa.Core
{
    public class Security
    {
        //Predefines  Class for Encryption
        private RijndaelManaged myrijManaged;

        //vector And key For Encryption and Decryption
        private string password = "<encryption-password>";
        /// <summary>
        /// Rfc2898DeriveBytes rejects a salt shorter than eight bytes. Changing this salt or the
        /// password changes the derived key, so existing files no longer decrypt.
        /// </summary>
        private byte[] saltByte = Encoding.ASCII.GetBytes("<encryption-salt>");
        private byte[] keyByte = null;
        private byte[] IVByte = null;
        
        //Constructor
        public Security()
        {
            myrijManaged = new RijndaelManaged();
            // The key is derived once per instance. Every reader and writer class creates its own
            // Security, so each one repeats the derivation.
            GenerateIVandKey();

        }

        //Creat Key and EV
        private void GenerateIVandKey()
        {
            Rfc2898DeriveBytes deViteBytes = new Rfc2898DeriveBytes(password, saltByte);
            // Key and IV come from one derived stream with the default 1000 iterations.
            // RijndaelManaged defaults to a 256-bit key and 128-bit block, so the first 32 bytes
            // are the key and the next 16 the IV. Swapping these two calls would change both
            // values.
            keyByte = deViteBytes.GetBytes(myrijManaged.KeySize / 8);
            IVByte = deViteBytes.GetBytes(myrijManaged.BlockSize / 8);
        }

        //Decrypt 
        public String Decrypt(String CypherText)
        {
            string plainText = string.Empty;

            CryptoStream cstream = null;

            try
            {
                byte[] text = Convert.FromBase64String(CypherText);
                MemoryStream stream = new MemoryStream(text.Length);

                myrijManaged.Key = keyByte;
                myrijManaged.IV = IVByte;

                ICryptoTransform tx = myrijManaged.CreateDecryptor();
                cstream = new CryptoStream(stream, tx, CryptoStreamMode.Read);

                // The cipher bytes are written into the memory stream and rewound, so the
                // CryptoStream in Read mode decrypts them from position 0.
                stream.Write(text, 0, text.Length);
                stream.Position = 0;
                plainText = new StreamReader(cstream).ReadToEnd();
            }
            catch (Exception ex)
            {
                
            }
            finally
            {
                // Closing the CryptoStream also closes the MemoryStream under it.
                if (cstream != null)
                    cstream.Close();
            }

            return plainText;
        }


        //Encrypt 
        public String Encrypt(String Text)
        {
            String CypherText = string.Empty;
            CryptoStream cstream = null;
            try
            {
                byte[] text = Encoding.UTF8.GetBytes(Text);
                // 1024 is only the starting capacity; the stream grows for longer text.
                MemoryStream stream = new MemoryStream(1024);

                myrijManaged.Key = keyByte;
                myrijManaged.IV = IVByte;

                ICryptoTransform tx = myrijManaged.CreateEncryptor();
                cstream = new CryptoStream(stream, tx, CryptoStreamMode.Write);
                cstream.Write(text, 0, text.Length);
                // FlushFinalBlock writes the PKCS7-padded last block. Output length rounds the
                // UTF-8 byte count up to the next multiple of 16: "admin" (5 bytes) gives 16 bytes
                // and 24 Base64 characters, and exactly 16 bytes gives 32.
                cstream.FlushFinalBlock();

                // After writing, Position equals the ciphertext length, which sizes the array
                // before rewinding.
                byte[] cipher = new byte[stream.Position];
                stream.Position = 0;
                stream.Read(cipher, 0, cipher.Length);
                CypherText = Convert.ToBase64String(cipher);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (cstream != null)
                    cstream.Close();
            }

            return CypherText;
        }

        /// <summary>
        /// Sends the device credentials in a GET to /ISAPI/Security/userCheck over plain http.
        /// Result 0 with a non-empty body means success. Result 1 parses an error code and
        /// description from the body. Result 2 puts the raw response text into Message. Any other
        /// code, or 0 with an empty body, returns the Response with its default values.
        /// </summary>
        public static Response Login(DeviceInfo struDeviceInfo)
        {
            string strUserName = struDeviceInfo.strUsername;
            string strPassword = struDeviceInfo.strPassword;
            string strIP = struDeviceInfo.strDeviceIP;
            string strHttpRequestLog = "GET";
            string urlLog = "http://" + strIP + ":" + struDeviceInfo.strHttpPort + "/ISAPI/Security/userCheck";
            string strHttpResponseLog = string.Empty;
            HttpClient httpClient_Login = new HttpClient();
            int ResultCodeLog = httpClient_Login.HttpRequest(strUserName, strPassword, urlLog, strHttpRequestLog, ref strHttpResponseLog);
            Response response = new Response();
            if (ResultCodeLog == 0)
            {
                if (strHttpResponseLog != string.Empty)
                {
                    response.Status = true;
                    response.Message = struDeviceInfo.strDeviceNickName + " Login success";
                }
            }
            else if (ResultCodeLog == 1)
            {
                string strErrorCode = string.Empty;
                string strErrorDescription = string.Empty;
                httpClient_Login.ParserUserCheck(strHttpResponseLog, ref strErrorCode, ref strErrorDescription);
                response.Message =  struDeviceInfo.strDeviceNickName + " Login failed!  Error Code:" + strErrorCode + "  Describe:" + strErrorDescription;
                response.Status = false;
            }
            else if (ResultCodeLog == 2)
            {
                response.Message = struDeviceInfo.strDeviceNickName + " Login failed!  Describe: " + strHttpResponseLog;
                response.Status = false;
            }

            return response;
        }

        /// <summary>
        /// Builds the ActivateInfo body. It derives bArrData from the challenge, keeps the first 16
        /// bytes of the challenge encrypted with it, appends the encrypted password, converts the
        /// result and encodes it as Base64. Array.Copy throws if byEncrypt is shorter than 16
        /// bytes. The password bytes use Encoding.Default, the machine's code page, so non-ASCII
        /// passwords depend on that setting.
        /// </summary>
        private static XmlDocument fnCreatActiveRequest(byte[] byChallenge, int iOutLen, string strPWD)
        {
            byte[] bArrData = Crypt.convertCharArrayToByteArray(byChallenge, iOutLen);

            byte[] byEncrypt = Crypt.fnAESEncrypt(bArrData, byChallenge);

            byte[] tempArray = new byte[16];
            Array.Copy(byEncrypt, tempArray, 16);

            byte[] bContent = System.Text.Encoding.Default.GetBytes(strPWD);
            byte[] byEncryptPwd = Crypt.fnAESEncrypt(bArrData, bContent);


            byte[] byEncryptChallengeAndPwd = tempArray.Concat(byEncryptPwd).ToArray();
            byte[] bArrPassword = Crypt.converByteArrayToCharArray(byEncryptChallengeAndPwd, byEncryptChallengeAndPwd.Length);
            string strPassword = Convert.ToBase64String(bArrPassword);

            XmlDocument request_xmlDoc = new XmlDocument();
            XmlElement ActivateInfo = request_xmlDoc.CreateElement("ActivateInfo");
            ActivateInfo.SetAttribute("version", "2.0");
            ActivateInfo.SetAttribute("xmlns", "http://www.isapi.org/ver20/XMLSchema");
            request_xmlDoc.AppendChild(ActivateInfo);
            XmlElement Password = request_xmlDoc.CreateElement("password");
            Password.InnerText = strPassword;
            ActivateInfo.AppendChild(Password);

            return request_xmlDoc;
        }

        /// <summary>
        /// Runs in order: create an SSL handle, send the public key to /ISAPI/Security/challenge,
        /// read the challenge from the "key" child, decrypt it, then PUT the activation request to
        /// /ISAPI/System/activate. Results 1 and 2 destroy the handle before returning. If the
        /// handle cannot be created, Status is false and Message keeps its default.
        /// </summary>
        public static Response fnActive(string strHttpPort, string strDeviceIp, string strPWD)
        {
            Response response = new Response();
            IntPtr g_pHandle = DllInterface.SSL_CreateSSLEncrypt();
            if (g_pHandle == IntPtr.Zero)
            {
                response.Status = false;
                return response;
            }
            string strKey = Crypt.fnMKRsaPublickey(g_pHandle);
            string strHttpRequestLog = "POST";
            string urlLog = "http://" + strDeviceIp + ":" + strHttpPort + "/ISAPI/Security/challenge";
            HttpClient httpPublishKey = new HttpClient();
            string strHttpResponseLog = string.Empty;
            string strChallenge = null;

            string strBody = "<PublicKey><key>" + strKey + "</key></PublicKey>\r\n";
            // The verb is passed as an argument, so this HttpPut call sends POST.
            int ResultCode = httpPublishKey.HttpPut(urlLog, strHttpRequestLog, strBody, ref strHttpResponseLog);
            if (ResultCode == 0)
            {
                if (strHttpResponseLog != string.Empty)
                {
                    XmlDocument xmldoc = new XmlDocument();
                    xmldoc.XmlResolver = null;
                    xmldoc.LoadXml(strHttpResponseLog);
                    if (xmldoc.DocumentElement != null)
                    {
                        XmlNodeList nodes = xmldoc.DocumentElement.ChildNodes;
                        foreach (XmlNode node in nodes)
                        {
                            if (node.Name == "key")
                            {
                                strChallenge = node.InnerText;
                            }
                        }
                    }
                }
            }
            else if (ResultCode == 1)
            {
                string strErrorCode = string.Empty;
                string strErrorDescription = string.Empty;
                httpPublishKey.ParserResponseStatus(strHttpResponseLog, ref strErrorCode, ref strErrorDescription);
                DllInterface.SSL_DestroySSLEncrypt(g_pHandle);
                g_pHandle = IntPtr.Zero;
                response.Status = false;
                response.Message = "Activate failed!  Error Code:" + strErrorCode + "  Describe:" + strErrorDescription;
                return response;
            }
            else if (ResultCode == 2)
            {
                DllInterface.SSL_DestroySSLEncrypt(g_pHandle);
                g_pHandle = IntPtr.Zero;
                response.Status = false;
                response.Message = "device offline !  Describe: "+ strHttpResponseLog;
                return response;
            }

            int iOutLen = 0;
            byte[] ByChallengeUint8 = Crypt.fnDecryptChallenge(g_pHandle, strChallenge, ref iOutLen);
            // The handle is not used after the challenge is decrypted, so it is released before
            // the activation request.
            DllInterface.SSL_DestroySSLEncrypt(g_pHandle);
            g_pHandle = IntPtr.Zero;

            XmlDocument xmlDoc = fnCreatActiveRequest(ByChallengeUint8, iOutLen, strPWD);

            HttpClient httpInit = new HttpClient();
            string urlStr = "http://" + strDeviceIp + ":" + strHttpPort + "/ISAPI/System/activate";
            // Only a statusCode child with text "1" sets Status true. A 0 result without it falls
            // through to the final return.
            ResultCode = httpPublishKey.HttpPut(urlStr, "PUT", xmlDoc, ref strHttpResponseLog);
            if (ResultCode == 0)
            {
                if (strHttpResponseLog != string.Empty)
                {
                    XmlDocument xmldoc = new XmlDocument();
                    xmldoc.XmlResolver = null;
                    xmldoc.LoadXml(strHttpResponseLog);
                    if (xmldoc.DocumentElement != null)
                    {
                        XmlNodeList nodes = xmldoc.DocumentElement.ChildNodes;
                        foreach (XmlNode node in nodes)
                        {
                            if (node.Name == "statusCode")
                            {
                                if (node.InnerText == "1")
                                {
                                    response.Status = true;
                                    response.Message = strDeviceIp + " Active device success!";
                                    return response;
                                }
                            }
                        }
                    }
                }
            }
            else if (ResultCode == 1)
            {
                string strErrorCode = string.Empty;
                string strErrorDescription = string.Empty;
                httpPublishKey.ParserResponseStatus(strHttpResponseLog, ref strErrorCode, ref strErrorDescription);
                response.Status = false;
                response.Message = "Activate failed!  Error Code:" + strErrorCode + "  Describe:" + strErrorDescription;
                return response;
            }
            else if (ResultCode == 2)
            {
                response.Status = false;
                response.Message = "device offline !  Describe: " + strHttpResponseLog;
                return response;
            }

            // Reached when the device replied without statusCode "1" or with a result code other
            // than 0, 1 or 2. The Response keeps its defaults.
            return response;
        }
    }
}
