// Part of DeviceStub (see Program.cs): a Hikvision device speaking ISAPI over HTTP, for the
// project's own client code (dalveRa.Core/HikVision, Security.Login and Security.fnActive):
//   GET  /ISAPI/Security/userCheck                     the user check (digest authentication)
//   POST /ISAPI/AccessControl/AcsEvent?format=json     event search: time range, major 5, minor code, paging
//   POST /ISAPI/Security/challenge                     activation, step 1: the client's RSA public key (Base64
//                                                      modulus, exponent 65537) in, a random challenge out
//                                                      (32 hex characters, RSA PKCS#1 v1.5, Base64)
//   PUT  /ISAPI/System/activate                        activation, step 2: the new password, AES-128-ECB
//                                                      (zero padded) under the hex challenge, checked here
// Requests other than the activation need the user name and password (HTTP digest, as devices do);
// a wrong password answers 401 with a userCheck body. A device whose data file has an empty password
// is not yet activated: it refuses every log-in until it is activated. The new password is kept in
// memory only.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using Newtonsoft.Json.Linq;

namespace DeviceStub
{
    internal class HikvisionDevice
    {
        private const string Realm = "DeviceStub";
        private const string Namespace = "http://www.isapi.org/ver20/XMLSchema";

        private readonly DeviceData data;
        private readonly HashSet<string> nonces = new HashSet<string>();
        private readonly RandomNumberGenerator random = RandomNumberGenerator.Create();
        private string challenge;

        internal HikvisionDevice(DeviceData data)
        {
            this.data = data;
        }

        internal void Serve(string host, int port)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add("http://" + host + ":" + port + "/");
            listener.Start();
            Console.WriteLine("DeviceStub hikvision listening on " + host + ":" + port);
            while (true)
            {
                var context = listener.GetContext();
                try
                {
                    lock (this)
                    {
                        Handle(context);
                    }
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex);
                    try
                    {
                        Answer(context.Response, 500, "application/xml", Status(context.Request, 6, "Invalid Content", "internalError"));
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            string path = request.Url.AbsolutePath;
            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }

            if (path == "/ISAPI/Security/challenge" && request.HttpMethod == "POST")
            {
                Challenge(request, response, body);
                return;
            }
            if (path == "/ISAPI/System/activate" && request.HttpMethod == "PUT")
            {
                Activate(request, response, body);
                return;
            }
            if (!Authenticated(request))
            {
                var nonce = NewNonce();
                response.AddHeader("WWW-Authenticate", "Digest realm=\"" + Realm + "\", qop=\"auth\", nonce=\"" + nonce + "\", algorithm=MD5");
                Answer(response, 401, "application/xml", "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<userCheck version=\"2.0\" xmlns=\"" + Namespace + "\">\n"
                    + "<statusValue>401</statusValue>\n<statusString>Unauthorized</statusString>\n</userCheck>\n");
                return;
            }
            if (path == "/ISAPI/Security/userCheck" && request.HttpMethod == "GET")
            {
                Answer(response, 200, "application/xml", "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<userCheck version=\"2.0\" xmlns=\"" + Namespace + "\">\n"
                    + "<statusValue>200</statusValue>\n<statusString>OK</statusString>\n</userCheck>\n");
                return;
            }
            if (path == "/ISAPI/AccessControl/AcsEvent" && request.HttpMethod == "POST")
            {
                SearchEvents(request, response, body);
                return;
            }
            Answer(response, 404, "application/xml", Status(request, 4, "Invalid Operation", "notSupport"));
        }

        // HTTP digest (RFC 2617, MD5, qop=auth) against the device's user; an unactivated device has none.
        private bool Authenticated(HttpListenerRequest request)
        {
            string header = request.Headers["Authorization"];
            if (data.Password.Length == 0 || header == null || !header.StartsWith("Digest ", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            var fields = ParseDigest(header.Substring(7));
            string username, nonce, uri, answer;
            if (!fields.TryGetValue("username", out username) || !fields.TryGetValue("nonce", out nonce)
                || !fields.TryGetValue("uri", out uri) || !fields.TryGetValue("response", out answer)
                || username != data.Username || !nonces.Contains(nonce))
            {
                return false;
            }
            string ha1 = Md5(data.Username + ":" + Realm + ":" + data.Password);
            string ha2 = Md5(request.HttpMethod + ":" + uri);
            string qop, nc, cnonce;
            string expected = fields.TryGetValue("qop", out qop) && fields.TryGetValue("nc", out nc) && fields.TryGetValue("cnonce", out cnonce)
                ? Md5(ha1 + ":" + nonce + ":" + nc + ":" + cnonce + ":" + qop + ":" + ha2)
                : Md5(ha1 + ":" + nonce + ":" + ha2);
            return string.Equals(expected, answer, StringComparison.OrdinalIgnoreCase);
        }

        private static Dictionary<string, string> ParseDigest(string text)
        {
            var fields = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            int i = 0;
            while (i < text.Length)
            {
                while (i < text.Length && (text[i] == ' ' || text[i] == ','))
                {
                    i++;
                }
                int equals = text.IndexOf('=', i);
                if (equals < 0)
                {
                    break;
                }
                string key = text.Substring(i, equals - i).Trim();
                i = equals + 1;
                string value;
                if (i < text.Length && text[i] == '"')
                {
                    int end = text.IndexOf('"', i + 1);
                    if (end < 0)
                    {
                        end = text.Length;
                    }
                    value = text.Substring(i + 1, end - i - 1);
                    i = end + 1;
                }
                else
                {
                    int end = text.IndexOf(',', i);
                    if (end < 0)
                    {
                        end = text.Length;
                    }
                    value = text.Substring(i, end - i).Trim();
                    i = end;
                }
                fields[key] = value;
            }
            return fields;
        }

        private void SearchEvents(HttpListenerRequest request, HttpListenerResponse response, string body)
        {
            JToken condition;
            DateTime start, end;
            int major, minor, position, maxResults;
            try
            {
                condition = JObject.Parse(body)["AcsEventCond"];
                // The search range keeps only its clock time and drops its offset, and each event
                // is written back stamped +00:00. This stub therefore compares and reports the
                // data file's times exactly as given, whereas a device reports event times with
                // the offset of its own time zone setting.
                start = DateTimeOffset.Parse((string)condition["startTime"], CultureInfo.InvariantCulture).DateTime;
                end = DateTimeOffset.Parse((string)condition["endTime"], CultureInfo.InvariantCulture).DateTime;
                major = (int)condition["major"];
                minor = (int)condition["minor"];
                position = (int?)condition["searchResultPosition"] ?? 0;
                maxResults = (int?)condition["maxResults"] ?? 30;
            }
            catch (Exception)
            {
                Answer(response, 400, "application/xml", Status(request, 6, "Invalid Content", "badJsonContent"));
                return;
            }
            // Access-control events are major type 5; the punch's verify mode is its minor code.
            var matches = data.Punches
                .Where(p => major == 5 && p.VerifyMode == minor && p.Time >= start && p.Time <= end)
                .OrderBy(p => p.Time)
                .ToList();
            var page = matches.Skip(position).Take(maxResults).ToList();
            var infoList = new JArray();
            foreach (var punch in page)
            {
                infoList.Add(new JObject
                {
                    ["major"] = 5,
                    ["minor"] = punch.VerifyMode,
                    ["time"] = punch.Time.ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture) + "+00:00",
                    ["employeeNoString"] = punch.EnrollNumber.ToString(CultureInfo.InvariantCulture),
                    ["attendanceStatus"] = punch.InOutMode == 0 ? "checkIn" : "checkOut",
                });
            }
            string status = page.Count == 0 ? "NO MATCH" : position + page.Count < matches.Count ? "MORE" : "OK";
            var events = new JObject
            {
                ["searchID"] = (string)condition["searchID"],
                ["responseStatusStrg"] = status,
                ["numOfMatches"] = page.Count,
                ["totalMatches"] = matches.Count,
            };
            if (page.Count > 0)
            {
                events["InfoList"] = infoList;
            }
            Answer(response, 200, "application/json", new JObject { ["AcsEvent"] = events }.ToString());
        }

        private void Challenge(HttpListenerRequest request, HttpListenerResponse response, string body)
        {
            if (data.Password.Length > 0)
            {
                Answer(response, 403, "application/xml", Status(request, 4, "Invalid Operation", "deviceActivated"));
                return;
            }
            string key = XmlText(body, "key");
            byte[] modulus;
            try
            {
                modulus = Convert.FromBase64String(key ?? string.Empty);
            }
            catch (FormatException)
            {
                modulus = new byte[0];
            }
            if (modulus.Length < 64)
            {
                Answer(response, 400, "application/xml", Status(request, 6, "Invalid Content", "badXmlContent"));
                return;
            }
            var bytes = new byte[16];
            random.GetBytes(bytes);
            challenge = string.Concat(bytes.Select(b => b.ToString("x2")));
            byte[] encrypted;
            using (var rsa = new RSACryptoServiceProvider())
            {
                rsa.ImportParameters(new RSAParameters { Modulus = modulus, Exponent = new byte[] { 1, 0, 1 } });
                encrypted = rsa.Encrypt(Encoding.ASCII.GetBytes(challenge), false);
            }
            Answer(response, 200, "application/xml", "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<Challenge version=\"2.0\" xmlns=\"" + Namespace + "\">\n<key>"
                + Convert.ToBase64String(encrypted) + "</key>\n</Challenge>\n");
        }

        private void Activate(HttpListenerRequest request, HttpListenerResponse response, string body)
        {
            if (data.Password.Length > 0)
            {
                Answer(response, 403, "application/xml", Status(request, 4, "Invalid Operation", "deviceActivated"));
                return;
            }
            string pending = challenge;
            challenge = null;
            string password = pending == null ? null : DecryptPassword(pending, XmlText(body, "password"));
            if (password == null)
            {
                Answer(response, 400, "application/xml", Status(request, 6, "Invalid Content", "badXmlContent"));
                return;
            }
            if (!Strong(password))
            {
                Answer(response, 400, "application/xml", Status(request, 6, "Invalid Content", "riskPassword"));
                return;
            }
            data.Password = password;
            Answer(response, 200, "application/xml", Status(request, 1, "OK", "ok"));
        }

        // The activation body: Base64 of hex text; the first 16 bytes are the challenge's first 16
        // characters encrypted under the challenge key, the rest the password. Null when it does not
        // prove knowledge of the challenge.
        private static string DecryptPassword(string pending, string text)
        {
            try
            {
                string hex = Encoding.ASCII.GetString(Convert.FromBase64String(text));
                byte[] bytes = FromHex(hex);
                byte[] key = FromHex(pending);
                if (bytes.Length < 32 || bytes.Length % 16 != 0)
                {
                    return null;
                }
                using (var aes = Aes.Create())
                {
                    aes.Mode = CipherMode.ECB;
                    aes.Padding = PaddingMode.None;
                    aes.Key = key;
                    byte[] proof;
                    using (var encryptor = aes.CreateEncryptor())
                    {
                        proof = encryptor.TransformFinalBlock(Encoding.ASCII.GetBytes(pending.Substring(0, 16)), 0, 16);
                    }
                    if (!proof.SequenceEqual(bytes.Take(16)))
                    {
                        return null;
                    }
                    byte[] plain;
                    using (var decryptor = aes.CreateDecryptor())
                    {
                        plain = decryptor.TransformFinalBlock(bytes, 16, bytes.Length - 16);
                    }
                    return Encoding.UTF8.GetString(plain).TrimEnd('\0');
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        // As devices ask: 8 to 16 characters of at least two kinds (digits, lower case, upper case, others).
        private static bool Strong(string password)
        {
            int kinds = (password.Any(char.IsDigit) ? 1 : 0) + (password.Any(char.IsLower) ? 1 : 0)
                + (password.Any(char.IsUpper) ? 1 : 0) + (password.Any(c => !char.IsLetterOrDigit(c)) ? 1 : 0);
            return password.Length >= 8 && password.Length <= 16 && kinds >= 2;
        }

        private static byte[] FromHex(string hex)
        {
            var bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            }
            return bytes;
        }

        private static string XmlText(string xml, string name)
        {
            try
            {
                var doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml(xml);
                foreach (XmlNode node in doc.GetElementsByTagName(name))
                {
                    return node.InnerText;
                }
            }
            catch (XmlException)
            {
            }
            return null;
        }

        private static string Status(HttpListenerRequest request, int code, string text, string subCode)
        {
            return "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<ResponseStatus version=\"2.0\" xmlns=\"" + Namespace + "\">\n"
                + "<requestURL>" + request.Url.AbsolutePath + "</requestURL>\n<statusCode>" + code + "</statusCode>\n"
                + "<statusString>" + text + "</statusString>\n<subStatusCode>" + subCode + "</subStatusCode>\n</ResponseStatus>\n";
        }

        private string NewNonce()
        {
            var bytes = new byte[16];
            random.GetBytes(bytes);
            string nonce = string.Concat(bytes.Select(b => b.ToString("x2")));
            nonces.Add(nonce);
            return nonce;
        }

        private static string Md5(string text)
        {
            using (var md5 = MD5.Create())
            {
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
            }
        }

        private static void Answer(HttpListenerResponse response, int status, string contentType, string body)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            response.StatusCode = status;
            response.ContentType = contentType + "; charset=UTF-8";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.OutputStream.Close();
        }
    }
}
