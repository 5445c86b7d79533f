/*
 * Sends ISAPI requests through HttpWebRequest, sorts the outcome into three result codes and
 * stores a matching last error in CHCNetSDK. HttpRequest sends with credentials and no body. The
 * HttpPut overloads send an XML body without credentials. GetEvent calls Send directly with a JSON
 * body. The Parser methods read error fields from the text that Send left in strResponse when it
 * returned 1. CHCNetSDK holds a single static last error, so requests made at the same time
 * overwrite each other's value.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;

namespace dalveRa.Core.HikVision
{
    // ISAPI requests over HTTP. Each request returns 0 when the device answered with success,
    // 1 when the device answered with an error (the response then holds its ResponseStatus or
    // userCheck XML), 2 when the device could not be reached (the response then holds the reason).
    public class HttpClient
    {
        /// <summary>
        /// The same 5 seconds bounds the wait for a response and each read or write on the request
        /// and response streams.
        /// </summary>
        private const int Timeout = 5000;

        public int HttpRequest(string strUserName, string strPassword, string strUrl, string strHttpMethod, ref string strResponse)
        {
            return Send(strUserName, strPassword, strUrl, strHttpMethod, null, null, ref strResponse);
        }

        // Requests that need no log-in: the challenge and activation of a device not yet activated.
        public int HttpPut(string strUrl, string strHttpMethod, string strBody, ref string strResponse)
        {
            return Send(null, null, strUrl, strHttpMethod, strBody, "application/xml", ref strResponse);
        }

        public int HttpPut(string strUrl, string strHttpMethod, XmlDocument xmlDoc, ref string strResponse)
        {
            return Send(null, null, strUrl, strHttpMethod, xmlDoc.OuterXml, "application/xml", ref strResponse);
        }

        public void ParserUserCheck(string strResponse, ref string strErrorCode, ref string strErrorDescription)
        {
            strErrorCode = ChildText(strResponse, "statusValue");
            strErrorDescription = ChildText(strResponse, "statusString");
        }

        public void ParserResponseStatus(string strResponse, ref string strErrorCode, ref string strErrorDescription)
        {
            strErrorCode = ChildText(strResponse, "statusCode");
            strErrorDescription = ChildText(strResponse, "subStatusCode");
            // subStatusCode is preferred as the description; statusString is used only when that
            // element is missing or empty.
            if (strErrorDescription == string.Empty)
            {
                strErrorDescription = ChildText(strResponse, "statusString");
            }
        }

        internal int Send(string strUserName, string strPassword, string strUrl, string strHttpMethod, string strBody, string strContentType, ref string strResponse)
        {
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(strUrl);
                request.Method = strHttpMethod;
                request.Timeout = Timeout;
                request.ReadWriteTimeout = Timeout;
                // With KeepAlive off, the connection closes after every request.
                request.KeepAlive = false;
                if (strUserName != null)
                {
                    // HttpWebRequest uses these credentials to answer the device's authentication
                    // challenge.
                    request.Credentials = new NetworkCredential(strUserName, strPassword);
                }
                // Without a body, no content type or length is set, which suits a GET.
                if (strBody != null)
                {
                    byte[] body = Encoding.UTF8.GetBytes(strBody);
                    request.ContentType = strContentType;
                    request.ContentLength = body.Length;
                    using (var stream = request.GetRequestStream())
                    {
                        stream.Write(body, 0, body.Length);
                    }
                }
                // GetResponse throws WebException for error statuses such as 401 or 404, and that
                // is how error answers reach the catch below.
                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    strResponse = ReadBody(response);
                }
                CHCNetSDK.SetLastError(0);
                return 0;
            }
            catch (WebException ex)
            {
                var response = ex.Response as HttpWebResponse;
                // A null Response means there was no HTTP answer at all, for example on a timeout,
                // a refused connection or an unknown host.
                if (response == null)
                {
                    strResponse = ex.Message;
                    CHCNetSDK.SetLastError(CHCNetSDK.NetworkFailConnect);
                    return 2;
                }
                using (response)
                {
                    strResponse = ReadBody(response);
                    // For example, a 401 answer stores 401 as the last error and returns 1, with
                    // the device's error body in strResponse.
                    CHCNetSDK.SetLastError((uint)response.StatusCode);
                }
                return 1;
            }
            catch (Exception ex)
            {
                strResponse = ex.Message;
                CHCNetSDK.SetLastError(CHCNetSDK.NetworkFailConnect);
                return 2;
            }
        }

        private static string ReadBody(HttpWebResponse response)
        {
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        // The text of the first element of that name in an XML answer; empty when there is none.
        private static string ChildText(string strXml, string strName)
        {
            try
            {
                var doc = new XmlDocument();
                // With no resolver, DTDs or external entities named in the device's answer are not
                // fetched.
                doc.XmlResolver = null;
                doc.LoadXml(strXml);
                foreach (XmlNode node in doc.GetElementsByTagName(strName))
                {
                    // Only the first match is returned, wherever it sits in the document.
                    return node.InnerText;
                }
            }
            catch (XmlException)
            {
            }
            return string.Empty;
        }
    }
}
