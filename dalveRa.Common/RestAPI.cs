using dalveRa.Common.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Net;
using System.Text;

namespace dalveRa.Common
{
    /// <summary>
    /// JSON over HTTP to the licence server (LICENSE_SERVER): a token for an authorization key,
    /// then calls that carry the token as a bearer.
    /// </summary>
    public static class RestAPI
    {
        /// <summary>
        /// POSTs {"authorizationKey": ...} to server + "api/Token" and returns the answer's
        /// access_token; empty, with error holding the server's reason, when refused.
        /// </summary>
        public static string GetAccessToken(string server, string authorizationKey, out string error)
        {
            string answer;
            if (!Send(server + "api/Token", null, new { authorizationKey = authorizationKey }, out answer, out error))
                return string.Empty;

            try
            {
                var token = (string)JObject.Parse(answer)["access_token"];
                if (string.IsNullOrEmpty(token))
                    error = "The license server returned no access token.";
                return token ?? string.Empty;
            }
            catch (JsonException)
            {
                error = "The license server returned no access token.";
                return string.Empty;
            }
        }

        /// <summary>
        /// POSTs body as JSON with the token and reads the JSON answer as T; default(T), with error
        /// holding the reason, when the request fails.
        /// </summary>
        public static T PostAsJson<T>(string url, string token, object body, out string error)
        {
            string answer;
            if (!Send(url, token, body, out answer, out error))
                return default(T);

            try
            {
                return JsonConvert.DeserializeObject<T>(answer);
            }
            catch (JsonException ex)
            {
                error = ex.Message;
                return default(T);
            }
        }

        private static bool Send(string url, string token, object body, out string answer, out string error)
        {
            answer = string.Empty;
            error = string.Empty;
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "POST";
                request.ContentType = "application/json";
                request.Accept = "application/json";
                request.Timeout = 30000;
                if (!string.IsNullOrEmpty(token))
                    request.Headers[HttpRequestHeader.Authorization] = "Bearer " + token;

                var data = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body));
                request.ContentLength = data.Length;
                using (var stream = request.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                }

                using (var response = (HttpWebResponse)request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                {
                    answer = reader.ReadToEnd();
                }
                return true;
            }
            catch (WebException ex)
            {
                error = ex.GetWebExeption();
                return false;
            }
            catch (UriFormatException ex)
            {
                error = ex.Message;
                return false;
            }
        }
    }
}
