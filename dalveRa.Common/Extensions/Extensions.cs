using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Net;
using System.Net.Mail;

namespace dalveRa.Common.Extensions
{
    public static class Extensions
    {
        /// <summary>
        /// True when the text is one plain address (name@host.domain), as MailAddress reads it.
        /// </summary>
        public static bool IsValidEmail(this string email)
        {
            if (string.IsNullOrWhiteSpace(email))
                return false;

            try
            {
                var address = new MailAddress(email);
                var host = address.Host;
                return address.Address == email.Trim() && host.Contains(".") && !host.StartsWith(".") && !host.EndsWith(".");
            }
            catch (FormatException)
            {
                return false;
            }
        }

        /// <summary>
        /// The date in the form shown to users, for example 2026-12-31.
        /// </summary>
        public static string ToDateString(this DateTime date)
        {
            return date.ToString("yyyy-MM-dd");
        }

        /// <summary>
        /// The server's own reason for a failed request: the "Message" (or "message", "error")
        /// of a JSON answer, else the answer's text, else the status or the exception's message.
        /// </summary>
        public static string GetWebExeption(this WebException ex)
        {
            var response = ex.Response as HttpWebResponse;
            if (response == null)
                return ex.Message;

            string body;
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                body = reader.ReadToEnd().Trim();
            }

            if (body.StartsWith("{"))
            {
                try
                {
                    var json = JObject.Parse(body);
                    var message = (string)(json["Message"] ?? json["message"] ?? json["error"]);
                    if (!string.IsNullOrEmpty(message))
                        return message;
                }
                catch (Exception)
                {
                }
            }

            if (!string.IsNullOrEmpty(body))
                return body;

            return string.IsNullOrEmpty(response.StatusDescription) ? ex.Message : response.StatusDescription;
        }
    }
}
